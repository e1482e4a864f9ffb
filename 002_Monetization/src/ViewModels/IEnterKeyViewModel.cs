/*
 * The key entry panel's typed key, the check result shown for it, and a flag that makes
 * AlreadyHaveKeyUiService.Wire drop key changes while it is set. The accept event carries the key,
 * and the other events carry none.
 */
using System;
using Common.Tools;
using Common.ViewModels;

namespace Monetization.ViewModels
{
    public interface IEnterKeyViewModel : IViewModelWithVisibility
    {
        string Key { get; set; }
        KeyValidationResult KeyValidationResult { get; set; }
        bool IsEnterKeyFieldDisabled { get; set; }

        event Action<string> OnAcceptButtonClicked;
        event EventHandler OnEnterKeyButtonClicked;
        event EventHandler OnGetKeyLinkClicked;
        event EventHandler OnReactivateKeyClicked;
        event EventHandler OnGetFreeKeyClicked;
    }
}
