/*
 * Contract of the Mega Pack sales flow: Fire takes each user action as a trigger with arguments,
 * the events name the screens to show, and Completed reports that a flow has ended.
 */
using System;
using Monetization.Payments;
using Monetization.Wizards;

namespace Monetization.Packs
{
    public interface IMegaPackStateMachine
    {
        event EventHandler OfferShow;
        event EventHandler EnterKeyShow;
        event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        event Action Completed;

        MegaPackSellingState CurrentState { get; }

        void Fire(MegaPackStateMachineTrigger trigger, params object[] parameters);
    }
}
