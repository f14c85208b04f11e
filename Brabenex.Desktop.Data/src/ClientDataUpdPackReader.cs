using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{

	/// <summary>
	/// Класс, осуществляющий чтение пакета обновлений
	/// для клиентской базы данных.
	/// </summary>
	public class ClientDataUpdPackReader : DataPackReader
	{
		/// <summary>
		/// 'D' tells update packs apart from snapshots, which use 'S'.
		/// </summary>
		internal const byte MagicByteConst	= (byte)'D';
		internal const ushort VersionConst	= 1;

		/// <summary>
		/// Deletes run before updates and updates before additions. The writer shares this array,
		/// so reordering it changes both sides.
		/// </summary>
		internal static readonly Type[] ProcessingSequence =
			new[] {typeof(DeleteItemRecord), typeof(UpdateItemRecord), typeof(AddItemRecord)};

		/// <summary>
		/// Инициализирует новый экзепляр класса для заданного потока.
		/// </summary>
		/// <param name="input">Поток для считывания данных.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ClientDataUpdPackReader(Stream input)
			: base(input, ProcessingSequence, typeof(ClientUpdPackHeaderRecord), MagicByteConst, VersionConst)
		{
		}
	}
}
