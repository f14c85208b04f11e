using System.IO;
using Brabenex.Model.Data.Entities;
using Brabenex.Data;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Запись <see cref="IAddress"/>
	/// для пакетов.
	/// </summary>
	public sealed class AddressRecord : DataRecord
	{

		/// <summary>
		/// Получает или задает адрес.
		/// </summary>
		public IAddress Address { get; set; }

		/// <summary>
		/// Получает или задает идентификатор адреса.
		/// </summary>
		public int AddressId { get; set; }

		/// <summary>
		/// Получает или задает идентификатор улицы.
		/// </summary>
		public int StreetId { get; set; }

		/// <summary>
		/// Получает или задает идентификатор улицы, пересекающей с той,
		/// для которой данный адрес - улица.
		/// </summary>
		public int CrossingStreetId { get; set; }

		/// <summary>
		/// Получает или задает номер дома.
		/// </summary>
		public string HouseNo { get; set; }

		/// <summary>
		/// Записывает значения свойств записи в заданный поток данных 
		/// в порядке, подобающем для чтения методом <see cref="Read"/>.
		/// </summary>
		/// <param name="writer">
		/// Поток данных, в который производится запись.
		/// </param>
		public override void Write(BinaryWriter writer)
		{
			// Ids are written as 16-bit unsigned values, so only 0..65535 round-trip unchanged;
			// 65536 is written as 0 and -1 as 65535, and Read returns the wrapped value.
			writer.Write((ushort)AddressId);
			writer.Write((ushort)StreetId);
			writer.Write((ushort)CrossingStreetId);
			// BinaryWriter length-prefixes the string, and a null HouseNo throws
			// ArgumentNullException here.
			writer.Write(HouseNo);
		}

		/// <summary>
		/// Считывает значения свойств записи из заданного потока данных в порядке, 
		/// подобающем для записи методом <see cref="Write"/>.
		/// </summary>
		/// <param name="reader">Поток данных, из которого считываются данные.</param>
		public override void Read(BinaryReader reader)
		{
			// Widths and order must match Write exactly: three UInt16 values, then one
			// length-prefixed string.
			AddressId = reader.ReadUInt16();
			StreetId = reader.ReadUInt16();
			CrossingStreetId = reader.ReadUInt16();
			HouseNo = reader.ReadString();
		}

		/// <summary>
		/// Получает ключ записи.
		/// </summary>
		public override object Key
		{
			get { return AddressId; }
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
			AddressRecord other = obj as AddressRecord;

			if (this == other)
				return true;

			// An obj that is null or not an AddressRecord reaches this line as null through the as
			// cast.
			if (other == null)
				return false;

			// These are the same four fields passed to BuildHashCode, so equal records hash
			// equally; Address is neither compared nor serialized.
			return AddressId == other.AddressId &&
			StreetId == other.StreetId &&
			CrossingStreetId == other.CrossingStreetId &&
			HouseNo == other.HouseNo;
		}

		/// <summary>
		/// Получает значение хэш-кода объекта.
		/// </summary>
		public override int GetHashCode()
		{
			return base.BuildHashCode(AddressId, StreetId, CrossingStreetId, HouseNo);
		}
	}
}
