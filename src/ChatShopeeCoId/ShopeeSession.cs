namespace ChatShopeeCoId
{
    /// <summary>
    /// The chat session the host hands in: the token the websocket logs in with and the seller's
    /// chat user.
    /// </summary>
    public class ShopeeSession
    {
        public string p_token { get; set; }
        public ShopeeSessionUser user { get; set; }
    }

    public class ShopeeSessionUser
    {
        public long uid { get; set; }
        /// <summary>
        /// The from_id that the seller's own messages carry.
        /// </summary>
        public long id { get; set; }
    }
}
