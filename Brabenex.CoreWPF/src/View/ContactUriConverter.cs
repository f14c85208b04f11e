using System;
using System.Globalization;
using System.Windows.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View
{
	public class ContactUriConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Brabenex.Model.Data.Entities.IContact contact = value as Brabenex.Model.Data.Entities.IContact;
			// A missing contact or empty value throws instead of yielding null.
			if (contact == null || string.IsNullOrEmpty(contact.Value)) throw new ArgumentException();
			string contactValue = contact.Value;
			if (contact.ContactType == Model.Data.Entities.ContactType.Website && !contactValue.StartsWith("http://") && !contactValue.StartsWith("https://")) contactValue = "http://" + contactValue;

			// mailto: is added only for the Uri form, so text output shows the bare address.
			if (contact.ContactType == Model.Data.Entities.ContactType.Email && (string)parameter != "Text") contactValue = "mailto:" + contactValue;
			return (string)parameter == "Text" ? (object)contactValue : new Uri(contactValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
