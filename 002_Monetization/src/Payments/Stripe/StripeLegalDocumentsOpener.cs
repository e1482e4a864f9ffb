using System.Diagnostics;

namespace Monetization.Payments.Stripe
{
    /// <summary>
    /// Opens the legal documents of the card checkout in the default browser.
    /// </summary>
    public class StripeLegalDocumentsOpener
    {
        private readonly string _termsOfUseUrl;

        public StripeLegalDocumentsOpener(string termsOfUseUrl)
        {
            _termsOfUseUrl = termsOfUseUrl;
        }

        public void OpenTermsOfUse()
        {
            Process.Start(_termsOfUseUrl);
        }
    }
}
