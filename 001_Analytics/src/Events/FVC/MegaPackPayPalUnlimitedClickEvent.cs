/*
 * Google event "Mega Pack" / "PayPal Unlimited click"; the Guid label ties it to one wizard
 * session.
 */
using System;

namespace Analytics.Events.FVC
{
    public class MegaPackPayPalUnlimitedClickEvent : GoogleAnalyticsEvent
    {
        public MegaPackPayPalUnlimitedClickEvent(Guid wizardSessionId)
            : base("Mega Pack", "PayPal Unlimited click", wizardSessionId.ToString())
        {
        }
    }
}
