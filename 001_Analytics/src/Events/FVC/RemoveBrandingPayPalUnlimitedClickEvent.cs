/*
 * Google event labelled by the price in invariant-culture text, so a decimal point is used
 * whatever the locale.
 */
using System.Globalization;

namespace Analytics.Events.FVC
{
    public class RemoveBrandingPayPalUnlimitedClickEvent : GoogleAnalyticsEvent
    {
        public RemoveBrandingPayPalUnlimitedClickEvent(double price)
            : base("Remove Branding", "PayPal Unlimited click", price.ToString(CultureInfo.InvariantCulture))
        {
        }
    }
}
