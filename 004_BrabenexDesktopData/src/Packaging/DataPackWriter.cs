using System;
using System.IO;

namespace Brabenex.Data.Packaging
{
    /// <summary>
    /// Пишет пакет данных в формате, который читает <see cref="DataPackReader"/>.
    /// Поток не закрывается.
    /// </summary>
    public abstract class DataPackWriter
    {
        private readonly BinaryWriter writer;
        private readonly Type[] processingSequence;
        private readonly Type headerType;
        private int section = -1;
        private int remaining;

        protected DataPackWriter(Stream output, Type[] processingSequence, Type headerType, byte magicByte, ushort version)
        {
            writer = new BinaryWriter(output);
            this.processingSequence = processingSequence;
            this.headerType = headerType;
            writer.Write(magicByte);
            writer.Write(version);
        }

        public void WriteHeader(DataRecord header)
        {
            if (header.GetType() != headerType)
                throw new ArgumentException("Заголовок должен быть " + headerType.Name);
            header.Write(writer);
        }

        /// <summary>
        /// Начинает раздел из count записей заданного типа.
        /// </summary>
        public void BeginWriteRecords(Type type, int count)
        {
            section = DataPackReader.NextSection(processingSequence, section, remaining, type);
            writer.Write(remaining = count);
        }

        public void WriteRecord(DataRecord record)
        {
            if (remaining == 0 || record.GetType() != processingSequence[section])
                throw new InvalidOperationException("Запись " + record.GetType().Name + " вне своего раздела");
            remaining--;
            record.Write(writer);
        }

        /// <summary>
        /// Проверяет, что записаны все разделы пакета, и сбрасывает данные в поток.
        /// </summary>
        public void EnsureDone()
        {
            if (remaining != 0 || section != processingSequence.Length - 1)
                throw new InvalidOperationException("Пакет данных записан не полностью");
            writer.Flush();
        }
    }
}
