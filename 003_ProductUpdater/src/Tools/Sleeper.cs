/*
 * Blocks the current thread for the given time with Thread.Sleep.
 */
using System;
using System.Threading;

namespace ProductUpdater.Tools
{
    public class Sleeper : ISleeper
    {
        public void Sleep(TimeSpan time)
        {
            Thread.Sleep(time);
        }
    }
}
