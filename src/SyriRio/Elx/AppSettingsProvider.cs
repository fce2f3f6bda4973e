/*
 * Builds a settings object from a name-value collection by matching each public readable and
 * writable property of TSettings to the key with the same name, converting the string with that
 * property type's TypeDescriptor converter.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SyriRio.Elx
{
	public static class AppSettingsProvider
	{
		public static TSettings Get<TSettings>(NameValueCollection appSettings) where TSettings : new()
		{
			var settings = new TSettings();
			// Properties with no matching key, or whose type has no converter from string, keep
			// the value the parameterless constructor gave them.
			var mapped = from prop in typeof(TSettings).GetProperties().Where(prop => prop.CanWrite).Where(prop => prop.CanRead)
						 let setting = appSettings[prop.Name]
						 where setting != null
						 where TypeDescriptor.GetConverter(prop.PropertyType).CanConvertFrom(typeof(string))
						 let value = TypeDescriptor.GetConverter(prop.PropertyType).ConvertFromString(setting)
						 select new { prop, value };

			// ToList runs every conversion first, so a value that fails to convert throws before
			// any property is assigned.
			mapped.ToList().ForEach(p => p.prop.SetValue(settings, p.value, null));
			return settings;
		}
	}
}
