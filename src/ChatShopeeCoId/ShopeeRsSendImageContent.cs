/*
 * Holds the image part of a sent image message: the full image link, a thumbnail link, the
 * thumbnail's width and height, and an untyped vid value.
 */
namespace ChatShopeeCoId
{
    public class ShopeeRsSendImageContent
    {
        private string _url;
        private string _thumbUrl;
        private int _thumbWidth;
        private int _thumbHeight;
        private object _vid;
        public string url
        {get{return _url;}set{_url = value;}
        }
        public string thumb_url
        {get{return _thumbUrl;}set{_thumbUrl = value;}
        }
        public int thumb_width
        {get{return _thumbWidth;}set{_thumbWidth = value;}
        }
        public int thumb_height
        {get{return _thumbHeight;}set{_thumbHeight = value;}
        }
        public object vid
        {get{return _vid;}set{_vid = value;}
        }
        /// <summary>
        /// Every field starts null or zero until it is set.
        /// </summary>
        public ShopeeRsSendImageContent()
        {
        }
    }
}
