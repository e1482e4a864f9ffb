/*
 * Offer panel with one fixed offer instead of a list, and the same pay and already-have-key events
 * as IOfferViewModel.
 */
using System;
using Common.ViewModels;
using Monetization.Payments;

namespace Monetization.ViewModels
{
    public interface ISingleOfferViewModel : IViewModelWithVisibility
    {
        IOffer Offer { get; }
        bool IsBusy { get; set; }

        event Action<IOffer> OnPayPalButtonClicked;
        event Action<IOffer> OnPayWithCardButtonClicked;
        event Action OnAlreadyHaveKeyButtonClicked;
    }
}
