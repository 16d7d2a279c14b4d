/*
 * Holds the fields of one sent image message as plain get/set properties, with a nested
 * ShopeeRsSendImageContent carrying the image details. Each property only reads or writes its
 * private backing field, with no validation or conversion, so any value, including null, is stored
 * exactly as given.
 */
namespace ChatShopeeCoId
{
    public class ShopeeRsSendImage
    {
        private string _id;
        private string _requestId;
        private long _toId;
        private string _type;
        private ShopeeRsSendImageContent _content;
        private string _conversationId;
        private long _createdTimestamp;
        private string _createdAt;
        /// <summary>
        /// Typed as object, so it can hold a value of any shape or null, and callers must check its
        /// runtime type before using it.
        /// </summary>
        private object _sourceContent;
        private string _sourceType;
        private int _messageOption;
        private int _toIdStatus;
        public string id
        {get{return _id;}set{_id = value;}
        }
        public string request_id
        {get{return _requestId;}set{_requestId = value;}
        }
        public long to_id
        {get{return _toId;}set{_toId = value;}
        }
        public string type
        {get{return _type;}set{_type = value;}
        }
        public ShopeeRsSendImageContent content
        {get{return _content;}set{_content = value;}
        }
        public string conversation_id
        {get{return _conversationId;}set{_conversationId = value;}
        }
        public long created_timestamp
        {get{return _createdTimestamp;}set{_createdTimestamp = value;}
        }
        public string created_at
        {get{return _createdAt;}set{_createdAt = value;}
        }
        public object source_content
        {get{return _sourceContent;}set{_sourceContent = value;}
        }
        public string source_type
        {get{return _sourceType;}set{_sourceType = value;}
        }
        public int message_option
        {get{return _messageOption;}set{_messageOption = value;}
        }
        public int to_id_status
        {get{return _toIdStatus;}set{_toIdStatus = value;}
        }
        /// <summary>
        /// Leaves every field at its default: the strings, content and source_content are null and
        /// the numbers are zero.
        /// </summary>
        public ShopeeRsSendImage()
        {
        }
    }
}
