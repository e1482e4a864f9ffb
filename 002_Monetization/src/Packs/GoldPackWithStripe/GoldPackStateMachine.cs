using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Stateless;
using S = Monetization.Wizards.GoldPackWithStripe.GoldPackSellingState;
using T = Monetization.Wizards.GoldPackWithStripe.GoldPackStateMachineTrigger;

namespace Monetization.Packs.GoldPackWithStripe
{
    /// <summary>
    /// Gold Pack sales flow, built like SuperSpeedPackStateMachine (same states, Fire and trigger
    /// history), with the PayPal cart confirmed by ShoppingCartOpened and a referral path: the
    /// free-key link opens the referral page and OpenedReferalUrl returns to key entry.
    /// </summary>
    public class GoldPackStateMachine : IGoldPackStateMachine
    {
        private readonly IExecutor _wrapper;

        private readonly StateMachine<S, T> _stateMachine;

        private readonly ConcurrentStack<T> _triggersStack = new ConcurrentStack<T>();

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

        public S CurrentState { get; private set; }

        public GoldPackStateMachine(IExecutor wrapper, S initial = S.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            _stateMachine = new StateMachine<S, T>(() => CurrentState, s => CurrentState = s);

            _stateMachine.Configure(S.Initial)
                .Permit(T.OfferShow, S.Offer)
                .Permit(T.EnterKeyInstalledShow, S.EnterKeyInstalled);

            _stateMachine.Configure(S.Offer)
                .Permit(T.OfferPayPalButtonClicked, S.OpenPayPalShoppingCart)
                .Permit(T.OfferStripeButtonClicked, S.StripeShoppingCart)
                .Permit(T.OfferAlreadyHaveKeyClicked, S.EnterKey)
                .Permit(T.CloseClicked, S.DiscountOffer)
                .OnEntry(OnOfferShow);

            _stateMachine.Configure(S.DiscountOffer)
                .Permit(T.OfferPayPalButtonClicked, S.OpenPayPalShoppingCartFromDiscount)
                .Permit(T.OfferStripeButtonClicked, S.StripeShoppingCartFromDiscount)
                .Permit(T.OfferAlreadyHaveKeyClicked, S.EnterKeyFromDiscount)
                .Permit(T.CloseClicked, S.Completed)
                .OnEntry(OnDiscountOfferShow);

            _stateMachine.Configure(S.OpenPayPalShoppingCart)
                .Permit(T.ShoppingCartOpened, S.EnterKey)
                .OnEntryFrom(Wrap(T.OfferPayPalButtonClicked), OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            _stateMachine.Configure(S.OpenPayPalShoppingCartFromDiscount)
                .Permit(T.ShoppingCartOpened, S.EnterKeyFromDiscount)
                .OnEntryFrom(Wrap(T.OfferPayPalButtonClicked), OnPayPalShoppingCartOpening)
                .OnEntry(CloseStripeShoppingCartView);

            _stateMachine.Configure(S.StripeShoppingCart)
                .Permit(T.CloseClicked, S.EnterKey)
                .Permit(T.PayClicked, S.PaymentProcessing)
                .Permit(T.PayPalTabOpened, S.OpenPayPalTab)
                .OnEntryFrom(Wrap(T.OfferStripeButtonClicked), OnPayWithCardClicked)
                .OnEntryFrom(Wrap(T.PaymentProcessSuccessful), OnStripeShoppingCartPaymentProcessSuccessful);

            _stateMachine.Configure(S.PaymentProcessing)
                .Permit(T.CardPreCheckFail, S.StripeShoppingCart)
                .Permit(T.PaymentProcessSuccessful, S.StripeShoppingCart)
                .Permit(T.PaymentProcessFail, S.StripeShoppingCart)
                .Permit(T.CloseClicked, S.EnterKey)
                .OnEntryFrom(Wrap(T.PayClicked), OnStripeShoppingCartPayButtonClicked);

            _stateMachine.Configure(S.StripeShoppingCartFromDiscount)
                .Permit(T.CloseClicked, S.EnterKeyFromDiscount)
                .Permit(T.PayClicked, S.PaymentProcessingFromDiscount)
                .Permit(T.PayPalTabOpened, S.OpenPayPalTabFromDiscount)
                .OnEntryFrom(Wrap(T.OfferStripeButtonClicked), OnPayWithCardClicked)
                .OnEntryFrom(Wrap(T.PaymentProcessSuccessful), OnStripeShoppingCartPaymentProcessSuccessful);

            _stateMachine.Configure(S.PaymentProcessingFromDiscount)
                .Permit(T.CardPreCheckFail, S.StripeShoppingCartFromDiscount)
                .Permit(T.PaymentProcessSuccessful, S.StripeShoppingCartFromDiscount)
                .Permit(T.PaymentProcessFail, S.StripeShoppingCartFromDiscount)
                .Permit(T.CloseClicked, S.EnterKeyFromDiscount)
                .OnEntryFrom(Wrap(T.PayClicked), OnStripeShoppingCartPayButtonClicked);

            _stateMachine.Configure(S.OpenPayPalTab)
                .Permit(T.CloseClicked, S.EnterKey)
                .Permit(T.PayPalTabClosed, S.StripeShoppingCart)
                .Permit(T.OfferPayPalButtonClicked, S.OpenPayPalShoppingCart)
                .Ignore(T.PayPalTabOpened)
                .OnEntryFrom(Wrap(T.PayPalTabOpened), OnPayPalTabOpened);

            _stateMachine.Configure(S.OpenPayPalTabFromDiscount)
                .Permit(T.CloseClicked, S.EnterKeyFromDiscount)
                .Permit(T.OfferPayPalButtonClicked, S.OpenPayPalShoppingCartFromDiscount)
                .Permit(T.PayPalTabClosed, S.StripeShoppingCartFromDiscount)
                .Ignore(T.PayPalTabOpened)
                .OnEntryFrom(Wrap(T.PayPalTabOpened), OnPayPalTabOpened);

            _stateMachine.Configure(S.EnterKey)
                .Permit(T.EnterKeyGetFreeKey, S.OpenReferalUrl)
                .Permit(T.CloseClicked, S.DiscountOffer)
                .Permit(T.EnterKeyTyping, S.EnterKeyTyping)
                .Permit(T.EnterKeyGetKey, S.Offer)
                .OnEntry(OnEnterKeyShow);

            _stateMachine.Configure(S.EnterKeyFromDiscount)
                .Permit(T.EnterKeyGetFreeKey, S.OpenReferalUrlFromDiscount)
                .Permit(T.CloseClicked, S.Completed)
                .Permit(T.EnterKeyTyping, S.EnterKeyTypingFromDiscount)
                .Permit(T.EnterKeyGetKey, S.DiscountOffer)
                .OnEntry(OnEnterKeyShow);

            _stateMachine.Configure(S.EnterKeyTyping)
                .Permit(T.EnterKeyGetFreeKey, S.OpenReferalUrl)
                .PermitReentry(T.EnterKeyTyping)
                .Permit(T.CloseClicked, S.DiscountOffer)
                .Permit(T.EnterKeyAccept, S.EnterKeyAccept)
                .Permit(T.EnterKeyGetKey, S.Offer)
                .OnEntryFrom(Wrap(T.EnterKeyTyping), OnEnterKeyTyping);

            _stateMachine.Configure(S.EnterKeyTypingFromDiscount)
                .Permit(T.EnterKeyGetFreeKey, S.OpenReferalUrlFromDiscount)
                .PermitReentry(T.EnterKeyTyping)
                .Permit(T.CloseClicked, S.Completed)
                .Permit(T.EnterKeyAccept, S.EnterKeyAccept)
                .Permit(T.EnterKeyGetKey, S.DiscountOffer)
                .OnEntryFrom(Wrap(T.EnterKeyTyping), OnEnterKeyTyping);

            // The free-key link opens the referral page; the wizard then fires OpenedReferalUrl, which
            // returns to key entry without raising an event.
            _stateMachine.Configure(S.OpenReferalUrl)
                .Permit(T.OpenedReferalUrl, S.EnterKeyTyping)
                .OnEntryFrom(Wrap(T.EnterKeyGetFreeKey), OnReferalUrlOpening);

            _stateMachine.Configure(S.OpenReferalUrlFromDiscount)
                .Permit(T.OpenedReferalUrl, S.EnterKeyTypingFromDiscount)
                .OnEntryFrom(Wrap(T.EnterKeyGetFreeKey), OnReferalUrlOpening);

            _stateMachine.Configure(S.EnterKeyAccept)
                .Permit(T.CloseClicked, S.Completed)
                .Permit(T.SuccessDialogShow, S.SuccessDialog)
                .OnEntryFrom(Wrap(T.EnterKeyAccept), OnEnterKeyAccept);

            _stateMachine.Configure(S.EnterKeyInstalled)
                .Permit(T.CloseClicked, S.Initial)
                .OnEntryFrom(Wrap(T.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            _stateMachine.Configure(S.SuccessDialog)
                .Permit(T.CloseClicked, S.Completed)
                .Permit(T.SuccessDialogOkClicked, S.Completed)
                .OnEntry(OnSuccessDialog);

            _stateMachine.Configure(S.Completed)
                .Permit(T.CompletedEventFired, S.Initial)
                .OnEntry(OnCompleted);
        }

        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                Completed?.Invoke();
                Fire(T.CompletedEventFired);
            });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        public void Fire(T trigger, params object[] parameters)
        {
            try
            {
                _triggersStack.Push(trigger);
                _stateMachine.Fire<object>(Wrap(trigger), parameters);
            }
            catch (InvalidOperationException e)
            {
                var bobTheBuilder = new StringBuilder();
                bobTheBuilder.AppendLine(e.Message);
                bobTheBuilder.AppendLine("Triggers stack:");
                while (_triggersStack.TryPop(out T t))
                    bobTheBuilder.AppendLine(t.ToString());
                throw new InvalidOperationException(bobTheBuilder.ToString(), e);
            }
        }

        private StateMachine<S, T>.TriggerWithParameters<object> Wrap(T trigger)
        {
            return new StateMachine<S, T>.TriggerWithParameters<object>(trigger);
        }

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

        private void OnEnterKeyTyping(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnReferalUrlOpening(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => ReferalUrlOpening?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterKeyAccept(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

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

        private void OnStripeShoppingCartPaymentProcessSuccessful(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => StripeShoppingCartPaymentProcessSuccessful?.Invoke(this, new SuccessfulPaymentEventArgs(paymentInfo)));
        }

        private void OnPayPalTabOpened(object param)
        {
            var paymentInfo = (IPaymentInfo) ((object[]) param)[0];
            _wrapper.Execute(() => PayPalTabOpened?.Invoke(this, new PayPalOpenedEventArgs(paymentInfo)));
        }

        private void CloseStripeShoppingCartView()
        {
            _wrapper.Execute(() => CloseStripeShoppingCart?.Invoke(this, EventArgs.Empty));
        }
    }
}
