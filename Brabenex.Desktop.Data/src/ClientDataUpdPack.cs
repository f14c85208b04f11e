using System.Collections.Generic;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Пакет обновлений клиентской базы данных.
    /// </summary>
    public class ClientDataUpdPack
    {

        /// <summary>
        /// Заголовок пакета обновлений.
        /// </summary>
        public ClientUpdPackHeaderRecord Header { get; private set; }
        /// <summary>
        /// Добавляемые записи.
        /// </summary>
        public List<AddItemRecord> AddedRecords { get; private set; }
        /// <summary>
        /// Обновляемые записи.
        /// </summary>
        public List<UpdateItemRecord> UpdatedRecords { get; private set; }
        /// <summary>
        /// Удаляемые записи.
        /// </summary>
        public List<DeleteItemRecord> DeletedRecords { get; private set; }
        /// <summary>
        /// Получает список индексов добавленных, обновленных и удаленных
        /// строений в БД. Если БД не содержит сведений по строениям или в
        /// обновлении нет строений, то свойство содержит null. Список индексов
        /// записываются в файл и сохраняются между сессиями. 
        /// </summary>
        public List<int> BuildingIndices { get; set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public ClientDataUpdPack()
        {
            Header = new ClientUpdPackHeaderRecord();
            AddedRecords = new List<AddItemRecord>();
            UpdatedRecords = new List<UpdateItemRecord>();
            DeletedRecords = new List<DeleteItemRecord>();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="input">Поток для считывания данных</param>
        public ClientDataUpdPack(Stream input)
        {
            var reader = new ClientDataUpdPackReader(input);
            Header = (ClientUpdPackHeaderRecord)reader.ReadHeader();

            // О порядке считывания записей см. также в ClientDataUpdPackBuilder.ProcessPacks()
            //This order is also assumed in Brabenex.Desktop.Updater.Program.ProcessPacks()

            int recordsCount = reader.BeginReadRecords<DeleteItemRecord>();
            DeletedRecords = new List<DeleteItemRecord>(recordsCount);
            foreach (DeleteItemRecord record in reader.ReadRecords<DeleteItemRecord>())
                DeletedRecords.Add(record);

            recordsCount = reader.BeginReadRecords<UpdateItemRecord>();
            UpdatedRecords = new List<UpdateItemRecord>(recordsCount);
            foreach (UpdateItemRecord record in reader.ReadRecords<UpdateItemRecord>())
                UpdatedRecords.Add(record);

            recordsCount = reader.BeginReadRecords<AddItemRecord>();
            AddedRecords = new List<AddItemRecord>(recordsCount);
            foreach (AddItemRecord record in reader.ReadRecords<AddItemRecord>())
                AddedRecords.Add(record);

            reader.EnsureDone();
        }

        /// <summary>
        /// Проверяет, пусты ли записи пакета, т.е. не содержит ли он
        /// никаких добавленных, измененных или уделенных записей.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return AddedRecords.Count == 0 &&
                    UpdatedRecords.Count == 0 &&
                    DeletedRecords.Count == 0 &&
                    Header != null && !Header.BuildingsChanged;
            }
        }

        /// <summary>
        /// Сохраняет пакет обновлений в поток вывода.
        /// </summary>
        /// <param name="output">Поток, котрой необходимо сохранить обновления</param>
        public void Write(Stream output)
        {
            var writer = new ClientDataUpdPackWriter(output);

            writer.WriteHeader(Header);

            // Порядок записей соответсвует порядку их обработки при
            // обновлении, см. DataPack.CommitTransaction()

            writer.BeginWriteRecords(typeof(DeleteItemRecord), DeletedRecords.Count);
            foreach (DeleteItemRecord record in DeletedRecords)
                writer.WriteRecord(record);

            writer.BeginWriteRecords(typeof(UpdateItemRecord), UpdatedRecords.Count);
            foreach (UpdateItemRecord record in UpdatedRecords)
                writer.WriteRecord(record);

            writer.BeginWriteRecords(typeof(AddItemRecord), AddedRecords.Count);
            foreach (AddItemRecord record in AddedRecords)
                writer.WriteRecord(record);

            writer.EnsureDone();
        }
    }
}
