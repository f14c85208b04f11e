using System.Collections.Generic;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Индекс пакета, содержащегося в клиентской базе данных
    /// </summary>
    public abstract class ClientSnapshotDataIndex : DataPackIndex
    {
        /// <summary>
        /// Получает список индексов добавленных, обновленных и удаленных
        /// строений в БД. Если БД не содержит сведений по строениям или в
        /// БД нет строений, то свойство содержит null. Список индексов
        /// записываются в файл и сохраняются между сессиями. 
        /// По списку индексов можно определить какие строения были добавлены, изменены
        /// или удалены в ходе обновления.
        /// </summary>
        public abstract List<int> BuildingIndices { get; }
    }
}
