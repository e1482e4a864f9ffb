namespace Monetization.Wizards.RemoveBranding
{
    /// <summary>
    /// Where the Remove Branding offer was opened from.
    /// </summary>
    public enum RemoveBrandingPackPurchaseFormSource
    {
        FromConversion,
        FromMenu,
        FromOutputProperties,
        FromPopupNotification,
        FromAfterConversionPopup,
        FromPlayerAfterConversion
    }
}
