using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.Geom;

namespace Brabenex.Model.Search
{
	/// <summary>
	/// Один результат поиска
	/// </summary>
	public class SearchItem : IEquatable<SearchItem>
	{
		/// <summary>
		/// Тип возвращенного объекта
		/// </summary>
		public enum ItemType
		{
			Rubric,
			Street,
			Address,
			Building,
			Company,
			Action,
			Companies,
			Activities,
			MapPoint,
			MapRectArea,
			Activity,
			ActivityRubric,
			PTStopsWithName,
			RouteMaster
		}
		public ItemType Type
		{
			get;
			private set;
		}

		/// <summary>
		/// Найденный объект
		/// </summary>
		public object SearchObject
		{
			get;
			private set;
		}
		/// <summary>
		/// Ключ поиска
		/// </summary>
		public string Keyword
		{
			get;
			private set;
		}
		/// <summary>
		/// Релевантность
		/// </summary>
		public double Relevancy
		{
			get;
			private set;
		}

		/// <summary>
		/// Рубрика, если поиск завершился на рубрике
		/// </summary>
		public IRubric Rubric { get { return (IRubric)SearchObject; } }
		/// <summary>
		/// Активность, если поиск завершился на активности
		/// </summary>
		public IActivity Activity { get { return (IActivity)SearchObject; } }
		/// <summary>
		/// Рубрика активности, если поиск завершился на активности
		/// </summary>
		public IActivityRubric ActivityRubric { get { return (IActivityRubric)SearchObject; } }
		/// <summary>
		/// Улица, если поиск завершился на улице
		/// </summary>
		public IStreet Street { get { return (IStreet)SearchObject; } }
		/// <summary>
		/// Адрес, если поиск завершился на адресе
		/// </summary>
		public IAddress Address { get { return (IAddress)SearchObject; } }
		/// <summary>
		/// Здание, если поиск завершился на здании
		/// </summary>
		public IBuilding Building { get { return (IBuilding)SearchObject; } }
		/// <summary>
		/// Компания, если поиск завершился на компании
		/// </summary>
		public ICompany Company { get { return (ICompany)SearchObject; } }
		/// <summary>
		/// Конкретная точка на карте, если поиск был по координатам
		/// </summary>
		public Point MapPoint { get { return (Point)SearchObject; } }
		/// <summary>
		/// Area of map which contains object
		/// </summary>
		public Extents MapRectArea { get { return (Extents)SearchObject; } }
		/// <summary>
		/// Список найденных компаний, если поиск завершился на списке
		/// </summary>
		public IEnumerable<ICompany> Companies { get { return (IEnumerable<ICompany>)SearchObject; } }
		public IEnumerable<IActivity> Activities { get { return (IEnumerable<IActivity>)SearchObject; } }
		public PTStopsWithName PTStopsWithName { get { return (PTStopsWithName)SearchObject; } }

		public IPTRouteMaster RouteMaster { get { return (IPTRouteMaster)SearchObject; } }

		/// <summary>
		/// Sets relevancy to 0.
		/// </summary>
		public SearchItem(object searchObject, string keyword)
			: this(searchObject, 0, keyword)
		{
		}

		/// <summary>
		/// Type is chosen from the runtime type of searchObject. The first matching test wins, so
		/// an object that implements several of the interfaces gets the earliest one: IAddress
		/// before IBuilding, and ICompany before IRubric. A null or unsupported object throws; for
		/// null, that is a NullReferenceException from GetType.
		/// </summary>
		public SearchItem(object searchObject, double relevancy = 0, string keyword = null)
		{
			Relevancy = relevancy;
			SearchObject = searchObject;

			if (searchObject is IAddress)
				Type = ItemType.Address;
			else if (searchObject is IBuilding)
				Type = ItemType.Building;
			else if (searchObject is IStreet)
				Type = ItemType.Street;
			else if (searchObject is ICompany)
				Type = ItemType.Company;
			else if (searchObject is IRubric)
				Type = ItemType.Rubric;
			else if (searchObject is IEnumerable<ICompany>)
				Type = ItemType.Companies;
			else if (searchObject is IEnumerable<IActivity>)
				Type = ItemType.Activities;
			else if (searchObject is Point)
				Type = ItemType.MapPoint;
			else if (searchObject is Extents)
				Type = ItemType.MapRectArea;
			else if (searchObject is IActivity)
				Type = ItemType.Activity;
			else if (searchObject is IActivityRubric)
				Type = ItemType.ActivityRubric;
			else if (searchObject is PTStopsWithName)
				Type = ItemType.PTStopsWithName;
			else if (searchObject is IPTRouteMaster)
				Type = ItemType.RouteMaster;
			else
				throw new InvalidOperationException(string.Format("Class of type '{0}' is not supported as search object", searchObject.GetType().Name));

			Keyword = keyword;
		}

		/// <summary>
		/// Two results are equal when their found objects are equal. Type, keyword and relevancy
		/// are ignored, so de-duplication keeps whichever copy comes first.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			var srObj = obj as SearchItem;
			if (srObj == null)
				return false;
			if (SearchObject.Equals(srObj.SearchObject))
				return true;
			return false;
		}

		public override int GetHashCode()
		{
			return SearchObject.GetHashCode();
		}
		#region IEquatable<SearchItem> Members

		bool IEquatable<SearchItem>.Equals(SearchItem other)
		{
			return this.Equals(other);
		}
		#endregion
	}
}
