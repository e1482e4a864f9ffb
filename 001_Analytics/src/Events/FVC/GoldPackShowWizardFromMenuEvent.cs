/*
 * Google event "Gold Pack" / "Show wizard from menu", labelled by the wizard session Guid.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GoldPackShowWizardFromMenuEvent : GoogleAnalyticsEvent
    {
        public GoldPackShowWizardFromMenuEvent(Guid wizardSessionId)
            : base("Gold Pack", "Show wizard from menu", wizardSessionId.ToString())
        {
        }
    }
}
