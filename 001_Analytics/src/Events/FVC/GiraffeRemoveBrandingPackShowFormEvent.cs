/*
 * Google event "Giraffe Remove Branding" / "Show form", labelled with the wizard session Guid as
 * text.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GiraffeRemoveBrandingPackShowFormEvent : GoogleAnalyticsEvent
    {
        public GiraffeRemoveBrandingPackShowFormEvent(Guid wizardSessionId)
            : base("Giraffe Remove Branding", "Show form", wizardSessionId.ToString())
        {
        }
    }
}
