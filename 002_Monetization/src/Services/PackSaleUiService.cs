/*
 * InitializeViewModels builds the offer panel, the optional discount panel and the key panel from
 * the factory, wires their events to the handlers and puts all three in one PackStateViewModel
 * container. It must run before any Show method, since those use the stored panels. Show switches
 * the container to a panel and opens the window through the navigator only when it is not open
 * yet, which _isShown tracks, and Close closes it only when it is open. The card checkout is a
 * separate navigator window shown and closed by instance. Close requests go to the offer handler
 * from the container's close button and after the success dialog.
 */
using System;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Common.ViewModels;
using Monetization.ResultHandlers;
using Monetization.ViewModels;

namespace Monetization.Services
{
    /// <summary>
    /// Shows a wizard's panels in one container window through the navigator, and turns the
    /// panels' commands and events into calls on the wizard's handlers.
    /// </summary>
    public class PackSaleUiService : IPackSaleUiService, IPackSaleUiServiceSpy
    {
        private readonly PackViewModelsFactory _viewModelsFactory;
        private readonly INavigator _navigator;
        private readonly INotifyDialogShower _dialogShower;
        /// <summary>
        /// Holds the offer handler, so that ShowSuccessDialog and OnCloseClicked can report a close
        /// without being given a handler.
        /// </summary>
        private ICloseHandler _closeHandler;
        private PackStateViewModel _container;
        private OfferViewModel _offer;
        private DiscountOfferViewModel _discountOffer;
        private EnterKeyViewModel _enterKey;
        /// <summary>
        /// True while the container window is open, so Show does not open it twice and Close does
        /// not close it when it is not open.
        /// </summary>
        private bool _isShown;

        public PackSaleUiService(PackViewModelsFactory viewModelsFactory, INavigator navigator, INotifyDialogShower dialogShower)
        {
            _viewModelsFactory = viewModelsFactory;
            _navigator = navigator;
            _dialogShower = dialogShower;
        }

        public IPackStateViewModel ContainerViewModel
        {
            get { return _container; }
        }

        public void InitializeViewModels(IOfferResultHandler offerResultHandler, IEnterKeyResultHandler enterKeyResultHandler)
        {
            _closeHandler = offerResultHandler;

            _offer = _viewModelsFactory.CreateOfferViewModel();
            _offer.OnPayPalButtonClicked += offerResultHandler.HandlePayWithPayPal;
            _offer.OnPayWithCardButtonClicked += offerResultHandler.HandlePayWithCard;
            _offer.OnAlreadyHaveKeyButtonClicked += offerResultHandler.HandleAlreadyHaveKey;

            // Packs without a discount offer get none (the stub factory makes null).
            _discountOffer = _viewModelsFactory.CreateDiscountOfferViewModel();
            if (_discountOffer != null)
            {
                _discountOffer.OnPayPalButtonClicked += offerResultHandler.HandlePayWithPayPal;
                _discountOffer.OnPayWithCardButtonClicked += offerResultHandler.HandlePayWithCard;
                _discountOffer.OnAlreadyHaveKeyButtonClicked += offerResultHandler.HandleAlreadyHaveKey;
            }

            _enterKey = _viewModelsFactory.CreateEnterKeyViewModel();
            // Uses the same wiring as the key entry on its own, so key changes made while the
            // field is disabled do not reach the handler.
            AlreadyHaveKeyUiService.Wire(_enterKey, enterKeyResultHandler);

            _container = _viewModelsFactory.CreatePackStateViewModel();
            _container.OfferViewModel = _offer;
            // This is null when the pack has no discount offer.
            _container.DiscountOfferViewModel = _discountOffer;
            _container.EnterKeyViewModel = _enterKey;
            _container.CloseClicked += OnCloseClicked;
        }

        public void ShowOffer()
        {
            Show(_offer);
        }

        public void ShowDiscountOffer()
        {
            Show(_discountOffer);
        }

        public void ShowEnterKey()
        {
            // Turns the field back on, since ShowEnterKeyInstalled may have left it disabled, so
            // typed keys reach the handler again.
            _enterKey.IsEnterKeyFieldDisabled = false;
            Show(_enterKey);
        }

