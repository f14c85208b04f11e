using System;
using System.Collections.Generic;

namespace Brabenex.Data.Packaging
{
    /// <summary>
    /// Записи пакета данных по типам, упорядоченные по ключу.
    /// </summary>
    public abstract class DataPackIndex
    {
        public Dictionary<Type, SortedList<object, DataRecord>> Data { get; protected set; }

        /// <summary>
        /// Дата, на которую актуальны данные.
        /// </summary>
        public abstract DateTime ActualDate { get; }
    }
}
