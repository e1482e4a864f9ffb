using Monetization.Payments;

namespace Monetization.ResultHandlers
{
    /// <summary>
    /// Receives the events of the card checkout; closing it goes to HandleClose.
    /// </summary>
    public interface IStripeShoppingCartHandler : ICloseHandler
    {
        void HandlePayWithStripeButtonClicked(IPaymentInfo paymentInfo);

        void HandlePayWithPayPalButtonClicked(IOffer offer);

        void HandlePaymentProcessSuccessful(IPaymentInfo paymentInfo);

        void HandlePaymentProcessFail();

        void HandleCardPreCheckFail();

        void HandlePayPalTabOpened(IPaymentInfo paymentInfo);

        void HandlePayPalTabClosed();
    }
}
