/*
 * Google event for the Remove Branding wizard shown from output properties; the label is the
 * session Guid string.
 */
using System;

namespace Analytics.Events.FVC
{
    public class RemoveBrandingPackShowWizardFromOutputProperties : GoogleAnalyticsEvent
    {
        public RemoveBrandingPackShowWizardFromOutputProperties(Guid wizardSessionId)
            : base("Remove Branding", "Show wizard from output properties", wizardSessionId.ToString())
        {
        }
    }
}
