/*
 * Envelope for a text message that pairs addressing fields with a ShopeeMsgContentText body and
 * nested send-option and policy objects; no attribute here drops null values, unlike quoted_msg_id
 * inside the body.
 */
using Newtonsoft.Json;

namespace ChatShopeeCoId
{
    public class ShopeeMsgText
    {
        public string request_id { get; set; }
        public long to_id { get; set; }
        public string type { get; set; }
        public ShopeeMsgContentText content { get; set; }
        public long shop_id { get; set; }
        public ShopeeMsgSendOption chat_send_option { get; set; }
        public string entry_point { get; set; }
        public string device_id { get; set; }
        public string source { get; set; }
        public ShopeeMsgPolicy re_policy { get; set; }
    }
}
