/*
 * Backs the tray's Mega Pack offer: it decides from a registry flag whether to show it, supplies
 * the prices, and on Buy opens the web checkout with the coupon and a new payment session. Every
 * action it reports goes to analytics as a NotificationEvent with one fixed category and the
 * application's type as label.
 */
using System;
using System.Diagnostics;
using Analytics;
using Analytics.Events.ProductUpdater;
using ProductUpdater.Services;
using ProductUpdater.Tools;

namespace ProductUpdater.Model
{
    /// <summary>
    /// The Mega Pack offered in the tray to converter users who have not activated it, bought
    /// through the web store with the coupon.
    /// </summary>
    public class TrayMegaPackOfferModel
    {
        /// <summary>
        /// The category of every event this class sends.
        /// </summary>
        private const string Category = "TrayOffer";
        private readonly DravotoApplication _application;
        private readonly RegistryHelper _registryHelper;
        private readonly WebPaymentAnalyticsSender _paymentAnalyticsSender;
        private readonly MegaPackTwoPricesProvider _pricesProvider;
        private readonly IAnalytics _analytics;
        private readonly string _coupon;

        public TrayMegaPackOfferModel(
            DravotoApplication application,
            RegistryHelper registryHelper,
            WebPaymentAnalyticsSender paymentAnalyticsSender,
            MegaPackTwoPricesProvider pricesProvider,
            IAnalytics analytics,
            string coupon)
        {
            _application = application;
            _registryHelper = registryHelper;
            _paymentAnalyticsSender = paymentAnalyticsSender;
            _pricesProvider = pricesProvider;
            _analytics = analytics;
            _coupon = coupon;
        }

        /// <summary>
        /// Evaluated on each access; nothing is cached here.
        /// </summary>
        public bool IsOffered => !_registryHelper.IsFlagSet("MegaPackActivated");

        public TwoPrices GetPrices()
        {
            return _pricesProvider.GetPrices();
        }

        public void Buy()
        {
            // One new session id per Buy: the analytics sender gets it before the browser opens,
            // and the checkout URL carries the same id in hyphenated D form.
            Guid paymentSessionId = Guid.NewGuid();
            _paymentAnalyticsSender.Send(paymentSessionId);
            Process.Start(string.Format("https://store.vendor.example/checkout/MegaPack?coupon={0}&session={1:D}", _coupon, paymentSessionId));
            // Sent only after Process.Start returns; if opening the URL throws, no Click event is
            // sent.
            SendEvent("Click");
        }

        public void SendEvent(string action)
        {
            // The label is the enum name, e.g. DravotoVideoConverter.
            _analytics.HandleEvent(new NotificationEvent(Category, action, _application.AppType.ToString()));
        }
    }
}
