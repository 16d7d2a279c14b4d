/*
 * Text body nested in ShopeeMsgText; when quoted_msg_id is null, Newtonsoft.Json serialization
 * leaves that key out entirely.
 */
using Newtonsoft.Json;

namespace ChatShopeeCoId
{
    public class ShopeeMsgContentText
    {
        public string text { get ; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string quoted_msg_id { get; set; }
    }
}
