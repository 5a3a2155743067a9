using System;

namespace SysMonClientApp
{
    /// <summary>
    /// A tool listed under the systray menu key: the program to start and the command line to
    /// start it with.
    /// </summary>
    public class RegistryApplicationInfo
    {
        #region Private members
        private string executable;
        private string commandLineOptions;
        #endregion

        #region Constructors
        public RegistryApplicationInfo(string exec, string cmdLine)
        {
            executable = exec;
            commandLineOptions = cmdLine;
        }
        #endregion

        #region Accessors
        public string getExecutable()
        {
            return (executable);
        }

        public string getCommandLineOptions()
        {
            return (commandLineOptions);
        }
        #endregion
    }
}
