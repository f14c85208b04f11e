using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{

	/// <summary>
	/// Класс, осуществляющий чтение снимка
	/// клиентской базы данных.
	/// </summary>
	public class ClientDataSnapshotReader : DataPackReader
	{
		/// <summary>
		/// ClientDataSnapshotWriter passes these constants and ProcessingSequence to its base, so a
		/// change here alters both the written and the expected snapshot header.
		/// </summary>
		internal const byte MagicByteConst	= (byte)'S';
		/// <summary>
		/// ProcessingSequence is part of the format too, because records are handled in list order.
		/// A record type must come after the types it refers to, for example StreetRecord before
		/// AddressRecord.
		/// </summary>
		internal const ushort VersionConst	= 1;

		/// <summary>
		/// Типы записей снимка.
		/// </summary>
		/// <remarks>
		/// Примечание для программистов: при добавлении / удалении записей
		/// следует понимать, что порядок записей не является прежним,
		/// в процессе добавления/обновления записи обрабатываются в порядке их следования в этом списке.
		/// Поэтому, например, запись с дополнительной информацией о улице нельзя добавить, пока
		/// не будет добавлена и обработана запись об улице.
		/// </remarks>
		public static readonly Type[] ProcessingSequence = 
			new[] {
				typeof(StreetRecord),
				typeof(RoadRecord),
				typeof(AddressRecord),
				typeof(BuildingRecord),
				typeof(RubricCategoryRecord),
				typeof(RubricRecord),
				typeof(CompanyRecord),
				typeof(CompanyOfficeRecord),
				typeof(CompanyRubricRecord),
				typeof(MapObjectRecord),
				typeof(ActivityRubricRecord),
				typeof(ActivityRecord),
				typeof(ActivityRubricLinkRecord),
				typeof(ActivityPlaceRecord),
				typeof(ActivityCalendarItemRecord),
				typeof(ActivityCompanyRecord),
				typeof(ContactRecord),
				typeof(MapAdRecord),
				typeof(MapAdSlideRecord),
				typeof(PTRouteMasterRecord),
				typeof(PTRouteRecord),
				typeof(PTRouteSegmentRecord),
				typeof(PTStopRecord),
				typeof(PTRouteStopRecord),
				typeof(StartupAdRecord),
			};

		/// <summary>
		/// Инициализирует новый экземпляр класса для заданного потока.
		/// </summary>
		/// <param name="input">Поток для считывания данных.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ClientDataSnapshotReader(Stream input)
			: base(input, ProcessingSequence, typeof(ClientSnapshotHeaderRecord), MagicByteConst, VersionConst)
		{
		}
	}
}
