using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brabenex.Desktop.Data
{
    // На сервере лежат два типа файлоы с обновлениями: update pack и building sort index. Первый содержит
    // обновления для адресов, улиц, зданий, рубрик. Второй содержит индекс отсортированных зданий.

    /// <summary>
    /// Описывает данные об обновлениях для приложения и базы данных
    /// </summary>
    [XmlRoot("UpdateInfo")]
    public class DataUpdatesInfo
    {
        /// <summary>
        /// Версия последней сборки авторизированного клиента.
        /// </summary>
        [XmlAttribute("InstVersion")]
        public string LastInstallerVersion { get; set; }

        /// <summary>
        /// Размер архива с последней сборкой авторизированного клиента.
        /// </summary>
        [XmlAttribute("InstSize")]
        public int LastInstallerSize { get; set; }

        /// <summary>
        /// MD5 хэш от архива с последней сборкой авторизированного клиента.
        /// </summary>
        [XmlAttribute("InstHash")]
        public byte[] LastInstallerHash { get; set; }

        /// <summary>
        /// Информация об обновлениях для каждого снимка.
        /// </summary>
        [XmlElement("Snapshot")]
        public List<DataSnapshotUpdateInfo> DataSnapshotsInfo { get; set; }
    }

    /// <summary>
    /// Описывает обновления для конкретного снимка.
    /// </summary>
    [XmlRoot("SnapshotUpdateInfo")]
    public class DataSnapshotUpdateInfo
    {
        /// <summary>
        /// Номер снимка.
        /// </summary>
        [XmlAttribute("Id")]
        public int SnapshotId { get; set; }

        /// <summary>
        /// Размер файла с отсортированными зданиями. 
        /// Если BuildingSortIndexSize == 0, то файла нет.
        /// </summary>
        [XmlAttribute]
        public int BsiSize { get; set; }

        /// <summary>
        /// MD5 хэш файла с отсортированными зданиями. 
        /// Если BuildingSortIndexSize == 0, то файла нет.
        /// </summary>
        [XmlAttribute]
        public byte[] BsiHash { get; set; }

        /// <summary>
        /// Обновления для отдельных пакетов (в хронологическом порядке)
        /// </summary>
        [XmlElement("UpdatePack")]
        public List<DataUpdatePackageInfo> UpdatePackages { get; set; }
    }

    /// <summary>
    /// Описывает обновления для определенного пакета.
    /// </summary>
    public class DataUpdatePackageInfo
    {
        /// <summary>
        /// Индекс обновления в пакете.
        /// </summary>
        [XmlAttribute("No")]
        public int UpdateNo { get; set; }

        /// <summary>
        /// Размер обновления.
        /// </summary>
        [XmlAttribute]
        public int Size { get; set; }

        /// <summary>
        /// MD5 хэш обновления.
        /// </summary>
        [XmlAttribute]
        public byte[] Hash { get; set; }
    }
}
