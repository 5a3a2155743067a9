/*
 * Provides a tabbed settings dialog for the server connection, polling, e-mail notification and
 * log archiving, and turns the person's edits into events for the owner. The owner writes current
 * settings through the properties and the populate and update methods, all of which run inside
 * setControls. That raises settingControlsDepth, so the control change handlers fired by those
 * writes set no changed flag. When the person edits a control at depth zero, its handler sets the
 * flag of its group: polling, e-mail (four flags) or one of the two archive groups. Apply or OK
 * reads every value, then raises one event per flagged group and clears those flags; Cancel closes
 * without raising anything. Connect and Build Server List raise their requests at once, and
 * connection results are shown only when the owner calls the two FormClientApp_ methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SysMonClientDialogs
{
    /// <summary>
    /// Non-modal configuration dialog: server connection, polling, e-mail notification and log
    /// archiving. Values set through the properties never count as changes; only edits made in
    /// the controls do, and Apply raises the events of the changed groups only.
    /// </summary>
    public class FormServerConfig : System.Windows.Forms.Form
    {
        #region Constants
        /// <summary>
        /// Default polling frequency in minutes.
        /// </summary>
        public const int DEFAULT_POLLING_FREQUENCY = 5;

        /// <summary>
        /// Shown for a missing or blank server, both in the server-in-use box and in connection
        /// status messages.
        /// </summary>
        private const string STR_NO_SERVER = "(none)";
        /// <summary>
        /// Label text for a last-archived time at or before NEVER_ARCHIVED; it is also the
        /// designer's starting text.
        /// </summary>
        private const string STR_NEVER = "Never";
        /// <summary>
        /// The grid's bound column, the recipients DataTable and the rows read from server XML all
        /// use these names; if one differs, parsing throws and the previous table is kept.
        /// </summary>
        private const string COLUMN_ACTIVE = "Active";
        private const string COLUMN_ADDRESS = "Address";
        /// <summary>
        /// 24-hour hours, minutes and seconds for status messages; for example, half past two in
        /// the afternoon shows as 14:30:00.
        /// </summary>
        private const string TIME_FORMAT = "HH:mm:ss";

        /// <summary>
        /// Bounds of the polling box in minutes, where 1440 is one day; setNumericValue clamps
        /// property writes to them.
        /// </summary>
        private const int MIN_POLL_FREQUENCY = 1;
        private const int MAX_POLL_FREQUENCY = 1440;
        /// <summary>
        /// Bounds of both maximum-size boxes, which are labelled in KB.
        /// </summary>
        private const int MIN_ARCHIVE_SIZE = 1;
        private const int MAX_ARCHIVE_SIZE = 9999999;

        /// <summary>
        /// Marks a log as never archived; showLastArchived treats this moment and anything earlier
        /// as "Never".
        /// </summary>
        private static readonly DateTime NEVER_ARCHIVED = new DateTime(1900, 1, 1, 0, 0, 0);
        #endregion

        #region Enumerations
        /// <summary>
        /// When a log is archived. The order is the order of the basis combo boxes.
        /// </summary>
        public enum LogArchiveBasis
        {
            Never,
            /// <summary>
            /// Shown as "Maximum log size" by archiveBasis_Format, while the other values show
            /// their enum names. Enum.GetValues lists values by number, which here follows
            /// declaration order, so reordering the members also reorders the combos.
            /// </summary>
            MaxLogSize,
            Weekly,
            Daily,
            Monthly
        }
        #endregion

        #region Delegates
        public delegate void PollingFrequencyChangeHandler(object sender, PollingFrequencyEventArgs args);
        public delegate void ArchivingChangeHandler(object sender, ArchivingChangeEventArgs args);
        public delegate void EmailConfigChangeHandler(object sender, EmailConfigEventArgs e);
        public delegate void ServerConnectionChangeHandler(object form, ManageServerAddressEventArgs args);
        public delegate void BuildServerListRequestHandler(object form, EventArgs e);
        #endregion

        #region Events
        /// <summary>
        /// Raised by Apply only when the polling box or the discover check box was edited, and it
        /// always carries both values.
        /// </summary>
        public event PollingFrequencyChangeHandler OnPollingFreqChange;
        /// <summary>
        /// Raised by Apply for edits in the notification-log group; OnEventsArchivingChange is its
        /// twin for the monitoring-log group.
        /// </summary>
        public event ArchivingChangeHandler OnEmailArchivingChange;
        public event ArchivingChangeHandler OnEventsArchivingChange;
        /// <summary>
        /// Raised by Apply when any of the four e-mail settings changed, always carrying all four
        /// values, not just the edited one.
        /// </summary>
        public event EmailConfigChangeHandler OnEmailConfigChange;
        /// <summary>
        /// Raised only by populateEmailTableFromXml after a successful parse, never by Apply, and
        /// it touches no changed flag.
        /// </summary>
        public event EmailConfigChangeHandler OnEmailAddrTableSuccessfullyParsed;
        /// <summary>
        /// Raised at once by Connect with the trimmed typed or picked name.
        /// </summary>
        public event ServerConnectionChangeHandler OnServerConnectRequest;
        /// <summary>
        /// Raised at once by Build Server List; the button stays enabled until NowEnumerating is
        /// set to true.
        /// </summary>
        public event BuildServerListRequestHandler OnBuildServerListRequest;
        #endregion

        #region Private members
        /// <summary>
        /// Kept exactly as given, even when blank; only the display substitutes "(none)".
        /// </summary>
        private string myServer;
        /// <summary>
        /// Mirrors what the enumerating note and button show; it is set only through
        /// NowEnumerating.
        /// </summary>
        private bool nowEnumerating;
        /// <summary>
        /// These dates are for display only; applyChanges never sends them.
        /// </summary>
        private DateTime emailLastArchivedOn = NEVER_ARCHIVED;
        private DateTime eventsLastArchivedOn = NEVER_ARCHIVED;
        /// <summary>
        /// The table currently bound to the recipients grid; its row and column events are hooked
        /// to the change handlers, and bindEmailTable moves that hook when the table is replaced.
        /// </summary>
        private DataTable dataTableEmail;

        // Above zero while code, not the person, writes the controls. Change handlers then set no
        // flag.
        private int settingControlsDepth;

        /// <summary>
        /// Change handlers set these flags only at depth zero. applyChanges reads and clears them,
        /// initializeChangedConfigurationFlagsToFalse clears all of them, and the specifyChanged
        /// methods set them directly.
        /// </summary>
        private bool changedPolling;
        private bool changedEmailNotificationEnabled;
        private bool changedSmtpServer;
        private bool changedSmtpReturnAddress;
        private bool changedEmailRecipientsTable;
        private bool changedEmailArchive;
        private bool changedEventsArchive;
        #endregion

        #region Designer members
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControlConfig;
        private System.Windows.Forms.TabPage tabPageServer;
        private System.Windows.Forms.TabPage tabPagePolling;
        private System.Windows.Forms.TabPage tabPageEmail;
        private System.Windows.Forms.TabPage tabPageArchiving;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button buttonCancel;

        private System.Windows.Forms.Label labelCurrentServerCaption;
        private System.Windows.Forms.TextBox textBoxCurrentServer;
        private System.Windows.Forms.Label labelServersCaption;
        private System.Windows.Forms.ComboBox comboBoxServers;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.Button buttonBuildServerList;
        private System.Windows.Forms.Label labelEnumerating;
        private System.Windows.Forms.Label labelConnectionStatus;

        private System.Windows.Forms.Label labelPollFrequency;
        private System.Windows.Forms.NumericUpDown numericUpDownPollFrequency;
        private System.Windows.Forms.CheckBox checkBoxDiscoverAndUpdate;

        private System.Windows.Forms.CheckBox checkBoxEmailEnabled;
        private System.Windows.Forms.Label labelSmtpServer;
        private System.Windows.Forms.TextBox textBoxSmtpServer;
        private System.Windows.Forms.Label labelSmtpReturnAddress;
        private System.Windows.Forms.TextBox textBoxSmtpReturnAddress;
        private System.Windows.Forms.Label labelRecipients;
        private System.Windows.Forms.DataGridView dataGridViewEmail;
        private System.Windows.Forms.DataGridViewCheckBoxColumn columnActive;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnAddress;

        private System.Windows.Forms.GroupBox groupBoxEmailArchive;
        private System.Windows.Forms.Label labelEmailArchiveBasis;
        private System.Windows.Forms.ComboBox comboBoxEmailArchiveBasis;
        private System.Windows.Forms.Label labelEmailMaxArchiveSize;
        private System.Windows.Forms.NumericUpDown numericUpDownEmailMaxArchiveSize;
        private System.Windows.Forms.Label labelEmailArchiveTime;
        private System.Windows.Forms.DateTimePicker dateTimePickerEmailArchiveTime;
        private System.Windows.Forms.Label labelEmailArchiveDayOfWeek;
        private System.Windows.Forms.ComboBox comboBoxEmailArchiveDayOfWeek;
        private System.Windows.Forms.Label labelEmailArchiveDayOfMonth;
        private System.Windows.Forms.NumericUpDown numericUpDownEmailArchiveDayOfMonth;
        private System.Windows.Forms.Label labelEmailLastArchivedCaption;
        private System.Windows.Forms.Label labelEmailLastArchivedOn;

        private System.Windows.Forms.GroupBox groupBoxEventsArchive;
        private System.Windows.Forms.Label labelEventsArchiveBasis;
        private System.Windows.Forms.ComboBox comboBoxEventsArchiveBasis;
        private System.Windows.Forms.Label labelEventsMaxArchiveSize;
        private System.Windows.Forms.NumericUpDown numericUpDownEventsMaxArchiveSize;
        private System.Windows.Forms.Label labelEventsArchiveTime;
        private System.Windows.Forms.DateTimePicker dateTimePickerEventsArchiveTime;
        private System.Windows.Forms.Label labelEventsArchiveDayOfWeek;
        private System.Windows.Forms.ComboBox comboBoxEventsArchiveDayOfWeek;
        private System.Windows.Forms.Label labelEventsArchiveDayOfMonth;
        private System.Windows.Forms.NumericUpDown numericUpDownEventsArchiveDayOfMonth;
        private System.Windows.Forms.Label labelEventsLastArchivedCaption;
        private System.Windows.Forms.Label labelEventsLastArchivedOn;
        #endregion

        #region Constructors
        public FormServerConfig()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Must come before the guarded block, because setBasis and setDayOfWeek select by
            // index, and selecting index 0 in an empty combo throws.
            fillArchiveComboBoxes(comboBoxEmailArchiveBasis, comboBoxEmailArchiveDayOfWeek);
            fillArchiveComboBoxes(comboBoxEventsArchiveBasis, comboBoxEventsArchiveDayOfWeek);

            // starting values, none of which counts as a change
            setControls(delegate
            {
                // Each property setter opens its own setControls nested inside this one; the depth
                // counter keeps the guard up until the outer block ends.
                MyServer = null;
                NowEnumerating = false;
                PollFrequency = DEFAULT_POLLING_FREQUENCY;
                DiscoverAndUpdate = false;
                // A fresh empty table is bound and hooked, so the grid has the Active and Address
                // columns before any XML arrives.
                bindEmailTable(createEmailTable());

                // The basis combo starts with no selection, so this moves it to index 0 and fires
                // emailArchiveBasis_Changed. That handler disables the size, time and day controls
                // for Never, while the guard keeps the flag clear.
                EmailArchiveBasis = LogArchiveBasis.Never;
                EmailMaxArchiveSize = 100;
                // DateTime.Today has midnight as its time, so the picker starts at 00:00:00.
                EmailArchiveTime = DateTime.Today;
                // DayOfWeek.Sunday is 0, which is the first item in the day combo.
                EmailArchiveDayOfWeek = (int)DayOfWeek.Sunday;
                EmailArchiveDayOfMonth = 1;
                EmailLastArchivedOn = NEVER_ARCHIVED;

                EventsArchiveBasis = LogArchiveBasis.Never;
                EventsMaxArchiveSize = 100;
                EventsArchiveTime = DateTime.Today;
                EventsArchiveDayOfWeek = (int)DayOfWeek.Sunday;
                EventsArchiveDayOfMonth = 1;
                EventsLastArchivedOn = NEVER_ARCHIVED;
            });

            // Leaves every group unchanged whatever the designer setup raised before the guard was
            // up, so a first Apply with no edits raises nothing.
            initializeChangedConfigurationFlagsToFalse();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlConfig = new System.Windows.Forms.TabControl();
            this.tabPageServer = new System.Windows.Forms.TabPage();
            this.tabPagePolling = new System.Windows.Forms.TabPage();
            this.tabPageEmail = new System.Windows.Forms.TabPage();
            this.tabPageArchiving = new System.Windows.Forms.TabPage();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelCurrentServerCaption = new System.Windows.Forms.Label();
            this.textBoxCurrentServer = new System.Windows.Forms.TextBox();
            this.labelServersCaption = new System.Windows.Forms.Label();
            this.comboBoxServers = new System.Windows.Forms.ComboBox();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.buttonBuildServerList = new System.Windows.Forms.Button();
            this.labelEnumerating = new System.Windows.Forms.Label();
            this.labelConnectionStatus = new System.Windows.Forms.Label();
            this.labelPollFrequency = new System.Windows.Forms.Label();
            this.numericUpDownPollFrequency = new System.Windows.Forms.NumericUpDown();
            this.checkBoxDiscoverAndUpdate = new System.Windows.Forms.CheckBox();
            this.checkBoxEmailEnabled = new System.Windows.Forms.CheckBox();
            this.labelSmtpServer = new System.Windows.Forms.Label();
            this.textBoxSmtpServer = new System.Windows.Forms.TextBox();
            this.labelSmtpReturnAddress = new System.Windows.Forms.Label();
            this.textBoxSmtpReturnAddress = new System.Windows.Forms.TextBox();
            this.labelRecipients = new System.Windows.Forms.Label();
            this.dataGridViewEmail = new System.Windows.Forms.DataGridView();
            this.columnActive = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.columnAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBoxEmailArchive = new System.Windows.Forms.GroupBox();
            this.labelEmailArchiveBasis = new System.Windows.Forms.Label();
            this.comboBoxEmailArchiveBasis = new System.Windows.Forms.ComboBox();
            this.labelEmailMaxArchiveSize = new System.Windows.Forms.Label();
            this.numericUpDownEmailMaxArchiveSize = new System.Windows.Forms.NumericUpDown();
            this.labelEmailArchiveTime = new System.Windows.Forms.Label();
            this.dateTimePickerEmailArchiveTime = new System.Windows.Forms.DateTimePicker();
            this.labelEmailArchiveDayOfWeek = new System.Windows.Forms.Label();
            this.comboBoxEmailArchiveDayOfWeek = new System.Windows.Forms.ComboBox();
            this.labelEmailArchiveDayOfMonth = new System.Windows.Forms.Label();
            this.numericUpDownEmailArchiveDayOfMonth = new System.Windows.Forms.NumericUpDown();
            this.labelEmailLastArchivedCaption = new System.Windows.Forms.Label();
            this.labelEmailLastArchivedOn = new System.Windows.Forms.Label();
            this.groupBoxEventsArchive = new System.Windows.Forms.GroupBox();
            this.labelEventsArchiveBasis = new System.Windows.Forms.Label();
            this.comboBoxEventsArchiveBasis = new System.Windows.Forms.ComboBox();
            this.labelEventsMaxArchiveSize = new System.Windows.Forms.Label();
            this.numericUpDownEventsMaxArchiveSize = new System.Windows.Forms.NumericUpDown();
            this.labelEventsArchiveTime = new System.Windows.Forms.Label();
            this.dateTimePickerEventsArchiveTime = new System.Windows.Forms.DateTimePicker();
            this.labelEventsArchiveDayOfWeek = new System.Windows.Forms.Label();
            this.comboBoxEventsArchiveDayOfWeek = new System.Windows.Forms.ComboBox();
            this.labelEventsArchiveDayOfMonth = new System.Windows.Forms.Label();
            this.numericUpDownEventsArchiveDayOfMonth = new System.Windows.Forms.NumericUpDown();
            this.labelEventsLastArchivedCaption = new System.Windows.Forms.Label();
            this.labelEventsLastArchivedOn = new System.Windows.Forms.Label();
            this.tabControlConfig.SuspendLayout();
            this.tabPageServer.SuspendLayout();
            this.tabPagePolling.SuspendLayout();
            this.tabPageEmail.SuspendLayout();
            this.tabPageArchiving.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPollFrequency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEmail)).BeginInit();
            this.groupBoxEmailArchive.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEmailMaxArchiveSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEmailArchiveDayOfMonth)).BeginInit();
            this.groupBoxEventsArchive.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEventsMaxArchiveSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEventsArchiveDayOfMonth)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlConfig
            // 
            this.tabControlConfig.Controls.Add(this.tabPageServer);
            this.tabControlConfig.Controls.Add(this.tabPagePolling);
            this.tabControlConfig.Controls.Add(this.tabPageEmail);
            this.tabControlConfig.Controls.Add(this.tabPageArchiving);
            this.tabControlConfig.Location = new System.Drawing.Point(8, 8);
            this.tabControlConfig.Name = "tabControlConfig";
            this.tabControlConfig.SelectedIndex = 0;
            this.tabControlConfig.Size = new System.Drawing.Size(464, 346);
            this.tabControlConfig.TabIndex = 0;
            // 
            // tabPageServer
            // 
            this.tabPageServer.Controls.Add(this.labelCurrentServerCaption);
            this.tabPageServer.Controls.Add(this.textBoxCurrentServer);
            this.tabPageServer.Controls.Add(this.labelServersCaption);
            this.tabPageServer.Controls.Add(this.comboBoxServers);
            this.tabPageServer.Controls.Add(this.buttonConnect);
            this.tabPageServer.Controls.Add(this.buttonBuildServerList);
            this.tabPageServer.Controls.Add(this.labelEnumerating);
            this.tabPageServer.Controls.Add(this.labelConnectionStatus);
            this.tabPageServer.Location = new System.Drawing.Point(4, 22);
            this.tabPageServer.Name = "tabPageServer";
            this.tabPageServer.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageServer.Size = new System.Drawing.Size(456, 320);
            this.tabPageServer.TabIndex = 0;
            this.tabPageServer.Text = "Server";
            this.tabPageServer.UseVisualStyleBackColor = true;
            // 
            // labelCurrentServerCaption
            // 
            this.labelCurrentServerCaption.Location = new System.Drawing.Point(12, 18);
            this.labelCurrentServerCaption.Name = "labelCurrentServerCaption";
            this.labelCurrentServerCaption.Size = new System.Drawing.Size(110, 20);
            this.labelCurrentServerCaption.TabIndex = 0;
            this.labelCurrentServerCaption.Text = "Server in use:";
            // 
            // textBoxCurrentServer
            // 
            this.textBoxCurrentServer.Location = new System.Drawing.Point(125, 15);
            this.textBoxCurrentServer.Name = "textBoxCurrentServer";
            this.textBoxCurrentServer.ReadOnly = true;
            this.textBoxCurrentServer.Size = new System.Drawing.Size(316, 20);
            this.textBoxCurrentServer.TabIndex = 1;
            this.textBoxCurrentServer.TabStop = false;
            // 
            // labelServersCaption
            // 
            this.labelServersCaption.Location = new System.Drawing.Point(12, 55);
            this.labelServersCaption.Name = "labelServersCaption";
            this.labelServersCaption.Size = new System.Drawing.Size(110, 20);
            this.labelServersCaption.TabIndex = 2;
            this.labelServersCaption.Text = "Known servers:";
            // 
            // comboBoxServers
            // 
            this.comboBoxServers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.comboBoxServers.Location = new System.Drawing.Point(125, 52);
            this.comboBoxServers.Name = "comboBoxServers";
            this.comboBoxServers.Size = new System.Drawing.Size(230, 21);
            this.comboBoxServers.TabIndex = 3;
            // 
            // buttonConnect
            // 
            this.buttonConnect.Location = new System.Drawing.Point(366, 50);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(75, 25);
            this.buttonConnect.TabIndex = 4;
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // buttonBuildServerList
            // 
            this.buttonBuildServerList.Location = new System.Drawing.Point(125, 90);
            this.buttonBuildServerList.Name = "buttonBuildServerList";
            this.buttonBuildServerList.Size = new System.Drawing.Size(130, 25);
            this.buttonBuildServerList.TabIndex = 5;
            this.buttonBuildServerList.Text = "Build Server List";
            this.buttonBuildServerList.UseVisualStyleBackColor = true;
            this.buttonBuildServerList.Click += new System.EventHandler(this.buttonBuildServerList_Click);
            // 
            // labelEnumerating
            // 
            this.labelEnumerating.Location = new System.Drawing.Point(265, 95);
            this.labelEnumerating.Name = "labelEnumerating";
            this.labelEnumerating.Size = new System.Drawing.Size(176, 20);
            this.labelEnumerating.TabIndex = 6;
            this.labelEnumerating.Text = "Building server list...";
            this.labelEnumerating.Visible = false;
            // 
            // labelConnectionStatus
            // 
            this.labelConnectionStatus.Location = new System.Drawing.Point(12, 135);
            this.labelConnectionStatus.Name = "labelConnectionStatus";
            this.labelConnectionStatus.Size = new System.Drawing.Size(429, 60);
            this.labelConnectionStatus.TabIndex = 7;
            // 
            // tabPagePolling
            // 
            this.tabPagePolling.Controls.Add(this.labelPollFrequency);
            this.tabPagePolling.Controls.Add(this.numericUpDownPollFrequency);
            this.tabPagePolling.Controls.Add(this.checkBoxDiscoverAndUpdate);
            this.tabPagePolling.Location = new System.Drawing.Point(4, 22);
            this.tabPagePolling.Name = "tabPagePolling";
            this.tabPagePolling.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePolling.Size = new System.Drawing.Size(456, 320);
            this.tabPagePolling.TabIndex = 1;
            this.tabPagePolling.Text = "Polling";
            this.tabPagePolling.UseVisualStyleBackColor = true;
            // 
            // labelPollFrequency
            // 
            this.labelPollFrequency.Location = new System.Drawing.Point(12, 18);
            this.labelPollFrequency.Name = "labelPollFrequency";
            this.labelPollFrequency.Size = new System.Drawing.Size(200, 20);
            this.labelPollFrequency.TabIndex = 0;
            this.labelPollFrequency.Text = "Polling frequency (minutes):";
            // 
            // numericUpDownPollFrequency
            // 
            this.numericUpDownPollFrequency.Location = new System.Drawing.Point(215, 15);
            this.numericUpDownPollFrequency.Maximum = new decimal(MAX_POLL_FREQUENCY);
            this.numericUpDownPollFrequency.Minimum = new decimal(MIN_POLL_FREQUENCY);
            this.numericUpDownPollFrequency.Name = "numericUpDownPollFrequency";
            this.numericUpDownPollFrequency.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownPollFrequency.TabIndex = 1;
            this.numericUpDownPollFrequency.Value = new decimal(DEFAULT_POLLING_FREQUENCY);
            this.numericUpDownPollFrequency.ValueChanged += new System.EventHandler(this.pollingControl_Changed);
            // 
            // checkBoxDiscoverAndUpdate
            // 
            this.checkBoxDiscoverAndUpdate.Location = new System.Drawing.Point(12, 52);
            this.checkBoxDiscoverAndUpdate.Name = "checkBoxDiscoverAndUpdate";
            this.checkBoxDiscoverAndUpdate.Size = new System.Drawing.Size(300, 24);
            this.checkBoxDiscoverAndUpdate.TabIndex = 2;
            this.checkBoxDiscoverAndUpdate.Text = "Discover and update";
            this.checkBoxDiscoverAndUpdate.UseVisualStyleBackColor = true;
            this.checkBoxDiscoverAndUpdate.CheckedChanged += new System.EventHandler(this.pollingControl_Changed);
            // 
            // tabPageEmail
            // 
            this.tabPageEmail.Controls.Add(this.checkBoxEmailEnabled);
            this.tabPageEmail.Controls.Add(this.labelSmtpServer);
            this.tabPageEmail.Controls.Add(this.textBoxSmtpServer);
            this.tabPageEmail.Controls.Add(this.labelSmtpReturnAddress);
            this.tabPageEmail.Controls.Add(this.textBoxSmtpReturnAddress);
            this.tabPageEmail.Controls.Add(this.labelRecipients);
            this.tabPageEmail.Controls.Add(this.dataGridViewEmail);
            this.tabPageEmail.Location = new System.Drawing.Point(4, 22);
            this.tabPageEmail.Name = "tabPageEmail";
            this.tabPageEmail.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageEmail.Size = new System.Drawing.Size(456, 320);
            this.tabPageEmail.TabIndex = 2;
            this.tabPageEmail.Text = "E-mail Notification";
            this.tabPageEmail.UseVisualStyleBackColor = true;
            // 
            // checkBoxEmailEnabled
            // 
            this.checkBoxEmailEnabled.Location = new System.Drawing.Point(12, 10);
            this.checkBoxEmailEnabled.Name = "checkBoxEmailEnabled";
            this.checkBoxEmailEnabled.Size = new System.Drawing.Size(300, 24);
            this.checkBoxEmailEnabled.TabIndex = 0;
            this.checkBoxEmailEnabled.Text = "Enable e-mail notification";
            this.checkBoxEmailEnabled.UseVisualStyleBackColor = true;
            this.checkBoxEmailEnabled.CheckedChanged += new System.EventHandler(this.checkBoxEmailEnabled_CheckedChanged);
            // 
            // labelSmtpServer
            // 
            this.labelSmtpServer.Location = new System.Drawing.Point(12, 45);
            this.labelSmtpServer.Name = "labelSmtpServer";
            this.labelSmtpServer.Size = new System.Drawing.Size(110, 20);
            this.labelSmtpServer.TabIndex = 1;
            this.labelSmtpServer.Text = "SMTP server:";
            // 
            // textBoxSmtpServer
            // 
            this.textBoxSmtpServer.Location = new System.Drawing.Point(125, 42);
            this.textBoxSmtpServer.Name = "textBoxSmtpServer";
            this.textBoxSmtpServer.Size = new System.Drawing.Size(316, 20);
            this.textBoxSmtpServer.TabIndex = 2;
            this.textBoxSmtpServer.TextChanged += new System.EventHandler(this.textBoxSmtpServer_TextChanged);
            // 
            // labelSmtpReturnAddress
            // 
            this.labelSmtpReturnAddress.Location = new System.Drawing.Point(12, 75);
            this.labelSmtpReturnAddress.Name = "labelSmtpReturnAddress";
            this.labelSmtpReturnAddress.Size = new System.Drawing.Size(110, 20);
            this.labelSmtpReturnAddress.TabIndex = 3;
            this.labelSmtpReturnAddress.Text = "Return address:";
            // 
            // textBoxSmtpReturnAddress
            // 
            this.textBoxSmtpReturnAddress.Location = new System.Drawing.Point(125, 72);
            this.textBoxSmtpReturnAddress.Name = "textBoxSmtpReturnAddress";
            this.textBoxSmtpReturnAddress.Size = new System.Drawing.Size(316, 20);
            this.textBoxSmtpReturnAddress.TabIndex = 4;
            this.textBoxSmtpReturnAddress.TextChanged += new System.EventHandler(this.textBoxSmtpReturnAddress_TextChanged);
            // 
            // labelRecipients
            // 
            this.labelRecipients.Location = new System.Drawing.Point(12, 105);
            this.labelRecipients.Name = "labelRecipients";
            this.labelRecipients.Size = new System.Drawing.Size(200, 20);
            this.labelRecipients.TabIndex = 5;
            this.labelRecipients.Text = "Recipients:";
            // 
            // dataGridViewEmail
            // 
            this.dataGridViewEmail.AllowUserToAddRows = true;
            this.dataGridViewEmail.AllowUserToDeleteRows = true;
            this.dataGridViewEmail.AutoGenerateColumns = false;
            this.dataGridViewEmail.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnActive,
            this.columnAddress});
            this.dataGridViewEmail.Location = new System.Drawing.Point(12, 126);
            this.dataGridViewEmail.MultiSelect = false;
            this.dataGridViewEmail.Name = "dataGridViewEmail";
            this.dataGridViewEmail.RowHeadersWidth = 24;
            this.dataGridViewEmail.Size = new System.Drawing.Size(429, 182);
            this.dataGridViewEmail.TabIndex = 6;
            this.dataGridViewEmail.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridViewEmail_CurrentCellDirtyStateChanged);
            this.dataGridViewEmail.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewEmail_DataError);
            this.dataGridViewEmail.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridViewEmail_UserDeletedRow);
            // 
            // columnActive
            // 
            this.columnActive.DataPropertyName = COLUMN_ACTIVE;
            this.columnActive.HeaderText = "Active";
            this.columnActive.Name = "columnActive";
            this.columnActive.Width = 60;
            // 
            // columnAddress
            // 
            this.columnAddress.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnAddress.DataPropertyName = COLUMN_ADDRESS;
            this.columnAddress.HeaderText = "Address";
            this.columnAddress.Name = "columnAddress";
            // 
            // tabPageArchiving
            // 
            this.tabPageArchiving.Controls.Add(this.groupBoxEmailArchive);
            this.tabPageArchiving.Controls.Add(this.groupBoxEventsArchive);
            this.tabPageArchiving.Location = new System.Drawing.Point(4, 22);
            this.tabPageArchiving.Name = "tabPageArchiving";
            this.tabPageArchiving.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageArchiving.Size = new System.Drawing.Size(456, 320);
            this.tabPageArchiving.TabIndex = 3;
            this.tabPageArchiving.Text = "Archiving";
            this.tabPageArchiving.UseVisualStyleBackColor = true;
            // 
            // groupBoxEmailArchive
            // 
            this.groupBoxEmailArchive.Controls.Add(this.labelEmailArchiveBasis);
            this.groupBoxEmailArchive.Controls.Add(this.comboBoxEmailArchiveBasis);
            this.groupBoxEmailArchive.Controls.Add(this.labelEmailMaxArchiveSize);
            this.groupBoxEmailArchive.Controls.Add(this.numericUpDownEmailMaxArchiveSize);
            this.groupBoxEmailArchive.Controls.Add(this.labelEmailArchiveTime);
            this.groupBoxEmailArchive.Controls.Add(this.dateTimePickerEmailArchiveTime);
            this.groupBoxEmailArchive.Controls.Add(this.labelEmailArchiveDayOfWeek);
            this.groupBoxEmailArchive.Controls.Add(this.comboBoxEmailArchiveDayOfWeek);
            this.groupBoxEmailArchive.Controls.Add(this.labelEmailArchiveDayOfMonth);
            this.groupBoxEmailArchive.Controls.Add(this.numericUpDownEmailArchiveDayOfMonth);
            this.groupBoxEmailArchive.Controls.Add(this.labelEmailLastArchivedCaption);
            this.groupBoxEmailArchive.Controls.Add(this.labelEmailLastArchivedOn);
            this.groupBoxEmailArchive.Location = new System.Drawing.Point(6, 6);
            this.groupBoxEmailArchive.Name = "groupBoxEmailArchive";
            this.groupBoxEmailArchive.Size = new System.Drawing.Size(218, 300);
            this.groupBoxEmailArchive.TabIndex = 0;
            this.groupBoxEmailArchive.TabStop = false;
            this.groupBoxEmailArchive.Text = "Notification log";
            // 
            // labelEmailArchiveBasis
            // 
            this.labelEmailArchiveBasis.Location = new System.Drawing.Point(10, 24);
            this.labelEmailArchiveBasis.Name = "labelEmailArchiveBasis";
            this.labelEmailArchiveBasis.Size = new System.Drawing.Size(196, 16);
            this.labelEmailArchiveBasis.TabIndex = 0;
            this.labelEmailArchiveBasis.Text = "Archive:";
            // 
            // comboBoxEmailArchiveBasis
            // 
            this.comboBoxEmailArchiveBasis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEmailArchiveBasis.FormattingEnabled = true;
            this.comboBoxEmailArchiveBasis.Location = new System.Drawing.Point(10, 42);
            this.comboBoxEmailArchiveBasis.Name = "comboBoxEmailArchiveBasis";
            this.comboBoxEmailArchiveBasis.Size = new System.Drawing.Size(196, 21);
            this.comboBoxEmailArchiveBasis.TabIndex = 1;
            this.comboBoxEmailArchiveBasis.SelectedIndexChanged += new System.EventHandler(this.emailArchiveBasis_Changed);
            this.comboBoxEmailArchiveBasis.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.archiveBasis_Format);
            // 
            // labelEmailMaxArchiveSize
            // 
            this.labelEmailMaxArchiveSize.Location = new System.Drawing.Point(10, 80);
            this.labelEmailMaxArchiveSize.Name = "labelEmailMaxArchiveSize";
            this.labelEmailMaxArchiveSize.Size = new System.Drawing.Size(100, 20);
            this.labelEmailMaxArchiveSize.TabIndex = 2;
            this.labelEmailMaxArchiveSize.Text = "Max size (KB):";
            // 
            // numericUpDownEmailMaxArchiveSize
            // 
            this.numericUpDownEmailMaxArchiveSize.Location = new System.Drawing.Point(112, 77);
            this.numericUpDownEmailMaxArchiveSize.Maximum = new decimal(MAX_ARCHIVE_SIZE);
            this.numericUpDownEmailMaxArchiveSize.Minimum = new decimal(MIN_ARCHIVE_SIZE);
            this.numericUpDownEmailMaxArchiveSize.Name = "numericUpDownEmailMaxArchiveSize";
            this.numericUpDownEmailMaxArchiveSize.Size = new System.Drawing.Size(94, 20);
            this.numericUpDownEmailMaxArchiveSize.TabIndex = 3;
            this.numericUpDownEmailMaxArchiveSize.Value = new decimal(100);
            this.numericUpDownEmailMaxArchiveSize.ValueChanged += new System.EventHandler(this.emailArchiveControl_Changed);
            // 
            // labelEmailArchiveTime
            // 
            this.labelEmailArchiveTime.Location = new System.Drawing.Point(10, 115);
            this.labelEmailArchiveTime.Name = "labelEmailArchiveTime";
            this.labelEmailArchiveTime.Size = new System.Drawing.Size(100, 20);
            this.labelEmailArchiveTime.TabIndex = 4;
            this.labelEmailArchiveTime.Text = "Time of day:";
            // 
            // dateTimePickerEmailArchiveTime
            // 
            this.dateTimePickerEmailArchiveTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerEmailArchiveTime.Location = new System.Drawing.Point(112, 112);
            this.dateTimePickerEmailArchiveTime.Name = "dateTimePickerEmailArchiveTime";
            this.dateTimePickerEmailArchiveTime.ShowUpDown = true;
            this.dateTimePickerEmailArchiveTime.Size = new System.Drawing.Size(94, 20);
            this.dateTimePickerEmailArchiveTime.TabIndex = 5;
            this.dateTimePickerEmailArchiveTime.ValueChanged += new System.EventHandler(this.emailArchiveControl_Changed);
            // 
            // labelEmailArchiveDayOfWeek
            // 
            this.labelEmailArchiveDayOfWeek.Location = new System.Drawing.Point(10, 150);
            this.labelEmailArchiveDayOfWeek.Name = "labelEmailArchiveDayOfWeek";
            this.labelEmailArchiveDayOfWeek.Size = new System.Drawing.Size(100, 20);
            this.labelEmailArchiveDayOfWeek.TabIndex = 6;
            this.labelEmailArchiveDayOfWeek.Text = "Day of week:";
            // 
            // comboBoxEmailArchiveDayOfWeek
            // 
            this.comboBoxEmailArchiveDayOfWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEmailArchiveDayOfWeek.Location = new System.Drawing.Point(112, 147);
            this.comboBoxEmailArchiveDayOfWeek.Name = "comboBoxEmailArchiveDayOfWeek";
            this.comboBoxEmailArchiveDayOfWeek.Size = new System.Drawing.Size(94, 21);
            this.comboBoxEmailArchiveDayOfWeek.TabIndex = 7;
            this.comboBoxEmailArchiveDayOfWeek.SelectedIndexChanged += new System.EventHandler(this.emailArchiveControl_Changed);
            // 
            // labelEmailArchiveDayOfMonth
            // 
            this.labelEmailArchiveDayOfMonth.Location = new System.Drawing.Point(10, 185);
            this.labelEmailArchiveDayOfMonth.Name = "labelEmailArchiveDayOfMonth";
            this.labelEmailArchiveDayOfMonth.Size = new System.Drawing.Size(100, 20);
            this.labelEmailArchiveDayOfMonth.TabIndex = 8;
            this.labelEmailArchiveDayOfMonth.Text = "Day of month:";
            // 
            // numericUpDownEmailArchiveDayOfMonth
            // 
            this.numericUpDownEmailArchiveDayOfMonth.Location = new System.Drawing.Point(112, 182);
            this.numericUpDownEmailArchiveDayOfMonth.Maximum = new decimal(31);
            this.numericUpDownEmailArchiveDayOfMonth.Minimum = new decimal(1);
            this.numericUpDownEmailArchiveDayOfMonth.Name = "numericUpDownEmailArchiveDayOfMonth";
            this.numericUpDownEmailArchiveDayOfMonth.Size = new System.Drawing.Size(94, 20);
            this.numericUpDownEmailArchiveDayOfMonth.TabIndex = 9;
            this.numericUpDownEmailArchiveDayOfMonth.Value = new decimal(1);
            this.numericUpDownEmailArchiveDayOfMonth.ValueChanged += new System.EventHandler(this.emailArchiveControl_Changed);
            // 
            // labelEmailLastArchivedCaption
            // 
            this.labelEmailLastArchivedCaption.Location = new System.Drawing.Point(10, 225);
            this.labelEmailLastArchivedCaption.Name = "labelEmailLastArchivedCaption";
            this.labelEmailLastArchivedCaption.Size = new System.Drawing.Size(196, 16);
            this.labelEmailLastArchivedCaption.TabIndex = 10;
            this.labelEmailLastArchivedCaption.Text = "Last archived:";
            // 
            // labelEmailLastArchivedOn
            // 
            this.labelEmailLastArchivedOn.Location = new System.Drawing.Point(10, 245);
            this.labelEmailLastArchivedOn.Name = "labelEmailLastArchivedOn";
            this.labelEmailLastArchivedOn.Size = new System.Drawing.Size(196, 40);
            this.labelEmailLastArchivedOn.TabIndex = 11;
            this.labelEmailLastArchivedOn.Text = STR_NEVER;
            // 
            // groupBoxEventsArchive
            // 
            this.groupBoxEventsArchive.Controls.Add(this.labelEventsArchiveBasis);
            this.groupBoxEventsArchive.Controls.Add(this.comboBoxEventsArchiveBasis);
            this.groupBoxEventsArchive.Controls.Add(this.labelEventsMaxArchiveSize);
            this.groupBoxEventsArchive.Controls.Add(this.numericUpDownEventsMaxArchiveSize);
            this.groupBoxEventsArchive.Controls.Add(this.labelEventsArchiveTime);
            this.groupBoxEventsArchive.Controls.Add(this.dateTimePickerEventsArchiveTime);
            this.groupBoxEventsArchive.Controls.Add(this.labelEventsArchiveDayOfWeek);
            this.groupBoxEventsArchive.Controls.Add(this.comboBoxEventsArchiveDayOfWeek);
            this.groupBoxEventsArchive.Controls.Add(this.labelEventsArchiveDayOfMonth);
            this.groupBoxEventsArchive.Controls.Add(this.numericUpDownEventsArchiveDayOfMonth);
            this.groupBoxEventsArchive.Controls.Add(this.labelEventsLastArchivedCaption);
            this.groupBoxEventsArchive.Controls.Add(this.labelEventsLastArchivedOn);
            this.groupBoxEventsArchive.Location = new System.Drawing.Point(232, 6);
            this.groupBoxEventsArchive.Name = "groupBoxEventsArchive";
            this.groupBoxEventsArchive.Size = new System.Drawing.Size(218, 300);
            this.groupBoxEventsArchive.TabIndex = 1;
            this.groupBoxEventsArchive.TabStop = false;
            this.groupBoxEventsArchive.Text = "Monitoring log";
            // 
            // labelEventsArchiveBasis
            // 
            this.labelEventsArchiveBasis.Location = new System.Drawing.Point(10, 24);
            this.labelEventsArchiveBasis.Name = "labelEventsArchiveBasis";
            this.labelEventsArchiveBasis.Size = new System.Drawing.Size(196, 16);
            this.labelEventsArchiveBasis.TabIndex = 0;
            this.labelEventsArchiveBasis.Text = "Archive:";
            // 
            // comboBoxEventsArchiveBasis
            // 
            this.comboBoxEventsArchiveBasis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEventsArchiveBasis.FormattingEnabled = true;
            this.comboBoxEventsArchiveBasis.Location = new System.Drawing.Point(10, 42);
            this.comboBoxEventsArchiveBasis.Name = "comboBoxEventsArchiveBasis";
            this.comboBoxEventsArchiveBasis.Size = new System.Drawing.Size(196, 21);
            this.comboBoxEventsArchiveBasis.TabIndex = 1;
            this.comboBoxEventsArchiveBasis.SelectedIndexChanged += new System.EventHandler(this.eventsArchiveBasis_Changed);
            this.comboBoxEventsArchiveBasis.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.archiveBasis_Format);
            // 
            // labelEventsMaxArchiveSize
            // 
            this.labelEventsMaxArchiveSize.Location = new System.Drawing.Point(10, 80);
            this.labelEventsMaxArchiveSize.Name = "labelEventsMaxArchiveSize";
            this.labelEventsMaxArchiveSize.Size = new System.Drawing.Size(100, 20);
            this.labelEventsMaxArchiveSize.TabIndex = 2;
            this.labelEventsMaxArchiveSize.Text = "Max size (KB):";
            // 
            // numericUpDownEventsMaxArchiveSize
            // 
            this.numericUpDownEventsMaxArchiveSize.Location = new System.Drawing.Point(112, 77);
            this.numericUpDownEventsMaxArchiveSize.Maximum = new decimal(MAX_ARCHIVE_SIZE);
            this.numericUpDownEventsMaxArchiveSize.Minimum = new decimal(MIN_ARCHIVE_SIZE);
            this.numericUpDownEventsMaxArchiveSize.Name = "numericUpDownEventsMaxArchiveSize";
            this.numericUpDownEventsMaxArchiveSize.Size = new System.Drawing.Size(94, 20);
            this.numericUpDownEventsMaxArchiveSize.TabIndex = 3;
            this.numericUpDownEventsMaxArchiveSize.Value = new decimal(100);
            this.numericUpDownEventsMaxArchiveSize.ValueChanged += new System.EventHandler(this.eventsArchiveControl_Changed);
            // 
            // labelEventsArchiveTime
            // 
            this.labelEventsArchiveTime.Location = new System.Drawing.Point(10, 115);
            this.labelEventsArchiveTime.Name = "labelEventsArchiveTime";
            this.labelEventsArchiveTime.Size = new System.Drawing.Size(100, 20);
            this.labelEventsArchiveTime.TabIndex = 4;
            this.labelEventsArchiveTime.Text = "Time of day:";
            // 
            // dateTimePickerEventsArchiveTime
            // 
            this.dateTimePickerEventsArchiveTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerEventsArchiveTime.Location = new System.Drawing.Point(112, 112);
            this.dateTimePickerEventsArchiveTime.Name = "dateTimePickerEventsArchiveTime";
            this.dateTimePickerEventsArchiveTime.ShowUpDown = true;
            this.dateTimePickerEventsArchiveTime.Size = new System.Drawing.Size(94, 20);
            this.dateTimePickerEventsArchiveTime.TabIndex = 5;
            this.dateTimePickerEventsArchiveTime.ValueChanged += new System.EventHandler(this.eventsArchiveControl_Changed);
            // 
            // labelEventsArchiveDayOfWeek
            // 
            this.labelEventsArchiveDayOfWeek.Location = new System.Drawing.Point(10, 150);
            this.labelEventsArchiveDayOfWeek.Name = "labelEventsArchiveDayOfWeek";
            this.labelEventsArchiveDayOfWeek.Size = new System.Drawing.Size(100, 20);
            this.labelEventsArchiveDayOfWeek.TabIndex = 6;
            this.labelEventsArchiveDayOfWeek.Text = "Day of week:";
            // 
            // comboBoxEventsArchiveDayOfWeek
            // 
            this.comboBoxEventsArchiveDayOfWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEventsArchiveDayOfWeek.Location = new System.Drawing.Point(112, 147);
            this.comboBoxEventsArchiveDayOfWeek.Name = "comboBoxEventsArchiveDayOfWeek";
            this.comboBoxEventsArchiveDayOfWeek.Size = new System.Drawing.Size(94, 21);
            this.comboBoxEventsArchiveDayOfWeek.TabIndex = 7;
            this.comboBoxEventsArchiveDayOfWeek.SelectedIndexChanged += new System.EventHandler(this.eventsArchiveControl_Changed);
            // 
            // labelEventsArchiveDayOfMonth
            // 
            this.labelEventsArchiveDayOfMonth.Location = new System.Drawing.Point(10, 185);
            this.labelEventsArchiveDayOfMonth.Name = "labelEventsArchiveDayOfMonth";
            this.labelEventsArchiveDayOfMonth.Size = new System.Drawing.Size(100, 20);
            this.labelEventsArchiveDayOfMonth.TabIndex = 8;
            this.labelEventsArchiveDayOfMonth.Text = "Day of month:";
            // 
            // numericUpDownEventsArchiveDayOfMonth
            // 
            this.numericUpDownEventsArchiveDayOfMonth.Location = new System.Drawing.Point(112, 182);
            this.numericUpDownEventsArchiveDayOfMonth.Maximum = new decimal(31);
            this.numericUpDownEventsArchiveDayOfMonth.Minimum = new decimal(1);
            this.numericUpDownEventsArchiveDayOfMonth.Name = "numericUpDownEventsArchiveDayOfMonth";
            this.numericUpDownEventsArchiveDayOfMonth.Size = new System.Drawing.Size(94, 20);
            this.numericUpDownEventsArchiveDayOfMonth.TabIndex = 9;
            this.numericUpDownEventsArchiveDayOfMonth.Value = new decimal(1);
            this.numericUpDownEventsArchiveDayOfMonth.ValueChanged += new System.EventHandler(this.eventsArchiveControl_Changed);
            // 
            // labelEventsLastArchivedCaption
            // 
            this.labelEventsLastArchivedCaption.Location = new System.Drawing.Point(10, 225);
            this.labelEventsLastArchivedCaption.Name = "labelEventsLastArchivedCaption";
            this.labelEventsLastArchivedCaption.Size = new System.Drawing.Size(196, 16);
            this.labelEventsLastArchivedCaption.TabIndex = 10;
            this.labelEventsLastArchivedCaption.Text = "Last archived:";
            // 
            // labelEventsLastArchivedOn
            // 
            this.labelEventsLastArchivedOn.Location = new System.Drawing.Point(10, 245);
            this.labelEventsLastArchivedOn.Name = "labelEventsLastArchivedOn";
            this.labelEventsLastArchivedOn.Size = new System.Drawing.Size(196, 40);
            this.labelEventsLastArchivedOn.TabIndex = 11;
            this.labelEventsLastArchivedOn.Text = STR_NEVER;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(235, 364);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 25);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(316, 364);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 25);
            this.buttonApply.TabIndex = 2;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(397, 364);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormServerConfig
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(480, 400);
            this.Controls.Add(this.tabControlConfig);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormServerConfig";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SmartSystems Console Configuration";
            this.tabControlConfig.ResumeLayout(false);
            this.tabPageServer.ResumeLayout(false);
            this.tabPageServer.PerformLayout();
            this.tabPagePolling.ResumeLayout(false);
            this.tabPageEmail.ResumeLayout(false);
            this.tabPageEmail.PerformLayout();
            this.tabPageArchiving.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPollFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEmail)).EndInit();
            this.groupBoxEmailArchive.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEmailMaxArchiveSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEmailArchiveDayOfMonth)).EndInit();
            this.groupBoxEventsArchive.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEventsMaxArchiveSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEventsArchiveDayOfMonth)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The server in use. Null means none.
        /// </summary>
        public string MyServer
        {
            get { return (myServer); }
            set
            {
                setControls(delegate
                {
                    // The field keeps the raw value, so a blank string displays "(none)" while
                    // MyServer still returns the blank string.
                    myServer = value;
                    if (value == null || value.Trim() == String.Empty)
                    {
                        textBoxCurrentServer.Text = STR_NO_SERVER;
                    }
                    else
                    {
                        textBoxCurrentServer.Text = value;
                        // The combo is filled only when empty, so typed text is never overwritten.
                        // For example, setting "alpha" into an empty combo shows "alpha"; a later
                        // "beta" changes the box above but leaves "alpha" in the combo.
                        if (comboBoxServers.Text.Trim() == String.Empty)
                        {
                            comboBoxServers.Text = value;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// True while the server list is being built: the note shows and the button is disabled.
        /// </summary>
        public bool NowEnumerating
        {
            get { return (nowEnumerating); }
            set
            {
                setControls(delegate
                {
                    nowEnumerating = value;
                    // The note and the disabled button change together, so the button cannot start
                    // a second request while one is marked in progress.
                    labelEnumerating.Visible = value;
                    buttonBuildServerList.Enabled = !value;
                });
            }
        }

        /// <summary>
        /// Polling frequency in minutes, clamped to 1 .. 1440.
        /// </summary>
        public int PollFrequency
        {
            // The decimal is cast to int, which drops any fraction.
            get { return ((int)numericUpDownPollFrequency.Value); }
            // Out-of-range values are clamped, not rejected: 0 becomes 1 and 2000 becomes 1440.
            set { setControls(delegate { setNumericValue(numericUpDownPollFrequency, value); }); }
        }

        public bool DiscoverAndUpdate
        {
            get { return (checkBoxDiscoverAndUpdate.Checked); }
            set { setControls(delegate { checkBoxDiscoverAndUpdate.Checked = value; }); }
        }

        /// <summary>
        /// Null is shown as an empty box.
        /// </summary>
        public string SmtpMailServer
        {
            get { return (textBoxSmtpServer.Text); }
            // Null becomes empty text, so the getter never returns null; the TextChanged this
            // write fires sets no flag under the guard.
            set { setControls(delegate { textBoxSmtpServer.Text = (value == null) ? String.Empty : value; }); }
        }

        /// <summary>
        /// Null is shown as an empty box.
        /// </summary>
        public string SmtpReturnAddress
        {
            get { return (textBoxSmtpReturnAddress.Text); }
            set { setControls(delegate { textBoxSmtpReturnAddress.Text = (value == null) ? String.Empty : value; }); }
        }

        public bool EmailNotificationEnabled
        {
            get { return (checkBoxEmailEnabled.Checked); }
            set { setControls(delegate { checkBoxEmailEnabled.Checked = value; }); }
        }

        public LogArchiveBasis EmailArchiveBasis
        {
            // No selection reads as Never.
            get { return (getBasis(comboBoxEmailArchiveBasis)); }
            set { setControls(delegate { setBasis(comboBoxEmailArchiveBasis, value); }); }
        }

        /// <summary>
        /// Maximum log size in KB.
        /// </summary>
        public int EmailMaxArchiveSize
        {
            get { return ((int)numericUpDownEmailMaxArchiveSize.Value); }
            // Clamped to 1 .. 9999999; for example, 0 becomes 1.
            set { setControls(delegate { setNumericValue(numericUpDownEmailMaxArchiveSize, value); }); }
        }

        public DateTime EmailArchiveTime
        {
            get { return (dateTimePickerEmailArchiveTime.Value); }
            // Clamped to the picker's MinDate and MaxDate; only the time is displayed, but the
            // whole DateTime is kept and returned.
            set { setControls(delegate { setTimeValue(dateTimePickerEmailArchiveTime, value); }); }
        }

        /// <summary>
        /// 0 = Sunday .. 6 = Saturday.
        /// </summary>
        public int EmailArchiveDayOfWeek
        {
            // Returns the combo index, which equals the DayOfWeek number because the items were
            // added in that enum's order; no selection reads as 0.
            get { return (getDayOfWeek(comboBoxEmailArchiveDayOfWeek)); }
            // Clamped to 0 .. 6: for example, 9 selects Saturday and -3 selects Sunday.
            set { setControls(delegate { setDayOfWeek(comboBoxEmailArchiveDayOfWeek, value); }); }
        }

        /// <summary>
        /// 1 .. 31; values outside are clamped.
        /// </summary>
        public int EmailArchiveDayOfMonth
        {
            get { return ((int)numericUpDownEmailArchiveDayOfMonth.Value); }
            // For example, 0 becomes 1 and 40 becomes 31; the box allows 31 for every month.
            set { setControls(delegate { setNumericValue(numericUpDownEmailArchiveDayOfMonth, value); }); }
        }

        /// <summary>
        /// Display only. 1900-01-01 or earlier shows "Never".
        /// </summary>
        public DateTime EmailLastArchivedOn
        {
            get { return (emailLastArchivedOn); }
            set
            {
                setControls(delegate
                {
                    // Stored and returned as given; only the label text depends on the
                    // NEVER_ARCHIVED test.
                    emailLastArchivedOn = value;
                    showLastArchived(labelEmailLastArchivedOn, value);
                });
            }
        }

        public LogArchiveBasis EventsArchiveBasis
        {
            get { return (getBasis(comboBoxEventsArchiveBasis)); }
            // These monitoring-log properties follow the same rules as the notification-log
            // properties above.
            set { setControls(delegate { setBasis(comboBoxEventsArchiveBasis, value); }); }
        }

        /// <summary>
        /// Maximum log size in KB.
        /// </summary>
        public int EventsMaxArchiveSize
        {
            get { return ((int)numericUpDownEventsMaxArchiveSize.Value); }
            set { setControls(delegate { setNumericValue(numericUpDownEventsMaxArchiveSize, value); }); }
        }

        public DateTime EventsArchiveTime
        {
            get { return (dateTimePickerEventsArchiveTime.Value); }
            set { setControls(delegate { setTimeValue(dateTimePickerEventsArchiveTime, value); }); }
        }

        /// <summary>
        /// 0 = Sunday .. 6 = Saturday.
        /// </summary>
        public int EventsArchiveDayOfWeek
        {
            get { return (getDayOfWeek(comboBoxEventsArchiveDayOfWeek)); }
            set { setControls(delegate { setDayOfWeek(comboBoxEventsArchiveDayOfWeek, value); }); }
        }

        /// <summary>
        /// 1 .. 31; values outside are clamped.
        /// </summary>
        public int EventsArchiveDayOfMonth
        {
            get { return ((int)numericUpDownEventsArchiveDayOfMonth.Value); }
            set { setControls(delegate { setNumericValue(numericUpDownEventsArchiveDayOfMonth, value); }); }
        }

        /// <summary>
        /// Display only. 1900-01-01 or earlier shows "Never".
        /// </summary>
        public DateTime EventsLastArchivedOn
        {
            get { return (eventsLastArchivedOn); }
            set
            {
                setControls(delegate
                {
                    eventsLastArchivedOn = value;
                    showLastArchived(labelEventsLastArchivedOn, value);
                });
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Replaces the known servers. Null or empty clears the list; the typed text stays.
        /// </summary>
        public void updateServerList(List<string> servers)
        {
            setControls(delegate
            {
                // The typed text is saved first because clearing the items can change the combo's
                // text.
                string typed = comboBoxServers.Text;
                // BeginUpdate stops repainting for each added item; the finally block makes sure
                // EndUpdate runs even if adding throws.
                comboBoxServers.BeginUpdate();
                try
                {
                    comboBoxServers.Items.Clear();
                    if (servers != null)
                    {
                        foreach (string server in servers)
                        {
                            // Null and blank names are skipped, but duplicates are kept; for
                            // example, {"a", "", "a"} adds "a" twice.
                            if (server != null && server.Trim() != String.Empty)
                            {
                                comboBoxServers.Items.Add(server);
                            }
                        }
                    }
                }
                finally
                {
                    comboBoxServers.EndUpdate();
                }
                // Restores the saved text, so a name being typed survives a refresh even if it is
                // not in the new list.
                comboBoxServers.Text = typed;
            });
        }

        /// <summary>
        /// Fills the recipients grid from the server's XML. Null or empty XML gives an empty table
        /// and no event. Malformed XML or bad values keep the previous table and raise nothing.
        /// </summary>
        public void populateEmailTableFromXml(string xml)
        {
            // Blank XML replaces the grid's rows with an empty table under the guard; no flag
            // changes and no event is raised.
            if (xml == null || xml.Trim() == String.Empty)
            {
                setControls(delegate { bindEmailTable(createEmailTable()); });
                return;
            }

            DataTable parsedTable = null;
            try
            {
                // Everything up to the bind works on new tables, so any exception leaves the grid
                // and dataTableEmail untouched.
                DataTable rawTable = DataTableXml.readFirstTable(xml);
                parsedTable = createEmailTable();
                foreach (DataRow rawRow in rawTable.Rows)
                {
                    // bool.Parse accepts only "True" or "False", in any letter case and with
                    // surrounding whitespace. So "1", "yes" or an empty cell throws and abandons
                    // the whole parse, and a missing Active or Address column throws the same way.
                    bool active = bool.Parse(rawRow[COLUMN_ACTIVE].ToString());
                    // A DBNull cell gives an empty string here; the row is kept now and dropped
                    // only when Apply builds its copy.
                    string address = rawRow[COLUMN_ADDRESS].ToString();
                    parsedTable.Rows.Add(new object[] { active, address });
                }
                // Marks the rows Unchanged before the table is bound and hooked, so they count as
                // the saved state.
                parsedTable.AcceptChanges();
            }
            catch (System.Exception)
            {
                // keep the previous table
                return;
            }

            // Rebinding runs under the guard, so nothing raised during the swap counts as the
            // person's edit.
            setControls(delegate { bindEmailTable(parsedTable); });

            // Raised outside the guard with the e-mail controls' current text, untrimmed, unlike
            // the trimmed values Apply sends.
            if (OnEmailAddrTableSuccessfullyParsed != null)
            {
                OnEmailAddrTableSuccessfullyParsed(this, new EmailConfigEventArgs(parsedTable,
                    checkBoxEmailEnabled.Checked, textBoxSmtpServer.Text,
                    textBoxSmtpReturnAddress.Text));
            }
        }

        /// <summary>
        /// Enables or disables the Polling, E-mail and Archiving pages. The Server page stays
        /// usable.
        /// </summary>
        public void specifyTabsEnabledState(bool enabled)
        {
            setControls(delegate
            {
                // The Server page is left alone, so Connect and Build Server List stay usable
                // while the other pages are disabled.
                tabPagePolling.Enabled = enabled;
                tabPageEmail.Enabled = enabled;
                tabPageArchiving.Enabled = enabled;
            });
        }

        public void initializeChangedConfigurationFlagsToFalse()
        {
            // Clears all seven flags, so the next Apply raises nothing until something is edited
            // or marked changed again.
            setControls(delegate
            {
                changedPolling = false;
                changedEmailNotificationEnabled = false;
                changedSmtpServer = false;
                changedSmtpReturnAddress = false;
                changedEmailRecipientsTable = false;
                changedEmailArchive = false;
                changedEventsArchive = false;
            });
        }

        public void specifyChangedEmailArchiveConfigStatus(bool changed)
        {
            // Lets the owner set a group's state directly: true makes the next Apply raise that
            // group's event without any edit, and false drops an edit not yet applied.
            setControls(delegate { changedEmailArchive = changed; });
        }

        public void specifyChangedEventsArchiveConfigStatus(bool changed)
        {
            setControls(delegate { changedEventsArchive = changed; });
        }

        public void specifyChangedEmailRecipientsTable(bool changed)
        {
            // Any of the four e-mail flags set to true makes Apply raise OnEmailConfigChange with
            // all four values.
            setControls(delegate { changedEmailRecipientsTable = changed; });
        }

        public void specifyChangedEmailNotificationEnabledSetting(bool changed)
        {
            setControls(delegate { changedEmailNotificationEnabled = changed; });
        }

        public void specifyChangedSmtpServer(bool changed)
        {
            setControls(delegate { changedSmtpServer = changed; });
        }

        public void specifyChangedSmtpReturnAddress(bool changed)
        {
            setControls(delegate { changedSmtpReturnAddress = changed; });
        }

        /// <summary>
        /// Shows that newServer could not be reached, and which server is still in use.
        /// </summary>
        public void FormClientApp_OnServerConnectionFailure(string oldServer, string newServer, DateTime time)
        {
            setControls(delegate
            {
                // For example, oldServer "alpha", newServer null and a time of 14:05:09 give
                // "Could not connect to (none) at 14:05:09; still using alpha".
                string text = "Could not connect to " + describeServer(newServer) + " at " +
                    time.ToString(TIME_FORMAT);
                if (oldServer == null || oldServer.Trim() == String.Empty)
                {
                    text += "; not connected";
                }
                else
                {
                    text += "; still using " + oldServer;
                }
                // Only the status text changes; neither connection method changes MyServer or the
                // server list.
                labelConnectionStatus.Text = text;
            });
        }

        /// <summary>
        /// Shows that newServer was reached, and when.
        /// </summary>
        public void FormClientApp_OnServerConnectionSuccess(string oldServer, string newServer, DateTime time)
        {
            setControls(delegate
            {
                // oldServer is not used, and this text replaces any earlier failure message.
                labelConnectionStatus.Text = "Connected to " + describeServer(newServer) + " at " +
                    time.ToString(TIME_FORMAT);
            });
        }
        #endregion

        #region Control writing helpers
        /// <summary>
        /// Runs setter with the guard up, so the change handlers it triggers set no flag.
        /// </summary>
        private void setControls(MethodInvoker setter)
        {
            // A counter rather than a bool, so a nested call does not drop the guard when it
            // returns. For example, the outer call makes the depth 1, the inner call 2, the inner
            // exit 1 and the outer exit 0.
            settingControlsDepth++;
            try
            {
                setter();
            }
            finally
            {
                // The finally block restores the depth even when the setter throws; otherwise
                // every later edit by the person would go unflagged.
                settingControlsDepth--;
            }
        }

        private bool isPersonEditing()
        {
            // Zero means no guarded write is in progress, so the change is taken as the person's.
            return (settingControlsDepth == 0);
        }

        private static void setNumericValue(NumericUpDown control, int value)
        {
            // Clamping first avoids the ArgumentOutOfRangeException that NumericUpDown throws for
            // values outside Minimum and Maximum.
            decimal newValue = value;
            if (newValue < control.Minimum)
            {
                newValue = control.Minimum;
            }
            if (newValue > control.Maximum)
            {
                newValue = control.Maximum;
            }
            control.Value = newValue;
        }

        private static void setTimeValue(DateTimePicker control, DateTime value)
        {
            // DateTimePicker throws for a Value outside MinDate .. MaxDate, so the value is pulled
            // into range first.
            if (value < control.MinDate)
            {
                value = control.MinDate;
            }
            if (value > control.MaxDate)
            {
                value = control.MaxDate;
            }
            control.Value = value;
        }

        private static void showLastArchived(Label label, DateTime value)
        {
            // The test is inclusive: NEVER_ARCHIVED itself and DateTime.MinValue both show
            // "Never".
            if (value <= NEVER_ARCHIVED)
            {
                label.Text = STR_NEVER;
            }
            else
            {
                // Year-month-day order with 24-hour time.
                label.Text = value.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        private static string describeServer(string server)
        {
            // Null, empty and whitespace all map to "(none)".
            if (server == null || server.Trim() == String.Empty)
            {
                return (STR_NO_SERVER);
            }
            return (server);
        }
        #endregion

        #region Archiving helpers
        private static void fillArchiveComboBoxes(ComboBox basis, ComboBox dayOfWeek)
        {
            basis.Items.Clear();
            // The items are the boxed enum values, not strings, so SelectedItem casts back to
            // LogArchiveBasis and IndexOf finds a value by equality.
            foreach (LogArchiveBasis value in Enum.GetValues(typeof(LogArchiveBasis)))
            {
                basis.Items.Add(value);
            }

            dayOfWeek.Items.Clear();
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so item index and enum number match;
            // getDayOfWeek and setDayOfWeek rely on that.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                dayOfWeek.Items.Add(day);
            }
        }

        private static LogArchiveBasis getBasis(ComboBox basis)
        {
            if (basis.SelectedItem is LogArchiveBasis)
            {
                return ((LogArchiveBasis)basis.SelectedItem);
            }
            // Reached when nothing is selected, which reports Never.
            return (LogArchiveBasis.Never);
        }

        private static void setBasis(ComboBox basis, LogArchiveBasis value)
        {
            int index = basis.Items.IndexOf(value);
            // A value not in the list, such as (LogArchiveBasis)9, gives index -1 and falls back
            // to index 0, which is Never.
            basis.SelectedIndex = (index < 0) ? 0 : index;
        }

        private static int getDayOfWeek(ComboBox dayOfWeek)
        {
            // -1, meaning no selection, reads as 0 (Sunday).
            return ((dayOfWeek.SelectedIndex < 0) ? 0 : dayOfWeek.SelectedIndex);
        }

        private static void setDayOfWeek(ComboBox dayOfWeek, int value)
        {
            // Min with Count - 1 and Max with 0 bound the index; on an empty combo both give 0, so
            // the combo must be filled first.
            dayOfWeek.SelectedIndex = Math.Max(0, Math.Min(dayOfWeek.Items.Count - 1, value));
        }

        /// <summary>
        /// Enables only the controls the basis uses: Never none, MaxLogSize the size, Daily the
        /// time, Weekly the time and day of week, Monthly the time and day of month.
        /// </summary>
        private static void applyArchiveBasisRule(LogArchiveBasis basis, NumericUpDown maxSize,
            DateTimePicker time, ComboBox dayOfWeek, NumericUpDown dayOfMonth)
        {
            // Only the enabled states change; values in disabled controls are kept. For example,
            // Weekly enables time and day of week, and disables size and day of month.
            maxSize.Enabled = (basis == LogArchiveBasis.MaxLogSize);
            time.Enabled = (basis == LogArchiveBasis.Daily || basis == LogArchiveBasis.Weekly ||
                basis == LogArchiveBasis.Monthly);
            dayOfWeek.Enabled = (basis == LogArchiveBasis.Weekly);
            dayOfMonth.Enabled = (basis == LogArchiveBasis.Monthly);
        }

        private static ArchivingChangeEventArgs getArchivingArgs(ComboBox basis, NumericUpDown maxSize,
            DateTimePicker time, ComboBox dayOfWeek, NumericUpDown dayOfMonth)
        {
            // Reads every control whatever the basis, so an event for Daily still carries the
            // stored size, day of week and day of month.
            return (new ArchivingChangeEventArgs(getBasis(basis), (int)maxSize.Value, time.Value,
                getDayOfWeek(dayOfWeek), (int)dayOfMonth.Value));
        }
        #endregion

        #region E-mail table helpers
        /// <summary>
        /// A recipients table: column 0 "Active" (bool), column 1 "Address" (string).
        /// </summary>
        private static DataTable createEmailTable()
        {
            DataTable table = new DataTable("Notification");
            // Active cannot be null and defaults to true, so a row the person adds in the grid
            // starts ticked.
            DataColumn columnActive = table.Columns.Add(COLUMN_ACTIVE, typeof(bool));
            columnActive.DefaultValue = true;
            columnActive.AllowDBNull = false;
            // Address allows null; getEditedEmailTable drops null and blank addresses.
            DataColumn columnAddress = table.Columns.Add(COLUMN_ADDRESS, typeof(string));
            columnAddress.DefaultValue = String.Empty;
            return (table);
        }

        private void bindEmailTable(DataTable table)
        {
            if (dataTableEmail != null)
            {
                // The old table is unhooked first, so it stops setting flags once replaced, and a
                // table bound again is not hooked twice.
                dataTableEmail.RowChanged -= new DataRowChangeEventHandler(dataTableEmail_RowChanged);
                // RowDeleted shares the RowChanged handler, and its Delete action passes that
                // handler's filter.
                dataTableEmail.RowDeleted -= new DataRowChangeEventHandler(dataTableEmail_RowChanged);
                dataTableEmail.ColumnChanged -= new DataColumnChangeEventHandler(dataTableEmail_ColumnChanged);
            }

            dataTableEmail = table;
            // The grid generates no columns of its own; the two designer columns find their data
            // through DataPropertyName.
            dataGridViewEmail.DataSource = dataTableEmail;

            // Hooked after the DataSource assignment, so events raised while the grid binds are
            // not seen.
            dataTableEmail.RowChanged += new DataRowChangeEventHandler(dataTableEmail_RowChanged);
            dataTableEmail.RowDeleted += new DataRowChangeEventHandler(dataTableEmail_RowChanged);
            dataTableEmail.ColumnChanged += new DataColumnChangeEventHandler(dataTableEmail_ColumnChanged);
        }

        /// <summary>
        /// The table sent on Apply: a copy without deleted rows or rows with no address, so every
        /// row holds a bool and a string.
        /// </summary>
        private DataTable getEditedEmailTable()
        {
            DataTable table = createEmailTable();
            foreach (DataRow row in dataTableEmail.Rows)
            {
                // Deleted rows are skipped before any field is read, because reading a current
                // value from a deleted row throws.
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                {
                    continue;
                }

                object address = row[COLUMN_ADDRESS];
                // An address of only spaces is dropped, while one with surrounding spaces is kept
                // untrimmed.
                if (address == null || address == DBNull.Value || address.ToString().Trim() == String.Empty)
                {
                    continue;
                }

                object active = row[COLUMN_ACTIVE];
                // A non-bool Active, such as DBNull, becomes false.
                bool isActive = (active is bool) ? (bool)active : false;
                table.Rows.Add(new object[] { isActive, address.ToString() });
            }
            // The copy goes out with all rows Unchanged; the grid's own table stays as edited.
            table.AcceptChanges();
            return (table);
        }
        #endregion

        #region Apply
        /// <summary>
        /// Pushes an edit still pending in the grid into the table.
        /// </summary>
        private void commitGridEdit()
        {
            // Any failure while committing is swallowed, so Apply goes on with whatever the table
            // already holds.
            try
            {
                // Ends a text cell still being typed in, so its value reaches the row.
                if (dataGridViewEmail.IsCurrentCellInEditMode)
                {
                    dataGridViewEmail.EndEdit();
                }
                // The table's currency manager commits a row that was started but not left, such
                // as a new row with only an address typed.
                BindingManagerBase manager = this.BindingContext[dataTableEmail];
                if (manager != null)
                {
                    manager.EndCurrentEdit();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Raises the events of the changed groups only, then clears their flags. The values are
        /// read first: reading a number box takes in text typed but not yet validated, which may
        /// still set a flag.
        /// </summary>
        private void applyChanges()
        {
            // Committing first lets the table's handlers flag the pending edit before the flags
            // are tested.
            commitGridEdit();

            // All values are read before any event is raised, so a subscriber that writes the
            // properties cannot change what later events in this call carry.
            PollingFrequencyEventArgs pollingArgs = new PollingFrequencyEventArgs(
                (int)numericUpDownPollFrequency.Value, checkBoxDiscoverAndUpdate.Checked);
            ArchivingChangeEventArgs emailArchiveArgs = getArchivingArgs(comboBoxEmailArchiveBasis,
                numericUpDownEmailMaxArchiveSize, dateTimePickerEmailArchiveTime,
                comboBoxEmailArchiveDayOfWeek, numericUpDownEmailArchiveDayOfMonth);
            ArchivingChangeEventArgs eventsArchiveArgs = getArchivingArgs(comboBoxEventsArchiveBasis,
                numericUpDownEventsMaxArchiveSize, dateTimePickerEventsArchiveTime,
                comboBoxEventsArchiveDayOfWeek, numericUpDownEventsArchiveDayOfMonth);

            // Events go out in a fixed order: polling, e-mail, notification-log archive, then
            // monitoring-log archive.
            if (changedPolling)
            {
                if (OnPollingFreqChange != null)
                {
                    OnPollingFreqChange(this, pollingArgs);
                }
                // The flag is cleared whether or not anyone subscribed, so an edit applied with no
                // subscriber is never sent later.
                changedPolling = false;
            }

            // The four e-mail flags share one event; for example, editing only the return address
            // still sends the enabled state, server, return address and table together.
            if (changedEmailNotificationEnabled || changedSmtpServer || changedSmtpReturnAddress ||
                changedEmailRecipientsTable)
            {
                if (OnEmailConfigChange != null)
                {
                    // getEditedEmailTable builds a fresh copy on every Apply; the SMTP texts are
                    // trimmed here, though the boxes keep their spaces.
                    OnEmailConfigChange(this, new EmailConfigEventArgs(getEditedEmailTable(),
                        checkBoxEmailEnabled.Checked, textBoxSmtpServer.Text.Trim(),
                        textBoxSmtpReturnAddress.Text.Trim()));
                }
                changedEmailNotificationEnabled = false;
                changedSmtpServer = false;
                changedSmtpReturnAddress = false;
                changedEmailRecipientsTable = false;
            }

            if (changedEmailArchive)
            {
                if (OnEmailArchivingChange != null)
                {
                    OnEmailArchivingChange(this, emailArchiveArgs);
                }
                changedEmailArchive = false;
            }

            if (changedEventsArchive)
            {
                if (OnEventsArchivingChange != null)
                {
                    OnEventsArchivingChange(this, eventsArchiveArgs);
                }
                changedEventsArchive = false;
            }
        }
        #endregion

        #region Event handlers
        private void buttonOK_Click(object sender, EventArgs e)
        {
            applyChanges();
            // Apply runs before Close, so OK raises the same events Apply would.
            this.Close();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            applyChanges();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closes without applying, so flags set by edits stay set on this instance.
            this.Close();
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            requestConnection();
        }

        /// <summary>
        /// Asks to connect to the typed or picked server. Nothing is raised for an empty name.
        /// </summary>
        private void requestConnection()
        {
            // The combo's text covers both a typed name and a picked item.
            string address = comboBoxServers.Text;
            if (address == null || address.Trim() == String.Empty)
            {
                return;
            }

            if (OnServerConnectRequest != null)
            {
                // The name is trimmed, so "  alpha " is sent as "alpha"; nothing checks that it is
                // in the list.
                OnServerConnectRequest(this, new ManageServerAddressEventArgs(address.Trim()));
            }
        }

        private void buttonBuildServerList_Click(object sender, EventArgs e)
        {
            if (OnBuildServerListRequest != null)
            {
                OnBuildServerListRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shared by the polling box and the discover check box, so an edit to either sends both
        /// values.
        /// </summary>
        private void pollingControl_Changed(object sender, EventArgs e)
        {
            if (isPersonEditing())
            {
                changedPolling = true;
            }
        }

        private void checkBoxEmailEnabled_CheckedChanged(object sender, EventArgs e)
        {
            if (isPersonEditing())
            {
                changedEmailNotificationEnabled = true;
            }
        }

        private void textBoxSmtpServer_TextChanged(object sender, EventArgs e)
        {
            if (isPersonEditing())
            {
                changedSmtpServer = true;
            }
        }

        private void textBoxSmtpReturnAddress_TextChanged(object sender, EventArgs e)
        {
            if (isPersonEditing())
            {
                changedSmtpReturnAddress = true;
            }
        }

        private void dataTableEmail_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Commit comes from AcceptChanges and Nothing means no change, so neither counts as an
            // edit; Add, Change and Delete set the flag.
            if (isPersonEditing() && e.Action != DataRowAction.Commit &&
                e.Action != DataRowAction.Nothing)
            {
                changedEmailRecipientsTable = true;
            }
        }

        private void dataTableEmail_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (isPersonEditing())
            {
                // Fires for each cell value change, including check box clicks committed by
                // dataGridViewEmail_CurrentCellDirtyStateChanged.
                changedEmailRecipientsTable = true;
            }
        }

        private void dataGridViewEmail_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            // The table's RowDeleted also reports this deletion; setting the flag twice has no
            // further effect.
            if (isPersonEditing())
            {
                changedEmailRecipientsTable = true;
            }
        }

        /// <summary>
        /// Commits a check box click at once, so the table sees it without leaving the cell.
        /// </summary>
        private void dataGridViewEmail_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A check box cell stays dirty until the cell is left, so without this a click would
            // not reach the table until then.
            if (dataGridViewEmail.IsCurrentCellDirty &&
                dataGridViewEmail.CurrentCell is DataGridViewCheckBoxCell)
            {
                // Only check box cells are committed here; text cells commit when editing ends.
                dataGridViewEmail.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void dataGridViewEmail_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // a bad cell value is dropped rather than shown in a message box
            e.ThrowException = false;
        }

        /// <summary>
        /// Shows MaxLogSize as readable text; the items stay LogArchiveBasis values.
        /// </summary>
        private void archiveBasis_Format(object sender, ListControlConvertEventArgs e)
        {
            // Runs because FormattingEnabled is set on the basis combos; leaving e.Value alone
            // keeps the enum name, such as "Weekly".
            if (e.ListItem is LogArchiveBasis && (LogArchiveBasis)e.ListItem == LogArchiveBasis.MaxLogSize)
            {
                e.Value = "Maximum log size";
            }
        }

        private void emailArchiveBasis_Changed(object sender, EventArgs e)
        {
            // The enabled states follow every basis change, including guarded writes from the
            // properties; only the flag depends on the guard.
            applyArchiveBasisRule(getBasis(comboBoxEmailArchiveBasis), numericUpDownEmailMaxArchiveSize,
                dateTimePickerEmailArchiveTime, comboBoxEmailArchiveDayOfWeek,
                numericUpDownEmailArchiveDayOfMonth);
            // Forwarded so that a basis change counts as an archive edit, like any other control
            // in the group.
            emailArchiveControl_Changed(sender, e);
        }

        private void emailArchiveControl_Changed(object sender, EventArgs e)
        {
            // Shared by every control in the notification-log group.
            if (isPersonEditing())
            {
                changedEmailArchive = true;
            }
        }

        private void eventsArchiveBasis_Changed(object sender, EventArgs e)
        {
            applyArchiveBasisRule(getBasis(comboBoxEventsArchiveBasis), numericUpDownEventsMaxArchiveSize,
                dateTimePickerEventsArchiveTime, comboBoxEventsArchiveDayOfWeek,
                numericUpDownEventsArchiveDayOfMonth);
            eventsArchiveControl_Changed(sender, e);
        }

        private void eventsArchiveControl_Changed(object sender, EventArgs e)
        {
            // Shared by every control in the monitoring-log group.
            if (isPersonEditing())
            {
                changedEventsArchive = true;
            }
        }
        #endregion
    }
}
