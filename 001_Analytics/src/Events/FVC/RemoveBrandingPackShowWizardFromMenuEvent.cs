/*
 * Google event for the Remove Branding wizard shown from the menu, labelled with the session Guid
 * text.
 */
using System;

namespace Analytics.Events.FVC
{
    public class RemoveBrandingPackShowWizardFromMenuEvent : GoogleAnalyticsEvent
    {
        public RemoveBrandingPackShowWizardFromMenuEvent(Guid wizardSessionId)
            : base("Remove Branding", "Show wizard from menu", wizardSessionId.ToString())
        {
        }
    }
}
