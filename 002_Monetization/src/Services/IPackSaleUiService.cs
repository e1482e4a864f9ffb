using System;
using Common.Tools;
using Monetization.ResultHandlers;
using Monetization.ViewModels;

namespace Monetization.Services
{
    /// <summary>
    /// The panels of a selling wizard: the offer, discount offer and key entry in one window, the
    /// card checkout in another, and the success dialog.
    /// </summary>
    public interface IPackSaleUiService
    {
        void InitializeViewModels(IOfferResultHandler offerResultHandler, IEnterKeyResultHandler enterKeyResultHandler);

        void ShowOffer();

        void ShowDiscountOffer();

        void ShowEnterKey();

        void ShowEnterKeyInstalled(string key);

        void CloseEnterKey();

        void ShowSuccessDialog();

        void ExecuteInDisabledKeyEnterContext(Action action);

        void ApplyKeyValidationResult(KeyValidationResult keyValidationResult);

        void ShowStripeShoppingCart(IStripeShoppingCartViewModel viewModel, IStripeShoppingCartHandler handler);

        void CloseStripeShoppingCart(IStripeShoppingCartViewModel viewModel);
    }
}
