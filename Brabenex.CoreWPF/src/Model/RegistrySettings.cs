using System;
using Microsoft.Win32;

namespace Brabenex.Model
{
    /// <summary>
    /// Позволяет обращаться к ключам реестра как к словарю объектов. Все значения параметров должны быть типа String.
    /// </summary>
    public class RegistrySettings
    {
        private string registryKey;

        public RegistrySettings(string registryKey)
        {
            this.registryKey = registryKey;

            // создаем ветку в реестре, если ее нет
            object val = Registry.GetValue(registryKey, "default", "default");
            if (!(val is string && ((string)val == "default")))
            {
                try
                {
                    Registry.SetValue(registryKey, "default", "default");
                }
                catch (Exception ex)
                {
                    // Failure to create the key surfaces as ArgumentException, so a bad key path
                    // fails at construction.
                    throw new ArgumentException("Unable to create registry key.", ex);
                }
            }
        }

        public T GetValue<T>(string key, T defaultValue)
        {
            // The cast throws InvalidCastException when the stored type differs from T, for
            // example a DWORD read as string.
            return (T) Registry.GetValue(registryKey, key, defaultValue);
        }

        public void SetValue<T>(string key, T value)
        {
            // A null value deletes the entry, but only under HKEY_CURRENT_USER. Elsewhere null is
            // passed to Registry.SetValue.
            if (value == null && registryKey.StartsWith(@"HKEY_CURRENT_USER\"))
            {
                // Registry.SetValue не умеет удалять ключи, обойти это
                string subKey = registryKey.Substring(registryKey.IndexOf('\\') + 1);
                var regKey = Registry.CurrentUser.OpenSubKey(subKey, true);
                if (regKey != null)
                {
                    // throwOnMissingValue is false, so deleting an absent value does nothing.
                    regKey.DeleteValue(key, false);
                    regKey.Close();
                }
            }
            else
            {
                Registry.SetValue(registryKey, key, value);
            }
        }
    }
}
