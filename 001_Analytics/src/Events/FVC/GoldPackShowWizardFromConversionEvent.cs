/*
 * Google event with action "Show wizard from conversion", whose label is the wizard session Guid
 * converted with ToString.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GoldPackShowWizardFromConversionEvent : GoogleAnalyticsEvent
    {
        public GoldPackShowWizardFromConversionEvent(Guid wizardSessionId)
            : base("Gold Pack", "Show wizard from conversion", wizardSessionId.ToString())
        {
        }
    }
}
