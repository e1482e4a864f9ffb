/*
 * Google event whose action reads "Show wizard from DVD menu"; the label is the session Guid text.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GoldPackShowWizardFromDvdEvent : GoogleAnalyticsEvent
    {
        public GoldPackShowWizardFromDvdEvent(Guid wizardSessionId)
            : base("Gold Pack", "Show wizard from DVD menu", wizardSessionId.ToString())
        {
        }
    }
}
