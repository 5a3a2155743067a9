/*
 * Drives FormServerConfig both inside a running FormClientApp and on its own. The first test
 * pushes values as the server would, applies an edit and reopens the dialog to check which values
 * the form keeps. The others build a bare dialog, change its controls as a person would, and
 * record which of its events fire on Apply. Values set through the dialog's properties stand for
 * server values, while changes made through its controls stand for edits by the person. The last
 * tests cover parsing the email XML and which archive fields each archive basis enables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SysMonClientApp;
using SysMonClientDialogs;
using Xunit;

namespace SysMonClientApp.Tests
{
    public class ServerConfigTests
    {
        private const string EMAIL_XML = "<NotificationData>" +
            "<Notification><Active>true</Active><Address>ops@example.com</Address></Notification>" +
            "<Notification><Active>false</Active><Address>night@example.com</Address></Notification>" +
            "</NotificationData>";

        [Fact]
        public void configureShowsCachedValuesServerPushesAndKeepsAppliedArchiving()
        {
            // Resets the registry and both services' run state, because the form reads them on
            // Load and earlier tests may have changed them.
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                TestSupport.click(form, "menuItemServer");
                FormServerConfig dialog = TestSupport.get<FormServerConfig>(form, "formServerConfig");
                Assert.True(dialog.Visible);
                // No server answers during the tests, so before any push the dialog still holds
                // its default frequency and reports the failed connection.
                Assert.Equal(FormServerConfig.DEFAULT_POLLING_FREQUENCY, dialog.PollFrequency);
                Assert.StartsWith("Could not connect to ", TestSupport.get<Label>(dialog, "labelConnectionStatus").Text);

                // The pushes may reach the dialog through the message queue rather than at once,
                // so the check below pumps until all three show. The pushed 600 is expected to
                // show as 10. The pushed archive arguments are expected to give Weekly, day 3 and
                // size 250.
                form.OnPollingFrequencyChange(600);
                form.OnEmailServerChange("mail.example.com");
                form.OnNotificationArchiveDataChange(1, 3, 250, new DateTime(2003, 10, 22, 2, 30, 0));
                Assert.True(TestSupport.pumpUntil(() => dialog.PollFrequency == 10 && dialog.SmtpMailServer == "mail.example.com"
                    && dialog.EmailArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly), "pushes not shown");
                Assert.Equal(3, dialog.EmailArchiveDayOfWeek);
                Assert.Equal(250, dialog.EmailMaxArchiveSize);

                // the person sets the monitoring log to monthly and applies
                TestSupport.get<ComboBox>(dialog, "comboBoxEventsArchiveBasis").SelectedItem = FormServerConfig.LogArchiveBasis.Monthly;
                TestSupport.get<NumericUpDown>(dialog, "numericUpDownEventsArchiveDayOfMonth").Value = 15;
                TestSupport.get<Button>(dialog, "buttonApply").PerformClick();
                // Apply has to reach the owning form, which the test sees when the form's private
                // field holds the applied day.
                Assert.True(TestSupport.pumpUntil(() => TestSupport.get<int>(form, "eventsLogArchiveDayOfMonth") == 15), "archiving not applied");

                dialog.Close();
                // Reopening the menu must build a new dialog. That dialog shows the pushed
                // frequency and the applied monthly archiving, so the form must keep both kinds of
                // value between dialogs.
                TestSupport.click(form, "menuItemServer");
                FormServerConfig reopened = TestSupport.get<FormServerConfig>(form, "formServerConfig");
                Assert.NotSame(dialog, reopened);
                Assert.True(reopened.Visible);
                Assert.Equal(10, reopened.PollFrequency);
                Assert.Equal(FormServerConfig.LogArchiveBasis.Monthly, reopened.EventsArchiveBasis);
                Assert.Equal(15, reopened.EventsArchiveDayOfMonth);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void applyRaisesOnlyTheGroupsThePersonChangedThenClearsThem()
        {
            // Built without a FormClientApp, so only the handlers below listen, and each records
            // its group in the order the events fire.
            FormServerConfig dialog = new FormServerConfig();
            List<string> raised = new List<string>();
            PollingFrequencyEventArgs polling = null;
            dialog.OnPollingFreqChange += delegate(object s, PollingFrequencyEventArgs a) { raised.Add("polling"); polling = a; };
            dialog.OnEmailConfigChange += delegate(object s, EmailConfigEventArgs a) { raised.Add("email " + a.smtpServer); };
            dialog.OnEmailArchivingChange += delegate(object s, ArchivingChangeEventArgs a) { raised.Add("email archive"); };
            dialog.OnEventsArchivingChange += delegate(object s, ArchivingChangeEventArgs a) { raised.Add("events archive"); };
            dialog.Show();
            try
            {
                Button apply = TestSupport.get<Button>(dialog, "buttonApply");
                // These assignments go through the properties, as a server push does. They mark
                // nothing as changed, so the Apply below must raise no event.
                dialog.PollFrequency = 7;
                dialog.SmtpMailServer = "set.by.code";
                dialog.EventsArchiveBasis = FormServerConfig.LogArchiveBasis.Daily;
                apply.PerformClick();
                Assert.Empty(raised);

                // Changing the controls marks the polling and email-server groups. The
                // discover-and-update check box must travel in the polling arguments, not as a
                // group of its own.
                TestSupport.get<NumericUpDown>(dialog, "numericUpDownPollFrequency").Value = 12;
                TestSupport.get<CheckBox>(dialog, "checkBoxDiscoverAndUpdate").Checked = true;
                TestSupport.get<TextBox>(dialog, "textBoxSmtpServer").Text = "typed.example.com";
                apply.PerformClick();
                // Expected order: polling before email. The email-server handler also reports the
                // typed server name.
                Assert.Equal(new string[] { "polling", "email typed.example.com" }, raised.ToArray());
                Assert.Equal(12, polling.newFrequency);
                Assert.True(polling.discoAndUpdate);

                raised.Clear();
                // The first Apply cleared the marks, so applying again with nothing new edited
                // raises nothing.
                apply.PerformClick();
                Assert.Empty(raised);

                // a server push clears the pending edit of its group
                TestSupport.get<TextBox>(dialog, "textBoxSmtpReturnAddress").Text = "me@example.com";
                TestSupport.get<ComboBox>(dialog, "comboBoxEmailArchiveBasis").SelectedItem = FormServerConfig.LogArchiveBasis.Weekly;
                dialog.specifyChangedSmtpReturnAddress(false);
                apply.PerformClick();
                Assert.Equal(new string[] { "email archive" }, raised.ToArray());
            }
            finally
            {
                dialog.Dispose();
            }
        }

        [Fact]
        public void emailXmlParsesIntoTheTypedTableOrLeavesTheLastGoodOne()
        {
            // The handler collects every table the dialog reports as parsed, so the count shows
            // how many inputs succeeded.
            FormServerConfig dialog = new FormServerConfig();
            List<DataTable> parsed = new List<DataTable>();
            dialog.OnEmailAddrTableSuccessfullyParsed += delegate(object s, EmailConfigEventArgs a) { parsed.Add(a.emailDataTable); };
            DataGridView grid = TestSupport.get<DataGridView>(dialog, "dataGridViewEmail");
            try
            {
                // Null input raises no event, yet the grid is already bound to an empty table
                // rather than to null.
                dialog.populateEmailTableFromXml(null);
                Assert.Empty(parsed);
                Assert.Equal(0, ((DataTable)grid.DataSource).Rows.Count);

                // A good document gives exactly one event. Its table is typed, with the Active
                // column as bool rather than string, and keeps the rows in document order.
                dialog.populateEmailTableFromXml(EMAIL_XML);
                DataTable table = Assert.Single(parsed);
                Assert.Equal(typeof(bool), table.Columns[0].DataType);
                Assert.Equal(new object[] { true, "ops@example.com" }, table.Rows[0].ItemArray);
                Assert.Equal(new object[] { false, "night@example.com" }, table.Rows[1].ItemArray);

                // Both of these fail: the first XML is truncated and the second has an Active
                // value that is not a bool. Neither raises an event, and the grid keeps the two
                // rows of the last good table.
                dialog.populateEmailTableFromXml("<NotificationData><Notification><Active>");
                dialog.populateEmailTableFromXml("<NotificationData><Notification><Active>maybe</Active><Address>x@example.com</Address></Notification></NotificationData>");
                Assert.Single(parsed);
                Assert.Equal(2, ((DataTable)grid.DataSource).Rows.Count);
            }
            finally
            {
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Each row gives a basis and whether the size, time, day-of-week and day-of-month fields
        /// are enabled for it. For example, Weekly enables the time and the day of the week only.
        /// </summary>
        [Theory]
        [InlineData(FormServerConfig.LogArchiveBasis.Never, false, false, false, false)]
        [InlineData(FormServerConfig.LogArchiveBasis.MaxLogSize, true, false, false, false)]
        [InlineData(FormServerConfig.LogArchiveBasis.Daily, false, true, false, false)]
        [InlineData(FormServerConfig.LogArchiveBasis.Weekly, false, true, true, false)]
        [InlineData(FormServerConfig.LogArchiveBasis.Monthly, false, true, false, true)]
        public void eachArchiveBasisOffersOnlyTheValuesItUses(FormServerConfig.LogArchiveBasis basis,
            bool size, bool time, bool dayOfWeek, bool dayOfMonth)
        {
            FormServerConfig dialog = new FormServerConfig();
            ArchivingChangeEventArgs args = null;
            dialog.OnEmailArchivingChange += delegate(object s, ArchivingChangeEventArgs a) { args = a; };
            dialog.Show();
            try
            {
                // The property first sets a basis other than the one under test, so the selection
                // below is a real change made by the person and marks the email-archive group for
                // Apply.
                dialog.EmailArchiveBasis = basis == FormServerConfig.LogArchiveBasis.Never
                    ? FormServerConfig.LogArchiveBasis.Monthly : FormServerConfig.LogArchiveBasis.Never;
                TestSupport.get<ComboBox>(dialog, "comboBoxEmailArchiveBasis").SelectedItem = basis;
                Assert.Equal(size, TestSupport.get<Control>(dialog, "numericUpDownEmailMaxArchiveSize").Enabled);
                Assert.Equal(time, TestSupport.get<Control>(dialog, "dateTimePickerEmailArchiveTime").Enabled);
                Assert.Equal(dayOfWeek, TestSupport.get<Control>(dialog, "comboBoxEmailArchiveDayOfWeek").Enabled);
                Assert.Equal(dayOfMonth, TestSupport.get<Control>(dialog, "numericUpDownEmailArchiveDayOfMonth").Enabled);

                // Apply must then report the chosen basis in the email-archive event.
                TestSupport.get<Button>(dialog, "buttonApply").PerformClick();
                Assert.Equal(basis, args.logArchiveBasis);
            }
            finally
            {
                dialog.Dispose();
            }
        }
    }
}
