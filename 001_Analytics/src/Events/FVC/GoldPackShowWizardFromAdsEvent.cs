/*
 * Google event for the Gold Pack wizard shown from ads, labelled with the session Guid text.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GoldPackShowWizardFromAdsEvent : GoogleAnalyticsEvent
    {
        public GoldPackShowWizardFromAdsEvent(Guid wizardSessionId)
            : base("Gold Pack", "Show wizard from ads", wizardSessionId.ToString())
        {
        }
    }
}
