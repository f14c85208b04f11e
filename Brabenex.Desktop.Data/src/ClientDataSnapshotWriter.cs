using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{

	/// <summary>
	/// Класс, осуществляющий запись пакета
	/// клиентской базы данных.
	/// </summary>
	public class ClientDataSnapshotWriter : DataPackWriter
	{

		/// <summary>
		/// Инициализирует новый экземпляр класса для заданного потока.
		/// </summary>
		/// <param name="output">Поток для записи данных.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ClientDataSnapshotWriter(Stream output)
			: base(output, ClientDataSnapshotReader.ProcessingSequence, typeof(ClientSnapshotHeaderRecord), ClientDataSnapshotReader.MagicByteConst, ClientDataSnapshotReader.VersionConst)
		{
		}
	}
}
