/*
 * Logging contract with a typed message kind and a separate debug channel; both take composite
 * format strings with arguments.
 */
namespace Brabenex.Diagnostics
{
    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }

    public interface ILogger
    {
        void Log(LogMessageType type, string format, params object[] args);
        void Debug(string format, params object[] args);
    }
}
