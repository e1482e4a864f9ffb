using System;
using System.Threading;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// Schedules on a thread-pool timer; keep the result referenced while it should run.
    /// </summary>
    public class SchedulerFactory : ISchedulerFactory
    {
        public IDisposable Create(Action action, TimeSpan dueTime, TimeSpan period)
        {
            return new Timer(_ => action(), null, dueTime, period);
        }
    }
}
