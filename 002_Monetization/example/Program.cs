/*
 * Drives the Super Speed selling wizard from the console. One ConsoleHost object implements every
 * host interface the factory takes, answering with constants and printing a tagged line for each
 * call it receives. Main plays the user: it starts the wizard, reads view models off the window
 * the navigator last showed, casts them to their concrete types and invokes their commands in the
 * order a user would act. The script depends on that order, since each view model is read only
 * after the command that comes before it.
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
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.DesignProviders;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.ViewModels;
using Monetization.Wizards.SuperSpeed;

namespace MonetizationExample
{
    /// <summary>
    /// Runs the Super Speed flow with console host parts: the offer, PayPal, key entry (the licence
    /// check refuses every key), the discount offer and completion.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var host = new ConsoleHost();
            // The card checkout is not used in this run, so no checkout factory is handed in.
            var factory = new SuperSpeedPackSellingWizardFactory(host, host, host, host, host, host, host, host, host, host, host,
                host, host, host, host, host, host, host, host, host, host, null, host, host);
            var wizard = factory.CreateInstance();
            // Subscribing before Start means a completion raised during Start still reaches the
            // handler.
            wizard.Completed += () => Console.WriteLine("Flow completed.");

            // host.Window is set only when Show or ShowDialog receives a PackStateViewModel, so it
            // is read after Start.
            wizard.Start();
            // Read once; later PackStateViewModel shows replace host.Window but not this local.
            var window = host.Window;
            // The cast throws InvalidCastException if the window holds a view model of another
            // type.
            var offer = (OfferViewModel)window.OfferViewModel;
            Console.WriteLine("Offers: " + string.Join(", ", offer.Offers.Select(o => o.Type + " " + o.Price)));
            Console.WriteLine("User chooses PayPal for " + offer.SelectedOffer.Type + ".");
            offer.PayPalCommand.Execute(null);

            var enterKey = (EnterKeyViewModel)window.EnterKeyViewModel;
            Console.WriteLine("User types a key.");
            enterKey.Key = "ABCD-1234";
            // Text and CanExecute are read after the assignment, so they show what the view model
            // made of the check ConsoleHost refuses.
            Console.WriteLine("Key entry says: " + enterKey.Text + " (accept enabled: " + enterKey.AcceptCommand.CanExecute(null) + ")");

            Console.WriteLine("User closes the window.");
            window.CloseCommand.Execute(null);
            var discount = (DiscountOfferViewModel)window.DiscountOfferViewModel;
            Console.WriteLine("Discount offer shown: " + discount.IsVisible + ", " + discount.HeaderText + " " + discount.DiscountText + " " + discount.PriceText);

            Console.WriteLine("User closes the discount offer.");
            window.CloseCommand.Execute(null);
        }
    }

    /// <summary>
    /// Most members print a tagged line or return a constant, and Window is its only mutable state.
    /// </summary>
    internal class ConsoleHost : IPack, ILicense, INavigator, ISubscriptionPricesProvider, IDiscountPriceProvider, IOfferCurrencyProvider,
        IKeyValidationTextProvider, IAlreadyHaveKeyTextProvidersFactory, ILicenseChecker, INotifyDialogShower, IExecutor,
        IKeyActivationStatisticsSender, IAnalytics, IPaymentSystem, ICompatibilityChecker, IReactivateKeyService, IBusinessFeature,
        IPackOffersFactory, IOfferDesignProvider, IOfferAnalyticsSender, IDiscountOfferAnalyticsSender, IWebPaymentAnalyticsSender,
        IPaymentParametersBuilder
    {
        /// <summary>
        /// Keeps its previous value when a view model of another type is shown, so other view
        /// models never replace it.
        /// </summary>
        public PackStateViewModel Window { get; private set; }

        /// <summary>
        /// Reports the pack as not installed and holding no key.
        /// </summary>
        public bool IsInstalled => false;
        /// <summary>
        /// Returns this, so licence queries land on the same object.
        /// </summary>
        public ILicense GetLicense() => this;
        public string Key => null;
        /// <summary>
        /// The key argument is only printed around, never stored, so Key stays null after
        /// activation.
        /// </summary>
        public void Activate(string key) => Console.WriteLine("  [pack] activated");

        public void Show(object viewModel)
        {
            Window = viewModel as PackStateViewModel ?? Window;
            Console.WriteLine("  [navigator] show " + viewModel.GetType().Name);
        }

        /// <summary>
        /// Routes to Show, so a PackStateViewModel shown modally also becomes Window.
        /// </summary>
        public void ShowDialog(object viewModel) => Show(viewModel);
        /// <summary>
        /// Only prints; Window is not cleared, so host.Window still points at a closed view model.
        /// </summary>
        public void CloseByInstance(object viewModel) => Console.WriteLine("  [navigator] close " + viewModel.GetType().Name);

        /// <summary>
        /// Constant answers for every request: a discount of 40, a price of 17.99 and USD, whatever
        /// offer is asked about.
        /// </summary>
        public int GetDiscount() => 40;
        public double GetDiscountPrice() => 17.99;
        public Currency GetCurrency() => Currency.USD;

        public string EnterKeyOrEmailText => "Enter your key or e-mail";
        public string KeyInstructionsText => "Type the key you received by e-mail.";
        public string KeyHasExpiredText => "This key has expired.";
        public string IllegalKeyText => "This key is not valid.";
        public string HasAlreadyBeenActivatedText => "This key is already in use on another computer.";
        public string ThankYouText => "Thank you!";
        public string UnsuccessfulCaseHandlingInstructionsText => "The key is not accepted. Check it and try again.";
        /// <summary>
        /// The type is ignored, so every text provider kind shares the strings above.
        /// </summary>
        public IKeyValidationTextProvider Create(AlreadyHaveKeyTextProviderType type) => this;

        /// <summary>
        /// The key is echoed into the result; speedUpOnlyPack is ignored.
        /// </summary>
        public KeyValidationResult CheckKey(string key, bool speedUpOnlyPack = false)
        {
            Console.WriteLine("  [licence] checking " + key + ": refused");
            return new KeyValidationResult(false, false, key, false, false, false);
        }

        public void ShowNotifyDialog(string message) => Console.WriteLine("  [dialog] " + message);
        /// <summary>
        /// Runs the action at once on the calling thread, so work the wizard passes here finishes
        /// before Execute returns.
        /// </summary>
        public void Execute(Action action) => action();
        public void SendKeyActivation(string key) => Console.WriteLine("  [statistics] key activated");

        public void HandleEvent(IEvent @event)
        {
            var e = @event as GoogleAnalyticsEvent;
            // A null label concatenates as empty, so ShowInsertKeyWindowEvent prints "Insert key
            // window / Show / ".
            Console.WriteLine("  [analytics] " + @event.GetType().Name + (e == null ? "" : ": " + e.Category + " / " + e.Action + " / " + e.Label));
        }

        /// <summary>
        /// Only prints the offer type, price and currency; no checkout runs.
        /// </summary>
        public void Pay(IPaymentInfo paymentInfo) => Console.WriteLine("  [payment] checkout opened for " + paymentInfo.Offer.Type + " at " + paymentInfo.Offer.Price + " " + paymentInfo.Offer.Currency);
        /// <summary>
        /// IsCompatible always answers false, and TryReactivateKey refuses every key.
        /// </summary>
        public bool IsCompatible() => false;
        /// <summary>
        /// Empty body, so validation results handed here are dropped.
        /// </summary>
        public void HandleKeyValidationResult(KeyValidationResult keyValidationResult) { }
        public bool TryReactivateKey(string key) => false;
        public bool IsApplicable() => true;

        /// <summary>
        /// The prices provider is ignored; each call builds a new array of the same three USD
        /// offers.
        /// </summary>
        public IEnumerable<IOffer> GetSuperSpeedPackOffers(ISubscriptionPricesProvider subscriptionPricesProvider) => new IOffer[]
        {
            new Offer(4.99, Products.SuperSpeed, PackType.SuperSpeed, OfferType.SpeedUpByWeek, Currency.USD),
            new Offer(19.99, Products.SuperSpeed, PackType.SuperSpeed, OfferType.Year, Currency.USD),
            new Offer(29.99, Products.SuperSpeed, PackType.SuperSpeed, OfferType.LifeTime, Currency.USD)
        };

        /// <summary>
        /// Mega Pack offers reuse the Super Speed list, so this request yields the same three
        /// items.
        /// </summary>
        public IEnumerable<IOffer> GetMegaPackOffers(ISubscriptionPricesProvider subscriptionPricesProvider) => GetSuperSpeedPackOffers(subscriptionPricesProvider);
        /// <summary>
        /// The product argument is ignored as well and the Super Speed list comes back.
        /// </summary>
        public IEnumerable<IOffer> GetMegaPackWeekOrTrialExperimentOffers(ISubscriptionPricesProvider subscriptionPricesProvider, Products product) => GetSuperSpeedPackOffers(subscriptionPricesProvider);
        public OfferDesign GetOfferDesign() => OfferDesign.Default;
        /// <summary>
        /// The source argument is ignored by this and the next three analytics methods; each prints
        /// one line.
        /// </summary>
        public void SendShowOfferEvent(string packName, string source = null) => Console.WriteLine("  [offer analytics] shown " + packName);
        public void SendPaySelectedEvent(IOffer offer, string paymentSystem, string source = null) => Console.WriteLine("  [offer analytics] " + paymentSystem + " chosen");
        public void SendShowDiscountOfferEvent(string packName, string source = null) => Console.WriteLine("  [offer analytics] discount shown " + packName);
        public void SendPaySelectedDiscountEvent(IOffer offer, string paymentSystem, string source = null) => Console.WriteLine("  [offer analytics] discount " + paymentSystem + " chosen");
        public void Send(Guid paymentSessionId) => Console.WriteLine("  [web payment] session " + paymentSessionId);
        /// <summary>
        /// Additional parameters are discarded: Set and Remove do nothing and the existence check
        /// always answers false, so a set followed by a check still gives false.
        /// </summary>
        public void SetAdditionalParameter(string name, string value) { }
        public void RemoveAdditionalParameter(string name) { }
        public bool IsExistsAdditionalParameter(string name) => false;
    }
}
