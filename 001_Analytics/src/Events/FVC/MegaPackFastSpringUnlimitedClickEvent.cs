/*
 * Google event for a FastSpring unlimited click on the Mega Pack, with the session Guid string as
 * label.
 */
using System;

namespace Analytics.Events.FVC
{
    public class MegaPackFastSpringUnlimitedClickEvent : GoogleAnalyticsEvent
    {
        public MegaPackFastSpringUnlimitedClickEvent(Guid wizardSessionId)
            : base("Mega Pack", "FastSpring Unlimited click", wizardSessionId.ToString())
        {
        }
    }
}
