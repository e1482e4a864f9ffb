using System;

namespace ProductUpdater.Services
{
    public interface ILastKeyActivationInfoProvider
    {
        /// <summary>When a product key was last activated; DateTime.MinValue when never.</summary>
        DateTime LastKeyActivationTime { get; }
    }
}
