/*
 * Drives complete selling wizards against one FlowHost and checks what they show, pay, log and
 * report. Each test builds a wizard with the host in almost every dependency slot and starts it.
 * It then acts as the user by executing commands on panels found in the shown window or cart, and
 * compares the host's Log, Events and Parameters and the wizard's State. Split-test groups are
 * global, so the constructor and Dispose both clear them. Tests that add a product to the saved
 * Offers setting remove it in a finally block.
 */
using System;
using System.Linq;
using Analytics.Events.FVC;
using Monetization.Packs;
using Monetization.Packs.GoldPackWithStripe;
using Monetization.Packs.RemoveBranding;
using Monetization.Packs.SuperSpeed;
using Monetization.Payments;
using Monetization.Payments.Stripe;
using Monetization.Services;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Monetization.ViewModels;
using Monetization.Wizards;
using Monetization.Wizards.GoldPackWithStripe;
using Monetization.Wizards.RemoveBranding;
using Monetization.Wizards.SuperSpeed;
using SplitTesting;
using SplitTesting.Tests;
using Xunit;

namespace Monetization.Tests
{
    public class SellingFlowTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test starts with a
        /// fresh host and empty logs.
        /// </summary>
        private readonly FlowHost _h = new FlowHost();

        /// <summary>
        /// Clearing in both places keeps groups added by one test from reaching another, even when
        /// an assertion fails.
        /// </summary>
        public SellingFlowTests() { SplitTests.Clear(); }

        public void Dispose() { SplitTests.Clear(); }

        /// <summary>
        /// The host fills every slot except the texts and the three PaySystem instances.
        /// </summary>
        private SuperSpeedPackSellingWizardFactory SuperSpeed() => new SuperSpeedPackSellingWizardFactory(_h, _h, _h, _h, new Texts(), _h, _h, _h, _h, _h, _h,
            _h.PayPal, _h.FastSpring, _h.InApp, _h, _h, _h, _h, _h, _h, _h, _h, _h, _h);

        private MegaPackSellingWizardFactory Mega() => new MegaPackSellingWizardFactory(_h, _h, _h, new Texts(), _h, _h, _h, _h, _h,
            _h.PayPal, _h.FastSpring, _h.InApp, _h, _h, _h, _h, _h, _h);

        private PackSaleUiService Ui(bool isReferralSystemEnabled = false)
        {
            var forms = new SuperSpeedPackFormsTextProvider();
            // The discount offer is priced 5, which is why the remove-branding test expects
            // 'paypal pays Discount 5'.
            var discount = new DiscountOfferViewModelFactory(FlowHost.O(OfferType.Discount, 5), new GiraffeOfferTextProvider("sale", 50, 5, "$"), forms);
            return new PackSaleUiService(new PackViewModelsFactory(new Texts(), forms, new SuperSpeedPackFeaturesTextProvider(), _h, discount, _h.Offers,
                isReferralSystemEnabled: isReferralSystemEnabled), _h, _h);
        }

        /// <summary>
        /// Single throws unless exactly one PackStateViewModel has been shown.
        /// </summary>
        private PackStateViewModel Window => _h.Shown.OfType<PackStateViewModel>().Single();

        /// <summary>
        /// Closes through the window's own command, as the close button would.
        /// </summary>
        private void Close() => Window.CloseCommand.Execute(null);

        [Fact]
        public void SuperSpeed_PayPalThenKeyEntryThenDiscountThenCompleted()
        {
            _h.DiscountApplies = true;
            var wizard = SuperSpeed().CreateInstance();
            var completed = 0;
            wizard.Completed += () => completed++;
            wizard.Start();
            Assert.True(_h.Panel<OfferViewModel>().IsVisible);

            _h.Panel<OfferViewModel>().PayPalCommand.Execute(null);
            var key = _h.Panel<EnterKeyViewModel>();
            key.Key = "ABC";

            // The log shows the offer event and the window, then the default Year offer paid at 10
            // and its analytics. Next the typed key is checked with the pack flag True while the
            // field is disabled, and the invalid result goes to the reactivation service.
            Assert.Equal(new[] { "offer SuperSpeed", "show PackStateViewModel", "paypal pays Year 10", "selected paypal", "check ABC True disabled=True", "reactivate sees ABC" }, _h.Log);
            Assert.True(key.IsVisible);
            Assert.False(key.AcceptCommand.CanExecute(null));
            // Because the discount applies, closing key entry shows the discount panel; only the
            // second close completes the wizard and returns it to Initial.
            Close();
            Assert.True(_h.Panel<DiscountOfferViewModel>().IsVisible);
            Assert.Equal("€5.00", _h.Panel<DiscountOfferViewModel>().PriceText);
            Assert.Equal(0, completed);
            Close();
            Assert.Equal(1, completed);
            Assert.Equal(SuperSpeedPackSellingState.Initial, ((SuperSpeedPackSellingWizard)wizard).State);
            Assert.Equal("close PackStateViewModel", _h.Log.Last());
        }

