/*
 * Describes an activity search query as a type tag plus an untyped payload and a referer. Value
 * equality makes equal queries compare and hash alike. ActivitiesQueryData is the payload for text
 * queries.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
	public class ActivitiesQueryData
	{
		public string Text { get; set; }
		public IEnumerable<IActivity> Activities { get; set; }
	}

	public class ActivitySearchQueryInfo
	{
		public ActivitySearchQueryType Type { get; private set; }
		public object Data { get; private set; }
		public SearchQueryRefererInfo RefererInfo { get; private set; }

		/// <summary>
		/// A null referer is replaced with SearchQueryRefererInfo.Default, so queries built without
		/// one compare equal on that field.
		/// </summary>
		public ActivitySearchQueryInfo(ActivitySearchQueryType type, object data, SearchQueryRefererInfo refererInfo = null)
		{
			Type = type;
			Data = data;
			RefererInfo = refererInfo ?? SearchQueryRefererInfo.Default;
		}

		/// <summary>
		/// Equal when the types match and Data and RefererInfo match by Object.Equals, which also
		/// treats two nulls as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var param = obj as ActivitySearchQueryInfo;
			if (ReferenceEquals(this, param))
				return true;
			if (param == null)
				return false;
			else 
				return this.Type == param.Type && Object.Equals(this.Data, param.Data) && Object.Equals(this.RefererInfo, param.RefererInfo);
		}

		public override int GetHashCode()
		{
			return HashCodeBuilder.Build(this.Type, this.Data, this.RefererInfo);
		}
	
		/// <summary>
		/// Each case casts Data to the type that query type carries, so Data must match Type. Types
		/// not listed give an empty string.
		/// </summary>
		public override string  ToString()
		{
			switch (Type)
			{
				case ActivitySearchQueryType.Address:
					return "Адрес: " + (Data as IAddress).Value;
				case ActivitySearchQueryType.Phone:
					return "Телефон: " + (string)Data;
				case ActivitySearchQueryType.Rubric:
					return "Рубрика: " + (Data as IActivityRubric).Name;
				case ActivitySearchQueryType.Street:
					return "Улица: " + (Data as IStreet).Name;
				case ActivitySearchQueryType.Building:
					return "Здание: " + (Data as IBuilding).BestDisplayId;
				case ActivitySearchQueryType.CompanySponsored:
					return "Спонсор: " + (Data as ICompany).Name;
				case ActivitySearchQueryType.CompanyOrganized:
					return "Проводит: " + (Data as ICompany).Name;
				case ActivitySearchQueryType.Activity:
					return "Мероприятие: " + (Data as IActivity).Name;
				case ActivitySearchQueryType.Text:
					return "Поиск: " + (Data as ActivitiesQueryData).Text;
				case ActivitySearchQueryType.Start:
					return "Начальное состояние";
				default:
					return "";			
			}
		}

	}
}
