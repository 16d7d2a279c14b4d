namespace ChatShopeeCoId
{
    /// <summary>
    /// Body of the websocket login frame; property names are the JSON keys as sent.
    /// </summary>
    public class ShopeeChatLogin
    {
        public string token { get; set; }
        public long account_id { get; set; }
        public string app_id { get; set; }
    }
}
