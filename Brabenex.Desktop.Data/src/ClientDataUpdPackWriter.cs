using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{

	/// <summary>
	/// Класс, осуществляющий запись пакета обновлений
	/// для клиентской базы данных.
	/// </summary>
	public class ClientDataUpdPackWriter : DataPackWriter
	{

		/// <summary>
		/// Инициализирует новый экземпляр класса для заданного потока.
		/// </summary>
		/// <param name="output">Поток для записи данных.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ClientDataUpdPackWriter(Stream output)
			: base(output, ClientDataUpdPackReader.ProcessingSequence, typeof(ClientUpdPackHeaderRecord), ClientDataUpdPackReader.MagicByteConst, ClientDataUpdPackReader.VersionConst)
		{
		}
	}
}
