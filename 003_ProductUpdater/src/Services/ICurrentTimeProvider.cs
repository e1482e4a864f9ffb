/*
 * Source of the current time that NotifierProvider divides into notification slots.
 */
using System;

namespace ProductUpdater.Services
{
    public interface ICurrentTimeProvider
    {
        DateTime Now { get; }
    }
}
