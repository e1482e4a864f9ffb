/*
 * Container like IPackStateViewModel, but with a single-offer panel, no discount panel and an
 * OnCloseClicked event.
 */
using System;
using Common.ViewModels;

namespace Monetization.ViewModels
{
    public interface ISuperSalePackStateViewModel
    {
        ISingleOfferViewModel OfferViewModel { get; set; }
        IEnterKeyViewModel EnterKeyViewModel { get; set; }

        event Action OnCloseClicked;

        void SwitchTo(IViewModelWithVisibility viewModel);
    }
}
