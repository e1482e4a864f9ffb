/*
 * Contract of the Gold Pack sales flow. The host passes each user action to Fire as a trigger with
 * its arguments, and shows the screen named by each raised event. CurrentState tells which step
 * the flow is at.
 */
using System;
using Monetization.Payments;
using Monetization.Wizards.GoldPackWithStripe;

namespace Monetization.Packs.GoldPackWithStripe
{
    public interface IGoldPackStateMachine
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
        event EventHandler<KeyChangedEventArgs> ReferalUrlOpening;
        event Action Completed;

        GoldPackSellingState CurrentState { get; }

        /// <summary>
        /// GoldPackStateMachine throws InvalidOperationException when the current state does not
        /// permit the trigger. Where an entry handler reads an argument, it expects it first: the
        /// offer, the payment info or the key text.
        /// </summary>
        void Fire(GoldPackStateMachineTrigger trigger, params object[] parameters);
    }
}
