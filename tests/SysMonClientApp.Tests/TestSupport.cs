/*
 * Helpers that prepare the registry and the stub services, start and close FormClientApp the way
 * Main would, and run the WinForms message loop while tests wait. Tests call install() first and
 * start() next, then poll with pumpUntil and end with close() in a finally block. Private fields
 * and methods are reached by reflection, either by name through get or by splicing a recorder into
 * the balloon delegate. The stub service state is static, so a service stopped by one test stays
 * stopped until the next install().
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SysMonClientApp;
using SysMonStubs;
using Xunit;

// The tests share the registry, the services' run state and the display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SysMonClientApp.Tests
{
    /// <summary>
    /// Starts FormClientApp as Main does, over the installer stand-in's registry, and reaches its
    /// private members the way the designer and the program wire them.
    /// </summary>
    public static class TestSupport
    {
        public const string APPS_PATH = @"Software\Intermec\SmartSystem\Server\systray menu";
        public const string SERVER_KEY = @"Software\Intermec\SmartSystem\Server";
        public const string CLIENT_KEY = @"Software\Intermec\SmartSystem\Server\IconClient";
        public const string SERVICES_KEY = @"SYSTEM\CurrentControlSet\Services\";

        /// <summary>
        /// Found by walking up from the test binaries to the folder that holds src/Icons.
        /// </summary>
        public static readonly string RepoRoot = findRepoRoot();
        public static readonly string ConsoleDir = Path.Combine(Path.GetTempPath(), "sysmon-console");

        /// <summary>
        /// Lays the installer's registry anew, drops what earlier tests added, brings both
        /// services back to running and marks the first-run window as already shown.
        /// </summary>
        public static void install()
        {
            Directory.CreateDirectory(ConsoleDir);
            InstallerStandIn.install(Path.Combine(RepoRoot, "src"), ConsoleDir);
            // With false as the argument, keys and values that are already missing are skipped
            // rather than throwing, so install() works on a fresh registry as well as on one left
            // by earlier tests.
            Registry.LocalMachine.DeleteSubKeyTree(APPS_PATH, false);
            Registry.LocalMachine.DeleteSubKeyTree(CLIENT_KEY, false);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SERVER_KEY, true))
            {
                key.DeleteValue("EnableCiscoDiscovery", false);
                key.DeleteValue("EnableCiscoAutoConfig", false);
            }
            // A service is started only when it is stopped, because the stub's Start throws for a
            // service that is not stopped. This brings back services a test such as the
            // stopped-main-service test left down.
            foreach (string name in new string[] { InstallerStandIn.MAIN_SERVICE, InstallerStandIn.DEPENDENT_SERVICE })
            {
                ServiceController service = new ServiceController(name);
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    service.Start();
                }
            }
            Registry.CurrentUser.CreateSubKey(CLIENT_KEY).SetValue("ShowIconLocationDialog", "0");
        }

        /// <summary>
        /// Builds the form as Main does and shows it, which runs Load.
        /// </summary>
        public static FormClientApp start()
        {
            FormClientApp form = new FormClientApp();
            // pump(300) gives Load and the work it queues time to run before the caller checks the
            // form.
            Application.DoEvents();
            form.Show();
            pump(300);
            return (form);
        }

        public static void close(FormClientApp form)
        {
            // Dialogs and message boxes the form opened are disposed first. OpenForms is copied to
            // a list because disposing a form changes the collection while it is being walked.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                if (open != form)
                {
                    open.Dispose();
                }
            }
            form.Close();
            form.Dispose();
        }

        /// <summary>
        /// Keeps the message loop running for a fixed time, so queued invokes and timer ticks run
        /// on this thread.
        /// </summary>
        public static void pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The condition is checked before each pump, so one that already holds returns true at
        /// once. A timeout returns false rather than throwing, leaving the caller to assert with
        /// its own message. The default wait is ten seconds.
        /// </summary>
        public static bool pumpUntil(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return (false);
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return (true);
        }

        /// <summary>
        /// Reads a field of the object or of the class it derives from.
        /// </summary>
        public static T get<T>(object target, string name)
        {
            Type type = target.GetType();
            // Walks up the base types, because a field declared on a base class is not found when
            // looking up private fields on the derived type. The cast to T must match the field's
            // type exactly when T is a value type such as int or bool.
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
            {
                type = type.BaseType;
            }
            return ((T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target));
        }

        public static void click(object target, string menuItemName)
        {
            get<ToolStripItem>(target, menuItemName).PerformClick();
        }

        /// <summary>
        /// Records every balloon the form shows, beside the NotifyIcon that still shows it.
        /// </summary>
        public static List<string> recordBalloons(FormClientApp form)
        {
            BalloonRecorder recorder = new BalloonRecorder();
            // Delegate.Combine keeps the form's own handler and adds the recorder after it, so the
            // balloon is still shown. CreateDelegate needs record's signature to match the field's
            // delegate type.
            FieldInfo field = typeof(FormClientApp).GetField("delegateThatDisplaysBalloons", BindingFlags.Instance | BindingFlags.NonPublic);
            Delegate record = Delegate.CreateDelegate(field.FieldType, recorder, "record");
            field.SetValue(form, Delegate.Combine((Delegate)field.GetValue(form), record));
            return (recorder.Balloons);
        }

        private class BalloonRecorder
        {
            public List<string> Balloons = new List<string>();

            public void record(int timeout, string title, string text, ToolTipIcon icon)
            {
                // Adds happen under a lock on the list, so a caller reading it while balloons
                // arrive should lock it as well.
                lock (Balloons)
                {
                    Balloons.Add(title + ": " + text);
                }
            }
        }

        /// <summary>
        /// Answers the next message box, within ten seconds, with the named button.
        /// </summary>
        public static void answerMessageBox(string buttonText)
        {
            // The WinForms timer ticks on the UI thread, which the modal message box's own loop
            // keeps pumping. Only the message box form's direct child controls are searched for
            // the button. After ten seconds the timer stops, but the tick that stops it still
            // searches once more.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            DateTime end = DateTime.Now.AddSeconds(10);
            timer.Interval = 100;
            timer.Tick += delegate
            {
                if (DateTime.Now > end)
                {
                    timer.Stop();
                }
                foreach (Form open in Application.OpenForms)
                {
                    foreach (Control control in open.Controls)
                    {
                        if (open.GetType().Name == "MessageBoxForm" && control is Button && control.Text == buttonText)
                        {
                            timer.Stop();
                            ((Button)control).PerformClick();
                            return;
                        }
                    }
                }
            };
            timer.Start();
        }

        public static void chmodExecutable(string path)
        {
            ProcessStartInfo info = new ProcessStartInfo("chmod", "+x \"" + path + "\"");
            info.UseShellExecute = false;
            // Waits for chmod to exit, so the script is executable before the test launches it.
            Process.Start(info).WaitForExit();
        }

        private static string findRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src", "Icons")))
            {
                // The trailing slash is trimmed because GetDirectoryName of a path ending in one
                // returns the same folder. For example, a/b/ gives a/b, while a/b gives a.
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return (dir);
        }
    }
}
