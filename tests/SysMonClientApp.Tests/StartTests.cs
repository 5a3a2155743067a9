using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SysMonClientApp;
using SysMonClientDialogs;
using SysMonStubs;
using System.ServiceProcess;
using Xunit;

namespace SysMonClientApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void loadShowsTheMainServiceStateAndNotConnectedAfterTheFailedConnection()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                NotifyIcon icon = TestSupport.get<NotifyIcon>(form, "notifyIconClient");
                // Right after Show the icon is already the off one. The not-connected text comes
                // only once the connection attempt has failed, so the test pumps for it.
                Assert.Same(TestSupport.get<Icon>(form, "iconOffBlink"), icon.Icon);
                Assert.True(TestSupport.pumpUntil(() => icon.Text == "SmartSystems Console\nNot Connected"));
                Assert.Equal("Switch to Manual Startup", TestSupport.get<ToolStripMenuItem>(form, "toggleStartupToolStripMenuItem").Text);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void blueLightChangesFromTheServerPickTheIconAndOnlyBlinkingRunsTheTimer()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                NotifyIcon icon = TestSupport.get<NotifyIcon>(form, "notifyIconClient");
                Timer timerBlink = TestSupport.get<Timer>(form, "timerBlink");
                Icon iconOn = TestSupport.get<Icon>(form, "iconOn");
                Icon iconOffBlink = TestSupport.get<Icon>(form, "iconOffBlink");
                // Blinking must enable the timer and show the blink-state icon first. Each tick
                // then switches the icon, so the off icon and then the on icon must both appear in
                // turn.
                form.OnBlueLightChange(FormClientApp.BLUE_LIGHT_BLINKING);
                Assert.True(TestSupport.pumpUntil(() => timerBlink.Enabled));
                Assert.Same(TestSupport.get<Icon>(form, "iconBlinkState"), icon.Icon);
                Assert.True(TestSupport.pumpUntil(() => icon.Icon == iconOffBlink), "no tick");
                Assert.True(TestSupport.pumpUntil(() => icon.Icon == iconOn), "no second tick");

                // A steady value must stop the timer, so that no later tick changes the icon away
                // from the one that value picks.
                form.OnBlueLightChange(FormClientApp.BLUE_LIGHT_ON);
                Assert.True(TestSupport.pumpUntil(() => !timerBlink.Enabled));
                Assert.Same(iconOn, icon.Icon);

                form.OnBlueLightChange(FormClientApp.BLUE_LIGHT_OFF);
                Assert.True(TestSupport.pumpUntil(() => icon.Icon == iconOffBlink));
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void clientOnlyStartTriesTheServerTheLastConnectionSaved()
        {
            TestSupport.install();
            // as connectToServer does once the server answers
            FormClientApp connected = new FormClientApp();
            typeof(FormClientApp).GetField("myServer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connected, "saved-server");
            typeof(FormClientApp).GetMethod("updateRegistryServerAddress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connected, null);
            connected.Dispose();

            // as Main hands on /clientonly
            FormClientApp form = new FormClientApp();
            typeof(FormClientApp).GetField("clientOnlyMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, true);
            form.Show();
            try
            {
                // The client-only form must create its config dialog and try the saved server,
                // which the failed-connection label names.
                Assert.True(TestSupport.pumpUntil(() => TestSupport.get<FormServerConfig>(form, "formServerConfig") != null
                    && TestSupport.get<Label>(TestSupport.get<FormServerConfig>(form, "formServerConfig"), "labelConnectionStatus").Text.StartsWith("Could not connect to saved-server")));
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void showSwitchStartsTheConsoleAfterTheFirstPullOnly()
        {
            TestSupport.install();
            // The fake console is a shell script that appends one line to the marker on each run,
            // so the marker's line count is the number of launches. The marker is deleted first so
            // lines from an earlier run are not counted.
            string marker = Path.Combine(TestSupport.ConsoleDir, "console-starts");
            File.Delete(marker);
            string console = Path.Combine(TestSupport.ConsoleDir, "SmartSystemsConsoleGui.exe");
            File.WriteAllText(console, "#!/bin/sh\necho started >> " + marker + "\n");
            // Process start needs the execute bit on the script.
            TestSupport.chmodExecutable(console);
            // as the services signal that they are up
            using (System.Threading.EventWaitHandle servicesUp = new System.Threading.EventWaitHandle(true, System.Threading.EventResetMode.ManualReset, @"Global\IntermecIconInformationEvent"))
            {
                // as Main hands on /s
                FormClientApp form = new FormClientApp();
                typeof(FormClientApp).GetField("commandLineShow", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, true);
                form.Show();
                try
                {
                    // The form must see the services as up and allow exploring before the pulls
                    // are simulated.
                    Assert.True(TestSupport.pumpUntil(() => TestSupport.get<bool>(form, "bAllowExploring")));
                    // as connectToServer does after each successful connection
                    typeof(FormClientApp).GetField("myServer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, "server");
                    MethodInfo pulled = typeof(FormClientApp).GetMethod("callbackDonePullingServerData", BindingFlags.Instance | BindingFlags.NonPublic);
                    // The first pull must launch the console. The second pull, given a second to
                    // act, must not launch it again, so the marker holds a single line.
                    pulled.Invoke(form, new object[] { null });
                    Assert.True(TestSupport.pumpUntil(() => File.Exists(marker)));
                    pulled.Invoke(form, new object[] { null });
                    TestSupport.pump(1000);
                    Assert.Single(File.ReadAllLines(marker));
                }
                finally
                {
                    TestSupport.close(form);
                }
            }
        }

        [Fact]
        public void showSwitchAsksOnTheUiThreadWhileTheServicesAreDown()
        {
            // No services-up event is created here, so the form must treat the services as down
            // and ask whether to restart them.
            TestSupport.install();
            // as Main hands on /s
            FormClientApp form = new FormClientApp();
            typeof(FormClientApp).GetField("commandLineShow", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, true);
            form.Show();
            try
            {
                bool askedOnTheUiThread = false;
                // This WinForms timer ticks on the UI thread. It looks for the question window and
                // records whether that window needed Invoke, which is false only when it was
                // created on the UI thread.
                Timer watch = new Timer();
                watch.Interval = 100;
                watch.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open.Text == "Restart SmartSystems Services?")
                        {
                            askedOnTheUiThread = !open.InvokeRequired;
                            watch.Stop();
                        }
                    }
                };
                watch.Start();
                // Answers No so the modal question closes and the test does not hang.
                TestSupport.answerMessageBox("No");
                typeof(FormClientApp).GetField("myServer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, "server");
                // as the pull delegate's BeginInvoke calls back, on a pool thread
                MethodInfo pulled = typeof(FormClientApp).GetMethod("callbackDonePullingServerData", BindingFlags.Instance | BindingFlags.NonPublic);
                // The callback runs from a pool thread, so the question can reach the UI thread
                // only if the form marshals it there.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate { pulled.Invoke(form, new object[] { null }); });
                Assert.True(TestSupport.pumpUntil(() => askedOnTheUiThread));
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void loadShowsDisconnectedWhenTheMainServiceIsStopped()
        {
            TestSupport.install();
            // The dependent service is stopped before the main one. The stub stops only the
            // service it is given, and install() in the next test starts both again.
            new ServiceController(InstallerStandIn.DEPENDENT_SERVICE).Stop();
            new ServiceController(InstallerStandIn.MAIN_SERVICE).Stop();
            FormClientApp form = TestSupport.start();
            try
            {
                Assert.Same(TestSupport.get<Icon>(form, "iconDisconnected"),
                    TestSupport.get<NotifyIcon>(form, "notifyIconClient").Icon);
            }
            finally
            {
                TestSupport.close(form);
            }
        }
    }
}
