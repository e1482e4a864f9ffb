/*
 * Google event "Mega Pack" / "Show wizard", labelled with the wizard session Guid in text form.
 */
using System;

namespace Analytics.Events.FVC
{
    public class MegaPackShowWizardEvent : GoogleAnalyticsEvent
    {
        public MegaPackShowWizardEvent(Guid wizardSessionId)
            : base("Mega Pack", "Show wizard", wizardSessionId.ToString())
        {
        }
    }
}
