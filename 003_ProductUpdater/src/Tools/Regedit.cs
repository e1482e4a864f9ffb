/*
 * Reads and writes named values of one registry key under the current-user or local-machine hive.
 * Each Open call resolves the hive, then creates or opens the subkey, and wraps the RegistryKey in
 * a session that owns it and disposes it.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// A key under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE, read and written through Microsoft.Win32.
    /// </summary>
    public class Regedit : IRegedit
    {
        private readonly Hive _hive;
        private readonly string _path;

        public Regedit(Hive hive, string path)
        {
            _hive = hive;
            _path = path;
        }

        public IRegistrySession OpenSession()
        {
            return new RegistrySession(BaseKey.CreateSubKey(_path));
        }

        public IReadonlyRegistrySession OpenReadonlySession()
        {
            // OpenSubKey gives null for a missing key; the session turns that into default reads,
            // KeyExists false and a no-op Dispose.
            return new RegistrySession(BaseKey.OpenSubKey(_path));
        }

        /// <summary>
        /// Any hive other than HKLM, HKCU included, maps to the current user.
        /// </summary>
        private RegistryKey BaseKey => _hive == Hive.HKLM ? Registry.LocalMachine : Registry.CurrentUser;

        private class RegistrySession : IRegistrySession
        {
            private readonly RegistryKey _key;

            public RegistrySession(RegistryKey key)
            {
                _key = key;
            }

            public bool KeyExists(string name)
            {
                return _key?.GetValue(name) != null;
            }

            public T GetValue<T>(string name, T defaultValue)
            {
                object value = _key?.GetValue(name);
                if (value == null)
                {
                    return defaultValue;
                }

                // A value already of type T is returned as is, else converted: a DWORD 1 read as
                // bool gives true, and the string "True" parses to true too.
                return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }

            public void SetValue<T>(string name, T value)
            {
                // Only int keeps a numeric registry type; bool true is stored as the string
                // "True".
                object stored = value is int ? (object)value : Convert.ToString(value, CultureInfo.InvariantCulture);
                _key.SetValue(name, stored);
            }

            public void Dispose()
            {
                _key?.Dispose();
            }
        }
    }
}
