// Stand-in for what the Windows installer leaves behind: it writes the registry values that
// SysMonClientApp reads, so the program can start here. Run it as
//   mono stubs/bin/Debug/net48/SysMonStubs.exe STORE_DIR [CONSOLE_DIR]
// STORE_DIR is the folder that holds Icons (the repository's src folder); CONSOLE_DIR, the
// console's install folder, defaults to STORE_DIR.
using System;
using System.IO;
using Microsoft.Win32;

namespace SysMonStubs
{
    public static class InstallerStandIn
    {
        public const string MAIN_SERVICE = "iqueue";
        public const string DEPENDENT_SERVICE = "ssdeviceagent";

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SysMonStubs.exe STORE_DIR [CONSOLE_DIR]");
                return (2);
            }
            install(Path.GetFullPath(args[0]), Path.GetFullPath(args.Length > 1 ? args[1] : args[0]));
            Console.WriteLine("Installer stand-in: registry written.");
            return (0);
        }

        /// <summary>
        /// Writes the store and console folders, the server version, and the main service with
        /// one service that depends on it, both automatic.
        /// </summary>
        public static void install(string storeDirectory, string consoleDirectory)
        {
            Registry.LocalMachine.CreateSubKey(@"Software\Intermec\SmartSystem\Server\Software Store")
                .SetValue("RootPath", storeDirectory);
            Registry.LocalMachine.CreateSubKey(@"Software\Intermec\SmartSystem\Server")
                .SetValue("RootPath", consoleDirectory.TrimEnd('/') + "/");
            Registry.LocalMachine.CreateSubKey(@"Software\Intermec\SmartSystem\Versions")
                .SetValue("SmartSystems Server", "0.0.0 (installer stand-in)");

            writeService(MAIN_SERVICE, "SmartSystems iQueue", null);
            writeService(DEPENDENT_SERVICE, "SmartSystems Device Agent", new string[] { MAIN_SERVICE });
        }

        private static void writeService(string name, string displayName, string[] dependsOn)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + name))
            {
                key.SetValue("Start", 2, RegistryValueKind.DWord);
                key.SetValue("DisplayName", displayName);
                key.SetValue("ImagePath", "\"/usr/lib/smartsystems/" + name + ".exe\"");
                if (dependsOn != null)
                {
                    key.SetValue("DependOnService", dependsOn, RegistryValueKind.MultiString);
                }
            }
        }
    }
}
