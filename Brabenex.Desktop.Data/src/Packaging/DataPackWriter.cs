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

        protected DataPackWriter(Stream output, Type[] processingSequence, Type headerType, byte magicByte, ushort version)
        {
            writer = new BinaryWriter(output);
            writer.Write(magicByte);
            writer.Write(version);
        }

        public void WriteHeader(DataRecord header)
        {
            header.Write(writer);
        }

        /// <summary>
        /// Начинает раздел из count записей заданного типа; разделы пишутся в порядке обработки.
        /// </summary>
        public void BeginWriteRecords(Type type, int count)
        {
            writer.Write(count);
        }

        public void WriteRecord(DataRecord record)
        {
            record.Write(writer);
        }

        /// <summary>
        /// Сбрасывает записанные данные в поток.
        /// </summary>
        public void EnsureDone()
        {
            writer.Flush();
        }
    }
}
