using System;

namespace ProductUpdater.Tools
{
    public interface ISchedulerFactory
    {
        /// <summary>Runs the action after dueTime, then every period, until the result is disposed.</summary>
        IDisposable Create(Action action, TimeSpan dueTime, TimeSpan period);
    }
}
