namespace ProductUpdater.Model
{
    /// <summary>
    /// A regular price and the discounted price that the offer shows next to it, in US dollars.
    /// </summary>
    public class TwoPrices
    {
        public decimal Price { get; }

        public decimal DiscountPrice { get; }

        public TwoPrices(decimal price, decimal discountPrice)
        {
            Price = price;
            DiscountPrice = discountPrice;
        }
    }
}
