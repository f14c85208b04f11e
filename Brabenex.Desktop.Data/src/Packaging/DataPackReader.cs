using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Brabenex.Data.Packaging
{
    /// <summary>
    /// Читает пакет данных: магический байт и версия, запись-заголовок, затем по разделу
    /// на каждый тип записей в порядке обработки (число записей и записи подряд).
    /// Поток не закрывается.
    /// </summary>
    public abstract class DataPackReader
    {
        private readonly BinaryReader reader;
        private readonly Type[] processingSequence;
        private readonly Type headerType;
        /// <summary>
        /// -1 means no section has been started yet. remaining counts the records of the current
        /// section that have not been read.
        /// </summary>
        private int section = -1;
        private int remaining;

        protected DataPackReader(Stream input, Type[] processingSequence, Type headerType, byte magicByte, ushort version)
        {
            reader = new BinaryReader(input);
            this.processingSequence = processingSequence;
            this.headerType = headerType;
            // The first three bytes are the magic byte, then a little-endian UInt16 version.
            if (reader.ReadByte() != magicByte || reader.ReadUInt16() != version)
                throw new InvalidDataException("Неизвестный формат пакета данных");
        }

        public DataRecord ReadHeader()
        {
            // The header is not order-checked; it must be read before the first section, as it
            // comes first in the stream.
            return ReadRecord(headerType);
        }

        /// <summary>
        /// Начинает раздел записей заданного типа и возвращает число записей в нем.
        /// </summary>
        public int BeginReadRecords(Type type)
        {
            section = NextSection(processingSequence, section, remaining, type);
            // The Int32 count comes right after the last record of the previous section.
            return remaining = reader.ReadInt32();
        }

        public int BeginReadRecords<T>() where T : DataRecord
        {
            return BeginReadRecords(typeof(T));
        }

        public IEnumerable<DataRecord> ReadRecords(Type type)
        {
            // Enumeration is lazy. Stopping early leaves remaining above zero, so the next
            // BeginReadRecords or EnsureDone throws.
            while (remaining > 0)
            {
                remaining--;
                yield return ReadRecord(type);
            }
        }

        public IEnumerable<T> ReadRecords<T>() where T : DataRecord
        {
            return ReadRecords(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Проверяет, что прочитаны все разделы пакета.
        /// </summary>
        public void EnsureDone()
        {
            if (remaining != 0 || section != processingSequence.Length - 1)
                throw new InvalidDataException("Пакет данных прочитан не полностью");
        }

        private DataRecord ReadRecord(Type type)
        {
            var record = (DataRecord)Activator.CreateInstance(type);
            record.Read(reader);
            return record;
        }

        internal static int NextSection(Type[] processingSequence, int section, int remaining, Type type)
        {
            // Sections must come in processingSequence order, each one fully read. Skipping or
            // repeating a type throws.
            if (remaining != 0 || section + 1 >= processingSequence.Length || processingSequence[section + 1] != type)
                throw new InvalidOperationException("Записи " + type.Name + " идут не в порядке пакета");
            return section + 1;
        }
    }
}
