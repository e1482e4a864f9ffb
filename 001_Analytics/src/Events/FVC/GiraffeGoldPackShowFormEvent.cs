/*
 * Google event whose label is the wizard session Guid in its default hyphenated text form.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GiraffeGoldPackShowFormEvent : GoogleAnalyticsEvent
    {
        public GiraffeGoldPackShowFormEvent(Guid wizardSessionId)
            : base("Giraffe Gold Pack", "Show form", wizardSessionId.ToString())
        {
        }
    }
}
