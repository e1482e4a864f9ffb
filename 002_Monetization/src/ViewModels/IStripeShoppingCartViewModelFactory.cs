/*
 * Builds a card checkout for a payment, where the unlimited payment info is optional and may be
 * left out.
 */
using Monetization.Payments;

namespace Monetization.ViewModels
{
    public interface IStripeShoppingCartViewModelFactory
    {
        IStripeShoppingCartViewModel CreateViewModel(IPaymentInfo paymentInfo, IPaymentInfo unlimitedPaymentInfo = null);
    }
}
