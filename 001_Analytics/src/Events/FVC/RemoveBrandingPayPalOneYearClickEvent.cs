/*
 * Google event whose label is the price formatted with the invariant culture, so 19.99 gives
 * "19.99" in any locale.
 */
using System.Globalization;

namespace Analytics.Events.FVC
{
    public class RemoveBrandingPayPalOneYearClickEvent : GoogleAnalyticsEvent
    {
        public RemoveBrandingPayPalOneYearClickEvent(double price)
            : base("Remove Branding", "PayPal OneYear click", price.ToString(CultureInfo.InvariantCulture))
        {
        }
    }
}
