using System;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Параметры запроса статистики рабочего стола
	/// </summary>
	public class PushDesktopStatRequestData : DataRecord
	{
		/// <summary>
		/// Версия рабочего стола
		/// </summary>
		public string DesktopVersion { get; set; }

		/// <summary>
		/// Идентификатор пакета статистики
		/// </summary>
		public Guid PackId { get; set; }

		public Guid UserId { get; set; }

		/// <summary>
		/// Дата пакета статистики, заданная на локальной машине
		/// </summary>
		public DateTime StatPackFromUserDate { get; set; }

		/// <summary>
		/// Сколько раз запускалась данная версия рабочего стола как таковая
		/// </summary>
		public int TimesStarted { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(DesktopVersion);
			// A Guid is written as its raw 16 bytes, and Read takes back exactly 16 bytes for each
			// one.
			writer.Write(PackId.ToByteArray());
			writer.Write(UserId.ToByteArray());
			// ToBinary keeps the DateTimeKind, so a local or UTC date comes back with the same
			// kind.
			writer.Write(StatPackFromUserDate.ToBinary());
			writer.Write(TimesStarted);
		}

		public override void Read(BinaryReader reader)
		{
			DesktopVersion = reader.ReadString();
			PackId = new Guid(reader.ReadBytes(16));
			UserId = new Guid(reader.ReadBytes(16));
			StatPackFromUserDate = DateTime.FromBinary(reader.ReadInt64());
			TimesStarted = reader.ReadInt32();
		}

		public override object Key
		{
			// The key is the pack id, so two requests from the same user still count as separate
			// records.
			get { return PackId; }
		}
	}
}
