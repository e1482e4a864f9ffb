using System;

namespace ProductUpdater.Tools
{
    public interface IThreadDispatcher
    {
        /// <summary>Queues the action to run on the UI thread.</summary>
        void BeginInvoke(Action action);
    }
}
