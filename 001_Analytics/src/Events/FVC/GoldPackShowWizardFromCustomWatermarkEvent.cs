/*
 * Google event under "Gold Pack" with the wizard session Guid, formatted by ToString, as its
 * label.
 */
using System;

namespace Analytics.Events.FVC
{
    public class GoldPackShowWizardFromCustomWatermarkEvent : GoogleAnalyticsEvent
    {
        public GoldPackShowWizardFromCustomWatermarkEvent(Guid wizardSessionId)
            : base("Gold Pack", "Show wizard from custom watermark", wizardSessionId.ToString())
        {
        }
    }
}
