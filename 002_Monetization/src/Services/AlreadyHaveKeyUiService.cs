/*
 * Shows a key entry view model on its own as a dialog through the navigator and passes its events
 * to an IEnterKeyResultHandler. The static Wire and ExecuteDisabled helpers are shared with
 * PackSaleUiService, which wires its own key panel the same way. ShowEnterKey must run before
 * CloseEnterKey, ExecuteInDisabledKeyEnterContext or ApplyKeyValidationResult, because those work
 * on the view model it stores.
 */
using System;
using Common.Services;
using Common.Tools;
using Monetization.ResultHandlers;
using Monetization.Services.TextProviders;
using Monetization.ViewModels;

namespace Monetization.Services
{
    /// <summary>
    /// Key entry on its own, for flows without an offer window.
    /// </summary>
    public class AlreadyHaveKeyUiService
    {
        private readonly INavigator _navigator;
        /// <summary>
        /// Set by ShowEnterKey, and each call replaces it with a new view model.
        /// </summary>
        private EnterKeyViewModel _enterKey;

        public AlreadyHaveKeyUiService(INavigator navigator)
        {
            _navigator = navigator;
        }

        /// <summary>
        /// Returns when the key entry is closed.
        /// </summary>
        public void ShowEnterKey(IKeyValidationTextProvider textProvider, IEnterKeyResultHandler handler)
        {
            _enterKey = new EnterKeyViewModel(textProvider) { IsVisible = true };
            // Wired before ShowDialog because ShowDialog does not return until the entry closes,
            // so the handler must already get events while it is open.
            Wire(_enterKey, handler);
            _navigator.ShowDialog(_enterKey);
        }

        public void CloseEnterKey()
        {
            _navigator.CloseByInstance(_enterKey);
        }

        public void ExecuteInDisabledKeyEnterContext(Action action)
        {
            ExecuteDisabled(_enterKey, action);
        }

        public void ApplyKeyValidationResult(KeyValidationResult keyValidationResult)
        {
            _enterKey.KeyValidationResult = keyValidationResult;
        }

        /// <summary>
        /// Typing reaches the handler only while the key field is enabled.
        /// </summary>
        internal static void Wire(EnterKeyViewModel enterKey, IEnterKeyResultHandler handler)
        {
            // Key changes made while the field is disabled are dropped, such as changes inside
            // ExecuteDisabled or the installed key that PackSaleUiService sets.
            enterKey.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Key" && !enterKey.IsEnterKeyFieldDisabled)
                    handler.HandleKeyChanged(enterKey.Key);
            };
            // The accept event carries the key itself, while the enter button and both key links
            // pass the current Key.
            enterKey.OnAcceptButtonClicked += handler.HandleEnteredKeyAccept;
            enterKey.OnEnterKeyButtonClicked += (s, e) => handler.HandleEnteredKeyAccept(enterKey.Key);
            enterKey.OnGetKeyLinkClicked += (s, e) => handler.HandleGetKeyLink();
            enterKey.OnReactivateKeyClicked += (s, e) => handler.HandleReactivateKeyLink(enterKey.Key);
            enterKey.OnGetFreeKeyClicked += (s, e) => handler.HandleGetFreeKeyLink(enterKey.Key);
        }

        internal static void ExecuteDisabled(EnterKeyViewModel enterKey, Action action)
        {
            // The finally block sets the field back to enabled even if the action throws, so the
            // field ends enabled whatever its state was before.
            enterKey.IsEnterKeyFieldDisabled = true;
            try
            {
                action();
            }
            finally
            {
                enterKey.IsEnterKeyFieldDisabled = false;
            }
        }
    }
}
