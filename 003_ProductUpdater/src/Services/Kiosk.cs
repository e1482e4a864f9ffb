/*
 * Starts a web purchase: a fresh payment session id is reported first, then a checkout address is
 * built from the environment's store, the product, the currency code, the Geo-IP country and that
 * same id, and handed to Process.Start to open.
 */
using System;
using System.Diagnostics;
using Common.Tools;
using Monetization.Payments;
using Monetization.Services.AnalyticsSenders;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Opens the web store's checkout for a product in the browser, after reporting the payment session.
    /// </summary>
    public class Kiosk
    {
        private readonly IWebPaymentAnalyticsSender _sender;
        private readonly IEnvironmentProvider _environment;
        private readonly GeoIpDataGetter _geoIp;

        public Kiosk(IWebPaymentAnalyticsSender sender, IEnvironmentProvider environment, GeoIpDataGetter geoIp)
        {
            _sender = sender;
            _environment = environment;
            _geoIp = geoIp;
        }

        public void Buy(string product, Currency currency)
        {
            // A new id for each purchase ties the analytics record to this one checkout.
            Guid paymentSessionId = Guid.NewGuid();
            _sender.Send(paymentSessionId);

            string store = _environment.GetEnvironment() == ApplicationEnvironment.Staging
                ? "https://staging-store.vendor.example"
                : "https://store.vendor.example";
            // The D format writes the id as hyphenated hex digits without braces.
            Process.Start(string.Format("{0}/checkout/{1}?currency={2}&country={3}&session={4:D}",
                store, product, currency.ToCurrencyCode(), _geoIp.CurrentCountry, paymentSessionId));
        }
    }
}
