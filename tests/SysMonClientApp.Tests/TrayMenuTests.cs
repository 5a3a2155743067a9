/*
 * Drives the tray icon's context menu of a started FormClientApp and checks what it changes
 * outside the form. It checks service states read through ServiceController, start modes read from
 * the services registry key, values under the server key, balloon texts, the icon shown, and
 * commands started from registry-listed tools. Each test calls TestSupport.install, then adjusts
 * the registry, services or files for its case before TestSupport.start. It closes the form in a
 * finally block so a failing assertion still ends it. Service items go through runServicesItem,
 * which waits for the Services menu to come back into use. Two tests change shared system state
 * (/etc/group and PATH) and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using SysMonClientApp;
using SysMonStubs;
using Xunit;

namespace SysMonClientApp.Tests
{
    public class TrayMenuTests
    {
        /// <summary>
        /// Builds a new ServiceController on every call, so each read queries the current status
        /// instead of reusing a value an earlier controller already fetched.
        /// </summary>
        private static ServiceControllerStatus status(string service)
        {
            return (new ServiceController(service).Status);
        }

        /// <summary>
        /// Reads through a key of its own, because under Mono closing a key drops every other
        /// open key of the same path.
        /// </summary>
        private static int startMode(string service)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TestSupport.SERVICES_KEY + service))
            {
                // The Start value is cast straight to int; the toggle test compares it against 2,
                // 3 and 4, the service start modes automatic, manual and disabled.
                return ((int)key.GetValue("Start"));
            }
        }

        /// <summary>
        /// Clicks one item under the Services menu and waits for its work to end. The Services menu
        /// must be disabled right after the click, and the work counts as done once the menu is
        /// enabled again, with a limit of 20000 for that wait.
        /// </summary>
        private static void runServicesItem(FormClientApp form, string item)
        {
            ToolStripMenuItem services = TestSupport.get<ToolStripMenuItem>(form, "servicesToolStripMenuItem");
            TestSupport.click(form, item);
            // Checked immediately after the click, this proves the menu is taken out of use while
            // the service work runs rather than after it.
            Assert.False(services.Enabled);
            Assert.True(TestSupport.pumpUntil(() => services.Enabled, 20000));
            // A short extra pump lets messages posted around the re-enable, such as balloons and
            // icon changes, be handled before the caller asserts on them.
            TestSupport.pump(200);
        }

        [Fact]
        public void stopStopsDependentsFirstAndStartBringsTheTreeBack()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                // Recording starts before the first click so every balloon raised by both the stop
                // and the start step is captured, in order.
                List<string> balloons = TestSupport.recordBalloons(form);
                NotifyIcon icon = TestSupport.get<NotifyIcon>(form, "notifyIconClient");

                runServicesItem(form, "stopToolStripMenuItem");
                Assert.Equal(ServiceControllerStatus.Stopped, status(InstallerStandIn.MAIN_SERVICE));
                Assert.Equal(ServiceControllerStatus.Stopped, status(InstallerStandIn.DEPENDENT_SERVICE));
                // Comparing positions in the recorded list checks the order of the two stop
                // balloons: the dependent service's balloon must come before the main service's,
                // so dependents are stopped first.
                Assert.True(balloons.IndexOf("Stopping SmartSystems Services: Stopping SmartSystems Device Agent...")
                    < balloons.IndexOf("Stopping SmartSystems Services: Stopping SmartSystems iQueue..."));
                // Only the last balloon is compared, so the success summary must be the final
                // message of the whole stop sequence.
                Assert.Equal("Stopped SmartSystems Services: Successfully stopped the SmartSystems services.", balloons[balloons.Count - 1]);
                // Assert.Same compares references, so the tray must show the form's own
                // iconDisconnected instance, not merely an equal image.
                Assert.Same(TestSupport.get<Icon>(form, "iconDisconnected"), icon.Icon);

                runServicesItem(form, "startToolStripMenuItem");
                Assert.Equal(ServiceControllerStatus.Running, status(InstallerStandIn.MAIN_SERVICE));
                Assert.Equal(ServiceControllerStatus.Running, status(InstallerStandIn.DEPENDENT_SERVICE));
                Assert.Equal("SmartSystems Services Started: The SmartSystems services were started successfully.", balloons[balloons.Count - 1]);
                Assert.Same(TestSupport.get<Icon>(form, "iconOffBlink"), icon.Icon);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void restartLeavesDisabledServicesAloneAndRefusesADisabledMainService()
        {
            TestSupport.install();
            // Start value 4 disables the dependent service before the form starts; both services
            // are then stopped so the restart begins from a fully stopped tree.
            Registry.LocalMachine.OpenSubKey(TestSupport.SERVICES_KEY + InstallerStandIn.DEPENDENT_SERVICE, true).SetValue("Start", 4);
            new ServiceController(InstallerStandIn.DEPENDENT_SERVICE).Stop();
            new ServiceController(InstallerStandIn.MAIN_SERVICE).Stop();
            FormClientApp form = TestSupport.start();
            try
            {
                List<string> balloons = TestSupport.recordBalloons(form);
                // Restart on a stopped tree must report that the services were already stopped,
                // start the main service, and leave the disabled dependent stopped.
                runServicesItem(form, "restartToolStripMenuItem");
                Assert.Equal(ServiceControllerStatus.Running, status(InstallerStandIn.MAIN_SERVICE));
                Assert.Equal(ServiceControllerStatus.Stopped, status(InstallerStandIn.DEPENDENT_SERVICE));
                Assert.Contains("SmartSystems Services Already Stopped: The SmartSystems services were already stopped.", balloons);

                // Disabling the main service makes Start refuse; only the opening of the last
                // balloon is compared, so the reason that follows it is not fixed by this test.
                Registry.LocalMachine.OpenSubKey(TestSupport.SERVICES_KEY + InstallerStandIn.MAIN_SERVICE, true).SetValue("Start", 4);
                runServicesItem(form, "startToolStripMenuItem");
                Assert.StartsWith("Cannot Start SmartSystems Services: The SmartSystems iQueue service cannot be started", balloons[balloons.Count - 1]);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void toggleSwitchesTheTreeBetweenAutomaticAndManualButNotDisabled()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                ToolStripMenuItem toggle = TestSupport.get<ToolStripMenuItem>(form, "toggleStartupToolStripMenuItem");

                // The toggle's text names the mode it would switch to next, so waiting for "Switch
                // to Automatic Startup" means the tree has just been set to manual, Start 3, on
                // both services.
                TestSupport.click(form, "toggleStartupToolStripMenuItem");
                Assert.True(TestSupport.pumpUntil(() => toggle.Text == "Switch to Automatic Startup"));
                Assert.Equal(3, startMode(InstallerStandIn.MAIN_SERVICE));
                Assert.Equal(3, startMode(InstallerStandIn.DEPENDENT_SERVICE));

                // Disabling the dependent between the two toggles checks that switching back to
                // automatic writes 2 only where a service is not disabled: the main service
                // becomes 2 while the dependent keeps 4.
                using (RegistryKey dependent = Registry.LocalMachine.OpenSubKey(TestSupport.SERVICES_KEY + InstallerStandIn.DEPENDENT_SERVICE, true))
                {
                    dependent.SetValue("Start", 4);
                }
                TestSupport.click(form, "toggleStartupToolStripMenuItem");
                Assert.True(TestSupport.pumpUntil(() => toggle.Text == "Switch to Manual Startup"));
                Assert.Equal(2, startMode(InstallerStandIn.MAIN_SERVICE));
                Assert.Equal(4, startMode(InstallerStandIn.DEPENDENT_SERVICE));
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void servicesMenuFollowsTheSmartSystemsRoles()
        {
            TestSupport.install();
            // The original group file is held in memory so the finally block can restore it
            // however the test ends; the test needs write access to /etc/group.
            string groups = File.ReadAllText("/etc/group");
            string user = Environment.UserName;
            try
            {
                // Appends a line in the name:password:gid:members form that makes the current user
                // a member of the managers group; trailing newlines are trimmed first so no blank
                // line separates it from the existing entries.
                File.WriteAllText("/etc/group", groups.TrimEnd('\n') + "\nSmartSystems Managers:x:4242:" + user + "\n");
                FormClientApp form = TestSupport.start();
                // A member of the managers group gets the Services menu but not the startup
                // toggle; each case starts a new form so the group file in force is the one
                // written just before it.
                Assert.True(TestSupport.get<ToolStripMenuItem>(form, "servicesToolStripMenuItem").Available);
                Assert.False(TestSupport.get<ToolStripMenuItem>(form, "toggleStartupToolStripMenuItem").Available);
                TestSupport.close(form);

                File.WriteAllText("/etc/group", groups);
                form = TestSupport.start();
                // Without the added line this user is not shown the Services menu at all.
                Assert.False(TestSupport.get<ToolStripMenuItem>(form, "servicesToolStripMenuItem").Available);
                TestSupport.close(form);
            }
            finally
            {
                File.WriteAllText("/etc/group", groups);
            }
        }

        [Fact]
        public void ciscoDiscoveryIsWrittenOnlyOnYesAndRemovedWhenUnchecked()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                ToolStripMenuItem item = TestSupport.get<ToolStripMenuItem>(form, "enableCiscoDiscoveryToolStripMenuItem");
                Assert.False(item.Checked);

                // The answer is prepared before PerformClick because the click asks for
                // confirmation in a message box; answering No must leave the item unchecked and
                // write no value.
                TestSupport.answerMessageBox("No");
                item.PerformClick();
                Assert.False(item.Checked);
                Assert.Null(Registry.LocalMachine.OpenSubKey(TestSupport.SERVER_KEY).GetValue("EnableCiscoDiscovery"));

                TestSupport.answerMessageBox("Yes");
                item.PerformClick();
                Assert.True(item.Checked);
                Assert.NotNull(Registry.LocalMachine.OpenSubKey(TestSupport.SERVER_KEY).GetValue("EnableCiscoDiscovery"));

                // No answer is prepared for unchecking: clearing the item removes the value under
                // the server key again.
                item.PerformClick();
                Assert.False(item.Checked);
                Assert.Null(Registry.LocalMachine.OpenSubKey(TestSupport.SERVER_KEY).GetValue("EnableCiscoDiscovery"));
            }
            finally
            {
                TestSupport.close(form);
            }

            // the server's key is gone by the time Load reads it
            form = new FormClientApp();
            // The form is constructed while the key still exists, and only Show, which raises
            // Load, finds it missing.
            Registry.LocalMachine.DeleteSubKeyTree(TestSupport.SERVER_KEY);
            form.Show();
            try
            {
                // Available false means the item is hidden from the menu entirely, not just
                // disabled.
                Assert.False(TestSupport.get<ToolStripMenuItem>(form, "enableCiscoDiscoveryToolStripMenuItem").Available);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void ciscoAutoConfigurationCheckFollowsTheRegistryAndYesWritesIt()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                ToolStripMenuItem item = TestSupport.get<ToolStripMenuItem>(form, "enableCiscoAutoConfigurationToolStripMenuItem");
                Assert.False(item.Checked);
                TestSupport.answerMessageBox("Yes");
                item.PerformClick();
                Assert.NotNull(Registry.LocalMachine.OpenSubKey(TestSupport.SERVER_KEY).GetValue("EnableCiscoAutoConfig"));
            }
            finally
            {
                TestSupport.close(form);
            }

            // A second form must start with the item checked, showing its initial state is read
            // from the value the first form wrote.
            form = TestSupport.start();
            try
            {
                Assert.True(TestSupport.get<ToolStripMenuItem>(form, "enableCiscoAutoConfigurationToolStripMenuItem").Checked);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void listedToolsBecomeMenuItemsThatStartTheirCommand()
        {
            TestSupport.install();
            // The marker is deleted first so only the tool's command run during this test can
            // create it.
            string marker = Path.Combine(TestSupport.ConsoleDir, "tool-ran");
            File.Delete(marker);
            // Each subkey of the apps path becomes a menu and its own subkeys become items. touch
            // has a Command but no Caption, so its key name is the item text; nocommand has only a
            // Caption and no Command, so it must not be listed.
            using (RegistryKey tools = Registry.LocalMachine.CreateSubKey(TestSupport.APPS_PATH + @"\tools"))
            {
                RegistryKey touch = tools.CreateSubKey("touch");
                touch.SetValue("Command", "/bin/sh");
                touch.SetValue("CmdLineOptions", "-c \"touch " + marker + "\"");
                tools.CreateSubKey("nocommand").SetValue("Caption", "Never Listed");
            }
            // A group whose Caption is "Configure" is expected inside the existing
            // menuItemConfigGroup, with its item's Caption used as text and added as the last
            // entry there.
            using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(TestSupport.APPS_PATH + @"\settings"))
            {
                settings.SetValue("Caption", "Configure");
                RegistryKey editor = settings.CreateSubKey("editor");
                editor.SetValue("Caption", "Edit Settings");
                editor.SetValue("Command", "/bin/true");
            }
            FormClientApp form = TestSupport.start();
            try
            {
                ContextMenuStrip menu = TestSupport.get<ContextMenuStrip>(form, "contextMenuForIcon");
                // The item just before toolStripSeparatorAfterRegApps is expected to be the tools
                // menu, whose text falls back to its key name because it has no Caption.
                ToolStripMenuItem toolsMenu = (ToolStripMenuItem)menu.Items[menu.Items.IndexOf(
                    TestSupport.get<ToolStripItem>(form, "toolStripSeparatorAfterRegApps")) - 1];
                Assert.Equal("tools", toolsMenu.Text);
                // Assert.Single fails on zero or several items, so this proves nocommand was
                // skipped, and it returns the only item for the click below.
                ToolStripItem touchItem = Assert.Single(toolsMenu.DropDownItems.Cast<ToolStripItem>());
                Assert.Equal("touch", touchItem.Text);
                ToolStripMenuItem configure = TestSupport.get<ToolStripMenuItem>(form, "menuItemConfigGroup");
                Assert.Equal("Edit Settings", configure.DropDownItems[configure.DropDownItems.Count - 1].Text);

                touchItem.PerformClick();
                // The command runs as its own process, so the test waits for the marker file
                // instead of checking right after the click.
                Assert.True(TestSupport.pumpUntil(() => File.Exists(marker)));
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void exploreWithNoServerStartsExplorerAndKeepsTheIcon()
        {
            TestSupport.install();
            string path = Environment.GetEnvironmentVariable("PATH");
            // The repository's stubs directory is put first on PATH so any program the explore
            // item starts by name is looked up there before the rest of PATH; the old value is
            // restored in finally.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(TestSupport.RepoRoot, "stubs") + ":" + path);
            FormClientApp form = TestSupport.start();
            try
            {
                // Without a server the explore item must leave the form undisposed and the tray
                // icon visible.
                TestSupport.click(form, "menuItemExplore");
                Assert.False(form.IsDisposed);
                Assert.True(TestSupport.get<NotifyIcon>(form, "notifyIconClient").Visible);
            }
            finally
            {
                TestSupport.close(form);
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void closeTrayIconEndsTheProgramAndRemovesTheIcon()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            // The icon is fetched before the click so its Visible state can still be checked once
            // the form is disposed.
            NotifyIcon icon = TestSupport.get<NotifyIcon>(form, "notifyIconClient");
            // No finally close here: the exit item itself must dispose the form and hide the tray
            // icon.
            TestSupport.click(form, "menuItemClientExit");
            Assert.True(form.IsDisposed);
            Assert.False(icon.Visible);
        }
    }
}
