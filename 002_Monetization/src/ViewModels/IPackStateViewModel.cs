/*
 * Holds the offer, discount offer and key panels in one window, where SwitchTo picks the panel and
 * CloseClicked reports the close button.
 */
using System;
using Common.ViewModels;

namespace Monetization.ViewModels
{
    public interface IPackStateViewModel
    {
        IOfferViewModel OfferViewModel { get; set; }
        IDiscountOfferViewModel DiscountOfferViewModel { get; set; }
        IEnterKeyViewModel EnterKeyViewModel { get; set; }
        bool IsEnabled { get; set; }

        event Action CloseClicked;

        void SwitchTo(IViewModelWithVisibility viewModel);
    }
}
