using System;

namespace Common.Tools
{
    /// <summary>
    /// The host's executor: decides when and where an action runs (for example on the UI thread).
    /// </summary>
    public interface IExecutor
    {
        void Execute(Action action);
    }
}
