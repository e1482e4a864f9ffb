/*
 * Gives the selling-flow tests one host object that implements every service the wizards take, so
 * the same instance fills almost every constructor slot. Most calls append a short line to Log,
 * and the tests compare that list to check which services ran and in what order. Shown view models
 * go to Shown, analytics events to Events and payment parameters to Parameters. Public flags and
 * the Offers array steer the answers. PaySystem writes each payment to the same Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Analytics.Events;
using Common.DravotoDialogs;
using Common.Features;
using Common.Models;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using Monetization.Model;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.DesignProviders;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.ViewModels;

namespace Monetization.Tests
{
    /// <summary>
    /// The host parts of the selling flows. Calls are written to Log; the licence check refuses
    /// every key.
    /// </summary>
    public class FlowHost : INavigator, INotifyDialogShower, IExecutor, ICompatibilityChecker, IReactivateKeyService,
        IBusinessFeature, IPackOffersFactory, ISubscriptionPricesProvider, IDiscountPriceProvider, IOfferDesignProvider,
        IReferralSystemService, IKeyActivationStatisticsSender, IOfferAnalyticsSender, IDiscountOfferAnalyticsSender,
        IAlreadyHaveKeyTextProvidersFactory, IAnalytics, IOfferCurrencyProvider, IPaymentParametersBuilder,
        IWebPaymentAnalyticsSender, ILicenseChecker, IPack, ILicense, IStripeShoppingCartViewModelFactory
    {
        public readonly List<string> Log = new List<string>();
        public readonly List<IEvent> Events = new List<IEvent>();
        public readonly List<object> Shown = new List<object>();
        public readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();
        /// <summary>
        /// All three systems share Log, so their payments appear among the host's own entries in
        /// call order.
        /// </summary>
        public readonly PaySystem PayPal, FastSpring, InApp;
        public bool Compatible, DiscountApplies, BlackListed;
        public bool IsInstalled { get; set; }
        /// <summary>
        /// Runs when a dialog is shown, letting a test act on it, for example by typing a key,
        /// before ShowDialog returns.
        /// </summary>
        public Action<object> OnShowDialog = vm => { };
        public IStripeShoppingCartViewModel Cart;
        public FakeStripePayments PaidStripe;

        public FlowHost()
        {
            PayPal = new PaySystem("paypal", Log);
            FastSpring = new PaySystem("fastspring", Log);
            InApp = new PaySystem("inapp", Log);
        }

        public static IOffer O(OfferType type, double price = 10, PackType pack = PackType.SuperSpeed) =>
            new Offer(price, Products.SuperSpeed, pack, type, Currency.USD, null, 20);

        /// <summary>
        /// The default offers are SpeedUpByWeek, Year and LifeTime at 10 USD each; a test may
        /// replace the array before building a wizard.
        /// </summary>
        public IOffer[] Offers = { O(OfferType.SpeedUpByWeek), O(OfferType.Year), O(OfferType.LifeTime) };

        /// <summary>
        /// Takes the first shown PackStateViewModel and returns the first of its offer, discount or
        /// key panels that is a T; First throws when there is no such window or panel.
        /// </summary>
        public T Panel<T>() => Shown.OfType<PackStateViewModel>().Select(c => new object[] { c.OfferViewModel, c.DiscountOfferViewModel, c.EnterKeyViewModel }.OfType<T>().First()).First();

        public void CloseByInstance(object viewModel) => Log.Add("close " + viewModel.GetType().Name);
        public void Show(object viewModel) { Shown.Add(viewModel); Log.Add("show " + viewModel.GetType().Name); }
        /// <summary>
        /// Dialogs are added to Shown but not logged; only OnShowDialog sees them.
        /// </summary>
        public void ShowDialog(object viewModel) { Shown.Add(viewModel); OnShowDialog(viewModel); }
        public void ShowNotifyDialog(string message) => Log.Add("dialog");
        /// <summary>
        /// Runs the action at once on the calling thread, so executor work finishes before Execute
        /// returns.
        /// </summary>
        public void Execute(Action action) => action();
        public bool IsCompatible() => Compatible;
        public void HandleKeyValidationResult(KeyValidationResult keyValidationResult) => Log.Add("reactivate sees " + keyValidationResult.Key);
        public bool TryReactivateKey(string key) => false;
        public bool IsApplicable() => DiscountApplies;
        public IEnumerable<IOffer> GetSuperSpeedPackOffers(ISubscriptionPricesProvider p) => Offers;
        public IEnumerable<IOffer> GetMegaPackOffers(ISubscriptionPricesProvider p) => Offers;
        /// <summary>
        /// This is the only logged offer query, and it includes the product, so tests can tell when
        /// experiment offers were requested.
        /// </summary>
        public IEnumerable<IOffer> GetMegaPackWeekOrTrialExperimentOffers(ISubscriptionPricesProvider p, Products product) { Log.Add("experiment " + product); return Offers; }
        public int GetDiscount() => 50;
        public double GetDiscountPrice() => 5;
        public OfferDesign GetOfferDesign() => OfferDesign.Default;
        public void NavigateToReferralPage() => Log.Add("referral");
        public void SendKeyActivation(string key) => Log.Add("activation " + key);
        public void SendShowOfferEvent(string packName, string source = null) => Log.Add("offer " + packName);
        public void SendPaySelectedEvent(IOffer offer, string paymentSystem, string source = null) => Log.Add("selected " + paymentSystem);
        public void SendShowDiscountOfferEvent(string packName, string source = null) => Log.Add("discount " + packName);
        public void SendPaySelectedDiscountEvent(IOffer offer, string paymentSystem, string source = null) => Log.Add("discount selected " + paymentSystem);
        public IKeyValidationTextProvider Create(AlreadyHaveKeyTextProviderType type) => new Texts();
        public void HandleEvent(IEvent @event) => Events.Add(@event);
        public Currency GetCurrency() => Currency.EUR;
        /// <summary>
        /// Setting a name again overwrites it, and removing an absent name does nothing.
        /// </summary>
        public void SetAdditionalParameter(string name, string value) => Parameters[name] = value;
        public void RemoveAdditionalParameter(string name) => Parameters.Remove(name);
        public bool IsExistsAdditionalParameter(string name) => Parameters.ContainsKey(name);
        public void Send(Guid paymentSessionId) => Log.Add("web payment");

        public KeyValidationResult CheckKey(string key, bool speedUpOnlyPack = false)
        {
            // Logs the key, the pack flag and whether the key field was disabled during the check.
            // Because windows are concatenated after dialogs, the panel read is the key panel of
            // the last shown window if there is one, else the last key dialog; Last throws if
            // neither exists.
            Log.Add("check " + key + " " + speedUpOnlyPack + " disabled=" + Shown.OfType<IEnterKeyViewModel>().Concat(Shown.OfType<PackStateViewModel>().Select(c => c.EnterKeyViewModel)).Last().IsEnterKeyFieldDisabled);
            // The blacklisted flag is taken from BlackListed, which lets a test put the key panel
            // into its blacklisted state.
            return new KeyValidationResult(false, false, key, BlackListed, false, false);
        }

        /// <summary>
        /// The host is its own licence, so Key always returns INSTALLED-KEY.
        /// </summary>
        public ILicense GetLicense() => this;
        public string Key => "INSTALLED-KEY";
        public void Activate(string key) => Log.Add("activate " + key);

        public IStripeShoppingCartViewModel CreateViewModel(IPaymentInfo paymentInfo, IPaymentInfo unlimitedPaymentInfo = null)
        {
            // With no unlimited offer, the null-conditional yields null, which concatenates as
            // empty, so the line ends in a space, as in 'cart LifeTime '.
            Log.Add("cart " + paymentInfo.Offer.Type + " " + unlimitedPaymentInfo?.Offer.Type);
            // With PaidStripe set, the cart is built around that fake, so card payments end with
            // its preset result; otherwise the factory builds one around a new StripePayments.
            if (PaidStripe != null)
                return Cart = new StripeShoppingCartViewModel(this, null, PaidStripe, new Texts().GetTextProvider(paymentInfo.Offer), null, paymentInfo, null,
                    GeoIpDataGetter.Instance, this, new FakeHost());
            return Cart = new StripeShoppingCartViewModelFactory(this, new Texts(), new Payments.Stripe.StripePayments(), new Payments.Stripe.StripeLegalDocumentsOpener("about:blank"), this, new FakeHost())
                .CreateViewModel(paymentInfo, unlimitedPaymentInfo);
        }
    }

    public class PaySystem : IPaymentSystem
    {
        private readonly string _name;
        private readonly List<string> _log;
        public PaySystem(string name, List<string> log) { _name = name; _log = log; }
        /// <summary>
        /// A Year offer at 10 through the paypal system logs 'paypal pays Year 10'.
        /// </summary>
        public void Pay(IPaymentInfo paymentInfo) => _log.Add(_name + " pays " + paymentInfo.Offer.Type + " " + paymentInfo.Offer.Price);
    }
}
