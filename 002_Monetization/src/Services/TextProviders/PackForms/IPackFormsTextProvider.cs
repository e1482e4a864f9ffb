/*
 * Purchase panel texts used by the container and the offer panel, and by the discount panel for
 * its two buttons only.
 */
namespace Monetization.Services.TextProviders.PackForms
{
    public interface IPackFormsTextProvider
    {
        string PurchaseHeader { get; }
        string PurchaseBodyTopText { get; }
        string PurchaseBodyDescriptionText { get; }
        string PurchaseBodyAdditionalDescriptionText { get; }
        string PayPalButtonText { get; }
        string PayWithCardButtonText { get; }
    }
}
