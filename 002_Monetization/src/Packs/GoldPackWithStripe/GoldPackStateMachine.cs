/*
 * Runs the Gold Pack purchase flow as a Stateless machine whose state lives in CurrentState. A
 * caller passes each user action to Fire as a trigger with optional arguments, and the machine
 * moves to the permitted state. That state's entry actions then raise events through the executor,
 * which tell the host which screen to show. States come in twin sets: a main set reached from the
 * offer, and a FromDiscount set reached once the offer is closed. Closing the offer or key-entry
 * screens falls back to the discount offer in the main set but ends the flow in the discount set.
 * Both sets meet in the shared EnterKeyAccept state, and Completed resets the machine to Initial.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Monetization.Wizards.GoldPackWithStripe;
using Stateless;

namespace Monetization.Packs.GoldPackWithStripe
{
    /// <summary>
    /// Gold Pack sales flow, built like SuperSpeedPackStateMachine (same states, Fire and trigger
    /// history), with the PayPal cart confirmed by ShoppingCartOpened and a referral path: the
    /// free-key link opens the referral page and OpenedReferalUrl returns to key entry.
    /// </summary>
    public class GoldPackStateMachine : IGoldPackStateMachine
    {
        /// <summary>
        /// Every event is raised inside an action handed to Execute, so the executor decides where
        /// and when the handlers run.
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// Configured once in the constructor. It holds no state of its own and reads and writes
        /// CurrentState through the two lambdas, so CurrentState always shows where the flow is.
        /// </summary>
        private readonly StateMachine<GoldPackSellingState, GoldPackStateMachineTrigger> _stateMachine;

        /// <summary>
        /// Fire pushes every trigger here, and the stack is emptied only when a Fire is rejected. A
        /// failure report therefore lists everything fired since the previous failure or since
        /// construction.
        /// </summary>
        private readonly ConcurrentStack<GoldPackStateMachineTrigger> _triggersStack = new ConcurrentStack<GoldPackStateMachineTrigger>();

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
        public event EventHandler<KeyChangedEventArgs> ReferalUrlOpening;
        public event Action Completed;

        /// <summary>
        /// Written only by the constructor and by the state machine's mutator; the machine reads it
        /// before every transition.
        /// </summary>
        public GoldPackSellingState CurrentState { get; private set; }

        /// <summary>
        /// initial lets the flow start in any state. No entry action runs for it, so no event is
        /// raised until the first Fire.
        /// </summary>
        public GoldPackStateMachine(IExecutor wrapper, GoldPackSellingState initial = GoldPackSellingState.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            _stateMachine = new StateMachine<GoldPackSellingState, GoldPackStateMachineTrigger>(() => CurrentState, s => CurrentState = s);

            // Initial has no entry action, so returning here from EnterKeyInstalled or Completed
            // raises nothing. A flow starts either at the offer or, through EnterKeyInstalledShow,
            // at the installed-key screen.
            _stateMachine.Configure(GoldPackSellingState.Initial)
                .Permit(GoldPackStateMachineTrigger.OfferShow, GoldPackSellingState.Offer)
                .Permit(GoldPackStateMachineTrigger.EnterKeyInstalledShow, GoldPackSellingState.EnterKeyInstalled);

            // CloseClicked on the first offer does not end the flow; it moves on to the discount
            // offer. The PayPal and Stripe triggers must carry the IOffer as their first argument,
            // because the target states' entry handlers read it from there.
            _stateMachine.Configure(GoldPackSellingState.Offer)
                .Permit(GoldPackStateMachineTrigger.OfferPayPalButtonClicked, GoldPackSellingState.OpenPayPalShoppingCart)
                .Permit(GoldPackStateMachineTrigger.OfferStripeButtonClicked, GoldPackSellingState.StripeShoppingCart)
                .Permit(GoldPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, GoldPackSellingState.EnterKey)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.DiscountOffer)
                .OnEntry(OnOfferShow);

            // Accepts the same four triggers as Offer, each leading to the FromDiscount twin of
            // Offer's target, and here CloseClicked ends the flow. It is entered by CloseClicked
            // from Offer, EnterKey and EnterKeyTyping, and by EnterKeyGetKey from both discount
            // key-entry states.
            _stateMachine.Configure(GoldPackSellingState.DiscountOffer)
                .Permit(GoldPackStateMachineTrigger.OfferPayPalButtonClicked, GoldPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.OfferStripeButtonClicked, GoldPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, GoldPackSellingState.EnterKeyFromDiscount)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.Completed)
                .OnEntry(OnDiscountOfferShow);

            // Both entry routes, from Offer and from OpenPayPalTab, use OfferPayPalButtonClicked.
            // Each entry therefore raises PayPalShoppingCartOpening with the IOffer from the first
            // argument, and also CloseStripeShoppingCart. ShoppingCartOpened then moves on to key
            // entry.
            _stateMachine.Configure(GoldPackSellingState.OpenPayPalShoppingCart)
                .Permit(GoldPackStateMachineTrigger.ShoppingCartOpened, GoldPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.OfferPayPalButtonClicked), OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            // Discount twin of OpenPayPalShoppingCart, entered from DiscountOffer or
            // OpenPayPalTabFromDiscount; ShoppingCartOpened leads to EnterKeyFromDiscount instead.
            _stateMachine.Configure(GoldPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.ShoppingCartOpened, GoldPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.OfferPayPalButtonClicked), OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            // The card cart is entered by five triggers, and only two of them raise an event.
            // OfferStripeButtonClicked raises StripeShoppingCartOpening with the IOffer.
            // PaymentProcessSuccessful raises the success event with the IPaymentInfo. Coming back
            // through CardPreCheckFail, PaymentProcessFail or PayPalTabClosed is silent.
            // CloseClicked goes to key entry, not to the discount offer.
            _stateMachine.Configure(GoldPackSellingState.StripeShoppingCart)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.EnterKey)
                .Permit(GoldPackStateMachineTrigger.PayClicked, GoldPackSellingState.PaymentProcessing)
                .Permit(GoldPackStateMachineTrigger.PayPalTabOpened, GoldPackSellingState.OpenPayPalTab)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.OfferStripeButtonClicked), OnPayWithCardClicked)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.PaymentProcessSuccessful), OnStripeShoppingCartPaymentProcessSuccessful);

            // Entered only by PayClicked, whose first argument must be the IPaymentInfo for the
            // pay-button event. Every payment outcome returns to the card cart, and CloseClicked
            // during processing goes to key entry.
            _stateMachine.Configure(GoldPackSellingState.PaymentProcessing)
                .Permit(GoldPackStateMachineTrigger.CardPreCheckFail, GoldPackSellingState.StripeShoppingCart)
                .Permit(GoldPackStateMachineTrigger.PaymentProcessSuccessful, GoldPackSellingState.StripeShoppingCart)
                .Permit(GoldPackStateMachineTrigger.PaymentProcessFail, GoldPackSellingState.StripeShoppingCart)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.PayClicked), OnStripeShoppingCartPayButtonClicked);

            // Discount twin of StripeShoppingCart with the same entry events. CloseClicked leads
            // to EnterKeyFromDiscount, and paying or opening the PayPal tab leads to the
            // FromDiscount states.
            _stateMachine.Configure(GoldPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.EnterKeyFromDiscount)
                .Permit(GoldPackStateMachineTrigger.PayClicked, GoldPackSellingState.PaymentProcessingFromDiscount)
                .Permit(GoldPackStateMachineTrigger.PayPalTabOpened, GoldPackSellingState.OpenPayPalTabFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.OfferStripeButtonClicked), OnPayWithCardClicked)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.PaymentProcessSuccessful), OnStripeShoppingCartPaymentProcessSuccessful);

            // Discount twin of PaymentProcessing; every outcome returns to
            // StripeShoppingCartFromDiscount.
            _stateMachine.Configure(GoldPackSellingState.PaymentProcessingFromDiscount)
                .Permit(GoldPackStateMachineTrigger.CardPreCheckFail, GoldPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.PaymentProcessSuccessful, GoldPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.PaymentProcessFail, GoldPackSellingState.StripeShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.PayClicked), OnStripeShoppingCartPayButtonClicked);

            // Ignore turns a repeated PayPalTabOpened into a no-op here: it neither throws nor
            // re-runs the entry action, so PayPalTabOpened is raised once per visit.
            // PayPalTabClosed returns to the card cart without an event. OfferPayPalButtonClicked
            // switches to the PayPal cart, whose entry closes the card cart view.
            _stateMachine.Configure(GoldPackSellingState.OpenPayPalTab)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.EnterKey)
                .Permit(GoldPackStateMachineTrigger.PayPalTabClosed, GoldPackSellingState.StripeShoppingCart)
                .Permit(GoldPackStateMachineTrigger.OfferPayPalButtonClicked, GoldPackSellingState.OpenPayPalShoppingCart)
                .Ignore(GoldPackStateMachineTrigger.PayPalTabOpened)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.PayPalTabOpened), OnPayPalTabOpened);

            // Discount twin of OpenPayPalTab; its exits lead to the FromDiscount states.
            _stateMachine.Configure(GoldPackSellingState.OpenPayPalTabFromDiscount)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.EnterKeyFromDiscount)
                .Permit(GoldPackStateMachineTrigger.OfferPayPalButtonClicked, GoldPackSellingState.OpenPayPalShoppingCartFromDiscount)
                .Permit(GoldPackStateMachineTrigger.PayPalTabClosed, GoldPackSellingState.StripeShoppingCartFromDiscount)
                .Ignore(GoldPackStateMachineTrigger.PayPalTabOpened)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.PayPalTabOpened), OnPayPalTabOpened);

            // Raises EnterKeyShow on every entry. The entries are: after ShoppingCartOpened; after
            // CloseClicked in the card cart, in payment processing or in the PayPal tab; and after
            // OfferAlreadyHaveKeyClicked. Closing falls back to the discount offer, and
            // EnterKeyGetKey returns to the offer.
            _stateMachine.Configure(GoldPackSellingState.EnterKey)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetFreeKey, GoldPackSellingState.OpenReferalUrl)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.DiscountOffer)
                .Permit(GoldPackStateMachineTrigger.EnterKeyTyping, GoldPackSellingState.EnterKeyTyping)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetKey, GoldPackSellingState.Offer)
                .OnEntry(OnEnterKeyShow);

            // Discount-branch key entry: closing ends the flow, and EnterKeyGetKey returns to the
            // discount offer instead of the offer.
            _stateMachine.Configure(GoldPackSellingState.EnterKeyFromDiscount)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetFreeKey, GoldPackSellingState.OpenReferalUrlFromDiscount)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.Completed)
                .Permit(GoldPackStateMachineTrigger.EnterKeyTyping, GoldPackSellingState.EnterKeyTypingFromDiscount)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetKey, GoldPackSellingState.DiscountOffer)
                .OnEntry(OnEnterKeyShow);

            // Entered by EnterKeyTyping, from key entry or by re-entry, or by OpenedReferalUrl.
            // Only the first route runs OnEnterKeyTyping, which needs the key text as the first
            // argument.
            _stateMachine.Configure(GoldPackSellingState.EnterKeyTyping)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetFreeKey, GoldPackSellingState.OpenReferalUrl)
                .PermitReentry(GoldPackStateMachineTrigger.EnterKeyTyping)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.DiscountOffer)
                .Permit(GoldPackStateMachineTrigger.EnterKeyAccept, GoldPackSellingState.EnterKeyAccept)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetKey, GoldPackSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);

            // EnterKeyAccept leads to the shared EnterKeyAccept state, where both branches join.
            // Closing here ends the flow instead of showing the discount offer.
            _stateMachine.Configure(GoldPackSellingState.EnterKeyTypingFromDiscount)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetFreeKey, GoldPackSellingState.OpenReferalUrlFromDiscount)
                .PermitReentry(GoldPackStateMachineTrigger.EnterKeyTyping)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.Completed)
                .Permit(GoldPackStateMachineTrigger.EnterKeyAccept, GoldPackSellingState.EnterKeyAccept)
                .Permit(GoldPackStateMachineTrigger.EnterKeyGetKey, GoldPackSellingState.DiscountOffer)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);

            // The free-key link opens the referral page; the wizard then fires OpenedReferalUrl, which
            // returns to key entry without raising an event.
            _stateMachine.Configure(GoldPackSellingState.OpenReferalUrl)
                .Permit(GoldPackStateMachineTrigger.OpenedReferalUrl, GoldPackSellingState.EnterKeyTyping)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.EnterKeyGetFreeKey), OnReferalUrlOpening);

            // Discount twin of OpenReferalUrl, returning to EnterKeyTypingFromDiscount;
            // EnterKeyGetFreeKey must carry a string first argument.
            _stateMachine.Configure(GoldPackSellingState.OpenReferalUrlFromDiscount)
                .Permit(GoldPackStateMachineTrigger.OpenedReferalUrl, GoldPackSellingState.EnterKeyTypingFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.EnterKeyGetFreeKey), OnReferalUrlOpening);

            // Shared by both branches, so from here on both paths behave alike: CloseClicked ends
            // the flow and SuccessDialogShow opens the success dialog.
            _stateMachine.Configure(GoldPackSellingState.EnterKeyAccept)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.Completed)
                .Permit(GoldPackStateMachineTrigger.SuccessDialogShow, GoldPackSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);

            // Closing the installed-key screen goes straight back to Initial, so Completed is not
            // raised on this path. EnterKeyInstalledShow must carry the key as its first argument.
            _stateMachine.Configure(GoldPackSellingState.EnterKeyInstalled)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(GoldPackStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            // The close button and OK both end the flow in Completed.
            _stateMachine.Configure(GoldPackSellingState.SuccessDialog)
                .Permit(GoldPackStateMachineTrigger.CloseClicked, GoldPackSellingState.Completed)
                .Permit(GoldPackStateMachineTrigger.SuccessDialogOkClicked, GoldPackSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // The only way out is CompletedEventFired, which OnCompleted fires itself, so callers
            // never fire it.
            _stateMachine.Configure(GoldPackSellingState.Completed)
                .Permit(GoldPackStateMachineTrigger.CompletedEventFired, GoldPackSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        /// <summary>
        /// Raises Completed first, then fires CompletedEventFired from inside the same executor
        /// action to move back to Initial. If the executor runs the action later, CurrentState
        /// stays Completed until then. Any other trigger fired in the meantime is rejected, because
        /// Completed permits only CompletedEventFired.
        /// </summary>
        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                Completed?.Invoke();
                Fire(GoldPackStateMachineTrigger.CompletedEventFired);
            });
        }

        /// <summary>
        /// Raised on entry to the success dialog, which is reached only through SuccessDialogShow
        /// from EnterKeyAccept.
        /// </summary>
        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Every trigger, with or without arguments, is fired as a one-argument trigger whose
        /// argument is the whole parameters array. Entry handlers therefore cast their argument to
        /// object[] and read element 0. For example, Fire(OfferStripeButtonClicked, offer) hands
        /// OnPayWithCardClicked new object[] { offer }. A trigger whose handler reads an argument
        /// must be fired with at least one argument of the right type.
        /// </summary>
        public void Fire(GoldPackStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // Pushed before firing, so a rejected trigger heads the listing.
                _triggersStack.Push(trigger);
                _stateMachine.Fire<object>(WrapTriggerWithParameters(trigger), parameters);
            }
            catch (InvalidOperationException e)
            {
                // Stateless throws InvalidOperationException when the current state does not
                // permit the trigger. Popping writes every trigger, newest first, into the message
                // and empties the stack. Example from Initial: OfferShow, then CloseClicked, then
                // PayClicked in DiscountOffer lists PayClicked, CloseClicked, OfferShow.
                var messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(e.Message);
                messageBuilder.AppendLine("Triggers stack:");
                while (_triggersStack.TryPop(out GoldPackStateMachineTrigger t))
                    messageBuilder.AppendLine(t.ToString());
                // The original exception becomes the inner exception. Exceptions of other types,
                // such as a failed cast in an entry handler, pass through Fire and leave the
                // pushed triggers in place.
                throw new InvalidOperationException(messageBuilder.ToString(), e);
            }
        }

        /// <summary>
        /// Creates a new descriptor on each call, used both to register OnEntryFrom actions and to
        /// fire. Stateless matches entry actions by the wrapped trigger value, so separate
        /// instances line up.
        /// </summary>
        private StateMachine<GoldPackSellingState, GoldPackStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(GoldPackStateMachineTrigger trigger)
        {
            return new StateMachine<GoldPackSellingState, GoldPackStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }

        /// <summary>
        /// Element 0 of the Fire arguments must be the IOffer. It is read before Execute, so a
        /// missing or wrong argument throws during the transition rather than in the executor.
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
        /// The key is read before Execute and captured by the lambda, so handlers see the text
        /// given to this Fire even if they run later. A null first argument arrives as a null Key.
        /// </summary>
        private void OnEnterKeyTyping(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// The first argument of EnterKeyGetFreeKey is passed on as Key. The machine then waits in
        /// an OpenReferalUrl state until OpenedReferalUrl.
        /// </summary>
        private void OnReferalUrlOpening(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => ReferalUrlOpening?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Runs only on EnterKeyAccept from either typing state; the accepted key is that trigger's
        /// first argument.
        /// </summary>
        private void OnEnterKeyAccept(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Raised as EnterKeyInstalled, carrying the key that EnterKeyInstalledShow brought in from
        /// Initial.
        /// </summary>
        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Entering either card cart through OfferStripeButtonClicked raises
        /// StripeShoppingCartOpening with the chosen offer.
        /// </summary>
        private void OnPayWithCardClicked(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        /// <summary>
        /// The first argument of PayClicked must be an IPaymentInfo; it is handed on in
        /// PayButtonClickedEventArgs.
        /// </summary>
        private void OnStripeShoppingCartPayButtonClicked(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartPayButtonClicked?.Invoke(this, new PayButtonClickedEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Runs when PaymentProcessSuccessful takes a processing state back to its card cart; the
        /// trigger's first argument must be an IPaymentInfo.
        /// </summary>
        private void OnStripeShoppingCartPaymentProcessSuccessful(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartPaymentProcessSuccessful?.Invoke(this, new SuccessfulPaymentEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Runs once per visit to a PayPal tab state, since repeated PayPalTabOpened triggers are
        /// ignored there; the first argument must be an IPaymentInfo.
        /// </summary>
        private void OnPayPalTabOpened(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => PayPalTabOpened?.Invoke(this, new PayPalOpenedEventArgs(paymentInfo)));
        }

        /// <summary>
        /// Raised on every entry to either PayPal cart state, including a switch from the PayPal
        /// tab, so the card cart view can close.
        /// </summary>
        private void CloseStripeShoppingCartView()
        {
            _wrapper.Execute(() => CloseStripeShoppingCart?.Invoke(this, EventArgs.Empty));
        }
    }
}
