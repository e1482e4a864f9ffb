/*
 * Gives the Super Speed purchase texts, read from the Monetization resources on each access. The
 * header and body come from Super Speed resources, while the two button labels are shared
 * resources.
 */
namespace Monetization.Services.TextProviders.PackForms
{
    public class SuperSpeedPackFormsTextProvider : IPackFormsTextProvider
    {
        public string PurchaseHeader => Resources.Monetization.SuperSpeedPurchaseHeader;
        public string PurchaseBodyTopText => Resources.Monetization.SuperSpeedPurchaseBodyTopText;
        public string PurchaseBodyDescriptionText => Resources.Monetization.SuperSpeedPurchaseBodyDescriptionText;
        public string PurchaseBodyAdditionalDescriptionText => Resources.Monetization.SuperSpeedPurchaseBodyAdditionalDescriptionText;
        public string PayPalButtonText => Resources.Monetization.PayPalButtonText;
        public string PayWithCardButtonText => Resources.Monetization.PayWithCardButtonText;
    }
}
