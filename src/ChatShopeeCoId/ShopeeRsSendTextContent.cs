/*
 * Holds the text of a sent text message and an untyped vid value, each stored as given with no
 * checks.
 */
namespace ChatShopeeCoId
{
    public class ShopeeRsSendTextContent
    {
        private string _text;
        private object _vid;
        public string text
        { 
            get{return _text;}set{_text = value;}
        }
        public object vid
        {
            get{return _vid;}set{_vid = value;}
        }
        public ShopeeRsSendTextContent()
        {
        }
    }
}
