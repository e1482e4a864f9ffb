/*
 * Holds the state behind a key-entry form: the typed key, a validation result supplied from
 * outside, and the message, icons and links derived from that result. Assigning
 * KeyValidationResult recomputes Text and the free-key flag and notifies every dependent property
 * and both accept commands. Changing Key alone updates none of them, so a caller sets Key and then
 * assigns a fresh result. User actions leave only through events (accept with the key, enter key,
 * get key, reactivate, get free key), so the owner decides what each one does.
 */
using System;
using Common.Commands;
using Common.Tools;
using Common.ViewModels;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class EnterKeyViewModel : ViewModelBase, IEnterKeyViewModel
    {
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;

        private bool _isVisible;
        private string _key;
        private string _text;
        private KeyValidationResult _keyValidationResult;
        /// <summary>
        /// Set only by the two-argument constructor, after the chained constructor has already run.
        /// With the one-argument constructor it stays false, which keeps the free-key link hidden.
        /// </summary>
        private readonly bool _isReferralSystemEnabled;
        private bool _isEnterKeyFieldDisabled;
        private bool _getFreeKeyVisibility;
        private DelegateCommand _enterKeyCommand;

        /// <summary>
        /// The chained constructor runs first, so its free-key check sees _isReferralSystemEnabled
        /// as false. Free-key visibility reflects the real flag only from the next assignment of
        /// KeyValidationResult.
        /// </summary>
        public EnterKeyViewModel(IKeyValidationTextProvider keyValidationTextProvider, bool isReferralSystemEnabled) : this(keyValidationTextProvider)
        {
            _isReferralSystemEnabled = isReferralSystemEnabled;
        }

        public bool AllowPressKey { get; set; } = true;
        public EnterKeyViewModel(IKeyValidationTextProvider keyValidationTextProvider)
        {
            _keyValidationTextProvider = keyValidationTextProvider;
            // Assigning through the property rather than the field runs UpdateText and the
            // free-key check against this initial result. The commands do not exist yet, so their
            // ?. calls are skipped.
            KeyValidationResult = new KeyValidationResult(false, false, string.Empty, false, false, false);
            EnterKeyOrEmail = keyValidationTextProvider.EnterKeyOrEmailText;

            // Key is still null here, so this sets Text to the key instructions.
            UpdateText();
        }

        private DelegateCommand _getKeyCommand;
        private DelegateCommand _acceptCommand;
        private DelegateCommand _reactivateKeyCommand;
        private DelegateCommand _getFreeKeyCommand;

        public System.Windows.Input.ICommand EnterKeyCommand
        {
            // Created once and cached so the RaiseCanExecuteChanged calls in the
            // KeyValidationResult setter reach the instance the view is bound to. It is enabled
            // only while CanAcceptKey holds.
            get { return _enterKeyCommand ?? (_enterKeyCommand = new DelegateCommand(EnterKeyCommandExecute, () => CanAcceptKey)); }
        }

        public System.Windows.Input.ICommand GetKeyCommand
        {
            get { return _getKeyCommand ?? (_getKeyCommand = new DelegateCommand(GetKeyCommandExecute)); }
        }

        public System.Windows.Input.ICommand AcceptCommand
        {
            // Passes the current, space-stripped Key to subscribers and uses the same CanAcceptKey
            // guard as EnterKeyCommand.
            get { return _acceptCommand ?? (_acceptCommand = new DelegateCommand(() => OnAcceptButtonClicked?.Invoke(Key), () => CanAcceptKey)); }
        }

        public System.Windows.Input.ICommand ReactivateKeyCommand
        {
            get { return _reactivateKeyCommand ?? (_reactivateKeyCommand = new DelegateCommand(ReactivateKeyCommandExecute)); }
        }

        public System.Windows.Input.ICommand GetFreeKeyCommand
        {
            get { return _getFreeKeyCommand ?? (_getFreeKeyCommand = new DelegateCommand(GetFreeKeyCommandExecute)); }
        }

        public event Action<string> OnAcceptButtonClicked;
        public event EventHandler OnEnterKeyButtonClicked;
        public event EventHandler OnGetKeyLinkClicked;
        public event EventHandler OnReactivateKeyClicked;
        public event EventHandler OnGetFreeKeyClicked;

        public string EnterKeyOrEmail { get; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                // Assignments while the form is hidden are dropped, so the stored key keeps its
                // last value. Spaces are removed, so "AB CD 12" becomes "ABCD12". Text and the
                // icons are not refreshed until a new KeyValidationResult is assigned.
                if (_isVisible)
                {
                    _key = value.Replace(" ", string.Empty);
                    OnPropertyChanged("Key");
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public KeyValidationResult KeyValidationResult
        {
            get { return _keyValidationResult; }
            set
            {
                _keyValidationResult = value;
                UpdateText();
                UpdateGetFreeKeyVisibility();
                // Every derived property reads KeyValidationResult, so each one is re-announced
                // here. The ?. skips commands the view has not requested yet.
                OnPropertyChanged("IsCrossVisible");
                OnPropertyChanged("IsCheckmarkVisible");
                OnPropertyChanged("KeyValidationResult");
                OnPropertyChanged("IsGetKeyLinkVisible");
                OnPropertyChanged("IsReactivationLinkLinkVisible");
                _acceptCommand?.RaiseCanExecuteChanged();
                _enterKeyCommand?.RaiseCanExecuteChanged();
            }
        }

        public bool IsGetKeyLinkVisible
        {
            // The link shows when the key is not usable here (invalid, or active on another PC),
            // except for a blacklisted key that has not expired. For example, an invalid,
            // blacklisted, unexpired key makes the second part false, so the link is hidden; once
            // that key expires, the link shows.
            get { return (!KeyValidationResult.IsKeyValid || KeyValidationResult.IsKeyActivatedOnOtherPc) && (!KeyValidationResult.IsKeyBlackListed || KeyValidationResult.IsKeyExpired); }
        }

        public bool IsReactivationLinkLinkVisible
        {
            get { return (KeyValidationResult.CanReactivate == true && KeyValidationResult.IsKeyExpired == false); }
        }

        public bool IsEnterKeyFieldDisabled
        {
            get { return _isEnterKeyFieldDisabled; }
            set
            {
                _isEnterKeyFieldDisabled = value;
                OnPropertyChanged("IsEnterKeyFieldDisabled");
            }
        }

        public bool CanAcceptKey
        {
            // A key is accepted only when it is valid and is not an email, not blacklisted and not
            // active on another PC. Both commands and the checkmark use this one rule.
            get { return KeyValidationResult.IsKeyValid && !KeyValidationResult.IsMail && !KeyValidationResult.IsKeyBlackListed && !KeyValidationResult.IsKeyActivatedOnOtherPc; }
        }

        public bool IsCheckmarkVisible
        {
            get { return CanAcceptKey; }
        }

        public bool IsCrossVisible
        {
            // An empty key with a not-valid result shows no cross, so a blank field is not marked
            // wrong. Any non-empty invalid key, an email, a blacklisted key or one active on
            // another PC shows the cross. Cross and checkmark can both be hidden, but they are
            // never both shown.
            get { return !(KeyValidationResult.IsKeyValid || String.IsNullOrEmpty(Key)) || KeyValidationResult.IsMail || KeyValidationResult.IsKeyBlackListed || KeyValidationResult.IsKeyActivatedOnOtherPc; }
        }

        public bool GetFreeKeyVisibility
        {
            get { return _getFreeKeyVisibility; }
            set
            {
                // Equal values return early, so repeated result assignments raise no redundant
                // notification.
                if (_getFreeKeyVisibility == value)
                {
                    return;
                }
                _getFreeKeyVisibility = value;
                OnPropertyChanged("GetFreeKeyVisibility");
            }
        }

        private void EnterKeyCommandExecute()
        {
            OnEnterKeyButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        private void GetKeyCommandExecute()
        {
            OnGetKeyLinkClicked?.Invoke(this, EventArgs.Empty);
        }

        private void ReactivateKeyCommandExecute()
        {
            OnReactivateKeyClicked?.Invoke(this, EventArgs.Empty);
        }

        private void GetFreeKeyCommandExecute()
        {
            OnGetFreeKeyClicked?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateText()
        {
            // Checks run in priority order and the first match wins: empty key, email, expired,
            // blacklisted, activated elsewhere, then valid or not. For example, a key that is both
            // expired and blacklisted shows the expired text.
            var hasKey = !String.IsNullOrEmpty(Key);
            if (!hasKey)
            {
                Text = _keyValidationTextProvider.KeyInstructionsText;
                return;
            }

            if (KeyValidationResult.IsMail)
            {
                Text = _keyValidationTextProvider.KeyInstructionsText;
                return;
            }

            if (KeyValidationResult.IsKeyExpired)
            {
                Text = _keyValidationTextProvider.KeyHasExpiredText;
                return;
            }

            if (KeyValidationResult.IsKeyBlackListed)
            {
                Text = _keyValidationTextProvider.IllegalKeyText;
                return;
            }

            if (KeyValidationResult.IsKeyActivatedOnOtherPc)
            {
                Text = _keyValidationTextProvider.HasAlreadyBeenActivatedText;
                return;
            }
            Text = KeyValidationResult.IsKeyValid ? _keyValidationTextProvider.ThankYouText : _keyValidationTextProvider.UnsuccessfulCaseHandlingInstructionsText;
        }

        private void UpdateGetFreeKeyVisibility()
        {
            // The free-key link appears only for a blacklisted key that has not expired, and only
            // when the referral flag was passed as true.
            GetFreeKeyVisibility = KeyValidationResult.IsKeyBlackListed && !KeyValidationResult.IsKeyExpired && _isReferralSystemEnabled;
        }
    }
}
