namespace Monetization.Wizards.GoldPackWithStripe
{
    /// <summary>
    /// Where the Gold Pack offer was opened from.
    /// </summary>
    public enum GoldPackPurchaseFormSource
    {
        FromMenu,
        FromAds,
        FromDvd,
        FromConversion,
        FromCustomWatermark
    }
}
