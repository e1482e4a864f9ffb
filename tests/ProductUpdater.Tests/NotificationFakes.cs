/*
 * Test doubles that the updater tests inject in place of the network, environment, analytics,
 * logging, scheduling, activation check, clock and notifiers. Most of them record what they
 * receive in public lists, and the tests read those lists after acting. The HTTP handler replays
 * scripted replies in order and records each request, its body and its arrival time under one
 * lock. The scheduler factory only records what it is asked to schedule, so tests run the
 * scheduled actions by hand. The logging notifier writes its name plus the current thread id into
 * a shared log list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Analytics;
using Analytics.Events;
using Common.Tools;
using ProductUpdater.Services;
using ProductUpdater.Tools;

namespace ProductUpdater.Tests
{
    /// <summary>Answers each request with the next reply (the last one repeats) and records it.</summary>
    internal class ReplyingHandler : HttpMessageHandler
    {
        /// <summary>
        /// The replies are used in order. Give at least one reply whenever a request will be sent,
        /// because the index computed in SendAsync is -1 for an empty array.
        /// </summary>
        private readonly Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>>[] _replies;
        public readonly List<HttpRequestMessage> Requests = new List<HttpRequestMessage>();
        public readonly List<string> Bodies = new List<string>();
        public readonly List<DateTime> Times = new List<DateTime>();

        public ReplyingHandler(params Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>>[] replies)
        {
            _replies = replies;
        }

        /// <summary>
        /// Each call of the returned function builds a new response. The optional action runs
        /// before the response is returned, and tests use it to cancel their stop token once a
        /// given reply is reached.
        /// </summary>
        public static Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> Reply(string json, HttpStatusCode status = HttpStatusCode.OK, Action then = null)
        {
            return (request, token) =>
            {
                then?.Invoke();
                return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
            };
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            // The body is read before taking the lock, because await cannot appear inside a lock
            // block.
            string body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
            int index;
            // Requests can arrive from background threads. The lock keeps the three lists in step,
            // so the same index in each list refers to the same request.
            lock (Requests)
            {
                Requests.Add(request);
                Times.Add(DateTime.UtcNow);
                Bodies.Add(body);
                // Later requests reuse the last reply. With two replies, request 1 uses index 0,
                // request 2 uses index 1, and request 3 also uses index 1.
                index = Math.Min(Requests.Count, _replies.Length) - 1;
            }

            // The reply runs outside the lock, so a slow reply such as a delayed one does not hold
            // up the recording of other requests.
            return await _replies[index](request, token);
        }
    }

    internal class Production : IEnvironmentProvider
    {
        public ApplicationEnvironment GetEnvironment() => ApplicationEnvironment.Production;
    }

    internal class RecordingAnalytics : IAnalytics
    {
        public readonly List<IEvent> Events = new List<IEvent>();

        public void HandleEvent(IEvent @event) => Events.Add(@event);
    }

    internal class ConsolePeephole : IPeephole
    {
        public void WriteLine(string line) => Console.WriteLine(line);
    }

    internal class FakeSchedulerFactory : ISchedulerFactory, IDisposable
    {
        /// <summary>
        /// Each entry holds the action, the due time and the period, in that order. Tests read
        /// Item2 and Item3 and invoke Item1 directly.
        /// </summary>
        public readonly List<Tuple<Action, TimeSpan, TimeSpan>> Scheduled = new List<Tuple<Action, TimeSpan, TimeSpan>>();

        public IDisposable Create(Action action, TimeSpan dueTime, TimeSpan period)
        {
            Scheduled.Add(Tuple.Create(action, dueTime, period));
            // The factory returns itself as the handle, and its Dispose does nothing, so the
            // scheduled work is never stopped.
            return this;
        }

        public void Dispose()
        {
        }
    }

    internal class FixedDetector : IProductActivationDetector
    {
        public bool Activated;

        public bool IsActivated() => Activated;
    }

    internal class FakeClock : ICurrentTimeProvider
    {
        public DateTime Now { get; set; }
    }

    /// <summary>Logs its name and the thread it is notified on.</summary>
    internal class LoggingNotifier : INotifier
    {
        private readonly string _name;
        private readonly List<string> _log;

        public LoggingNotifier(string name, List<string> log)
        {
            _name = name;
            _log = log;
        }

        /// <summary>
        /// The thread id is appended to the name, so a test can check which thread delivered each
        /// notification.
        /// </summary>
        public void Notify() => _log.Add(_name + Thread.CurrentThread.ManagedThreadId);
    }
}
