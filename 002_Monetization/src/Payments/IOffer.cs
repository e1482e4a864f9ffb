/*
 * What is being sold, at what price and in which currency, with an optional coupon.
 */
namespace Monetization.Payments
{
    public interface IOffer
    {
        double Price { get; }
        double PreviousPrice { get; }
        Products Product { get; }
        PackType Pack { get; }
        OfferType Type { get; }
        Currency Currency { get; }
        string Coupon { get; }
    }
}
