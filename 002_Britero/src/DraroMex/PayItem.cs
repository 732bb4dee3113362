using LitJson;

namespace DraroMex
{
    /// <summary>
    /// One top-up the pay center offers:
    /// {"productId":"...","price":6,"priceTitle":"...","bucks":60}.
    /// </summary>
    public class PayItem
    {
        public string ProductId { get; private set; }

        public double Price { get; private set; }

        public string PriceTitle { get; private set; }

        /// <summary>
        /// Coins bought, bonus included.
        /// </summary>
        public int Bucks { get; private set; }

        public PayItem(JsonData data)
        {
            ProductId = (string)data["productId"];
            // A whole price reads as an int.
            Price = data["price"].IsDouble ? (double)data["price"] : (int)data["price"];
            PriceTitle = (string)data["priceTitle"];
            Bucks = (int)data["bucks"];
        }
    }
}
