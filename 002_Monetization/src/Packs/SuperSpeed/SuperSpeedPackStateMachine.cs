/*
 * Drives a pack's selling flow as a Stateless state machine whose state lives only in
 * CurrentState. The flow runs through an offer, card or PayPal checkout, key entry, a single
 * discount offer and a success dialog. Callers push user and payment signals in through Fire,
 * passing any offer, payment info or key as the first extra parameter. Entry actions set up in the
 * constructor unpack that parameter and raise the matching public event through the injected
 * executor, so views learn what to show. Entering Completed raises Completed and then fires a
 * trigger that returns the machine to Initial.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Monetization.Wizards.SuperSpeed;
using Stateless;

namespace Monetization.Packs.SuperSpeed
{
    public class SuperSpeedPackStateMachine : ISuperSpeedPackStateMachine
    {
        /// <summary>
        /// Every event below is raised inside this executor's Execute rather than invoked directly,
        /// so when and where handlers run depends on its implementation.
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// Built with external state storage, so CurrentState is the only state there is and no
        /// second copy needs syncing.
        /// </summary>
        private readonly StateMachine<SuperSpeedPackSellingState, SuperSpeedPackStateMachineTrigger>
            _stateMachine;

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
        /// <summary>
        /// A plain Action, unlike the other events, raised from Completed's entry action just
        /// before the machine rewinds to Initial.
        /// </summary>
        public event Action Completed;

        public SuperSpeedPackSellingState CurrentState { get; private set; }

        /// <summary>
        /// The initial argument lets a caller resume from any state; it is written to CurrentState
        /// before the machine exists, so no entry action runs for it.
        /// </summary>
        public SuperSpeedPackStateMachine(IExecutor wrapper,
            SuperSpeedPackSellingState initial = SuperSpeedPackSellingState.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            // Stateless reads and writes the state only through these two lambdas.
            _stateMachine = new StateMachine<SuperSpeedPackSellingState, SuperSpeedPackStateMachineTrigger>(
                () => { return CurrentState; },
                s => { CurrentState = s; });

            // Initial has no entry action, so returning here from EnterKeyInstalled or Completed
            // raises nothing; only the next OfferShow shows the offer again.
            _stateMachine.Configure(SuperSpeedPackSellingState.Initial)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferShow, SuperSpeedPackSellingState.Offer)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyInstalledShow,
                    SuperSpeedPackSellingState.EnterKeyInstalled);

            // Closing the first offer does not end the flow but moves to the discount offer;
            // OnOfferShow runs on every entry, including a return from key entry via
            // EnterKeyGetKey.
            _stateMachine.Configure(SuperSpeedPackSellingState.Offer)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked,
                    SuperSpeedPackSellingState.OpenPayPalShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferStripeButtonClicked,
                    SuperSpeedPackSellingState.StripeShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferAlreadyHaveKeyClicked,
                    SuperSpeedPackSellingState
                        .EnterKey)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.DiscountOffer)
                .OnEntry(OnOfferShow);

            // Every exit from here leads to a FromDiscount state, the shared EnterKeyAccept or
            // Completed, and none of those lead back to Offer, so the discount offer is the last
            // offer in a run and closing it completes.
            _stateMachine.Configure(SuperSpeedPackSellingState.DiscountOffer)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked,
                    SuperSpeedPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferStripeButtonClicked,
                    SuperSpeedPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferAlreadyHaveKeyClicked,
                    SuperSpeedPackSellingState.EnterKeyFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.Completed)
                .OnEntry(OnDiscountOfferShow);

            // Entry actions run in the order registered: entered by OfferPayPalButtonClicked it
            // first raises PayPalShoppingCartOpening with the offer, then on every entry raises
            // CloseStripeShoppingCart, which covers arriving here from OpenPayPalTab with the card
            // cart open.
            _stateMachine.Configure(SuperSpeedPackSellingState.OpenPayPalShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.PayPalShoppingCartOpened,
                    SuperSpeedPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked),
                    OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            // Same as OpenPayPalShoppingCart, but once the cart reports it opened the flow goes to
            // EnterKeyFromDiscount and stays on the discount branch.
            _stateMachine.Configure(SuperSpeedPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.PayPalShoppingCartOpened,
                    SuperSpeedPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked),
                    OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            // Only two entry triggers raise an event here: OfferStripeButtonClicked raises
            // StripeShoppingCartOpening with the offer, and PaymentProcessSuccessful raises the
            // success event with payment info. Returning after CardPreCheckFail,
            // PaymentProcessFail or PayPalTabClosed raises nothing. Closing goes to key entry, not
            // to the discount offer.
            _stateMachine.Configure(SuperSpeedPackSellingState.StripeShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked, SuperSpeedPackSellingState.EnterKey)
                .Permit(SuperSpeedPackStateMachineTrigger.PayClicked,
                    SuperSpeedPackSellingState.PaymentProcessing)
                .Permit(SuperSpeedPackStateMachineTrigger.PayPalTabOpened,
                    SuperSpeedPackSellingState.OpenPayPalTab)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.OfferStripeButtonClicked),
                    OnPayWithCardClicked)
                .OnEntryFrom(
                    WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.PaymentProcessSuccessful),
                    OnStripeShoppingCartPaymentProcessSuccessful);

            // Every payment outcome returns to the card cart, which decides by trigger whether to
            // raise anything; PaymentProcessing is only reachable by PayClicked, so its entry
            // action always gets the payment info passed with that Fire.
            _stateMachine.Configure(SuperSpeedPackSellingState.PaymentProcessing)
                .Permit(SuperSpeedPackStateMachineTrigger.CardPreCheckFail,
                    SuperSpeedPackSellingState.StripeShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.PaymentProcessSuccessful,
                    SuperSpeedPackSellingState.StripeShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.PaymentProcessFail,
                    SuperSpeedPackSellingState.StripeShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.PayClicked),
                    OnStripeShoppingCartPayButtonClicked);

            // Discount-branch twin of StripeShoppingCart; closing leads to EnterKeyFromDiscount.
            _stateMachine.Configure(SuperSpeedPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.EnterKeyFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.PayClicked,
                    SuperSpeedPackSellingState.PaymentProcessingFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.PayPalTabOpened,
                    SuperSpeedPackSellingState.OpenPayPalTabFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.OfferStripeButtonClicked),
                    OnPayWithCardClicked)
                .OnEntryFrom(
                    WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.PaymentProcessSuccessful),
                    OnStripeShoppingCartPaymentProcessSuccessful);

            // Outcomes return to StripeShoppingCartFromDiscount rather than the first cart,
            // keeping the discount branch.
            _stateMachine.Configure(SuperSpeedPackSellingState.PaymentProcessingFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.CardPreCheckFail,
                    SuperSpeedPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.PaymentProcessSuccessful,
                    SuperSpeedPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.PaymentProcessFail,
                    SuperSpeedPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked, SuperSpeedPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.PayClicked),
                    OnStripeShoppingCartPayButtonClicked);

            // Ignoring a repeated PayPalTabOpened keeps the state and raises no second
            // PayPalTabOpened, where a trigger not listed would make Fire throw. Closing the tab
            // returns to the card cart silently.
            _stateMachine.Configure(SuperSpeedPackSellingState.OpenPayPalTab)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked, SuperSpeedPackSellingState.EnterKey)
                .Permit(SuperSpeedPackStateMachineTrigger.PayPalTabClosed,
                    SuperSpeedPackSellingState.StripeShoppingCart)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked,
                    SuperSpeedPackSellingState.OpenPayPalShoppingCart)
                .Ignore(SuperSpeedPackStateMachineTrigger.PayPalTabOpened)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.PayPalTabOpened),
                    OnPayPalTabOpened);

            // Mirrors OpenPayPalTab, with every exit staying on the discount branch.
            _stateMachine.Configure(SuperSpeedPackSellingState.OpenPayPalTabFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.EnterKeyFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.OfferPayPalButtonClicked,
                    SuperSpeedPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.PayPalTabClosed,
                    SuperSpeedPackSellingState.StripeShoppingCartFromDiscount)
                .Ignore(SuperSpeedPackStateMachineTrigger.PayPalTabOpened)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.PayPalTabOpened),
                    OnPayPalTabOpened);

            // EnterKeyGetKey sends the user back to the first offer; closing goes to the discount
            // offer.
            _stateMachine.Configure(SuperSpeedPackSellingState.EnterKey)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.DiscountOffer)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyTyping,
                    SuperSpeedPackSellingState.EnterKeyTyping)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyGetKey,
                    SuperSpeedPackSellingState.Offer)
                .OnEntry(OnEnterKeyShow);

            // Discount-branch twin of EnterKey: closing completes, and EnterKeyGetKey returns to
            // the discount offer rather than the first offer.
            _stateMachine.Configure(SuperSpeedPackSellingState.EnterKeyFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.Completed)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyTyping,
                    SuperSpeedPackSellingState.EnterKeyTypingFromDiscount)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyGetKey,
                    SuperSpeedPackSellingState.DiscountOffer)
                .OnEntry(OnEnterKeyShow);

            // PermitReentry makes each EnterKeyTyping exit and re-enter this state, so
            // OnEnterKeyTyping raises EnterKeyTyping with the new key on every change, just as on
            // the first entry from EnterKey.
            _stateMachine.Configure(SuperSpeedPackSellingState.EnterKeyTyping)
                .PermitReentry(SuperSpeedPackStateMachineTrigger.EnterKeyTyping)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.DiscountOffer)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyAccept,
                    SuperSpeedPackSellingState.EnterKeyAccept)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyGetKey,
                    SuperSpeedPackSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.EnterKeyTyping),
                    OnEnterKeyTyping);

            // Same reentry handling as EnterKeyTyping, but closing completes and EnterKeyGetKey
            // goes to the discount offer.
            _stateMachine.Configure(SuperSpeedPackSellingState.EnterKeyTypingFromDiscount)
                .PermitReentry(SuperSpeedPackStateMachineTrigger.EnterKeyTyping)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.Completed)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyAccept,
                    SuperSpeedPackSellingState.EnterKeyAccept)
                .Permit(SuperSpeedPackStateMachineTrigger.EnterKeyGetKey,
                    SuperSpeedPackSellingState.DiscountOffer)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.EnterKeyTyping),
                    OnEnterKeyTyping);

            // Shared by both branches, so after a key is accepted a close completes whether or not
            // the discount offer was shown.
            _stateMachine.Configure(SuperSpeedPackSellingState.EnterKeyAccept)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.Completed)
                .Permit(SuperSpeedPackStateMachineTrigger.SuccessDialogShow,
                    SuperSpeedPackSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.EnterKeyAccept),
                    OnEnterKeyAccept);

            // A separate path from Initial for a key that is already installed: it raises
            // EnterKeyInstalled with the key, and closing returns to Initial without passing
            // through Completed, so Completed is not raised.
            _stateMachine.Configure(SuperSpeedPackSellingState.EnterKeyInstalled)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger.EnterKeyInstalledShow),
                    OnEnterKeyInstalledShow);

            // The close button and OK end the run the same way.
            _stateMachine.Configure(SuperSpeedPackSellingState.SuccessDialog)
                .Permit(SuperSpeedPackStateMachineTrigger.CloseClicked,
                    SuperSpeedPackSellingState.Completed)
                .Permit(SuperSpeedPackStateMachineTrigger.SuccessDialogOkClicked,
                    SuperSpeedPackSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // The only exit is CompletedEventFired, which OnCompleted fires itself, so any other
            // trigger fired here makes Fire throw.
            _stateMachine.Configure(SuperSpeedPackSellingState.Completed)
                .Permit(SuperSpeedPackStateMachineTrigger.CompletedEventFired,
                    SuperSpeedPackSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        /// <summary>
        /// Inside one executor delegate, Completed is invoked before the nested Fire of
        /// CompletedEventFired moves the machine to Initial, leaving the instance ready for another
        /// run.
        /// </summary>
        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                Completed?.Invoke();
                Fire(SuperSpeedPackStateMachineTrigger.CompletedEventFired);
            });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Records every trigger passed to Fire; it is emptied only when a Fire fails, so it holds
        /// the history since the last failure.
        /// </summary>
        private readonly ConcurrentStack<SuperSpeedPackStateMachineTrigger> _triggersStack =
            new ConcurrentStack<SuperSpeedPackStateMachineTrigger>();

        /// <summary>
        /// The whole params array is passed as the single object argument of a one-parameter
        /// trigger, so parameterized entry actions receive the array and read element 0. For
        /// example, Fire(EnterKeyTyping, "AB") hands new object[] { "AB" } to OnEnterKeyTyping,
        /// which raises EnterKeyTyping with key "AB". A trigger whose target entry action reads a
        /// parameter must be fired with one of the cast type.
        /// </summary>
        public void Fire(SuperSpeedPackStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // Pushed before firing so that a failing trigger is on top of the history.
                _triggersStack.Push(trigger);
                var wrapTriggerWithParameters = WrapTriggerWithParameters(trigger);
                // Stateless throws InvalidOperationException when the current state neither
                // permits nor ignores the trigger.
                _stateMachine.Fire<object>(wrapTriggerWithParameters, parameters);
            }
            catch (InvalidOperationException e)
            {
                // Rethrows with the original message followed by the recorded triggers, newest
                // first, draining the stack; the original exception is kept as InnerException.
                var messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(e.Message);
                messageBuilder.AppendLine("Triggers stack:");
                while (_triggersStack.TryPop(out SuperSpeedPackStateMachineTrigger t))
                    messageBuilder.AppendLine(t.ToString());
                throw new InvalidOperationException(messageBuilder.ToString(), e);
            }
        }

        /// <summary>
        /// A new wrapper per call works because Stateless matches OnEntryFrom actions by the
        /// wrapped trigger value, not by wrapper instance; the object type argument lets any
        /// parameter pass validation.
        /// </summary>
        private
            StateMachine<SuperSpeedPackSellingState, SuperSpeedPackStateMachineTrigger>.TriggerWithParameters<object>
            WrapTriggerWithParameters(SuperSpeedPackStateMachineTrigger trigger)
        {
            return
                new StateMachine<SuperSpeedPackSellingState,
                        SuperSpeedPackStateMachineTrigger>.TriggerWithParameters<object>
                    (trigger);
        }

        private void OnStripeShoppingCartOpening(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        private void OnPayPalShoppingCartOpening(object param)
        {
            // param is Fire's params array, so element 0 must be an IOffer or the cast throws.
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

        /// <summary>
        /// Shared by EnterKey and EnterKeyFromDiscount, so this event alone does not tell
        /// subscribers which branch is active.
        /// </summary>
        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() => EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnEnterKeyTyping(object param)
        {
            // A null key passes the cast and is forwarded unchanged in KeyChangedEventArgs.
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterKeyAccept(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Runs only when EnterKeyInstalled is entered via EnterKeyInstalledShow, its only incoming
        /// trigger.
        /// </summary>
        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Both card-cart states use this, so subscribers get the same StripeShoppingCartOpening
        /// event from the first and the discount offer.
        /// </summary>
        private void OnPayWithCardClicked(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        private void OnStripeShoppingCartPayButtonClicked(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartPayButtonClicked?.Invoke(this, new PayButtonClickedEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Runs when the card cart is re-entered after a successful payment, using the payment info
        /// passed with PaymentProcessSuccessful, not the one from PayClicked.
        /// </summary>
        private void OnStripeShoppingCartPaymentProcessSuccessful(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartPaymentProcessSuccessful?.Invoke(this, new SuccessfulPaymentEventArgs(paymentInfo)));
        }

        private void OnPayPalTabOpened(object param)
        {
            // The payment info comes from the PayPalTabOpened Fire that left a card cart; the
            // ignored repeat does not reach here.
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() =>
                PayPalTabOpened?.Invoke(this, new PayPalOpenedEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Runs on every entry to either PayPal cart state and needs no parameter.
        /// </summary>
        private void CloseStripeShoppingCartView()
        {
            _wrapper.Execute(() =>
                CloseStripeShoppingCart?.Invoke(this, EventArgs.Empty));
        }
    }
}
