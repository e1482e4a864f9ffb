/*
 * Google event "Remove Branding" / "Show purchase form"; the label is the wizard session Guid as a
 * string.
 */
using System;

namespace Analytics.Events.FVC
{
    public class RemoveBrandingPackShowPurchaseFormEvent : GoogleAnalyticsEvent
    {
        public RemoveBrandingPackShowPurchaseFormEvent(Guid wizardSessionId)
            : base("Remove Branding", "Show purchase form", wizardSessionId.ToString())
        {
        }
    }
}
