using System;
using System.Collections.Generic;

namespace Toggling
{
    /// <summary>
    /// The config toggles the program starts with; a toggle never added is off.
    /// Adding a toggle of a type already added replaces it.
    /// </summary>
    public static class Configuration
    {
        private static readonly Dictionary<Type, ConfigToggle> Toggles = new Dictionary<Type, ConfigToggle>();

        public static void Add<T>(T toggle) where T : ConfigToggle
        {
            Toggles[typeof(T)] = toggle;
        }

        public static bool IsEnabled<T>() where T : ConfigToggle
        {
            ConfigToggle toggle;
            return Toggles.TryGetValue(typeof(T), out toggle) && toggle.IsEnabled;
        }
    }
}
