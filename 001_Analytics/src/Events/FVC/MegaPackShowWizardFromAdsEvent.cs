/*
 * Google event for the Mega Pack wizard shown from ads, labelled by its session Guid.
 */
using System;

namespace Analytics.Events.FVC
{
    public class MegaPackShowWizardFromAdsEvent : GoogleAnalyticsEvent
    {
        public MegaPackShowWizardFromAdsEvent(Guid wizardSessionId)
            : base("Mega Pack", "Show wizard from ads", wizardSessionId.ToString())
        {
        }
    }
}
