namespace Monetization.Services
{
    /// <summary>
    /// The host's referral programme, where a free key can be earned.
    /// </summary>
    public interface IReferralSystemService
    {
        void NavigateToReferralPage();
    }
}
