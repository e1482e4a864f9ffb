/*
 * Outcome of a card charge: success, a card error, or which card field is invalid.
 */
namespace Monetization.Payments.Stripe
{
    public enum StripeOperationStatus
    {
        Succeed,
        CardError,
        InvalidCardNumber,
        InvalidCardExpirationMonth,
        InvalidCardExpirationYear,
        InvalidCardCVC
    }
}
