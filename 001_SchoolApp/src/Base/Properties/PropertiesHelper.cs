/*
 * Copies the locale, timezone and account values from an older deserialized property store into
 * MAUI Preferences, once per key. SynchronizeXamarinProperties reads the whole store through
 * GetProperties. That call blocks on the async deserializer service, and a null result becomes an
 * empty dictionary. A key is copied only when Preferences lacks it and the store has it, so values
 * already in Preferences are never overwritten.
 */
namespace SchoolApp.Base.Properties;

using System.Collections.Generic;
using System.Threading.Tasks;

using SchoolApp.Base.Helpers;
using SchoolApp.Base.Services;
using SchoolApp.Synchronization;

using Microsoft.Maui.Storage;

public class PropertiesHelper
{
	public void SynchronizeXamarinProperties()
	{
		IDictionary<string, object> xamarinProperties = GetProperties();

		// Each value is cast to string, so a non-string value under one of these keys throws
		// InvalidCastException.
		if (!Preferences.Default.ContainsKey(AccountManager.LOCALE_KEY, null)
			&& xamarinProperties.ContainsKey(AccountManager.LOCALE_KEY))
		{
			string locale = (string)xamarinProperties[AccountManager.LOCALE_KEY];
			Preferences.Default.Set(AccountManager.LOCALE_KEY, locale, null);
		}
		if (!Preferences.Default.ContainsKey(AccountManager.TIMEZONE_KEY, null)
			&& xamarinProperties.ContainsKey(AccountManager.TIMEZONE_KEY))
		{
			string timezone = (string)xamarinProperties[AccountManager.TIMEZONE_KEY];
			Preferences.Default.Set(AccountManager.TIMEZONE_KEY, timezone, null);
		}
		if (!Preferences.Default.ContainsKey(AccountManager.ACCOUNT_KEY, null)
			&& xamarinProperties.ContainsKey(AccountManager.ACCOUNT_KEY))
		{
			string account = (string)xamarinProperties[AccountManager.ACCOUNT_KEY];
			Preferences.Default.Set(AccountManager.ACCOUNT_KEY, account, null);
		}
	}

	public IDictionary<string, object> GetProperties()
	{
		// Blocks the calling thread until deserialization completes.
		return GetPropertiesAsync().Result;
	}

	private async Task<IDictionary<string, object>> GetPropertiesAsync()
	{
		IDictionary<string, object> properties = await ServiceHelper.GetService<IPropertiesDeserializerService>().DeserializePropertiesAsync().ConfigureAwait(false);
		// A null result is swapped for an empty dictionary, so callers can use ContainsKey without
		// null checks.
		if (properties is null)
		{
			properties = new Dictionary<string, object>(4);
		}

		return properties;
	}
}
