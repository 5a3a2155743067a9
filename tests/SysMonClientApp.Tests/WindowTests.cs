/*
 * Checks the form's secondary windows: the first-start splash and icon-location dialog, the about
 * box and the program it starts, and the event and e-mail log windows. The log windows are fed XML
 * pushed through the form's change handlers. Log XML has a root holding Entry elements, and each
 * child element of an Entry becomes a column. The last test calls populateEventLogTableFromXml
 * directly on a new FormEventLog, covering empty, null and truncated input without starting the
 * tray form.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using SysMonClientApp;
using SysMonClientDialogs;
using Xunit;

namespace SysMonClientApp.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Two Entry elements with three children each (Time, Device, Message), so parsing gives 2
        /// rows and 3 columns.
        /// </summary>
        private const string LOG_XML = "<MonitorLog>" +
            "<Entry><Time>2026-12-14 10:00:00</Time><Device>AP-01</Device><Message>Access point online</Message></Entry>" +
            "<Entry><Time>2026-12-14 10:05:00</Time><Device>AP-02</Device><Message>Access point offline</Message></Entry>" +
            "</MonitorLog>";

        [Fact]
        public void firstStartShowsSplashAndIconLocationAndTheSecondStartOnlyTheSplash()
        {
            TestSupport.install();
            // Removing ShowIconLocationDialog from the user's client key makes this start behave
            // as the first one.
            Registry.CurrentUser.OpenSubKey(TestSupport.CLIENT_KEY, true).DeleteValue("ShowIconLocationDialog");
            FormClientApp form = TestSupport.start();
            try
            {
                Assert.True(TestSupport.get<FormIconLocation>(form, "formIconLocation").Visible);
                SplashScreenSysMon splash = TestSupport.get<SplashScreenSysMon>(form, "splashScreen");
                Assert.True(splash.Visible);
                // The splash must close on its own, disposed or hidden, with a limit of 6000 for
                // that wait.
                Assert.True(TestSupport.pumpUntil(() => splash.IsDisposed || !splash.Visible, 6000));
            }
            finally
            {
                TestSupport.close(form);
            }

            form = TestSupport.start();
            try
            {
                // The first start leaves ShowIconLocationDialog in place, so this start creates no
                // icon-location dialog and the field stays null, yet the splash still shows.
                Assert.Null(TestSupport.get<FormIconLocation>(form, "formIconLocation"));
                Assert.True(TestSupport.get<SplashScreenSysMon>(form, "splashScreen").Visible);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void aboutShowsTheRegistryVersionAndStartsTheComponentVersionsProgram()
        {
            TestSupport.install();
            Registry.LocalMachine.OpenSubKey(@"Software\Intermec\SmartSystem\Versions", true).SetValue("SmartSystems Server", "7.2.1");
            string marker = Path.Combine(TestSupport.ConsoleDir, "browsed");
            File.Delete(marker);
            // MONO_IOMAP=all maps the program's RootPath + @"\BrowseSmartSystemComponentVersions.exe" here
            string program = Path.Combine(TestSupport.ConsoleDir, "BrowseSmartSystemComponentVersions.exe");
            // The file is a shell script that only touches the marker, made executable so that
            // starting the program runs it.
            File.WriteAllText(program, "#!/bin/sh\ntouch " + marker + "\n");
            TestSupport.chmodExecutable(program);
            FormClientApp form = TestSupport.start();
            try
            {
                TestSupport.click(form, "menuItemAboutBox");
                FormAboutBox about = TestSupport.get<FormAboutBox>(form, "formAbout");
                Assert.True(about.Visible);
                Assert.Equal("Server version: 7.2.1", TestSupport.get<Label>(about, "labelServerVersion").Text);

                // The OK answer is prepared before the click so a message box raised during it
                // does not block the test.
                TestSupport.answerMessageBox("OK");
                TestSupport.get<Button>(about, "buttonComponentVersions").PerformClick();
                Assert.True(TestSupport.pumpUntil(() => File.Exists(marker)));
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void monitoringLogShowsThePushedEntriesAndArchiveReachesTheProgram()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                // Entries are pushed before the window exists, so the window must show data
                // received while it was closed.
                form.OnMonitorLogEntriesChange(LOG_XML);
                TestSupport.click(form, "menuItemEventLog");
                FormEventLog window = null;
                // The window field is read inside the wait because the log window may be created
                // after the click returns; window keeps the last value fetched.
                Assert.True(TestSupport.pumpUntil(() => (window = TestSupport.get<FormEventLog>(form, "formLogEvents")) != null && window.Visible));
                DataGridView grid = TestSupport.get<DataGridView>(window, "dataGridViewLog");
                Assert.Equal(2, grid.Rows.Count);

                // An empty root pushed while the window is open must empty the grid, so later
                // pushes update a window that is already showing.
                form.OnMonitorLogEntriesChange("<MonitorLog/>");
                Assert.True(TestSupport.pumpUntil(() => grid.Rows.Count == 0));

                bool archived = false;
                // archived is checked right after PerformClick, so the archive button must raise
                // the event synchronously.
                window.OnEventsLogManualArchiveRequest += delegate { archived = true; };
                TestSupport.get<Button>(window, "buttonArchive").PerformClick();
                Assert.True(archived);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void notificationLogShowsThePushedEntriesAndArchiveReachesTheProgram()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                form.OnNotificationLogEntriesChange(LOG_XML);
                // Unlike the event log, this window is read straight after the click, so it must
                // be created and shown synchronously; the short pump comes first, after the
                // entries are pushed.
                TestSupport.pump(100);
                TestSupport.click(form, "menuItemEmailLog");
                FormEmailLog window = TestSupport.get<FormEmailLog>(form, "formLogEmails");
                Assert.True(window.Visible);
                Assert.Equal(2, TestSupport.get<DataGridView>(window, "dataGridViewLog").Rows.Count);

                bool archived = false;
                window.OnEmailManualArchiveRequest += delegate { archived = true; };
                TestSupport.get<Button>(window, "buttonArchive").PerformClick();
                Assert.True(archived);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Theory]
        [InlineData(LOG_XML, 2, 3)]
        [InlineData("<MonitorLog/>", 0, 0)]
        [InlineData("", 0, 0)]
        [InlineData(null, 0, 0)]
        [InlineData("<MonitorLog><Entry><Time>", 0, 0)]
        public void logXmlGivesOneRowPerEntryAndOneColumnPerChild(string xml, int rows, int columns)
        {
            FormEventLog window = new FormEventLog();
            try
            {
                window.populateEventLogTableFromXml(xml);
                DataTable table = (DataTable)TestSupport.get<DataGridView>(window, "dataGridViewLog").DataSource;
                Assert.Equal(rows, table.Rows.Count);
                Assert.Equal(columns, table.Columns.Count);
            }
            finally
            {
                window.Dispose();
            }
        }
    }
}
