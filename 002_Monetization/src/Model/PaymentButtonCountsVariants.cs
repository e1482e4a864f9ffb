/*
 * Choice between showing one or two payment buttons on an offer.
 */
namespace Monetization.Model
{
    public enum PaymentButtonCountsVariants
    {
        OneButton,
        TwoButtons
    }
}
