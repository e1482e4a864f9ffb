/*
 * Checks the monetization panel view models directly, without a selling wizard. The tests cover
 * how the key-entry panel reacts to typed keys and validation results, and how the offer panel
 * picks its defaults and busy state and rejects bad offer sets. They also cover how the pack-state
 * containers show one panel at a time, and how the super-sale panel formats prices by culture.
 * Handlers on the panels' events collect what each command raised, so one assertion can compare
 * the order of clicks. One test changes the global split-test registry and clears it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Tools;
using Monetization.Model;
using Monetization.Model.FVC;
using Monetization.Payments;
using Monetization.ViewModels;
using SplitTesting;
using SplitTesting.Tests;
using Xunit;

namespace Monetization.Tests
{
    public class PanelsTests
    {
        private readonly Texts _texts = new Texts();

        /// <summary>
        /// Every offer costs 10 USD for the same product and differs only in type and pack, so
        /// results can depend only on those two.
        /// </summary>
        private static IOffer O(OfferType type, PackType pack = PackType.Gold) => new Offer(10, Products.SuperSpeed, pack, type, Currency.USD);

        /// <summary>
        /// The three types are distinct and include Year; the constructor is expected to throw on
        /// repeated types and on a set without Year.
        /// </summary>
        private OfferViewModel Offers() => new OfferViewModel(new[] { O(OfferType.OneWeek), O(OfferType.Year), O(OfferType.Unlimited) }, _texts, _texts);

        [Fact]
        public void EnterKey_TypedKeyAndResultDriveThePanel()
        {
            var vm = new EnterKeyViewModel(_texts, true);
            Assert.Equal("instructions", vm.Text);
            // While the panel is hidden, setting Key is expected to be ignored, so it still reads
            // null.
            vm.Key = "hidden";
            Assert.Null(vm.Key);
            vm.IsVisible = true;
            // Once the panel is visible, spaces are stripped: 'AB 12 CD' reads back as 'AB12CD'.
            vm.Key = "AB 12 CD";
            Assert.Equal("AB12CD", vm.Key);
            // Without a validation result, accept is disabled, and executing it anyway raises
            // nothing.
            Assert.False(vm.AcceptCommand.CanExecute(null));
            var raised = new List<string>();
            vm.OnAcceptButtonClicked += k => raised.Add(k);
            vm.AcceptCommand.Execute(null);
            Assert.Empty(raised);
            var changed = 0;
            // This subscribes only now, so the counter measures just the CanExecuteChanged raised
            // by setting the result below.
            vm.AcceptCommand.CanExecuteChanged += (s, e) => changed++;

            vm.KeyValidationResult = new KeyValidationResult(true, false, "AB12CD", false, false, false);

            // Text and counter are joined so that one assertion checks both: a valid result shows
            // the thanks text and raises CanExecuteChanged exactly once.
            Assert.Equal("thanks 1", vm.Text + " " + changed);
            Assert.True(vm.IsCheckmarkVisible && !vm.IsCrossVisible && vm.AcceptCommand.CanExecute(null) && vm.EnterKeyCommand.CanExecute(null));
            vm.OnEnterKeyButtonClicked += (s, e) => raised.Add("enter");
            vm.OnGetKeyLinkClicked += (s, e) => raised.Add("get");
            vm.OnReactivateKeyClicked += (s, e) => raised.Add("re");
            vm.OnGetFreeKeyClicked += (s, e) => raised.Add("free");
            // The five commands run in this order, so the expected list holds the accepted key
            // first, then one tag per handler.
            foreach (var command in new[] { vm.AcceptCommand, vm.EnterKeyCommand, vm.GetKeyCommand, vm.ReactivateKeyCommand, vm.GetFreeKeyCommand })
                command.Execute(null);
            Assert.Equal(new[] { "AB12CD", "enter", "get", "re", "free" }, raised);
        }

        /// <summary>
        /// Each row maps a KeyValidationResult to the expected panel state. In the last row, a
        /// valid key that can be reactivated still shows the expired text, but it hides the cross
        /// and enables accept.
        /// </summary>
        [Theory]
        // valid, mail, blacklisted, otherPc, expired, canReactivate -> text, cross, get-key, reactivation, free key, accept
        [InlineData(false, false, false, false, false, false, "unsuccessful", true, true, false, false, false)]
        [InlineData(true, true, false, false, false, false, "instructions", true, false, false, false, false)]
        [InlineData(false, false, true, false, true, false, "expired", true, true, false, false, false)]
        [InlineData(false, false, true, false, false, false, "illegal", true, false, false, true, false)]
        [InlineData(true, false, false, true, false, true, "activated", true, true, true, false, false)]
        [InlineData(true, false, false, false, true, true, "expired", false, false, false, false, true)]
        public void EnterKey_ResultRules(bool valid, bool mail, bool blackListed, bool otherPc, bool expired, bool canReactivate,
            string text, bool cross, bool getKey, bool reactivation, bool freeKey, bool accept)
        {
            var vm = new EnterKeyViewModel(_texts, true) { IsVisible = true, Key = "KEY" };
            // This panel is built without the second constructor argument, and its free-key link
            // must stay hidden even in the blacklisted row where the other panel shows it.
            var noReferral = new EnterKeyViewModel(_texts);
            vm.KeyValidationResult = noReferral.KeyValidationResult =
                new KeyValidationResult(valid, mail, "KEY", blackListed, otherPc, expired) { CanReactivate = canReactivate };

            // accept is listed twice because CanAcceptKey and AcceptCommand.CanExecute are
            // expected to agree.
            Assert.Equal(new object[] { text, cross, getKey, reactivation, freeKey, accept, accept },
                new object[] { vm.Text, vm.IsCrossVisible, vm.IsGetKeyLinkVisible, vm.IsReactivationLinkLinkVisible, vm.GetFreeKeyVisibility, vm.CanAcceptKey, vm.AcceptCommand.CanExecute(null) });
            Assert.False(noReferral.GetFreeKeyVisibility);
        }

        [Fact]
        public void Offer_ShowsYearAndGoesBusyOnPaymentUntilHidden()
        {
            var vm = Offers();
            Assert.Equal(OfferPricesViewType.Percents, vm.OfferPricesViewType);
            Assert.Equal(OfferType.Year, vm.SelectedOffer.Type);
            Assert.Equal(PaymentButtonCountsVariants.TwoButtons, vm.PaymentButtonCountsVariant);
            Assert.Null(vm.OneWeekDescription);
            var clicked = new List<string>();
            vm.OnPayWithCardButtonClicked += o => clicked.Add("card " + o.Type);
            vm.OnPayPalButtonClicked += o => clicked.Add("paypal " + o.Type);
            vm.OnAlreadyHaveKeyButtonClicked += () => clicked.Add("key");

            // The card payment uses the selected type, Unlimited here, and sets IsBusy; hiding the
            // panel clears it.
            vm.SelectedOfferType = OfferType.Unlimited;
            vm.PayWithCardCommand.Execute(null);
            Assert.True(vm.IsBusy);
            vm.IsVisible = false;
            Assert.False(vm.IsBusy);
            vm.IsVisible = true;
            // The expected list records PayPal with the Year offer even though Unlimited was
            // selected for the card payment.
            vm.PayPalCommand.Execute(null);
            vm.AlreadyHaveKeyCommand.Execute(null);
            Assert.Equal(new[] { "card Unlimited", "paypal Year", "key" }, clicked);
        }

        [Fact]
        public void Offer_DistinctTypesYearNeeded_ButtonsByFirstPack()
        {
            // Repeated offer types throw ArgumentException, and a set with no Year offer throws
            // InvalidOperationException.
            Assert.Throws<ArgumentException>(() => new OfferViewModel(new[] { O(OfferType.Year), O(OfferType.Year) }, _texts, _texts));
            Assert.Throws<InvalidOperationException>(() => new OfferViewModel(new[] { O(OfferType.OneWeek) }, _texts, _texts));
            // With MegaPackTrial as the first offer's pack, the panel is expected to show plain
            // prices and a single payment button.
            var two = new OfferViewModel(new[] { O(OfferType.Year, PackType.MegaPackTrial), O(OfferType.Unlimited) }, _texts, _texts);
            Assert.True(two.OfferPricesViewType == OfferPricesViewType.Prices && two.PaymentButtonCountsVariant == PaymentButtonCountsVariants.OneButton);
        }

        [Fact]
        public void Offer_OneWeekDescriptionByMegapackForWeek()
        {
            try
            {
                // A fresh panel is built after each group is registered, and its description
                // follows the group: TRIAL, then WEEK.
                SplitTests.Add<MegapackForWeekSplitTest>(MegapackForWeekSplitTest.Groups.Trial);
                Assert.Equal("TRIAL", Offers().OneWeekDescription);
                SplitTests.Add<MegapackForWeekSplitTest>(MegapackForWeekSplitTest.Groups.Week);
                Assert.Equal("WEEK", Offers().OneWeekDescription);
            }
            finally
            {
                SplitTests.Clear();
            }
        }

        [Fact]
        public void PackState_ShowsOnePanelAtATimeAndCloseHidesAll()
        {
            var offer = Offers();
            var key = new EnterKeyViewModel(_texts);
            var discount = new DiscountPanel();
            // SwitchTo is expected to show only the given panel and to show the animal only for
            // the discount panel.
            var vm = new PackStateViewModel(_texts, _texts) { OfferViewModel = offer, DiscountOfferViewModel = discount, EnterKeyViewModel = key };
            var closed = false;
            vm.CloseClicked += () => closed = true;

            vm.SwitchTo(discount);
            Assert.True(discount.IsVisible && vm.IsAnimalVisible && !offer.IsVisible && !key.IsVisible);
            vm.SwitchTo(key);
            Assert.True(key.IsVisible && !vm.IsAnimalVisible && !discount.IsVisible);
            // A panel that is not one of the three assigned instances is rejected, even if it has
            // the same type.
            Assert.Throws<ArgumentException>(() => vm.SwitchTo(new EnterKeyViewModel(_texts)));
            vm.CloseCommand.Execute(null);
            Assert.True(closed && !key.IsVisible && !offer.IsVisible && !discount.IsVisible);
        }

        [Fact]
        public void SuperSale_PricesCornerCommandsAndSwitching()
        {
            var offer = new Offer(59, Products.SuperSpeed, PackType.SuperSale, OfferType.LifeTime, Currency.EUR);
            // Prices 59 and 49 format as €59 and €49 under de-DE, where the corner image has a DE
            // suffix; en-US gets the plain image.
            var model = new SuperSalePacksSetModel(SuperSalePacksSet.SuperSpeedAndGold, 59, 49);
            var vm = new SuperSaleOfferViewModel(offer, new FakeHost(), _texts, model, new CultureInfo("de-DE"));
            Assert.Equal(new[] { "€59", "€49", "/Resources/ic_cornerDE.png" }, new[] { vm.Price, vm.DiscountPrice, vm.CornerImagePath });
            Assert.Equal("/Resources/ic_corner.png", new SuperSaleOfferViewModel(offer, new FakeHost(), _texts, model, new CultureInfo("en-US")).CornerImagePath);
            var clicked = new List<object>();
            vm.OnPayPalButtonClicked += clicked.Add;
            vm.OnPayWithCardButtonClicked += clicked.Add;
            vm.OnAlreadyHaveKeyButtonClicked += () => clicked.Add(vm);
            vm.PayPalCommand.Execute(null);
            vm.PayWithCardCommand.Execute(null);
            vm.AlreadyHaveKeyCommand.Execute(null);
            // Both payment commands pass the offer itself, and the key command passes nothing, so
            // its handler adds vm. IsBusy is appended last to show the clicks left the panel busy.
            Assert.Equal(new object[] { offer, offer, vm, true }, clicked.Concat(new object[] { vm.IsBusy }));

            var key = new EnterKeyViewModel(_texts);
            var state = new SuperSalePackStateViewModel(_texts) { OfferViewModel = vm, EnterKeyViewModel = key };
            var closed = false;
            state.OnCloseClicked += () => closed = true;
            // Switching to key entry hides the offer panel and clears its busy flag; switching
            // back shows it again.
            state.SwitchTo(key);
            Assert.True(key.IsVisible && !vm.IsVisible && !vm.IsBusy);
            state.SwitchTo(vm);
            Assert.True(vm.IsVisible && !key.IsVisible);
            state.CloseCommand.Execute(null);
            Assert.True(closed);
        }

        /// <summary>
        /// Implements only IsVisible, which SwitchTo is expected to set and the test reads.
        /// </summary>
        private class DiscountPanel : IDiscountOfferViewModel
        {
            public bool IsVisible { get; set; }
        }
    }
}
