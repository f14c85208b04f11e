/*
 * Writes each log call as one timestamped line appended to a text file in the folder of the
 * running program. Writes from one instance go through a single lock.
 */
using System;
using System.IO;

namespace Brabenex.Diagnostics
{
    /// <summary>
    /// Appends dated lines to log.txt beside the program.
    /// </summary>
    public class TextFileLogger : ILogger
    {
        private readonly object sync = new object();

        public TextFileLogger()
        {
            // Element 0 of the command-line arguments is the program path, so the file sits beside
            // the executable and does not depend on the working directory.
            LogPath = Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "log.txt");
        }

        public string LogPath { get; private set; }

        public void Log(LogMessageType type, string format, params object[] args)
        {
            Write(type.ToString(), format, args);
        }

        public void Debug(string format, params object[] args)
        {
            Write("Debug", format, args);
        }

        private void Write(string kind, string format, object[] args)
        {
            // With no arguments the format is written as it is, so braces in a plain message don't
            // make string.Format throw.
            string text = args.Length > 0 ? string.Format(format, args) : format;
            // The lock belongs to this instance, so two separate TextFileLogger objects do not
            // share it.
            lock (sync) {
                File.AppendAllText(LogPath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, kind, text, Environment.NewLine));
            }
        }
    }
}
