/*
 * Queues actions on a WPF Dispatcher at Normal priority; BeginInvoke returns without waiting for
 * them to run.
 */
using System;
using System.Windows.Threading;

namespace ProductUpdater.Tools
{
    public class ThreadDispatcher : IThreadDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public ThreadDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}
