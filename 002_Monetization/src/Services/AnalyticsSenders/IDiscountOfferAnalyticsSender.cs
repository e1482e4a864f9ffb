/*
 * Reports that a discount offer was shown and which payment system was picked for it.
 */
using Monetization.Payments;

namespace Monetization.Services.AnalyticsSenders
{
    public interface IDiscountOfferAnalyticsSender
    {
        void SendShowDiscountOfferEvent(string packName, string source = null);

        void SendPaySelectedDiscountEvent(IOffer offer, string paymentSystem, string source = null);
    }
}
