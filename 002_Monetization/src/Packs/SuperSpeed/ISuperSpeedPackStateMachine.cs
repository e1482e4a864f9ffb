/*
 * Declares the contract of the Super Speed sales flow. It has the same events, event for event, as
 * the Remove Branding contract, but is keyed on SuperSpeedPackSellingState and
 * SuperSpeedPackStateMachineTrigger. Callers fire triggers with their arguments, read CurrentState
 * and subscribe to the events.
 */
using System;
using Monetization.Payments;
using Monetization.Wizards.SuperSpeed;

namespace Monetization.Packs.SuperSpeed
{
    public interface ISuperSpeedPackStateMachine
    {
        event EventHandler<OfferAcceptedEventArgs> StripeShoppingCartOpening;
        event EventHandler<OfferAcceptedEventArgs> PayPalShoppingCartOpening;
        event EventHandler<PayButtonClickedEventArgs> StripeShoppingCartPayButtonClicked;
        event EventHandler<SuccessfulPaymentEventArgs> StripeShoppingCartPaymentProcessSuccessful;
        event EventHandler<PayPalOpenedEventArgs> PayPalTabOpened;
        event EventHandler OfferShow;
        event EventHandler DiscountOfferShow;
        event EventHandler EnterKeyShow;
        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        event EventHandler CloseStripeShoppingCart;
        /// <summary>
        /// Completed is a plain Action, unlike the other events, so its handlers get no sender and
        /// no arguments.
        /// </summary>
        event Action Completed;

        SuperSpeedPackSellingState CurrentState { get; }

        void Fire(SuperSpeedPackStateMachineTrigger trigger, params object[] parameters);
    }
}
