using Monetization.Payments;

namespace Monetization.ResultHandlers
{
    /// <summary>
    /// Receives the clicks of the offer and discount offer panels, and the close of their window.
    /// </summary>
    public interface IOfferResultHandler : ICloseHandler
    {
        void HandleAlreadyHaveKey();

        void HandlePayWithPayPal(IOffer offer);

        void HandlePayWithCard(IOffer offer);
    }
}
