/*
 * Names the places the Mega Pack offer can be opened from, and turns each place into the source
 * string sent with analytics.
 */
namespace Monetization.Wizards
{
    /// <summary>
    /// Where the Mega Pack offer was opened from.
    /// </summary>
    public enum MegaPackPurchaseFormSource
    {
        FromMainWindow,
        FromMenu,
        FromAds
    }

    public static class MegaPackPurchaseFormSourceExtensions
    {
        public static string ToAnalyticsString(this MegaPackPurchaseFormSource source)
        {
            switch (source)
            {
                case MegaPackPurchaseFormSource.FromMenu:
                    return "from_help_menu";
                case MegaPackPurchaseFormSource.FromAds:
                    return "from_ads";
                // FromMainWindow lands here, as does any value outside the enum, such as an int
                // cast to it; both give from_main_window.
                default:
                    return "from_main_window";
            }
        }
    }
}