        [Fact]
        public void SuperSpeed_CardCheckoutEventsMoveTheFlow()
        {
            var wizard = (SuperSpeedPackSellingWizard)SuperSpeed().CreateInstance();
            wizard.Start();
            _h.Panel<OfferViewModel>().PayWithCardCommand.Execute(null);
            var cart = (StripeShoppingCartViewModel)_h.Cart;
            Assert.Contains("show StripeShoppingCartViewModel", _h.Log);

            // The click with empty card fields keeps the cart state. After the fields are filled,
            // the second click also stays there and the cart ends in Fail; both clicks are
            // reported as PayButtonClick for Super Speed.
            cart.PayWithStripeCommand.Execute(null);
            Assert.Equal(SuperSpeedPackSellingState.StripeShoppingCart, wizard.State);
            cart.CardNumber = cart.Month = cart.Year = cart.CVC = "1";
            cart.Email = "a@b";
            cart.PayWithStripeCommand.Execute(null);
            Assert.Equal(SuperSpeedPackSellingState.StripeShoppingCart, wizard.State);
            Assert.Equal(2, _h.Events.OfType<Analytics.Events.ShoppingCartEvents.PayButtonClick>().Count(e => e.Category == "Super Speed"));
            Assert.Equal(StripeShoppingCartState.Fail, cart.State);
            // Checking the PayPal option moves the wizard to OpenPayPalTab, and paying then closes
            // the cart and moves on to key entry.
            cart.PayPalPaymentOptionButtonChecked = true;
            Assert.Equal(SuperSpeedPackSellingState.OpenPayPalTab, wizard.State);

            cart.PayWithPayPalCommand.Execute(null);
            Assert.Contains("paypal pays Year 10", _h.Log);
            Assert.Contains("close StripeShoppingCartViewModel", _h.Log);
            Assert.Equal(SuperSpeedPackSellingState.EnterKey, wizard.State);
        }

        [Fact]
        public void SuperSpeed_DiscountCardOfBoughtProduct_NamesDiscountAndClosesToDiscountKeyEntry()
        {
            _h.DiscountApplies = true;
            var wizard = (SuperSpeedPackSellingWizard)SuperSpeed().CreateInstance();
            wizard.Start();
            Close();
            _h.Panel<DiscountOfferViewModel>().PayWithCardCommand.Execute(null);
            // The product is in the saved offers only around the pay click. With it present, the
            // click is reported under the Giraffe category and the wizard moves to discount key
            // entry.
            Properties.Settings.Default.Offers.Add(Products.SuperSpeed.ToString());
            try { ((StripeShoppingCartViewModel)_h.Cart).PayWithStripeCommand.Execute(null); }
            finally { Properties.Settings.Default.Offers.Remove(Products.SuperSpeed.ToString()); }

            Assert.Equal("Giraffe Super Speed", _h.Events.OfType<Analytics.Events.ShoppingCartEvents.PayButtonClick>().Single().Category);
            Assert.Equal(SuperSpeedPackSellingState.EnterKeyFromDiscount, wizard.State);
        }

        [Fact]
        public async System.Threading.Tasks.Task SuperSpeed_DiscountCardPaymentSucceeds_ReportsDiscountSuccessThenDiscountKeyEntry()
        {
            _h.DiscountApplies = true;
            // With PaidStripe set, the cart charges the fake, which reports success.
            _h.PaidStripe = new FakeStripePayments(StripeOperationStatus.Succeed);
            var wizard = (SuperSpeedPackSellingWizard)SuperSpeed().CreateInstance();
            wizard.Start();
            Close();
            _h.Panel<DiscountOfferViewModel>().PayWithCardCommand.Execute(null);
            var cart = (StripeShoppingCartViewModel)_h.Cart;
            cart.CardNumber = cart.Month = cart.Year = cart.CVC = "1";
            cart.Email = "a@b";
            try
            {
                cart.PayWithStripeCommand.Execute(null);
                // The payment finishes asynchronously, so the state is polled every 100 ms, at
                // most 100 times, about 10 seconds, before asserting.
                for (var i = 0; i < 100 && wizard.State != SuperSpeedPackSellingState.EnterKeyFromDiscount; i++) await System.Threading.Tasks.Task.Delay(100);
                Assert.Equal("Giraffe Super Speed", _h.Events.OfType<Analytics.Events.ShoppingCartEvents.SuccessfulPayment>().Single().Category);
                Assert.Equal(SuperSpeedPackSellingState.EnterKeyFromDiscount, wizard.State);
            }
            finally { Properties.Settings.Default.Offers.Remove(Products.SuperSpeed.ToString()); }
        }

