/*
 * Returns local time, not UTC, on every read of Now.
 */
using System;

namespace ProductUpdater.Services
{
    public class CurrentTimeProvider : ICurrentTimeProvider
    {
        public DateTime Now => DateTime.Now;
    }
}
