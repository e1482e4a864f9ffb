namespace Monetization.Payments
{
    /// <summary>
    /// An offer that renews at RenewalPrice after the first payment.
    /// </summary>
    public class SubscriptionOffer : Offer
    {
        public SubscriptionOffer(double price, Products product, PackType pack, OfferType type, Currency currency, string coupon, double previousPrice, double renewalPrice)
            : base(price, product, pack, type, currency, coupon, previousPrice)
        {
            RenewalPrice = renewalPrice;
        }

        public double RenewalPrice { get; }
    }
}
