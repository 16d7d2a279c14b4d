/*
 * Holds one chat message record as a flat set of read-write properties, with no logic beyond
 * storing and returning values. Each public property is a plain getter and setter over one private
 * field of the same type, so nothing is validated, converted or defaulted. Numbers start at zero,
 * booleans at false, and strings and nested objects at null until they are assigned. The message
 * body sits in a separate content object, and a quoted message is held as another instance of this
 * same type, so replies can nest. Bot and label details are carried as their own nested objects.
 */
namespace ChatShopeeCoId
{
    /// <summary>
    /// There is no constructor, so an instance starts empty and is filled by setting properties one
    /// at a time, each with its underscored public name.
    /// </summary>
    public class ShopeeWsMessageContent
    {
        /// <summary>
        /// id and request_id are strings while the user and shop ids below are 64-bit numbers, so a
        /// missing string id stays null but a missing numeric id reads as 0 and cannot be told
        /// apart from a real zero.
        /// </summary>
        string idValue;
        public string id
        {
            get
            {
                return idValue;
            }
            set
            {
                idValue = value;
            }
        }
        /// <summary>
        /// shop_id and seller_uid are stored apart from the sender and receiver fields, and nothing
        /// here keeps them consistent with those fields.
        /// </summary>
        long shopId;
        public long shop_id
        {
            get
            {
                return shopId;
            }
            set
            {
                shopId = value;
            }
        }
        string requestId;
        public string request_id
        {
            get
            {
                return requestId;
            }
            set
            {
                requestId = value;
            }
        }
        /// <summary>
        /// The from and to ids are set independently; the type does not check that sender and
        /// receiver differ or that a user id belongs to the matching shop id.
        /// </summary>
        long fromId;
        public long from_id
        {
            get
            {
                return fromId;
            }
            set
            {
                fromId = value;
            }
        }
        long toId;
        public long to_id
        {
            get
            {
                return toId;
            }
            set
            {
                toId = value;
            }
        }
        long fromShopId;
        public long from_shop_id
        {
            get
            {
                return fromShopId;
            }
            set
            {
                fromShopId = value;
            }
        }
        long toShopId;
        public long to_shop_id
        {
            get
            {
                return toShopId;
            }
            set
            {
                toShopId = value;
            }
        }
        /// <summary>
        /// Display names are plain strings with no link to the numeric ids, so a name can be null
        /// while its id is set.
        /// </summary>
        string fromUserName;
        public string from_user_name
        {
            get
            {
                return fromUserName;
            }
            set
            {
                fromUserName = value;
            }
        }
        string toUserName;
        public string to_user_name
        {
            get
            {
                return toUserName;
            }
            set
            {
                toUserName = value;
            }
        }
        long sellerUid;
        public long seller_uid
        {
            get
            {
                return sellerUid;
            }
            set
            {
                sellerUid = value;
            }
        }
        /// <summary>
        /// The type string and the numeric content_type are separate fields and the setters accept
        /// any value, so the two can disagree.
        /// </summary>
        string typeValue;
        public string type
        {
            get
            {
                return typeValue;
            }
            set
            {
                typeValue = value;
            }
        }
        /// <summary>
        /// The kind of body as a number; 1, 15 and 16 are text.
        /// </summary>
        int contentType;
        /// <summary>
        /// An unset content_type reads as 0, which is not one of the text values listed above.
        /// </summary>
        public int content_type
        {
            get
            {
                return contentType;
            }
            set
            {
                contentType = value;
            }
        }
        int chatTypeInt;
        public int chat_type_int
        {
            get
            {
                return chatTypeInt;
            }
            set
            {
                chatTypeInt = value;
            }
        }
        /// <summary>
        /// content is null until assigned and the getter returns the field as is, so check for null
        /// before reading its members.
        /// </summary>
        ShopeeWsMsgContent contentValue;
        public ShopeeWsMsgContent content
        {
            get
            {
                return contentValue;
            }
            set
            {
                contentValue = value;
            }
        }
        string conversationId;
        public string conversation_id
        {
            get
            {
                return conversationId;
            }
            set
            {
                conversationId = value;
            }
        }
        string sourceType;
        public string source_type
        {
            get
            {
                return sourceType;
            }
            set
            {
                sourceType = value;
            }
        }
        /// <summary>
        /// created_timestamp and stored_time are numbers while created_at is a string; none is
        /// derived from another, so they can differ.
        /// </summary>
        long createdTimestamp;
        public long created_timestamp
        {
            get
            {
                return createdTimestamp;
            }
            set
            {
                createdTimestamp = value;
            }
        }
        string countryValue;
        public string country
        {
            get
            {
                return countryValue;
            }
            set
            {
                countryValue = value;
            }
        }
        string createdAt;
        public string created_at
        {
            get
            {
                return createdAt;
            }
            set
            {
                createdAt = value;
            }
        }
        int messageOption;
        public int message_option
        {
            get
            {
                return messageOption;
            }
            set
            {
                messageOption = value;
            }
        }
        string crmActivityId;
        public string crm_activity_id
        {
            get
            {
                return crmActivityId;
            }
            set
            {
                crmActivityId = value;
            }
        }
        long storedTime;
        public long stored_time
        {
            get
            {
                return storedTime;
            }
            set
            {
                storedTime = value;
            }
        }
        /// <summary>
        /// send_by_yourself and warning read as false when never set, so false also covers a value
        /// that was not provided.
        /// </summary>
        bool sendByYourself;
        public bool send_by_yourself
        {
            get
            {
                return sendByYourself;
            }
            set
            {
                sendByYourself = value;
            }
        }
        bool warningValue;
        public bool warning
        {
            get
            {
                return warningValue;
            }
            set
            {
                warningValue = value;
            }
        }
        string businessTag;
        public string business_tag
        {
            get
            {
                return businessTag;
            }
            set
            {
                businessTag = value;
            }
        }
        int entryPoint;
        public int entry_point
        {
            get
            {
                return entryPoint;
            }
            set
            {
                entryPoint = value;
            }
        }
        string faqSessionId;
        public string faq_session_id
        {
            get
            {
                return faqSessionId;
            }
            set
            {
                faqSessionId = value;
            }
        }
        /// <summary>
        /// quoted_msg has the same type as the enclosing class, so a quote can carry its own quote;
        /// code walking this chain stops at null, and a chain that points back to an earlier
        /// instance never reaches null.
        /// </summary>
        ShopeeWsMessageContent quotedMsg;
        public ShopeeWsMessageContent quoted_msg
        {
            get
            {
                return quotedMsg;
            }
            set
            {
                quotedMsg = value;
            }
        }
        int bizId;
        public int biz_id
        {
            get
            {
                return bizId;
            }
            set
            {
                bizId = value;
            }
        }
        /// <summary>
        /// chat_bot_info and label_info stay null unless assigned, so messages without bot or label
        /// data have nothing here.
        /// </summary>
        ShopeeWsMessageBotInfo chatBotInfo;
        public ShopeeWsMessageBotInfo chat_bot_info
        {
            get
            {
                return chatBotInfo;
            }
            set
            {
                chatBotInfo = value;
            }
        }
        /// <summary>
        /// raw_content is kept apart from the structured content object; setting one does not
        /// update the other.
        /// </summary>
        string rawContent;
        public string raw_content
        {
            get
            {
                return rawContent;
            }
            set
            {
                rawContent = value;
            }
        }
        ShopeeWsMessageLabelInfo labelInfo;
        public ShopeeWsMessageLabelInfo label_info
        {
            get
            {
                return labelInfo;
            }
            set
            {
                labelInfo = value;
            }
        }
    }
}
