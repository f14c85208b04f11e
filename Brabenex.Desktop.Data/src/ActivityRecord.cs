using System;
using System.IO;

using Brabenex.Model.Data.Entities;
using Brabenex.Data;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Запись <see cref="T:IActivity"/> 
	/// для пакетов.
	/// </summary>
	public class ActivityRecord : DataRecord
	{
		string timeDetails;
		string ticketAndPriceDetails;
		string specialReq;
		string details;
		string freeKeywords;
		string paidKeywords;

		/// <summary>
		/// Получает или задает идентификатор активности.
		/// </summary>
		public int ActivityId { get; set; }

		/// <summary>
		/// Получает или задает название активности.
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// Получает или задает условия доступа к активности.
		/// </summary>
		public ActivityAvailability Availability { get; set; }

		/// <summary>
		/// Указывает, нужно ли выводить в качестве условий доступа
		/// возрастное ограничение (если оно явно задано) или значение
		/// свойства <see cref="Availability"/>.
		/// </summary>
		public bool ShowAvailability { get; set; }

		/// <summary>
		/// Получает или задает минимальное значение возраста. 
		/// Null, если не задано.
		/// </summary>
		public int? MinAge { get; set; }

		/// <summary>
		/// Получает или задает график работы активности.
		/// </summary>
		public string TimeDetails
		{
			get { return timeDetails; }
			set { timeDetails = value ?? ""; }
		}

		/// <summary>
		/// Получает или задает информацию об условиях входа и цене.
		/// </summary>
		public string TicketAndPriceDetails
		{
			get { return ticketAndPriceDetails; }
			set { ticketAndPriceDetails = value ?? ""; }
		}

		/// <summary>
		/// Получает или задает особые требования, выдвигаемые организацией
		/// к посетителям активности.
		/// </summary>
		public string SpecialRequirements
		{
			get { return specialReq; }
			set { specialReq = value ?? ""; }
		}

		/// <summary>
		/// Получает или задает описание активности.
		/// </summary>
		public string Details
		{
			get { return details; }
			set { details = value ?? ""; }
		}

		/// <summary>
		/// Получает или задает ключевые слова для индексации для пользвоателей,
		/// использующих различные источники.
		/// </summary>
		public string FreeKeywords
		{
			get { return freeKeywords; }
			set { freeKeywords = value ?? ""; }
		}

		/// <summary>
		/// Получает или задает ключевые слова для индексации для пользователей,
		/// пользующихся услугами компании-поставщика информации.
		/// </summary>
		public string PaidKeywords
		{
			get { return paidKeywords; }
			set { paidKeywords = value ?? ""; }
		}

		/// <summary>
		/// Получает или задает картинку для поиска.
		/// </summary>
		public byte[] ImageInNavigator { get; set; }

		/// <summary>
		/// Получает или задает HTML-страницу для встроенного Internet Explorer.
		/// </summary>
		public byte[] ChmArticle { get; set; }

		/// <summary>
		/// Следует ли выводить всплывающее окно с HTML-страницей. 
		/// </summary>
		public bool PopupChmArticleOnExpand { get; set; }


		/// <summary>
		/// Записывает значения свойств записи в заданный поток данных 
		/// в порядке, подобающем для чтения методом <see cref="Read"/>.
		/// </summary>
		/// <param name="writer">
		/// Поток данных, в который производится запись.
		/// </param>
		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort)ActivityId);
			writer.Write(Name);
			writer.Write((byte)Availability);
			writer.Write(ShowAvailability);
			writer.Write((SByte)(MinAge ?? -1));
			writer.Write(TimeDetails ?? "");
			writer.Write(TicketAndPriceDetails ?? "");
			writer.Write(SpecialRequirements ?? "");
			writer.Write(Details ?? "");
			writer.Write(FreeKeywords ?? "");
			writer.Write(PaidKeywords ?? "");

			if (ImageInNavigator != null && ImageInNavigator.Length > 0)
			{
				writer.Write(ImageInNavigator.Length);
				writer.Write(ImageInNavigator);
			}
			else
			{
				writer.Write(-1);
			}

			if (ChmArticle != null && ChmArticle.Length > 0)
			{
				writer.Write(ChmArticle.Length);
				writer.Write(ChmArticle);
			}
			else
			{
				writer.Write(-1);
			}

			writer.Write(PopupChmArticleOnExpand);
		}

		/// <summary>
		/// Считывает значения свойств записи из заданного потока данных в порядке, 
		/// подобающем для записи методом <see cref="Write"/>.
		/// </summary>
		/// <param name="reader">Поток данных, из которого считываются данные.</param>
		public override void Read(BinaryReader reader)
		{
			ActivityId = reader.ReadUInt16();
			Name = reader.ReadString();
			Availability = (ActivityAvailability)reader.ReadByte();
			ShowAvailability = reader.ReadBoolean();
			int value = reader.ReadSByte();
			MinAge = value == -1 ? null : (int?)value;
			TimeDetails = reader.ReadString();
			TicketAndPriceDetails = reader.ReadString();
			SpecialRequirements = reader.ReadString();
			Details = reader.ReadString();
			FreeKeywords = reader.ReadString();
			PaidKeywords = reader.ReadString();

			value = reader.ReadInt32();
			if (value > 0)
				ImageInNavigator = reader.ReadBytes(value);
			else
				ImageInNavigator = null;

			value = reader.ReadInt32();
			if (value > 0)
				ChmArticle = reader.ReadBytes(value);
			else
				ChmArticle = null;

			PopupChmArticleOnExpand = reader.ReadBoolean();
		}

		/// <summary>
		/// Получает ключ записи.
		/// </summary>
		public override object Key
		{
			get { return ActivityId; }
		}

		/// <summary>
		/// Реализует методы сравнения записей.
		/// </summary>
		/// <param name="obj">
		/// Объект для сравнения.
		/// </param>
		/// <returns>
		/// Возвращает значение, 
		/// указывающее их ли равенства.
		/// </returns>
		public override bool Equals(object obj)
		{
			ActivityRecord other = obj as ActivityRecord;

			if (this == other)
				return true;

			if (other == null)
				return false;

			return ActivityId == other.ActivityId &&
			Name == other.Name &&
			Availability == other.Availability &&
			ShowAvailability == other.ShowAvailability &&
			MinAge == other.MinAge &&
			TimeDetails == other.TimeDetails &&
			TicketAndPriceDetails == other.TicketAndPriceDetails &&
			SpecialRequirements == other.SpecialRequirements &&
			Details == other.Details &&
			FreeKeywords == other.FreeKeywords &&
			PaidKeywords == other.PaidKeywords &&
			ByteArraysEqual(ImageInNavigator, other.ImageInNavigator) &&
			ByteArraysEqual(ChmArticle, other.ChmArticle) &&
			PopupChmArticleOnExpand == other.PopupChmArticleOnExpand;
		}

		/// <summary>
		/// Получает значение хэш-кода объекта.
		/// </summary>
		public override int GetHashCode()
		{
			return base.BuildHashCode(ActivityId, Name, Availability, ShowAvailability, MinAge, TimeDetails, TicketAndPriceDetails, SpecialRequirements, Details, FreeKeywords, PaidKeywords, PopupChmArticleOnExpand, ImageInNavigator, ChmArticle);
		}
	}
}
