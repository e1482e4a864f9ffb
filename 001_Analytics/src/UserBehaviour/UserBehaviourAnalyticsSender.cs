/*
 * Translates application events into UserBehaviourEvent records and hands them to an
 * AccumulativeHttpSender. Each Send stamps the event with the injected timer's time as text, then
 * picks a name and optional label by event type. User, session, country and application name are
 * fixed at construction. Session close and crash are passed on with both send flags set, and every
 * other handled event with both flags false. Send returns false only for event types it does not
 * handle.
 */
using System;
using System.Globalization;
using Analytics.Common;
using Analytics.Events;
using Analytics.Events.Common;
using Analytics.Events.FVC;

namespace Analytics.UserBehaviour
{
    public class UserBehaviourAnalyticsSender : IAnalyticsSender
    {
        private readonly AccumulativeHttpSender _accumulativeHttpSender;
        private readonly string _userId;
        private readonly string _sessionId;
        private readonly string _userCountry;
        private readonly string _applicationName;
        private readonly IElapsedTimer _elapsedTimer;

        /// <summary>
        /// Set by the first crash event. Later crash events on this instance are dropped, but Send
        /// still returns true for them.
        /// </summary>
        private bool _sentCrash;

        public UserBehaviourAnalyticsSender(AccumulativeHttpSender accumulativeHttpSender,
            string userId, string sessionId, string userCountry, string applicationName, IElapsedTimer elapsedTimer)
        {
            _accumulativeHttpSender = accumulativeHttpSender;
            _userId = userId;
            _sessionId = sessionId;
            _userCountry = userCountry;
            _applicationName = applicationName;
            _elapsedTimer = elapsedTimer;
        }

        public bool Send(IEvent @event)
        {
            // The elapsed time is read before the type switch, so it is computed even for events
            // that end up unhandled. The invariant "g" format gives [d:]h:mm:ss, with fractions
            // only when non-zero: 1500 ms becomes "0:00:01.5" and 90061000 ms becomes "1:1:01:01".
            // InvariantCulture keeps the fraction separator a period.
            var elapsedTimeString =
                TimeSpan.FromMilliseconds(_elapsedTimer.GetElapsedMillis()).ToString("g",
                    CultureInfo.InvariantCulture);

            switch (@event) {
                case ApplicationOpenedEvent _:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, $"Open {_applicationName}", _userCountry,
                        elapsedTimeString));
                    break;
                case CustomWatermarkShowBannerEvent _:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Show CustomerWatermark notification popup", _userCountry,
                        elapsedTimeString));
                    break;
                case GoldPackShowWizardFromCustomWatermarkEvent _:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Show GoldPack purchase form",
                        "From CustomerWatermark notification popup", _userCountry, elapsedTimeString));
                    break;
                // Both FastSpring click types share one event with label "FS"; the two PayPal
                // types below share label "PP".
                case GoldPackFastSpringUnlimitedClickEvent _:
                case GoldPackFastSpringOneYearClickEvent _:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Go to the payment system", "FS",
                        _userCountry, elapsedTimeString));
                    break;
                case GoldPackPayPalUnlimitedClickEvent _:
                case GoldPackPayPalOneYearClickEvent _:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Go to the payment system", "PP",
                        _userCountry, elapsedTimeString));
                    break;
                case OpenWindowEvent openWindowEvent:
                    // Window open and close carry the window name as the label under a shared
                    // event name.
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Open window", openWindowEvent.Name,
                        _userCountry, elapsedTimeString));
                    break;
                case CloseWindowEvent closeWindowEvent:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Close window", closeWindowEvent.Name,
                        _userCountry, elapsedTimeString));
                    break;
                case CommandExecutionStartedEvent executionStartedEvent:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Execute command",
                        executionStartedEvent.CommandName, _userCountry, elapsedTimeString));
                    break;
                case CloseSessionEvent _:
                    // The two true arguments set sendImmediately and sendSynchronously. Only this
                    // case and the crash case set them.
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Close Session", _userCountry,
                        elapsedTimeString), true, true);
                    break;
                case CrashSessionEvent crashSessionEvent:
                    if (_sentCrash) break;
                    _sentCrash = true;
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Crash app", crashSessionEvent.Message,
                        _userCountry, elapsedTimeString), true, true);
                    break;
                case ConvertationWindowMinimizeEvent _:
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, "Minimize Convertation Window",
                        _userCountry, elapsedTimeString));
                    break;
                case WindowLostFocusEvent windowLostFocusEvent:
                    // The window name goes into the event name itself, not the label, so each
                    // window yields a distinct event name with an empty label.
                    SendEvent(new UserBehaviourEvent(_userId, _sessionId, $"Window lost focus: {windowLostFocusEvent.WindowName}", _userCountry, elapsedTimeString));
                    break;
                default:
                    return false;
            }

            return true;
        }

        private void SendEvent(UserBehaviourEvent @event, bool sendImmediately = false, bool sendSynchronously = false)
        {
            _accumulativeHttpSender.Send(@event, sendImmediately, sendSynchronously);
        }
    }
}
