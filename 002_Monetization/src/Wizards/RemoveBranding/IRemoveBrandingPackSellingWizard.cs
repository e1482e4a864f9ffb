using System;

namespace Monetization.Wizards.RemoveBranding
{
    public interface IRemoveBrandingPackSellingWizard
    {
        /// <summary>
        /// Carries where the offer was opened from.
        /// </summary>
        event Action<RemoveBrandingPackPurchaseFormSource> Completed;

        void Start();
    }
}
