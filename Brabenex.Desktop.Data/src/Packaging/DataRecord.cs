using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brabenex.Geom;

namespace Brabenex.Data.Packaging
{
    /// <summary>
    /// Запись пакета данных: ключ записи и ее двоичное представление.
    /// </summary>
    public abstract class DataRecord
    {
        /// <summary>
        /// Получает ключ записи.
        /// </summary>
        public abstract object Key { get; }

        public abstract void Write(BinaryWriter writer);

        public abstract void Read(BinaryReader reader);

        protected int BuildHashCode(params object[] values)
        {
            return HashCodeBuilder.Build(values);
        }

        protected static bool ByteArraysEqual(byte[] a, byte[] b)
        {
            return AreSequencesEqual(a, b);
        }

        protected static bool AreSequencesEqual<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            return a.SequenceEqual(b);
        }

        /// <summary>
        /// Заменяет элементы массива точками с координатами одинарной точности;
        /// сами объекты Point не меняются.
        /// </summary>
        protected static void RoundVerticesToSingle(Point[] vertices)
        {
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = new Point((float)vertices[i].X, (float)vertices[i].Y);
        }

        /// <summary>
        /// Записывает число вершин, затем их координаты одинарной точности.
        /// </summary>
        protected static void WriteVertices(BinaryWriter writer, Point[] vertices)
        {
            writer.Write(vertices.Length);
            foreach (var v in vertices)
                WritePoint(writer, v);
        }

        protected static Point[] ReadVertices(BinaryReader reader)
        {
            var vertices = new Point[reader.ReadInt32()];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = ReadPoint(reader);
            return vertices;
        }

        /// <summary>
        /// Точка пишется без признака наличия: отсутствующая (null) пишется парой NaN.
        /// </summary>
        protected static void WritePoint(BinaryWriter writer, Point point)
        {
            writer.Write(point == null ? float.NaN : (float)point.X);
            writer.Write(point == null ? float.NaN : (float)point.Y);
        }

        protected static Point ReadPoint(BinaryReader reader)
        {
            float x = reader.ReadSingle(), y = reader.ReadSingle();
            return float.IsNaN(x) ? null : new Point(x, y);
        }

        /// <summary>
        /// Записывает дату с точностью до дня (номер дня, -1 для null).
        /// </summary>
        protected static void WriteDateWithDayPrecision(BinaryWriter writer, DateTime? date)
        {
            writer.Write(date.HasValue ? (int)(date.Value.Ticks / TimeSpan.TicksPerDay) : -1);
        }

        protected static DateTime? ReadDateWithDayPrecision(BinaryReader reader)
        {
            int day = reader.ReadInt32();
            return day < 0 ? (DateTime?)null : new DateTime(day * TimeSpan.TicksPerDay);
        }
    }
}
