#region

using System;
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	public sealed class StartupAdRecord : DataRecord
	{
		/// <summary>
		/// Ид объявления для стартапа
		/// </summary>
		public int StartupAdId { get; set; }

		/// <summary>
		/// Порядковый индекс объявления для стартапа
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Ширина изображения объявления для стартапа
		/// </summary>
		public int ImageWidth { get; set; }

		/// <summary>
		/// Высота изображения объявления для стартапа
		/// </summary>
		public int ImageHeight { get; set; }

		/// <summary>
		/// Данные изображения объявления для стартапа в png формате
		/// </summary>
		public byte[] ImageData { get; set; }

		/// <summary>
		/// Ид компании
		/// </summary>
		public int CompanyId { get; set; }

		/// <summary>
		/// Ид активности
		/// </summary>
		public int ActivityId { get; set; }

		/// <summary>
		/// Урл
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Тип окна назначения урла (new/current)
		/// </summary>
		public UrlDestType UrlDestType { get; set; }

		/// <summary>
		/// Опубликованный ли объект (буст производительности таргетинга)
		/// </summary>
		public bool IsVisible { get; set; }

		/// <summary>
		/// Дата завершения эфира
		/// </summary>
		public DateTime? ExpireDate { get; set; }

		public override object Key
		{
			get { return StartupAdId; }
		}

		#region Overrides

		public override void Write(BinaryWriter writer)
		{
            writer.Write((ushort)StartupAdId);
			writer.Write((ushort) Index);
			// A null or empty image is written as the length -1, with no bytes and no size after
			// it. Read treats any length of 0 or less as "no image".
			if (ImageData != null && ImageData.Length > 0)
			{
				writer.Write(ImageData.Length);
				writer.Write(ImageData);
				// The dimensions are written only when image bytes are present, which is why Read
				// looks at them only after a positive length.
				writer.Write((ushort) ImageWidth);
				writer.Write((ushort) ImageHeight);
			}
			else
			{
				writer.Write(-1);
			}
            writer.Write((ushort)CompanyId);
            writer.Write((ushort)ActivityId);
			// Url is written without a null guard, so it must be set before Write.
			writer.Write(Url);
			writer.Write((byte) UrlDestType);
			writer.Write(IsVisible);
			WriteDateWithDayPrecision(writer, ExpireDate);
		}

		public override void Read(BinaryReader reader)
		{
		    StartupAdId = reader.ReadUInt16();
			Index = reader.ReadUInt16();
			int length = reader.ReadInt32();
			if (length > 0)
			{
				ImageData = reader.ReadBytes(length);
				ImageWidth = reader.ReadUInt16();
				ImageHeight = reader.ReadUInt16();
			}
			else
			{
				// Without image bytes the size is reset to 0, so any earlier values are not
				// carried into the read record.
				ImageData = null;
				ImageWidth = 0;
				ImageHeight = 0;
			}
            CompanyId = reader.ReadUInt16();
            ActivityId = reader.ReadUInt16();
			Url = reader.ReadString();
			UrlDestType = (UrlDestType)reader.ReadByte();
			IsVisible = reader.ReadBoolean();
            ExpireDate = ReadDateWithDayPrecision(reader);
		}

		public override bool Equals(object obj)
		{
			var x = obj as StartupAdRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			if (StartupAdId == x.StartupAdId
			    && Index == x.Index
			    && ImageWidth == x.ImageWidth
			    && ImageHeight == x.ImageHeight
			    && CompanyId == x.CompanyId
			    && ActivityId == x.ActivityId
			    && Url == x.Url
			    && IsVisible == x.IsVisible)

			{
			    // Two missing expire dates count as equal; otherwise both must be set and the same
			    // day.
			    if (ExpireDate == x.ExpireDate)
			    {
			        // The image bytes are compared last because they are the most expensive check.
			        // UrlDestType takes no part in equality.
			        return ByteArraysEqual(ImageData, x.ImageData);
			    }
			}
			return false;
		}

		public override int GetHashCode()
		{
            return BuildHashCode(StartupAdId, Index, CompanyId, ActivityId, Url, IsVisible, ExpireDate, ImageData);
		}

		#endregion
	}
}
