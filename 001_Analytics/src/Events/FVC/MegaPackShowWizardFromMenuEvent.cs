/*
 * Google event "Mega Pack" / "Show wizard from menu" with the wizard session Guid as label.
 */
using System;

namespace Analytics.Events.FVC
{
    public class MegaPackShowWizardFromMenuEvent : GoogleAnalyticsEvent
    {
        public MegaPackShowWizardFromMenuEvent(Guid wizardSessionId)
            : base("Mega Pack", "Show wizard from menu", wizardSessionId.ToString())
        {
        }
    }
}
