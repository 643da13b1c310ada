// Stand-in for Plugin.Settings (package Xam.Plugins.Settings): app settings, kept in MAUI's
// Preferences (which the host keeps on disk).

using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> _Current = new Lazy<ISettings>(() => new SettingsImplementation());

        public static ISettings Current => _Current.Value;
    }

    class SettingsImplementation : ISettings
    {
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
            => Microsoft.Maui.Storage.Preferences.Default.Get(key, defaultValue, fileName);

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
            => Microsoft.Maui.Storage.Preferences.Default.Get(key, defaultValue, fileName);

        public bool AddOrUpdateValue(string key, bool value, string fileName = null)
        {
            Microsoft.Maui.Storage.Preferences.Default.Set(key, value, fileName);
            return true;
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            // A null value removes the setting, as there is nothing to store.
            if (value == null)
                Microsoft.Maui.Storage.Preferences.Default.Remove(key, fileName);
            else
                Microsoft.Maui.Storage.Preferences.Default.Set(key, value, fileName);
            return true;
        }
    }
}

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only bool and string settings exist here, with no Remove, Clear or Contains, unlike
    /// Plugin.Settings, whose ISettings also reads and writes numbers, dates and Guids.
    /// </summary>
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
    }
}
