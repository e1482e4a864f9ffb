/*
 * Backs a purchase form that lists pack offers, keeps one of them selected and hands the chosen
 * offer to subscribers when a payment button is pressed. The constructor validates the offers,
 * fixes the price display style and button count, and copies all labels from the text providers
 * once. Showing the form re-selects the Year offer. Hiding it clears the busy flag that the
 * payment commands set, so the busy state lasts until the form is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using SplitTesting;
using SplitTesting.Tests;
using Monetization.Resources;

namespace Monetization.ViewModels
{
    public class OfferViewModel : ViewModelBase, IOfferViewModel
    {

        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;

        List<string> _packFeatures;
        private bool _isVisible;
        private bool _isBusy;
        [ShouldBeRemovedWithExperiment(typeof(MegapackForWeekSplitTest))]
        private string _oneWeekDescription;

        public OfferViewModel(IEnumerable<IOffer> offers, IPackFormsTextProvider formsTextProvider, IPackFeaturesTextProvider featuresTextProvider)
        {
            if (offers == null)
            {
                throw new ArgumentNullException("offers");
            }

            // Materialises the sequence once so the checks and Offers do not enumerate it again.
            // Duplicate types are rejected: for example, three offers with two of them Year give 3
            // against 2 distinct types, which throws.
            var packOffers = offers as IOffer[] ?? offers.ToArray();
            if (packOffers.Length != packOffers.Select(o => o.Type).Distinct().Count())
            {
                throw new ArgumentException("Offers should have distinct types");
            }

            // Exactly three offers switch the view to percentages. Any other count, such as one or
            // four, shows plain prices.
            OfferPricesViewType = packOffers.Length == 3 ? OfferPricesViewType.Percents : OfferPricesViewType.Prices;
            Offers = packOffers;
            // This is null when no Year offer exists. The IsVisible assignment below then
            // re-selects Year through SelectOffer, whose First throws in that case, so the list
            // must contain a Year offer.
            SelectedOffer = Offers.FirstOrDefault(o => o.Type == OfferType.Year);
            IsVisible = true;
            TitleLabelText = formsTextProvider.PurchaseBodyTopText;
            DescriptionLabelText = formsTextProvider.PurchaseBodyDescriptionText;
            AdditionalDescriptionLabelText = formsTextProvider.PurchaseBodyAdditionalDescriptionText;

            PayPalButtonText = formsTextProvider.PayPalButtonText;
            PayWithCardButtonText = formsTextProvider.PayWithCardButtonText;

            ExtraFeaturesTitleLabelText = featuresTextProvider.ExtraFeaturesTitle;
            PackFeatures = featuresTextProvider.PackFeatures;

            // OneWeekDescription is set only when this experiment was added; otherwise it stays
            // null. The Trial group gets the trial text and any other group gets the week text.
            if (SplitTests.WasAdded<MegapackForWeekSplitTest>())
                OneWeekDescription = SplitTests.GetSplitTestGroupFor<MegapackForWeekSplitTest>() == MegapackForWeekSplitTest.Groups.Trial
                    ? Resources.Monetization.TrialTextCapitalisation
                    : Resources.Monetization.WeekTextCapitalisation;

            // Only the first offer's pack decides the button count. An empty list gives a null
            // pack type, which matches none of the checks and keeps two buttons.
            if (IsNeedToShowSingleBuyButton(Offers.FirstOrDefault()?.Pack))
                PaymentButtonCountsVariant = PaymentButtonCountsVariants.OneButton;
        }

        /// <summary>
        /// Get-only with an initializer, so the constructor is the only place it can change.
        /// </summary>
        public PaymentButtonCountsVariants PaymentButtonCountsVariant { get; } = PaymentButtonCountsVariants.TwoButtons;


        /// <summary>
        /// Each read builds a new command instance with no CanExecute condition.
        /// </summary>
        public ICommand PayPalCommand
        {
            get { return new DelegateCommand(PayPalCommandExecute); }
        }

        public ICommand PayWithCardCommand
        {
            get { return new DelegateCommand(PayWithCardCommandExecute); }
        }

        public ICommand AlreadyHaveKeyCommand
        {
            get { return new DelegateCommand(AlreadyHaveKeyCommandExecute); }
        }


        public OfferPricesViewType OfferPricesViewType { get; }


        public string TitleLabelText { get; }

        public string DescriptionLabelText { get; }

        public string AdditionalDescriptionLabelText { get; }

        public string ExtraFeaturesTitleLabelText { get; }

        public string PayPalButtonText { get; }

        public string PayWithCardButtonText { get; }


        public IEnumerable<IOffer> Offers { get; }

        public IOffer SelectedOffer { get; private set; }

        public OfferType SelectedOfferType
        {
            get { return SelectedOffer.Type; }
            set { SelectOffer(value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                if (_isVisible)
                {
                    // Showing resets the selection to Year and discards any earlier choice.
                    SelectedOfferType = OfferType.Year;
                }
                if(_isVisible == false)
                    IsBusy = false;
                OnPropertyChanged("IsVisible");
                // OfferPricesViewType never changes after construction; it is re-announced here
                // together with visibility.
                OnPropertyChanged("OfferPricesViewType");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string OneWeekDescription
        {
            get { return _oneWeekDescription; }
            set
            {
                _oneWeekDescription = value;
                OnPropertyChanged("OneWeekDescription");
            }
        }

        public bool IsPackFeaturesVisible
        {
            // False for a null list as well as an empty one, because the type test fails on null.
            get { return PackFeatures is List<string> && PackFeatures.Count > 0; }
        }

        public List<string> PackFeatures
        {
            get { return _packFeatures; }
            set
            {
                _packFeatures = value;
                OnPropertyChanged("PackFeatures");
                OnPropertyChanged("IsPackFeaturesVisible");
            }
        }

        private void PayPalCommandExecute()
        {
            // IsBusy is raised before subscribers run, so the form is in the busy state while they
            // handle the offer. Only hiding the form clears it.
            IsBusy = true;
            OnPayPalButtonClicked?.Invoke(SelectedOffer);
        }

        private void PayWithCardCommandExecute()
        {
            IsBusy = true;
            OnPayWithCardButtonClicked?.Invoke(SelectedOffer);
        }

        private void AlreadyHaveKeyCommandExecute()
        {
            OnAlreadyHaveKeyButtonClicked?.Invoke();
        }

        private void SelectOffer(OfferType offerType)
        {
            // First throws InvalidOperationException when no offer has the requested type, so
            // bindings may only set types that are present in Offers.
            SelectedOffer = Offers.First(o => o.Type == offerType);

            OnPropertyChanged("SelectedOfferType");
            OnPropertyChanged("SelectedOffer");
        }

        private bool IsNeedToShowSingleBuyButton(PackType? packType)
        {
            // A null pack type compares unequal to each value, so it yields false.
            return packType == PackType.SingleFormat
                   || packType == PackType.MultiFormat
                   || packType == PackType.MegaPackTrial;
        }
    }
}
