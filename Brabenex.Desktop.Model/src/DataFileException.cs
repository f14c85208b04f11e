/*
 * Wraps an exception raised while reading a data file as an IOException with a fixed Russian
 * message.
 */
using System;

namespace Brabenex.Desktop.Model
{
    public class DataFileException : System.IO.IOException
    {
        /// <summary>
        /// The original error is kept only as the inner exception.
        /// </summary>
        public DataFileException(Exception innerException)
            : base("Ошибка при чтении файла с данными", innerException)
        {
        }
    }
}
