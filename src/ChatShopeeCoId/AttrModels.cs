/*
 * Holds Json.NET data classes for Shopee chat: the body sent to post an image message and the
 * reply returned after sending a text message. Property names are written in snake_case so they
 * map straight onto the JSON keys without renaming attributes. ShopeeMsgImage nests the image
 * content, the send options and the policy object.
 */
using Newtonsoft.Json;

namespace ChatShopeeCoId
{
    // ========== 发送图片消息 ==========
    public class ShopeeMsgImage
    {
        public string request_id { get; set; }
        public long to_id { get; set; }
        public string type { get; set; }
        public ShopeeMsgContentImage content { get; set; }
        public long shop_id { get; set; }
        public ShopeeMsgSendOption chat_send_option { get; set; }
        public string entry_point { get; set; }
        public string device_id { get; set; }
        public string source { get; set; }
        public ShopeeMsgPolicy re_policy { get; set; }
    }

    public class ShopeeMsgContentImage
    {
        public int width { get; set; }
        public int height { get; set; }
        public string url_hash { get; set; }
        public string url { get; set; }
        public string thumb_url { get; set; }
        /// <summary>
        /// Because of this attribute, the key is left out of the JSON when the value is null, so an
        /// image that quotes no message carries no quoted_msg_id at all.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string quoted_msg_id { get; set; }
        public int thumb_width { get; set; }
        public int thumb_height { get; set; }
        public int file_server_id { get; set; }
    }

    public class ShopeeMsgSendOption
    {
        public bool force_send_cancel_order_warning { get; set; }
        public bool comply_cancel_order_warning { get; set; }
    }

    public class ShopeeMsgPolicy
    {
        public string dfp_access_f { get; set; }
    }


    // ========== 发送文本消息响应 ==========
    public class ShopeeRsSendText
    {
        public string id { get; set; }
        public string request_id { get; set; }
        public long to_id { get; set; }
        public string type { get; set; }
        public ShopeeRsSendTextContent content { get; set; }
        public string conversation_id { get; set; }
        public long created_timestamp { get; set; }
        public string created_at { get; set; }
        /// <summary>
        /// Typed as object, so Json.NET fills it with whatever shape arrives, a JToken for objects
        /// or arrays, and callers must check its type before use.
        /// </summary>
        public object source_content { get; set; }
        public string source_type { get; set; }
        public int message_option { get; set; }
        public int to_id_status { get; set; }
    }
}