        [Theory]
        [InlineData(true, "inapp")]
        [InlineData(false, "fastspring")]
        public void OneClick_SellsFirstOfferThenKeyEntryUntilClosed(bool compatible, string system)
        {
            _h.Compatible = compatible;
            // The key panel arrives through ShowDialog, so this hook types XYZ into it before the
            // wizard goes on.
            _h.OnShowDialog = vm => ((EnterKeyViewModel)vm).Key = "XYZ";
            var wizard = SuperSpeed().CreateOneClickToCheckoutInstance();
            var completed = 0;
            wizard.Completed += () => completed++;

            wizard.Start();

            // The first offer, SpeedUpByWeek, is charged through inapp when the host is compatible
            // and through fastspring otherwise. The selected event names fastspring in both cases,
            // and the wizard completes once.
            Assert.Equal(new[] { system + " pays SpeedUpByWeek 10", "selected fastspring", "check XYZ True disabled=True", "reactivate sees XYZ" }, _h.Log);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void MegaPack_CardOpensCheckoutThenKeyEntryAndCloseCompletes()
        {
            _h.Compatible = true;
            var wizard = Mega().CreateInstance(MegaPackPurchaseFormSource.FromMenu);
            var completed = 0;
            wizard.Completed += () => completed++;
            wizard.Start();
            // Starting from the menu records the source parameter as from_help_menu.
            Assert.Equal("from_help_menu", _h.Parameters["fvc_mega_pack_from"]);

            _h.Panel<OfferViewModel>().PayWithCardCommand.Execute(null);

            // With the host compatible, the card click pays through inapp and then shows key
            // entry.
            Assert.Contains("inapp pays Year 10", _h.Log);
            Assert.True(_h.Panel<EnterKeyViewModel>().IsVisible);
            Close();
            Assert.Equal(1, completed);
            Assert.Equal("close PackStateViewModel", _h.Log.Last());
        }

        [Theory]
        [InlineData("Trial", OfferType.OneWeek, "experiment MegaPackForWeekTrial", "fastspring pays OneWeek 20")]
        [InlineData("Trial", OfferType.Unlimited, "experiment MegaPackForWeekTrial", "fastspring pays Unlimited 10")]
        [InlineData("Week", OfferType.OneWeek, "experiment MegaPackInApp", "fastspring pays OneWeek 10")]
        [InlineData("Disabled", OfferType.OneWeek, null, "fastspring pays OneWeek 10")]
        public void MegaPack_MegapackForWeekPicksOffersAndTrialRepricesCardClick(string group, OfferType clicked, string offers, string paid)
        {
            // The group is found by GroupName; Single throws if the InlineData name matches none.
            SplitTests.Add<MegapackForWeekSplitTest>(new[] { MegapackForWeekSplitTest.Groups.Disabled, MegapackForWeekSplitTest.Groups.Week, MegapackForWeekSplitTest.Groups.Trial }.Single(g => g.GroupName == group));
            _h.Offers = new[] { FlowHost.O(OfferType.OneWeek), FlowHost.O(OfferType.Year), FlowHost.O(OfferType.Unlimited) };
            Mega().CreateInstance(MegaPackPurchaseFormSource.FromAds).Start();
            var offer = _h.Panel<OfferViewModel>();
            offer.SelectedOfferType = clicked;

            offer.PayWithCardCommand.Execute(null);

            // Trial requests experiment offers for MegaPackForWeekTrial and Week requests them for
            // MegaPackInApp. Disabled never requests them, so FirstOrDefault gives null. Only the
            // Trial group charges a OneWeek card click at 20; every other case pays the listed 10.
            Assert.Equal(offers, _h.Log.FirstOrDefault(l => l.StartsWith("experiment")));
            Assert.Contains(paid, _h.Log);
        }

        [Fact]
        public void GoldPack_PayPalThenReferralThenCloseCompletesAndDropsSource()
        {
            _h.BlackListed = true;
            // BlackListed makes every checked key come back blacklisted, and with the referral
            // system enabled, that shows the free-key link.
            var wizard = new GoldPackSellingWizard(_h, _h, new GoldPackStateMachine(_h), Ui(isReferralSystemEnabled: true), _h, _h, _h.PayPal, _h, _h, _h,
                GoldPackPurchaseFormSource.FromAds, _h, _h, _h, _h, _h);
            string sourceAtCompletion = null;
            // The source is read inside the handler to show it is still set when Completed is
            // raised and is gone afterwards.
            wizard.Completed += () => sourceAtCompletion = _h.Parameters["fvc_gold_pack_from"];
            wizard.Start();
            Assert.Equal("from_ads", _h.Parameters["fvc_gold_pack_from"]);

            _h.Panel<OfferViewModel>().PayPalCommand.Execute(null);
            var key = _h.Panel<EnterKeyViewModel>();
            key.Key = "BAD";
            Assert.True(key.GetFreeKeyVisibility);
            key.GetFreeKeyCommand.Execute(null);

            // The first two entries, from starting the wizard, are skipped. The free-key click
            // ends by opening the referral page, and its event carries the typed key as the label.
            Assert.Equal(new[] { "paypal pays Year 10", "selected paypal", "check BAD True disabled=True", "reactivate sees BAD", "referral" }, _h.Log.Skip(2));
            Assert.Equal("BAD", _h.Events.OfType<GetFreeKeyButtonPressedEvent>().Single().Label);
            Assert.Equal(GoldPackSellingState.EnterKeyTyping, wizard.State);
            Close();
            Assert.Equal("from_ads", sourceAtCompletion);
            Assert.Empty(_h.Parameters);
        }

        [Fact]
        public void RemoveBranding_DiscountThenCloseCompletesWithSource()
        {
            _h.DiscountApplies = true;
            var wizard = new RemoveBrandingPackSellingWizard(_h, _h, new RemoveBrandingPackStateMachine(_h), Ui(), _h, _h, _h.PayPal, _h, _h, _h,
                RemoveBrandingPackPurchaseFormSource.FromMenu, _h, _h, _h, _h);
            RemoveBrandingPackPurchaseFormSource? completedWith = null;
            // This wizard's Completed passes the purchase-form source, which is checked below.
            wizard.Completed += s => completedWith = s;
            wizard.Start();
            Close();

            _h.Panel<DiscountOfferViewModel>().PayPalCommand.Execute(null);

            Assert.Equal("from_help_menu", _h.Parameters["fvc_remove_branding_sales_pipeline"]);
            // The discount offer is charged at 5, and the wizard waits in key entry for the
            // discount.
            Assert.Contains("paypal pays Discount 5", _h.Log);
            Assert.Equal(RemoveBrandingPackSellingState.EnterKeyFromDiscount, wizard.State);
            Close();
            Assert.Equal(RemoveBrandingPackPurchaseFormSource.FromMenu, completedWith);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClosingTheOffer_ShowsDiscountWhenItApplies_ElseCompletes(bool applies)
        {
            _h.DiscountApplies = applies;
            var wizard = (SuperSpeedPackSellingWizard)SuperSpeed().CreateInstance();
            var completed = 0;
            wizard.Completed += () => completed++;
            wizard.Start();

            Close();

            Assert.Equal(applies, _h.Log.Contains("discount SuperSpeed"));
            Assert.Equal(applies ? SuperSpeedPackSellingState.DiscountOffer : SuperSpeedPackSellingState.Initial, wizard.State);
            Assert.Equal(applies ? 0 : 1, completed);
            // The window close is logged last only when the wizard completes; with the discount
            // applying, the wizard stays in DiscountOffer.
            Assert.Equal(!applies, _h.Log.Last() == "close PackStateViewModel");
        }

        [Fact]
        public void InstalledPack_ShowsItsKeyUnchecked_AndClosesWithoutCompleting()
        {
            // An installed pack starts in key entry showing the licence key without calling
            // CheckKey; closing it returns to Initial but raises no Completed.
            _h.IsInstalled = true;
            var wizard = (SuperSpeedPackSellingWizard)SuperSpeed().CreateInstance();
            var completed = 0;
            wizard.Completed += () => completed++;
            wizard.Start();

            Assert.Equal(SuperSpeedPackSellingState.EnterKeyInstalled, wizard.State);
            Assert.Equal("INSTALLED-KEY", _h.Panel<EnterKeyViewModel>().Key);
            Assert.DoesNotContain(_h.Log, l => l.StartsWith("check"));
            Close();
            Assert.Equal(SuperSpeedPackSellingState.Initial, wizard.State);
            Assert.Equal(0, completed);
        }

        [Theory]
        [InlineData(true, OfferType.SpeedUpByWeek, "paypal pays LifeTime 10", "UnlimitedFromWeek", "cart SpeedUpByWeek LifeTime")]
        [InlineData(true, OfferType.LifeTime, "paypal pays LifeTime 10", "LifeTime", "cart LifeTime ")]
        [InlineData(false, OfferType.SpeedUpByWeek, "paypal pays SpeedUpByWeek 10", "SpeedUpByWeek", "cart SpeedUpByWeek ")]
        public void PayPalOnlyUnlimited_ChargesPayPalAsLifetimeAndAddsItToTheCart(bool enabled, OfferType clicked, string paid, string label, string cart)
        {
            // With the group enabled and a SpeedUpByWeek click, the cart also carries LifeTime,
            // PayPal charges LifeTime, the label is UnlimitedFromWeek and PayPalUnlimited is set.
            // A LifeTime click is charged as itself, and with the group disabled the week offer is
            // charged.
            SplitTests.Add<PayPalOnlyUnlimitedSplitTest>(enabled ? PayPalOnlyUnlimitedSplitTest.Groups.Enabled : PayPalOnlyUnlimitedSplitTest.Groups.Disabled);
            var wizard = (SuperSpeedPackSellingWizard)SuperSpeed().CreateInstance();
            wizard.Start();
            var offer = _h.Panel<OfferViewModel>();
            offer.SelectedOfferType = clicked;
            offer.PayWithCardCommand.Execute(null);
            var checkout = (StripeShoppingCartViewModel)_h.Cart;
            checkout.PayPalPaymentOptionButtonChecked = true;

            checkout.PayWithPayPalCommand.Execute(null);

            Assert.Contains(cart, _h.Log);
            Assert.Contains(paid, _h.Log);
            Assert.Equal(label, _h.Events.OfType<ClickPaymentButtonEvent>().Last().Label);
            Assert.Equal(enabled && clicked == OfferType.SpeedUpByWeek, _h.Parameters.ContainsKey("PayPalUnlimited"));
        }

        [Fact]
        public void Fire_RejectedTriggerListsTheHistoryNewestFirst_ThenStartsAfresh()
        {
            // A trigger the current state rejects throws, listing the fired triggers newest first,
            // the rejected one included. The second rejection lists only OfferShow, so the history
            // no longer holds triggers from before the first failure.
            var superSpeed = new SuperSpeedPackStateMachine(_h);
            superSpeed.Fire(SuperSpeedPackStateMachineTrigger.OfferShow);
            AssertHistory(() => superSpeed.Fire(SuperSpeedPackStateMachineTrigger.PayClicked), "PayClicked", "OfferShow");
            AssertHistory(() => superSpeed.Fire(SuperSpeedPackStateMachineTrigger.OfferShow), "OfferShow");

            var mega = new MegaPackStateMachine(_h);
            mega.Fire(MegaPackStateMachineTrigger.OfferShow);
            AssertHistory(() => mega.Fire(MegaPackStateMachineTrigger.UrlOpened), "UrlOpened", "OfferShow");
            var gold = new GoldPackStateMachine(_h);
            // On a new gold or remove-branding machine, this first trigger is already rejected, so
            // the history holds just that trigger.
            AssertHistory(() => gold.Fire(GoldPackStateMachineTrigger.OpenedReferalUrl), "OpenedReferalUrl");
            var removeBranding = new RemoveBrandingPackStateMachine(_h);
            AssertHistory(() => removeBranding.Fire(RemoveBrandingPackStateMachineTrigger.CloseClicked), "CloseClicked");
        }

        private static void AssertHistory(Action fire, params string[] newestFirst)
        {
            var e = Assert.Throws<InvalidOperationException>(fire);
            // Line endings are normalised and trailing newlines dropped; lines are compared from
            // the 'Triggers stack:' header on, so any earlier text is ignored.
            var lines = e.Message.Replace("\r", "").TrimEnd('\n').Split('\n');
            Assert.Equal(new[] { "Triggers stack:" }.Concat(newestFirst), lines.Skip(Array.IndexOf(lines, "Triggers stack:")));
        }
    }
}
