/*
 * Keeps named string settings in the current user's registry under one subkey on Windows, and in a
 * per-instance dictionary guarded by a lock elsewhere. Each call opens the key anew and disposes
 * it, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Zallevia.Sys.Persistance
{
    /// <summary>
    /// String values under HKEY_CURRENT_USER\&lt;subKey&gt; on Windows; elsewhere, where there is no
    /// registry, they are kept in memory for the life of the instance.
    /// </summary>
    public class StorageRegistry : IStorage
    {
        #region Fields

        private readonly string _registrySubKey;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        #endregion

        #region Constructors

        public StorageRegistry(string registrySubKey)
        {
            _registrySubKey = registrySubKey;
        }

        #endregion

        #region Methods

        public string GetValue(string name, string defaultValue)
        {
            if (OperatingSystem.IsWindows())
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_registrySubKey))
                {
                    // Falls back to defaultValue when the subkey is missing (key is null), when
                    // the name is missing, or when the stored value is not a string, such as a
                    // DWORD, which the as cast turns into null.
                    return key?.GetValue(name, defaultValue) as string ?? defaultValue;
                }
            }

            lock (_values)
            {
                return _values.TryGetValue(name, out string value) ? value : defaultValue;
            }
        }

        public void SetValue(string name, string value)
        {
            if (OperatingSystem.IsWindows())
            {
                // CreateSubKey creates the subkey path when it is missing, so the first write
                // needs no setup.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_registrySubKey))
                {
                    key.SetValue(name, value, RegistryValueKind.String);
                }
                return;
            }

            lock (_values)
            {
                _values[name] = value;
            }
        }

        #endregion
    }
}
