/*
 * Single-flag bot info holder; triggerd_by_server is false unless set.
 */
namespace ChatShopeeCoId
{
    public class ShopeeWsMessageBotInfo
    {
        public bool triggerd_by_server { get; set; }
    }
}
