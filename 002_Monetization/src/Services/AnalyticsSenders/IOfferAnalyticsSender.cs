using Monetization.Payments;

namespace Monetization.Services.AnalyticsSenders
{
    /// <summary>
    /// The host's sender of offer analytics; source is where the offer was opened from.
    /// </summary>
    public interface IOfferAnalyticsSender
    {
        void SendShowOfferEvent(string packName, string source = null);

        void SendPaySelectedEvent(IOffer offer, string paymentSystem, string source = null);
    }
}
