/*
 * Flat content shape whose fields cover text, thumbnails, files, video, products and stickers side
 * by side; fields not set keep null, zero or false defaults.
 */
using Newtonsoft.Json;

namespace ChatShopeeCoId
{
    public class ShopeeWsMsgContent
    {
        public string text { get; set; }
        public string url { get; set; }
        public string thumb_url { get; set; }
        public long thumb_height { get; set; }
        public long thumb_width { get; set; }
        public long file_server_id { get; set; }
        public bool unknown_qr_code { get; set; }
        public string vid { get; set; }
        public string video_url { get; set; }
        public long duration_seconds { get; set; }
        public long product_id { get; set; }
        public long shop_id { get; set; }
        public string product_name { get; set; }
        /// <summary>
        /// Sticker ids are strings, unlike the numeric product and shop ids.
        /// </summary>
        public string sticker_id { get; set; }
        public string sticker_name { get; set; }
        public string sticker_package_id { get; set; }
    }
}
