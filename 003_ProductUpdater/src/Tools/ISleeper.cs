/*
 * Abstracts blocking the calling thread for a given time span.
 */
using System;

namespace ProductUpdater.Tools
{
    public interface ISleeper
    {
        void Sleep(TimeSpan time);
    }
}
