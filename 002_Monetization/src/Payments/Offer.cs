/*
 * Immutable IOffer holding the values given to its constructor.
 */
namespace Monetization.Payments
{
    public class Offer : IOffer
    {
        /// <summary>
        /// coupon defaults to null and previousPrice to 0, so an offer built without them has no
        /// coupon and a PreviousPrice of 0.
        /// </summary>
        public Offer(double price, Products product, PackType pack, OfferType type, Currency currency, string coupon = null, double previousPrice = 0)
        {
            Price = price;
            Product = product;
            Pack = pack;
            Type = type;
            Currency = currency;
            Coupon = coupon;
            PreviousPrice = previousPrice;
        }

        public double Price { get; }
        public double PreviousPrice { get; }
        public Products Product { get; }
        public PackType Pack { get; }
        public OfferType Type { get; }
        public Currency Currency { get; }
        public string Coupon { get; }
    }
}
