using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Brabenex.Desktop
{
    /// <summary>
    /// Restarts the program, so that the data update packs downloaded meanwhile are applied.
    /// </summary>
    public interface IAppRestarter
    {
        /// <summary>
        /// True in a process that Restart started.
        /// </summary>
        bool IsRestarted { get; }

        void Restart();
    }

    public class AppRestarter : IAppRestarter
    {
        private const string RestartedArgument = "/restarted";

        public bool IsRestarted
        {
            get { return System.Environment.GetCommandLineArgs().Skip(1).Contains(RestartedArgument); }
        }

        public void Restart()
        {
            Process.Start(Process.GetCurrentProcess().MainModule.FileName, RestartedArgument);
            Application.Current.Shutdown();
        }
    }
}
