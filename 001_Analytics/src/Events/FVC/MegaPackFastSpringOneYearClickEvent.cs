/*
 * Google event under "Mega Pack" for a FastSpring one-year click, labelled with the wizard session
 * Guid.
 */
using System;

namespace Analytics.Events.FVC
{
    public class MegaPackFastSpringOneYearClickEvent : GoogleAnalyticsEvent
    {
        public MegaPackFastSpringOneYearClickEvent(Guid wizardSessionId)
            : base("Mega Pack", "FastSpring OneYear click", wizardSessionId.ToString())
        {
        }
    }
}
