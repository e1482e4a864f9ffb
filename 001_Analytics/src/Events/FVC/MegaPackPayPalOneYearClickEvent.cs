/*
 * Google event "Mega Pack" / "PayPal OneYear click", labelled by the wizard session Guid text.
 */
using System;

namespace Analytics.Events.FVC
{
    public class MegaPackPayPalOneYearClickEvent : GoogleAnalyticsEvent
    {
        public MegaPackPayPalOneYearClickEvent(Guid wizardSessionId)
            : base("Mega Pack", "PayPal OneYear click", wizardSessionId.ToString())
        {
        }
    }
}
