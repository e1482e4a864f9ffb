/*
 * Drives one purchase from checkout to key activation, with this object acting as the
 * IEnterKeyResultHandler of the key entry panel. Start calls Checkout and then ShowEnterKey with
 * this, so the panel calls back into the Handle methods as the user types, accepts or clicks a
 * link. Completed is raised as soon as ShowEnterKey returns. Every key change is checked while the
 * panel's key input is disabled, and accepting or reactivating a key goes through Activate.
 * Activate turns the pack on and closes the panel.
 */
using System;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.ResultHandlers;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;

namespace Monetization.Wizards
{
    /// <summary>
    /// Sells one offer with no offer window: Start opens the FastSpring checkout (in-app when the
    /// host supports it, else in the browser), then shows key entry until it is closed.
    /// </summary>
    public class OneClickToCheckoutSellingWizard : IOneClickToCheckoutSellingWizard, IEnterKeyResultHandler
    {
        private readonly IPack _pack;
        private readonly IOffer _offer;
        private readonly IPaymentSystem _fastSpringPaymentSystem;
        /// <summary>
        /// Chosen over _fastSpringPaymentSystem whenever the compatibility check passes at checkout
        /// time.
        /// </summary>
        private readonly IPaymentSystem _inAppFastSpringPaymentSystem;
        private readonly ICompatibilityChecker _inAppCompatibilityChecker;
        private readonly AlreadyHaveKeyUiService _alreadyHaveKeyUiService;
        private readonly IKeyValidationTextProvider _alreadyHaveKeyTextProvider;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IReactivateKeyService _reactivateKeyService;
        /// <summary>
        /// Activate calls this through ?., so a null sender only skips the activation statistics.
        /// </summary>
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly INotifyDialogShower _dialogShower;
        private readonly IOfferAnalyticsSender _offerAnalyticsSender;

        public OneClickToCheckoutSellingWizard(
            IPack pack,
            IOffer offer,
            IPaymentSystem fastSpringPaymentSystem,
            IPaymentSystem inAppFastSpringPaymentSystem,
            ICompatibilityChecker inAppCompatibilityChecker,
            AlreadyHaveKeyUiService alreadyHaveKeyUiService,
            IKeyValidationTextProvider alreadyHaveKeyTextProvider,
            ILicenseChecker licenseChecker,
            IReactivateKeyService reactivateKeyService,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            INotifyDialogShower dialogShower,
            IOfferAnalyticsSender offerAnalyticsSender)
        {
            _pack = pack;
            _offer = offer;
            _fastSpringPaymentSystem = fastSpringPaymentSystem;
            _inAppFastSpringPaymentSystem = inAppFastSpringPaymentSystem;
            _inAppCompatibilityChecker = inAppCompatibilityChecker;
            _alreadyHaveKeyUiService = alreadyHaveKeyUiService;
            _alreadyHaveKeyTextProvider = alreadyHaveKeyTextProvider;
            _licenseChecker = licenseChecker;
            _reactivateKeyService = reactivateKeyService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _dialogShower = dialogShower;
            _offerAnalyticsSender = offerAnalyticsSender;
        }

        public event Action Completed;

        public void Start()
        {
            Checkout();
            // Passing this as the handler routes key changes, accept and the get-key, reactivate
            // and free-key links back into the Handle methods below.
            _alreadyHaveKeyUiService.ShowEnterKey(_alreadyHaveKeyTextProvider, this);
            // Raised once ShowEnterKey returns, whether or not a key was activated; the null check
            // lets Start run with no subscriber.
            Completed?.Invoke();
        }

        public void HandleKeyChanged(string key)
        {
            // Assigned inside the lambda, so the two calls below see whatever CheckKey returned
            // while key entry was disabled.
            KeyValidationResult result = null;
            _alreadyHaveKeyUiService.ExecuteInDisabledKeyEnterContext(() => result = _licenseChecker.CheckKey(key, true));
            // The result goes first to the reactivation service, then to the panel.
            _reactivateKeyService.HandleKeyValidationResult(result);
            _alreadyHaveKeyUiService.ApplyKeyValidationResult(result);
        }

        /// <summary>
        /// Does not check the key again here; Activate closes the panel, and only then is the
        /// pack-activated notice shown.
        /// </summary>
        public void HandleEnteredKeyAccept(string key)
        {
            Activate(key);
            _dialogShower.ShowNotifyDialog(Resources.Monetization.PackActivatedText);
        }

        /// <summary>
        /// The get-key link opens the checkout again.
        /// </summary>
        public void HandleGetKeyLink()
        {
            Checkout();
        }

        public void HandleReactivateKeyLink(string key)
        {
            // Activates only when the reactivation service reports success; otherwise the panel
            // stays open and, unlike HandleEnteredKeyAccept, no notice is shown.
            if (_reactivateKeyService.TryReactivateKey(key))
            {
                Activate(key);
            }
        }

        public void HandleGetFreeKeyLink(string key)
        {
            // This flow has no free-key path, so a call from the panel throws
            // NotSupportedException back to it.
            throw new NotSupportedException();
        }

        private void Checkout()
        {
            // A fresh Guid on each call, so the Start checkout and each get-key checkout carry
            // distinct payment ids.
            var paymentInfo = new PaymentInfo(Guid.NewGuid(), _offer);
            // Asked on every checkout, so the in-app or browser choice can differ between Start
            // and a later get-key click.
            if (_inAppCompatibilityChecker.IsCompatible())
            {
                _inAppFastSpringPaymentSystem.Pay(paymentInfo);
            }
            else
            {
                _fastSpringPaymentSystem.Pay(paymentInfo);
            }

            // Reported as fastspring for both branches, and only after Pay returns; if Pay throws,
            // no event is sent.
            _offerAnalyticsSender.SendPaySelectedEvent(_offer, "fastspring");
        }

        private void Activate(string key)
        {
            // Order matters: if Activate throws, no statistics are sent and the panel stays open.
            _pack.Activate(key);
            _keyActivationStatisticsSender?.SendKeyActivation(key);
            _alreadyHaveKeyUiService.CloseEnterKey();
        }
    }
}
