/*
 * Hosts the purchase window's three content view models and keeps at most one of them visible.
 * SwitchTo hides every content model and then shows the requested one. The close command hides
 * them all before raising CloseClicked. Title and OfferDesign are read from the providers on every
 * access rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Commands;
using Common.ViewModels;
using Monetization.Model;
using Monetization.Services.DesignProviders;
using Monetization.Services.TextProviders.PackForms;

namespace Monetization.ViewModels
{
    public class PackStateViewModel : ViewModelBase, IPackStateViewModel
    {
        private readonly IPackFormsTextProvider _textProvider;
        private readonly IOfferDesignProvider _offerDesignProvider;

        public PackStateViewModel(IPackFormsTextProvider textProvider, IOfferDesignProvider offerDesignProvider)
        {
            _textProvider = textProvider;
            _offerDesignProvider = offerDesignProvider;
        }

        private DelegateCommand _closeCommand;
        private bool _isEnabled = true;

        public string Title
        {
            get { return _textProvider.PurchaseHeader; }
        }

        public OfferDesign OfferDesign
        {
            get { return _offerDesignProvider.GetOfferDesign(); }
        }

        public IOfferViewModel OfferViewModel { get; set; }
        public IDiscountOfferViewModel DiscountOfferViewModel { get; set; }
        public IEnterKeyViewModel EnterKeyViewModel { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public System.Windows.Input.ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(ExecuteCloseCommand)); }
        }

        public event Action CloseClicked;

        /// <summary>
        /// Built fresh on each read, so it reflects the current values of the three settable
        /// properties, any of which may still be null.
        /// </summary>
        private IEnumerable<IViewModelWithVisibility> ContentViewModels
        {
            get { return new IViewModelWithVisibility[] {OfferViewModel, DiscountOfferViewModel, EnterKeyViewModel}; }
        }

        public void SwitchTo(IViewModelWithVisibility viewModel)
        {
            // Only one of the three instances assigned to the content properties is accepted.
            if (!ContentViewModels.Contains(viewModel))
            {
                throw new ArgumentException("This view model does not contain view model to switch");
            }
            // Hiding all models first and then showing the target means switching to the already
            // visible model leaves it visible.
            HideViewModels(ContentViewModels);
            viewModel.IsVisible = true;

            // IsAnimalVisible depends on the discount model's visibility and Title is re-read from
            // the provider, so both are re-announced after every switch.
            OnPropertyChanged("IsAnimalVisible");
            OnPropertyChanged("Title");
        }

        public bool IsAnimalVisible
        {
            get { return (DiscountOfferViewModel != null && DiscountOfferViewModel.IsVisible); }
        }

        private void ExecuteCloseCommand()
        {
            HideViewModels(ContentViewModels);
            CloseClicked?.Invoke();
        }

        private void HideViewModels(IEnumerable<IViewModelWithVisibility> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                // Null slots are skipped, so a window with only some content models assigned can
                // still switch and close.
                if (viewModel != null)
                {
                    viewModel.IsVisible = false;
                }
            }
        }
    }
}
