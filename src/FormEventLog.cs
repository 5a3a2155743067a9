using System;

namespace SysMonClientDialogs
{
    /// <summary>
    /// The monitoring log window: shows the server's monitoring log and asks for manual archiving.
    /// </summary>
    public class FormEventLog : FormLogTable
    {
        #region Delegates
        /// <summary>
        /// Handler for a manual archive request of the monitoring log.
        /// </summary>
        public delegate void EventsLogArchiveRequestHandler(object sender, EventArgs args);
        #endregion

        #region Events
        /// <summary>
        /// Raised when the person clicks Archive.
        /// </summary>
        public event EventsLogArchiveRequestHandler OnEventsLogManualArchiveRequest;
        #endregion

        #region Constructors
        public FormEventLog()
        {
            this.Name = "FormEventLog";
            this.Text = "SmartSystems Monitoring Log";
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Shows the rows of the monitoring log XML. Null, empty or malformed XML gives an empty table.
        /// </summary>
        /// <param name="xml">the monitoring log as sent by the server</param>
        public void populateEventLogTableFromXml(string xml)
        {
            showLogXml(xml);
        }
        #endregion

        #region Protected methods
        protected override void requestArchive()
        {
            // only raise the request when someone listens
            if (OnEventsLogManualArchiveRequest != null)
            {
                OnEventsLogManualArchiveRequest(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
