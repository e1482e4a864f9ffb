using System;

namespace ProductUpdater.Tools
{
    public interface IReadonlyRegistrySession : IDisposable
    {
        /// <summary>Whether the key holds a value of this name.</summary>
        bool KeyExists(string name);

        /// <summary>The named value converted to T, or defaultValue when there is none.</summary>
        T GetValue<T>(string name, T defaultValue);
    }
}
