/*
 * Runs the Mega Pack purchase flow as a Stateless machine whose state lives in CurrentState. Each
 * call to Fire moves it along one permitted transition, and the entry actions of the new state
 * raise events through the executor. Paying starts a PayPal or FastSpring URL; the machine waits
 * for UrlOpened and then shows key entry. Accepting a key leads to the success dialog. Every close
 * except on the installed-key screen ends in Completed, whose entry action resets the machine to
 * Initial.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Monetization.Wizards;
using Stateless;

namespace Monetization.Packs
{
    /// <summary>
    /// Mega Pack sales flow, built like SuperSpeedPackStateMachine: each screen change is a trigger
    /// passed to Fire, and each state's entry action raises one event through the executor. The
    /// pack has no discount offer and no card cart: both payment buttons open a checkout URL and
    /// move on to key entry, and closing ends the flow.
    /// </summary>
    public class MegaPackStateMachine : IMegaPackStateMachine
    {
        /// <summary>
        /// Every event is raised inside an action handed to Execute, so the executor decides where
        /// and when the handlers run.
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// Holds no state of its own; it reads and writes CurrentState through the two lambdas
        /// given at construction.
        /// </summary>
        private readonly StateMachine<MegaPackSellingState, MegaPackStateMachineTrigger> _stateMachine;

        /// <summary>
        /// Fire pushes every trigger here; only a rejected trigger empties it, when Fire writes the
        /// triggers into the exception message.
        /// </summary>
        private readonly ConcurrentStack<MegaPackStateMachineTrigger> _triggersStack =
            new ConcurrentStack<MegaPackStateMachineTrigger>();

        public event EventHandler OfferShow;
        public event EventHandler EnterKeyShow;
        public event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        public event EventHandler SuccessDialog;
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        public event Action Completed;

        /// <summary>
        /// Changed only by the constructor and by the machine's state mutator.
        /// </summary>
        public MegaPackSellingState CurrentState { get; private set; }

        /// <summary>
        /// initial lets the flow start in any state. No entry action runs for it, so nothing is
        /// raised until the first Fire.
        /// </summary>
        public MegaPackStateMachine(IExecutor wrapper, MegaPackSellingState initial = MegaPackSellingState.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            _stateMachine = new StateMachine<MegaPackSellingState, MegaPackStateMachineTrigger>(
                () => CurrentState,
                s => CurrentState = s);

            // Initial has no entry action; EnterKeyInstalledShow must carry the installed key as
            // its first argument.
            _stateMachine.Configure(MegaPackSellingState.Initial)
                .Permit(MegaPackStateMachineTrigger.OfferShow, MegaPackSellingState.Offer)
                .Permit(MegaPackStateMachineTrigger.EnterKeyInstalledShow, MegaPackSellingState.EnterKeyInstalled);

            // Each payment trigger must carry the IOffer first, and the target state's entry
            // handler raises the matching URL event with it.
            _stateMachine.Configure(MegaPackSellingState.Offer)
                .Permit(MegaPackStateMachineTrigger.OfferPayPalButtonClicked, MegaPackSellingState.OpenPayPalUrl)
                .Permit(MegaPackStateMachineTrigger.OfferFastSpringButtonClicked, MegaPackSellingState.OpenFastSpringUrl)
                .Permit(MegaPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, MegaPackSellingState.EnterKey)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, MegaPackSellingState.Completed)
                .OnEntry(OnOfferShow);

            // The wizard fires UrlOpened once the checkout has been started.
            _stateMachine.Configure(MegaPackSellingState.OpenPayPalUrl)
                .Permit(MegaPackStateMachineTrigger.UrlOpened, MegaPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpening);

            // FastSpring twin of OpenPayPalUrl. Both accept only UrlOpened, so Fire rejects any
            // other trigger while a URL is opening.
            _stateMachine.Configure(MegaPackSellingState.OpenFastSpringUrl)
                .Permit(MegaPackStateMachineTrigger.UrlOpened, MegaPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);

            // Raises EnterKeyShow on each entry, whether after a URL opened or after
            // OfferAlreadyHaveKeyClicked; EnterKeyGetKey goes back to the offer.
            _stateMachine.Configure(MegaPackSellingState.EnterKey)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, MegaPackSellingState.Completed)
                .Permit(MegaPackStateMachineTrigger.EnterKeyTyping, MegaPackSellingState.EnterKeyTyping)
                .Permit(MegaPackStateMachineTrigger.EnterKeyGetKey, MegaPackSellingState.Offer)
                .OnEntry(OnEnterKeyShow);

            // Re-entered on every keystroke, so EnterKeyTyping carries the latest key.
            _stateMachine.Configure(MegaPackSellingState.EnterKeyTyping)
                .PermitReentry(MegaPackStateMachineTrigger.EnterKeyTyping)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, MegaPackSellingState.Completed)
                .Permit(MegaPackStateMachineTrigger.EnterKeyAccept, MegaPackSellingState.EnterKeyAccept)
                .Permit(MegaPackStateMachineTrigger.EnterKeyGetKey, MegaPackSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);

            // Entered only from EnterKeyTyping; the key to accept must be the trigger's first
            // argument.
            _stateMachine.Configure(MegaPackSellingState.EnterKeyAccept)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, MegaPackSellingState.Completed)
                .Permit(MegaPackStateMachineTrigger.SuccessDialogShow, MegaPackSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);

            // Closing the installed-key screen returns to Initial without Completed.
            _stateMachine.Configure(MegaPackSellingState.EnterKeyInstalled)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, MegaPackSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            // The close button and OK both end the flow in Completed.
            _stateMachine.Configure(MegaPackSellingState.SuccessDialog)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, MegaPackSellingState.Completed)
                .Permit(MegaPackStateMachineTrigger.SuccessDialogOkClicked, MegaPackSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // Transient: its entry action raises Completed and returns the machine to Initial.
            _stateMachine.Configure(MegaPackSellingState.Completed)
                .Permit(MegaPackStateMachineTrigger.CompletedEventFired, MegaPackSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        /// <summary>
        /// As in SuperSpeedPackStateMachine: the parameters reach the entry handlers as one
        /// object[], and a rejected trigger throws InvalidOperationException listing the triggers
        /// fired since the last failure, newest first.
        /// </summary>
        public void Fire(MegaPackStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // Pushed before firing, so a rejected trigger is the first one listed.
                _triggersStack.Push(trigger);
                _stateMachine.Fire<object>(WrapTriggerWithParameters(trigger), parameters);
            }
            catch (InvalidOperationException e)
            {
                var messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(e.Message);
                messageBuilder.AppendLine("Triggers stack:");
                // Popping drains the stack, so the next failure lists only triggers fired after
                // this one.
                while (_triggersStack.TryPop(out MegaPackStateMachineTrigger t))
                    messageBuilder.AppendLine(t.ToString());
                // The original exception is kept as the inner exception. Exceptions of other
                // types, such as a failed cast in an entry handler, leave the stack untouched.
                throw new InvalidOperationException(messageBuilder.ToString(), e);
            }
        }

        /// <summary>
        /// Creates a new one-argument descriptor on each call. Stateless matches OnEntryFrom
        /// actions by the wrapped trigger value, so the instance used to fire need not be the one
        /// used to configure.
        /// </summary>
        private StateMachine<MegaPackSellingState, MegaPackStateMachineTrigger>.TriggerWithParameters<object>
            WrapTriggerWithParameters(MegaPackStateMachineTrigger trigger)
        {
            return new StateMachine<MegaPackSellingState, MegaPackStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }

        /// <summary>
        /// Completed is raised before CompletedEventFired returns the machine to Initial, both
        /// inside one executor action. Until that action runs, Completed permits no other trigger,
        /// and Fire rejects any that arrives.
        /// </summary>
        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                Completed?.Invoke();
                Fire(MegaPackStateMachineTrigger.CompletedEventFired);
            });
        }

        private void OnOfferShow()
        {
            _wrapper.Execute(() => OfferShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() => EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Raised on entry through SuccessDialogShow from EnterKeyAccept.
        /// </summary>
        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Element 0 of the Fire arguments must be the IOffer. For example,
        /// Fire(OfferPayPalButtonClicked, offer) passes new object[] { offer } here. It is read
        /// before Execute, so the lambda captures it.
        /// </summary>
        private void OnUrlPayPalOpening(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => UrlPayPalOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        /// <summary>
        /// Same as the PayPal handler, but raises UrlFastspringOpening.
        /// </summary>
        private void OnUrlFastspringOpening(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        /// <summary>
        /// A null first argument becomes a null Key. An empty argument list throws here, inside the
        /// transition, rather than in the executor.
        /// </summary>
        private void OnEnterKeyTyping(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Carries the key given with the EnterKeyAccept trigger.
        /// </summary>
        private void OnEnterKeyAccept(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Raised as EnterKeyInstalled with the key given to EnterKeyInstalledShow.
        /// </summary>
        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }
    }
}
