/*
 * Hosts a SuperSale purchase form that shows one of two content view models at a time, the offer
 * or the key entry, under a title from the text provider. SwitchTo hides both and shows the
 * requested one, and the close button only raises an event for outside code to handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Monetization.Services.TextProviders.PackForms;
using Common.ViewModels;

namespace Monetization.ViewModels
{
    public class SuperSalePackStateViewModel : ViewModelBase, ISuperSalePackStateViewModel
    {
        private readonly IPackFormsTextProvider _packFormsTextProvider;

        public SuperSalePackStateViewModel(IPackFormsTextProvider packFormsTextProvider)
        {
            _packFormsTextProvider = packFormsTextProvider;
        }

        public event Action OnCloseClicked;

        public string Title => _packFormsTextProvider.PurchaseHeader;
        /// <summary>
        /// Both slots are set from outside after construction, and either stays null until it is
        /// set.
        /// </summary>
        public ISingleOfferViewModel OfferViewModel { get; set; }
        public IEnterKeyViewModel EnterKeyViewModel { get; set; }

        private IEnumerable<IViewModelWithVisibility> GetContentViewModels()
        {
            return new IViewModelWithVisibility[]
            {
                OfferViewModel,
                EnterKeyViewModel
            };
        }

        public ICommand CloseCommand
        {
            get
            {
                // A new command is built on each read; it only raises OnCloseClicked.
                return new DelegateCommand(
                    () =>
                    {
                        OnCloseClicked?.Invoke();
                    });
            }
        }

        /// <summary>
        /// Throws ArgumentException for a view model that is not in either slot, before any
        /// visibility changes.
        /// </summary>
        public void SwitchTo(IViewModelWithVisibility viewModel)
        {
            var contentViewModels = GetContentViewModels().ToArray();
            if (!contentViewModels.Contains(viewModel))
            {
                throw new ArgumentException("This view model does not contain view model to switch");
            }

            // Null slots are skipped while hiding.
            HideViewModels(contentViewModels);

            viewModel.IsVisible = true;
            // Title is announced again so bindings read the header anew after each switch.
            OnPropertyChanged("Title");
        }
        
        private void HideViewModels(IEnumerable<IViewModelWithVisibility> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                if (viewModel != null)
                {
                    viewModel.IsVisible = false;
                }
            }
        }
    }
}
