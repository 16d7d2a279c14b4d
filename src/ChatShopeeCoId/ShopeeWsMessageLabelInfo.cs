/*
 * Label info holder with one integer label_type, 0 unless set.
 */
namespace ChatShopeeCoId
{
    public class ShopeeWsMessageLabelInfo
    {
        public int label_type { get; set; }
    }
}
