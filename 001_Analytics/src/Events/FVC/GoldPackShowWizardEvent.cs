/*
 * Google event "Gold Pack" / "Show wizard", labelled with the wizard session Guid as a string.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GoldPackShowWizardEvent : GoogleAnalyticsEvent
    {
        public GoldPackShowWizardEvent(Guid wizardSessionId)
            : base("Gold Pack", "Show wizard", wizardSessionId.ToString())
        {
        }
    }
}
