/*
 * Offer panel with a list of offers and a selection. Its pay events carry an IOffer, and callers
 * can set IsBusy.
 */
using System;
using System.Collections.Generic;
using Common.ViewModels;
using Monetization.Payments;

namespace Monetization.ViewModels
{
    public interface IOfferViewModel : IViewModelWithVisibility
    {
        IEnumerable<IOffer> Offers { get; }
        IOffer SelectedOffer { get; }
        bool IsBusy { get; set; }

        event Action<IOffer> OnPayPalButtonClicked;
        event Action<IOffer> OnPayWithCardButtonClicked;
        event Action OnAlreadyHaveKeyButtonClicked;
    }
}