        /// <summary>
        /// Shows the installed key in a disabled field, so it is not checked as typed input.
        /// </summary>
        public void ShowEnterKeyInstalled(string key)
        {
            // The field stays disabled until ShowEnterKey or ExecuteInDisabledKeyEnterContext sets
            // it back to false.
            _enterKey.IsEnterKeyFieldDisabled = true;
            Show(_enterKey);
            // The key is set after the field is disabled, so the PropertyChanged handler added by
            // Wire drops this change.
            _enterKey.Key = key;
        }

        public void CloseEnterKey()
        {
            // Closes the whole container, not only the key panel, and does nothing if the window
            // is not open.
            Close();
        }

        /// <summary>
        /// The dialog returns once dismissed, and dismissing it closes the flow.
        /// </summary>
        public void ShowSuccessDialog()
        {
            _dialogShower.ShowNotifyDialog(Resources.Monetization.PackActivatedText);
            _closeHandler.HandleClose();
        }

        public void ExecuteInDisabledKeyEnterContext(Action action)
        {
            // The field ends enabled after the action, even when it was disabled by
            // ShowEnterKeyInstalled.
            AlreadyHaveKeyUiService.ExecuteDisabled(_enterKey, action);
        }

        public void ApplyKeyValidationResult(KeyValidationResult keyValidationResult)
        {
            _enterKey.KeyValidationResult = keyValidationResult;
        }

        public void ShowStripeShoppingCart(IStripeShoppingCartViewModel viewModel, IStripeShoppingCartHandler handler)
        {
            // Each call adds handlers to the given view model, and the lambdas take the payment
            // info or the offer out of the event args. ClosePressed goes to this handler's
            // HandleClose, not to _closeHandler.
            viewModel.OnPayButtonClicked += (s, e) => handler.HandlePayWithStripeButtonClicked(e.PaymentInfo);
            viewModel.OnPayWithPayPalButtonClicked += (s, e) => handler.HandlePayWithPayPalButtonClicked(e.Offer);
            viewModel.PaymentProcessSuccessful += (s, e) => handler.HandlePaymentProcessSuccessful(e.PaymentInfo);
            viewModel.PaymentProcessFail += handler.HandlePaymentProcessFail;
            viewModel.CardPreCheckFail += handler.HandleCardPreCheckFail;
            viewModel.PayPalTabOpened += (s, e) => handler.HandlePayPalTabOpened(e.PaymentInfo);
            viewModel.PayPalTabClosed += handler.HandlePayPalTabClosed;
            viewModel.ClosePressed += handler.HandleClose;
            // Shown as its own window next to the container, and _isShown is left unchanged.
            _navigator.Show(viewModel);
        }

        public void CloseStripeShoppingCart(IStripeShoppingCartViewModel viewModel)
        {
            _navigator.CloseByInstance(viewModel);
        }

        private void Show(IViewModelWithVisibility panel)
        {
            // The panel is switched on every call, but the window opens only on the first call
            // after a Close. For example, ShowOffer and then ShowEnterKey open the window once and
            // then only switch panels.
            _container.SwitchTo(panel);
            if (!_isShown)
            {
                _isShown = true;
                _navigator.Show(_container);
            }
        }

        private void Close()
        {
            if (_isShown)
            {
                // Cleared before closing so that a later Show opens the container again.
                _isShown = false;
                _navigator.CloseByInstance(_container);
            }
        }

        /// <summary>
        /// The container hides its panels before raising CloseClicked. The window closes when the
        /// flow shows no panel again, for example when it completes instead of offering a discount.
        /// </summary>
        private void OnCloseClicked()
        {
            // The handler runs before the visibility check, so a panel the handler shows keeps the
            // window open.
            _closeHandler.HandleClose();
            // A null discount panel, for a pack without one, counts as not visible.
            if (!_offer.IsVisible && !_enterKey.IsVisible && (_discountOffer == null || !_discountOffer.IsVisible))
            {
                Close();
            }
        }
    }
}
