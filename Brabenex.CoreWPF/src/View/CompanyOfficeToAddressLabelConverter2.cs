/*
 * Chooses an office label from two bound values. It prefers the building's display id, then the
 * only building of the address, then the address text, and finally a fixed placeholder string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View
{
	public class CompanyOfficeToAddressLabelConverter2 : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			IBuilding building = (IBuilding)values[0];
			IAddress address = (IAddress)values[1];

			if (building != null) return building.BestDisplayId;
			if (address != null)
			{
				if (address.BuildingCount == 1) return address.Buildings.First().BestDisplayId;
				return address.Value;
			}
			return "<здание>";
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
