/*
 * Drives the card checkout view model through its commands, then asserts on its state, labels,
 * validation flags, raised events and the analytics events and closed windows recorded by the fake
 * host. Info builds a payment info whose offer is a subscription offer or a plain offer according
 * to the offer type. Cart wires a view model to a payments double, the text providers and the
 * host. Fill then types in card data and an email, so the pre-check passes unless a test clears
 * fields afterwards. Settings.Default.Offers and the split test registry are global, so tests that
 * touch them restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Analytics.Events.FVC;
using Analytics.Events.FVC.SplitTests.RemoveLogoAndSpeedUpEvents;
using Common.Tools;
using Monetization.Payments;
using Monetization.Payments.Stripe;
using Monetization.Properties;
using Monetization.ViewModels;
using SplitTesting;
using SplitTesting.Tests;
using Xunit;

namespace Monetization.Tests
{
    public class StripeCheckoutTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own texts and
        /// host, and the host's event and close lists start empty.
        /// </summary>
        private readonly Texts _texts = new Texts();
        private readonly FakeHost _host = new FakeHost();

        /// <summary>
        /// Subscription types get a SubscriptionOffer, whose 9.5 argument is what the Labels test
        /// later sees as the renewal price "USD 9.50". The session id is a fresh Guid for each
        /// call, so two infos never share a session.
        /// </summary>
        private static PaymentInfo Info(OfferType type, double price = 29.99, PackType pack = PackType.Gold) =>
            new PaymentInfo(Guid.NewGuid(), type.IsSubscription()
                ? new SubscriptionOffer(price, Products.SuperSpeed, pack, type, Currency.USD, null, 0, 9.5)
                : new Offer(price, Products.SuperSpeed, pack, type, Currency.USD));

        /// <summary>
        /// The host fills three constructor roles. When unlimited is null, no second text provider
        /// is built, so only the PayPal-unlimited test gets a swappable offer.
        /// </summary>
        private StripeShoppingCartViewModel Cart(IStripePayments payments, IPaymentInfo info, IPaymentInfo unlimited = null) =>
            Fill(new StripeShoppingCartViewModel(_host, null, payments, _texts.GetTextProvider(info.Offer),
                unlimited == null ? null : _texts.GetTextProvider(unlimited.Offer), info, unlimited, GeoIpDataGetter.Instance, _host, _host));

        private static StripeShoppingCartViewModel Fill(IStripeShoppingCartViewModel cart)
        {
            var vm = (StripeShoppingCartViewModel)cart;
            // The email carries leading and trailing spaces on purpose: the paid-charge test
            // expects the charged customer's email without them.
            vm.CardNumber = "4242"; vm.Month = "12"; vm.Year = "30"; vm.CVC = "123"; vm.Email = " a@b.example ";
            return vm;
        }

        [Fact]
        public void Checkout_FromFactory_DeclinedChargeFails()
        {
            // The factory is given the real payment client rather than a double. This test expects
            // the charge to come back declined.
            IStripeShoppingCartViewModelFactory factory = new StripeShoppingCartViewModelFactory(_host, _texts, new StripePayments(), null, _host, _host);
            var vm = Fill(factory.CreateViewModel(Info(OfferType.LifeTime)));
            // A lifetime offer at 29.99 shows its price as "USD 29.99", uses the plain terms label
            // and hides the subscription block.
            Assert.Equal(new object[] { "USD 29.99", "Terms of Use", false }, new object[] { vm.Price, vm.TermsOfUseButtonLabel, vm.IsSubscriptionInfoVisible });
            var seen = new List<string>();
            // The hooks record the order of state changes and events. The expected list shows that
            // the click event comes first, then Loading, then Fail, and the failure event comes
            // last.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == "State") seen.Add(vm.State.ToString()); };
            vm.OnPayButtonClicked += (s, e) => seen.Add("click");
            vm.PaymentProcessFail += () => seen.Add("fail");

            vm.PayWithStripeCommand.Execute(null);

            Assert.Equal(new[] { "click", "Loading", "Fail", "fail" }, seen);
            Assert.Equal("Your card was declined.", vm.StripeErrorMessage);
            Assert.IsType<StripeShoppingCartClickEvent>(_host.Events.Single());
            // After a failed charge the pay command can run again, so the user can retry.
            Assert.True(vm.PayWithStripeCommand.CanExecute(null));
            seen.Clear();
            // ClosePopup moves the state back to Enter, which is the first entry recorded after
            // the clear.
            vm.ClosePopupCommand.Execute(null);
            vm.OnPayWithPayPalButtonClicked += (s, e) => seen.Add("paypal " + e.Offer.Type);
            // The close handler records how many windows were closed when it runs. The expected
            // "close 0" shows that ClosePressed fires before the host closes the view model.
            vm.ClosePressed += () => seen.Add("close " + _host.Closed.Count);
            vm.PayWithPayPalCommand.Execute(null);
            vm.CloseCommand.Execute(null);
            Assert.Equal(new[] { "Enter", "paypal LifeTime", "close 0" }, seen);
            // Choosing PayPal logs a buy-button click with the host, after the earlier Stripe
            // click event.
            Assert.IsType<ClickBuyButtonEvent>(_host.Events.Last());
            Assert.Same(vm, _host.Closed.Single());
        }

        [Fact]
        public async Task PaidCharge_RecordsProductAndCloses_ThenNoSecondCharge()
        {
            var payments = new FakeStripePayments(StripeOperationStatus.Succeed);
            var info = Info(OfferType.LifeTime);
            var vm = Cart(payments, info);
            var succeeded = false;
            // The flag is set only when the success event carries the same payment info instance
            // the cart was built with.
            vm.PaymentProcessSuccessful += (s, e) => succeeded = e.PaymentInfo == info;
            try
            {
                vm.PayWithStripeCommand.Execute(null);
                Assert.True(succeeded && vm.State == StripeShoppingCartState.Success);
                // Closing after success happens asynchronously. The loop polls at most 100 times
                // at 100 ms, which is about 10 seconds, until the host sees a close.
                for (var i = 0; i < 100 && _host.Closed.Count == 0; i++) await Task.Delay(100);
                Assert.Same(vm, _host.Closed.FirstOrDefault());
                // A successful purchase stores the product name in the user settings. The finally
                // block removes it so later tests start without it.
                Assert.Contains("SuperSpeed", Settings.Default.Offers.Cast<string>());
                var customer = payments.Charged.Single();
                // The charged customer gets the trimmed email, and its ParamId equals the payment
                // session id.
                Assert.Equal("a@b.example " + info.PaymentSessionId, customer.Email + " " + customer.ParamId);

                // A second click after success charges nothing more, but it closes the view model
                // again, so the host records two closes.
                vm.PayWithStripeCommand.Execute(null);
                Assert.Single(payments.Charged);
                Assert.Equal(2, _host.Closed.Count);
            }
            finally
            {
                Settings.Default.Offers.Remove("SuperSpeed");
            }
        }

        [Fact]
        public void PreCheck_HighlightsEmptyFieldsAndBadEmail_WithoutCharge()
        {
            var payments = new FakeStripePayments(StripeOperationStatus.Succeed);
            var vm = Cart(payments, Info(OfferType.LifeTime));
            // Month, year and CVC are emptied and the email has no "@", while the card number
            // stays filled. Only the card number flag should therefore stay valid.
            vm.Month = vm.Year = vm.CVC = "";
            vm.Email = "no-at";
            var failed = false;
            vm.CardPreCheckFail += () => failed = true;

            vm.PayWithStripeCommand.Execute(null);

            Assert.True(failed && vm.IsCardNumberValid && !vm.IsMonthValid && !vm.IsYearValid && !vm.IsCvcValid && !vm.IsEmailValid);
            Assert.True(payments.Charged.Count == 0 && vm.State == StripeShoppingCartState.Enter);
            // Focusing any input clears the error highlights, as the month and email flags show.
            vm.InputFieldGotFocusCommand.Execute(null);
            Assert.True(vm.IsMonthValid && vm.IsEmailValid);
        }

        /// <summary>
        /// The field index follows the order of the array built below: 0 is the card number, 1 the
        /// month, 2 the year and 3 the CVC.
        /// </summary>
        [Theory]
        [InlineData(StripeOperationStatus.InvalidCardNumber, 0)]
        [InlineData(StripeOperationStatus.InvalidCardCVC, 3)]
        public void FieldErrors_HighlightTheirField_NoMessage(StripeOperationStatus status, int field)
        {
            // The double answers with a message text. The test then checks that field errors never
            // show it as the error message.
            var vm = Cart(new FakeStripePayments(status, "hidden"), Info(OfferType.LifeTime));
            vm.PayWithStripeCommand.Execute(null);
            var valid = new[] { vm.IsCardNumberValid, vm.IsMonthValid, vm.IsYearValid, vm.IsCvcValid };
            // Only the failing field is invalid. For field 3, for example, the expected flags are
            // true, true, true, false.
            Assert.Equal(Enumerable.Range(0, 4).Select(i => i != field), valid);
            Assert.Null(vm.StripeErrorMessage);
        }

        [Fact]
        public void Labels_ExitOfferTenLess_SubscriptionRenewal()
        {
            // A SuperSale pack priced at 49.99 is shown as USD 39.99, ten less than the offer
            // price.
            Assert.Equal("USD 39.99", Cart(null, Info(OfferType.LifeTime, 49.99, PackType.SuperSale)).Price);
            var vm = Cart(null, Info(OfferType.MonthlySubscription, 9.99));
            Assert.True(vm.IsSubscriptionInfoVisible);
            Assert.Equal("Subscription Terms", vm.TermsOfUseButtonLabel);
            // The renewal date is one month from now, formatted as a short date in the current UI
            // culture, which is the same way the test builds its expected text.
            Assert.Equal("MonthlySubscription renews at USD 9.50 on " + DateTime.Now.AddMonths(1).ToString("d", CultureInfo.CurrentUICulture), vm.SubscriptionRenewInformation);
        }

        [Fact]
        public void PayPalOnlyUnlimited_SwapsUnlimitedOfferAndBack()
        {
            var opened = new List<IPaymentInfo>();
            var closed = 0;
            var info = Info(OfferType.AnnualSubscription, 99);
            // Puts the PayPal-only-unlimited split test in its enabled group. The finally block
            // clears the registry so other tests don't see the group.
            SplitTests.Add<PayPalOnlyUnlimitedSplitTest>(PayPalOnlyUnlimitedSplitTest.Groups.Enabled);
            try
            {
                var vm = Cart(null, info, Info(OfferType.Unlimited, 149));
                vm.PayPalTabOpened += (s, e) => opened.Add(e.PaymentInfo);
                vm.PayPalTabClosed += () => closed++;
                Assert.True(vm.IsPaypalOnlyUnlimited);
                // Unchecking an option that is already unchecked must not raise PayPalTabClosed.
                vm.PayPalPaymentOptionButtonChecked = false;
                Assert.Equal(0, closed);

                // Checking PayPal swaps in the unlimited offer: its price of 149, a hidden
                // subscription block and the unlimited text provider's footer with its
                // placeholders still in place.
                vm.PayPalPaymentOptionButtonChecked = true;
                Assert.Equal(new object[] { "USD 149.00", false, "Unlimited renews at %price% on %date%" }, new object[] { vm.Price, vm.IsSubscriptionInfoVisible, vm.TextProvider.CheckoutFooter });
                vm.PayPalPaymentOptionButtonChecked = false;
                // Unchecking swaps the annual offer back at 99 with its subscription block and
                // raises the closed event exactly once. The opened event carries the original
                // annual info, not the unlimited one.
                Assert.Equal(new object[] { "USD 99.00", true, 1 }, new object[] { vm.Price, vm.IsSubscriptionInfoVisible, closed });
                Assert.Same(info, opened.Single());
            }
            finally
            {
                SplitTests.Clear();
            }
        }
    }
}
