namespace ChatShopeeCoId
{
    /// <summary>
    /// A pushed websocket event; message_content is the message itself as JSON text.
    /// </summary>
    public class ShopeeWsMessage
    {
        public string message_content { get; set; }
    }
}
