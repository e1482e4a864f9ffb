/*
 * Drives the Remove Branding sales screens as a Stateless state machine whose state lives in
 * CurrentState. Callers push user and payment actions through Fire. Permitted transitions run
 * entry actions, and these raise this class's events through the executor, passing on the offer,
 * payment info or key given to Fire. Offer and DiscountOffer each lead to card, PayPal and
 * key-entry states. The discount branch uses separate FromDiscount states, whose Close paths lead
 * toward Completed rather than back to a discount offer. Completed raises its event and then
 * returns the machine to Initial, so one instance can run the flow again.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Monetization.Wizards.RemoveBranding;
using Stateless;

namespace Monetization.Packs.RemoveBranding
{
    /// <summary>
    /// Remove Branding sales flow, built like SuperSpeedPackStateMachine (same states, Fire and
    /// trigger history). The pack has no referral page, so the free-key link leaves key entry as
    /// it is.
    /// </summary>
    public class RemoveBrandingPackStateMachine : IRemoveBrandingPackStateMachine
    {
        /// <summary>
        /// Every event is raised inside an action passed to _wrapper.Execute, so subscribers run
        /// wherever that executor runs it.
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// Keyed on selling state and trigger, and configured once in the constructor.
        /// </summary>
        private readonly StateMachine<RemoveBrandingPackSellingState, RemoveBrandingPackStateMachineTrigger> _stateMachine;

        /// <summary>
        /// Each trigger is pushed here before it is fired. The stack is drained only when a
        /// transition fails, so it holds every trigger since construction or since the last
        /// failure, and the error message lists them newest first.
        /// </summary>
        private readonly ConcurrentStack<RemoveBrandingPackStateMachineTrigger> _triggersStack = new ConcurrentStack<RemoveBrandingPackStateMachineTrigger>();

        public event EventHandler<OfferAcceptedEventArgs> StripeShoppingCartOpening;
        public event EventHandler<OfferAcceptedEventArgs> PayPalShoppingCartOpening;
        public event EventHandler<PayButtonClickedEventArgs> StripeShoppingCartPayButtonClicked;
        public event EventHandler<SuccessfulPaymentEventArgs> StripeShoppingCartPaymentProcessSuccessful;
        public event EventHandler<PayPalOpenedEventArgs> PayPalTabOpened;
        public event EventHandler OfferShow;
        public event EventHandler DiscountOfferShow;
        public event EventHandler EnterKeyShow;
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        public event EventHandler SuccessDialog;
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        public event EventHandler CloseStripeShoppingCart;
        public event Action Completed;

        /// <summary>
        /// Backing store of the machine: the accessor and mutator given to the StateMachine read
        /// and write this property, so it always matches the machine's state.
        /// </summary>
        public RemoveBrandingPackSellingState CurrentState { get; private set; }

        /// <summary>
        /// initial lets a caller start at any state. Construction only sets it, and no entry action
        /// runs until a trigger is fired.
        /// </summary>
        public RemoveBrandingPackStateMachine(IExecutor wrapper, RemoveBrandingPackSellingState initial = RemoveBrandingPackSellingState.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            // External state storage: Stateless reads the state through the first lambda and
            // writes each transition through the second.
            _stateMachine = new StateMachine<RemoveBrandingPackSellingState, RemoveBrandingPackStateMachineTrigger>(() => CurrentState, s => CurrentState = s);

            // Initial has two exits: the offer screen, or EnterKeyInstalled, whose entry action
            // needs a key string as the first Fire argument.
            _stateMachine.Configure(RemoveBrandingPackSellingState.Initial)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferShow, RemoveBrandingPackSellingState.Offer)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyInstalledShow, RemoveBrandingPackSellingState.EnterKeyInstalled);

            // Closing the first offer does not end the flow; it leads to DiscountOffer. Any entry
            // into Offer raises OfferShow, including entry through EnterKeyGetKey from key entry.
            _stateMachine.Configure(RemoveBrandingPackSellingState.Offer)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked, RemoveBrandingPackSellingState.OpenPayPalShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferStripeButtonClicked, RemoveBrandingPackSellingState.StripeShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, RemoveBrandingPackSellingState.EnterKey)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.DiscountOffer)
                .OnEntry(OnOfferShow);

            // Has the same buttons as Offer, but each one leads to a FromDiscount twin. Closing
            // this screen completes the flow.
            _stateMachine.Configure(RemoveBrandingPackSellingState.DiscountOffer)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked, RemoveBrandingPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferStripeButtonClicked, RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, RemoveBrandingPackSellingState.EnterKeyFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.Completed)
                .OnEntry(OnDiscountOfferShow);

            // Entered by OfferPayPalButtonClicked with an IOffer argument, either from Offer or
            // from OpenPayPalTab; that entry raises PayPalShoppingCartOpening. Every entry also
            // raises CloseStripeShoppingCart, including entry from the PayPal tab of the card
            // cart. PayPalShoppingCartOpened moves on to key entry.
            _stateMachine.Configure(RemoveBrandingPackSellingState.OpenPayPalShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayPalShoppingCartOpened, RemoveBrandingPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked), OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            // Discount twin of OpenPayPalShoppingCart; once the cart has opened, key entry
            // continues on the discount branch.
            _stateMachine.Configure(RemoveBrandingPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayPalShoppingCartOpened, RemoveBrandingPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked), OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            // Card cart. Entered from Offer with an IOffer argument, it raises
            // StripeShoppingCartOpening. Re-entered from PaymentProcessing by
            // PaymentProcessSuccessful with an IPaymentInfo argument, it raises the success event.
            // CardPreCheckFail, PaymentProcessFail and PayPalTabClosed also come back here, but
            // without raising any event.
            _stateMachine.Configure(RemoveBrandingPackSellingState.StripeShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.EnterKey)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayClicked, RemoveBrandingPackSellingState.PaymentProcessing)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayPalTabOpened, RemoveBrandingPackSellingState.OpenPayPalTab)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.OfferStripeButtonClicked), OnPayWithCardClicked)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.PaymentProcessSuccessful), OnStripeShoppingCartPaymentProcessSuccessful);

            // Waits for the charge result after PayClicked, whose IPaymentInfo argument is passed
            // on in StripeShoppingCartPayButtonClicked. All three outcomes go back to the card
            // cart, and only success raises an event there. Closing during a payment goes to key
            // entry.
            _stateMachine.Configure(RemoveBrandingPackSellingState.PaymentProcessing)
                .Permit(RemoveBrandingPackStateMachineTrigger.CardPreCheckFail, RemoveBrandingPackSellingState.StripeShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.PaymentProcessSuccessful, RemoveBrandingPackSellingState.StripeShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.PaymentProcessFail, RemoveBrandingPackSellingState.StripeShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.PayClicked), OnStripeShoppingCartPayButtonClicked);

            // Discount twin of the card cart: Close leads to EnterKeyFromDiscount and paying leads
            // to PaymentProcessingFromDiscount.
            _stateMachine.Configure(RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.EnterKeyFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayClicked, RemoveBrandingPackSellingState.PaymentProcessingFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayPalTabOpened, RemoveBrandingPackSellingState.OpenPayPalTabFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.OfferStripeButtonClicked), OnPayWithCardClicked)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.PaymentProcessSuccessful), OnStripeShoppingCartPaymentProcessSuccessful);

            // Discount twin of PaymentProcessing; every outcome returns to the discount card cart.
            _stateMachine.Configure(RemoveBrandingPackSellingState.PaymentProcessingFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.CardPreCheckFail, RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.PaymentProcessSuccessful, RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.PaymentProcessFail, RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.PayClicked), OnStripeShoppingCartPayButtonClicked);

            // PayPal tab of the card cart. The Ignore drops a repeated PayPalTabOpened while the
            // tab is open, so OnPayPalTabOpened runs only on entry from the cart. Closing the tab
            // returns to the cart without any event. OfferPayPalButtonClicked moves to the PayPal
            // cart, whose entry raises CloseStripeShoppingCart.
            _stateMachine.Configure(RemoveBrandingPackSellingState.OpenPayPalTab)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.EnterKey)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayPalTabClosed, RemoveBrandingPackSellingState.StripeShoppingCart)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked, RemoveBrandingPackSellingState.OpenPayPalShoppingCart)
                .Ignore(RemoveBrandingPackStateMachineTrigger.PayPalTabOpened)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.PayPalTabOpened), OnPayPalTabOpened);

            // Discount twin of OpenPayPalTab; every exit stays on the discount branch.
            _stateMachine.Configure(RemoveBrandingPackSellingState.OpenPayPalTabFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.EnterKeyFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.OfferPayPalButtonClicked, RemoveBrandingPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.PayPalTabClosed, RemoveBrandingPackSellingState.StripeShoppingCartFromDiscount)
                .Ignore(RemoveBrandingPackStateMachineTrigger.PayPalTabOpened)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.PayPalTabOpened), OnPayPalTabOpened);

            // Key entry on the main branch, reached by Offer's already-have-key button, from the
            // PayPal cart, or by closing the card cart or a payment in progress. Each entry raises
            // EnterKeyShow. Close leads to DiscountOffer and EnterKeyGetKey leads back to Offer.
            _stateMachine.Configure(RemoveBrandingPackSellingState.EnterKey)
                .Ignore(RemoveBrandingPackStateMachineTrigger.EnterKeyGetFreeKey)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.DiscountOffer)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyTyping, RemoveBrandingPackSellingState.EnterKeyTyping)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyGetKey, RemoveBrandingPackSellingState.Offer)
                .OnEntry(OnEnterKeyShow);

            // Discount twin of EnterKey: Close completes the flow and EnterKeyGetKey returns to
            // DiscountOffer.
            _stateMachine.Configure(RemoveBrandingPackSellingState.EnterKeyFromDiscount)
                .Ignore(RemoveBrandingPackStateMachineTrigger.EnterKeyGetFreeKey)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.Completed)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyTyping, RemoveBrandingPackSellingState.EnterKeyTypingFromDiscount)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyGetKey, RemoveBrandingPackSellingState.DiscountOffer)
                .OnEntry(OnEnterKeyShow);

            // PermitReentry lets each EnterKeyTyping trigger re-enter this state, so every change,
            // fired with the current key string, raises EnterKeyTyping again. EnterKeyShow is
            // raised only by EnterKey, not while typing.
            _stateMachine.Configure(RemoveBrandingPackSellingState.EnterKeyTyping)
                .Ignore(RemoveBrandingPackStateMachineTrigger.EnterKeyGetFreeKey)
                .PermitReentry(RemoveBrandingPackStateMachineTrigger.EnterKeyTyping)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.DiscountOffer)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyAccept, RemoveBrandingPackSellingState.EnterKeyAccept)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyGetKey, RemoveBrandingPackSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);

            // Discount twin of EnterKeyTyping. EnterKeyAccept leads to the shared EnterKeyAccept
            // state, so both branches end the same way once a key is accepted.
            _stateMachine.Configure(RemoveBrandingPackSellingState.EnterKeyTypingFromDiscount)
                .Ignore(RemoveBrandingPackStateMachineTrigger.EnterKeyGetFreeKey)
                .PermitReentry(RemoveBrandingPackStateMachineTrigger.EnterKeyTyping)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.Completed)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyAccept, RemoveBrandingPackSellingState.EnterKeyAccept)
                .Permit(RemoveBrandingPackStateMachineTrigger.EnterKeyGetKey, RemoveBrandingPackSellingState.DiscountOffer)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);

            // Entered with the accepted key as the first argument, which is passed on in
            // EnterKeyAccept. From here the success dialog or Close leads to Completed.
            _stateMachine.Configure(RemoveBrandingPackSellingState.EnterKeyAccept)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.Completed)
                .Permit(RemoveBrandingPackStateMachineTrigger.SuccessDialogShow, RemoveBrandingPackSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);

            // Close returns straight to Initial, so this path never passes through Completed and
            // never raises Completed.
            _stateMachine.Configure(RemoveBrandingPackSellingState.EnterKeyInstalled)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            // Both Close and OK end the flow in Completed.
            _stateMachine.Configure(RemoveBrandingPackSellingState.SuccessDialog)
                .Permit(RemoveBrandingPackStateMachineTrigger.CloseClicked, RemoveBrandingPackSellingState.Completed)
                .Permit(RemoveBrandingPackStateMachineTrigger.SuccessDialogOkClicked, RemoveBrandingPackSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // OnCompleted raises Completed and then fires CompletedEventFired, which returns the
            // machine to Initial for another run.
            _stateMachine.Configure(RemoveBrandingPackSellingState.Completed)
                .Permit(RemoveBrandingPackStateMachineTrigger.CompletedEventFired, RemoveBrandingPackSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        /// <summary>
        /// Completed is raised before CompletedEventFired is fired, both inside one Execute action,
        /// so subscribers see the state still at Completed.
        /// </summary>
        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                Completed?.Invoke();
                Fire(RemoveBrandingPackStateMachineTrigger.CompletedEventFired);
            });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Each trigger is fired as a TriggerWithParameters&lt;object&gt; whose single argument is
        /// the whole parameters array, so entry handlers cast it to object[] and read element 0.
        /// For example, Fire(OfferStripeButtonClicked, offer) while in Offer hands
        /// OnPayWithCardClicked the array { offer }. A trigger given no parameters passes an empty
        /// array, so any trigger whose entry handler reads element 0 must be given an argument.
        /// </summary>
        public void Fire(RemoveBrandingPackStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // Pushed before firing, so that a rejected trigger sits on top of the history in
                // the error message.
                _triggersStack.Push(trigger);
                // The params array is passed as one object argument; it is not spread.
                _stateMachine.Fire<object>(WrapTriggerWithParameters(trigger), parameters);
            }
            catch (InvalidOperationException e)
            {
                // Stateless throws InvalidOperationException for a trigger that is not permitted
                // in the current state. The new exception keeps that one as its inner exception
                // and adds the trigger history. Example: Fire(PayClicked) while in Offer lists
                // PayClicked first, then the earlier triggers.
                var messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(e.Message);
                messageBuilder.AppendLine("Triggers stack:");
                // Popping empties the stack, so the next failure reports only triggers fired after
                // this one.
                while (_triggersStack.TryPop(out RemoveBrandingPackStateMachineTrigger t))
                    messageBuilder.AppendLine(t.ToString());
                throw new InvalidOperationException(messageBuilder.ToString(), e);
            }
        }

        /// <summary>
        /// A fresh wrapper on each call is enough, because Stateless matches transitions and entry
        /// actions by the wrapped trigger value.
        /// </summary>
        private StateMachine<RemoveBrandingPackSellingState, RemoveBrandingPackStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(RemoveBrandingPackStateMachineTrigger trigger)
        {
            return new StateMachine<RemoveBrandingPackSellingState, RemoveBrandingPackStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }

        /// <summary>
        /// param is the array given to Fire, and its first element must be an IOffer; otherwise the
        /// cast throws, and an empty array throws as well.
        /// </summary>
        private void OnPayPalShoppingCartOpening(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => PayPalShoppingCartOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        private void OnOfferShow()
        {
            _wrapper.Execute(() => OfferShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnDiscountOfferShow()
        {
            _wrapper.Execute(() => DiscountOfferShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() => EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// The first Fire argument is the key text; a null key passes the cast and is handed on as
        /// null.
        /// </summary>
        private void OnEnterKeyTyping(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Same contract as typing: element 0 is the accepted key string.
        /// </summary>
        private void OnEnterKeyAccept(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Runs on EnterKeyInstalledShow from Initial; element 0 is the installed key string.
        /// </summary>
        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Entry action of both card cart states when reached through OfferStripeButtonClicked;
        /// element 0 must be the chosen offer.
        /// </summary>
        private void OnPayWithCardClicked(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        /// <summary>
        /// Element 0 is the IPaymentInfo given with PayClicked, handed on unchanged.
        /// </summary>
        private void OnStripeShoppingCartPayButtonClicked(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartPayButtonClicked?.Invoke(this, new PayButtonClickedEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Runs when PaymentProcessSuccessful returns to either card cart; element 0 is the paid
        /// IPaymentInfo.
        /// </summary>
        private void OnStripeShoppingCartPaymentProcessSuccessful(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartPaymentProcessSuccessful?.Invoke(this, new SuccessfulPaymentEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Element 0 is the IPaymentInfo given with PayPalTabOpened from the card cart.
        /// </summary>
        private void OnPayPalTabOpened(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => PayPalTabOpened?.Invoke(this, new PayPalOpenedEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Parameterless entry action of both PayPal cart states, so it runs on every entry into
        /// them.
        /// </summary>
        private void CloseStripeShoppingCartView()
        {
            _wrapper.Execute(() => CloseStripeShoppingCart?.Invoke(this, EventArgs.Empty));
        }
    }
}
