using System;
using System.Data;

namespace SysMonClientDialogs
{
    /// <summary>
    /// Carries the polling values shown in the configuration dialog.
    /// </summary>
    public class PollingFrequencyEventArgs : EventArgs
    {
        /// <summary>
        /// Polling frequency in minutes.
        /// </summary>
        public int newFrequency;

        /// <summary>
        /// Whether the server discovers and updates devices at each poll.
        /// </summary>
        public bool discoAndUpdate;

        public PollingFrequencyEventArgs(int newFrequency, bool discoAndUpdate)
        {
            this.newFrequency = newFrequency;
            this.discoAndUpdate = discoAndUpdate;
        }
    }

    /// <summary>
    /// Carries the archiving settings of one log. All five values are always filled in, whatever
    /// the basis.
    /// </summary>
    public class ArchivingChangeEventArgs : EventArgs
    {
        public FormServerConfig.LogArchiveBasis logArchiveBasis;

        /// <summary>
        /// Maximum log size in KB.
        /// </summary>
        public int maxLogSize;

        /// <summary>
        /// Time of day to archive. Only the time part matters.
        /// </summary>
        public DateTime logTime;

        /// <summary>
        /// 0 = Sunday .. 6 = Saturday, as DayOfWeek.
        /// </summary>
        public int logDayOfWeek;

        /// <summary>
        /// 1 .. 31.
        /// </summary>
        public int logDayOfMonth;

        public ArchivingChangeEventArgs(FormServerConfig.LogArchiveBasis logArchiveBasis,
            int maxLogSize, DateTime logTime, int logDayOfWeek, int logDayOfMonth)
        {
            this.logArchiveBasis = logArchiveBasis;
            this.maxLogSize = maxLogSize;
            this.logTime = logTime;
            this.logDayOfWeek = logDayOfWeek;
            this.logDayOfMonth = logDayOfMonth;
        }
    }

    /// <summary>
    /// Carries the e-mail notification settings. The table has column 0 "Active" (bool) and
    /// column 1 "Address" (string).
    /// </summary>
    public class EmailConfigEventArgs : EventArgs
    {
        public DataTable emailDataTable;
        public bool enableEmail;
        public string smtpServer;
        public string returnAddress;

        public EmailConfigEventArgs(DataTable emailDataTable, bool enableEmail,
            string smtpServer, string returnAddress)
        {
            this.emailDataTable = emailDataTable;
            this.enableEmail = enableEmail;
            this.smtpServer = smtpServer;
            this.returnAddress = returnAddress;
        }
    }

    /// <summary>
    /// Carries the address of the server to connect to.
    /// </summary>
    public class ManageServerAddressEventArgs : EventArgs
    {
        public string serverAddress;

        public ManageServerAddressEventArgs(string serverAddress)
        {
            this.serverAddress = serverAddress;
        }
    }
}
