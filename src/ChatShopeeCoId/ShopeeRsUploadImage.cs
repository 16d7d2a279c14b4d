/*
 * Holds fields describing an uploaded image: the image link and its hash, a thumbnail link and its
 * hash, the thumbnail height and width, and a file server id. All are plain get/set properties
 * over private fields, with no validation, and all start null or zero.
 */
namespace ChatShopeeCoId
{
    public class ShopeeRsUploadImage
    {
        private string _url;
        private string _thumbnail;
        private string _thumbnailHash;
        /// <summary>
        /// This is an int, so a value above int.MaxValue (2147483647) cannot be stored here.
        /// </summary>
        private int _fileServerId;
        private int _thumbHeight;
        private int _thumbWidth;
        private string _urlHash;
        public string url
        {get{return _url;}set{_url = value;}
        }
        public string thumbnail
        {get{return _thumbnail;}set{_thumbnail = value;}
        }
        public string thumbnail_hash
        {get{return _thumbnailHash;}set{_thumbnailHash = value;}
        }
        public int file_server_id
        {get{return _fileServerId;}set{_fileServerId = value;}
        }
        public int thumb_height
        {get{return _thumbHeight;}set{_thumbHeight = value;}
        }
        public int thumb_width
        {get{return _thumbWidth;}set{_thumbWidth = value;}
        }
        public string url_hash
        {get{return _urlHash;}set{_urlHash = value;}
        }
        public ShopeeRsUploadImage()
        {
        }
    }
}
