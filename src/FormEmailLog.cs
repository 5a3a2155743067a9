using System;

namespace SysMonClientDialogs
{
    /// <summary>
    /// The notification log window: shows the server's notification log and asks for manual archiving.
    /// </summary>
    public class FormEmailLog : FormLogTable
    {
        #region Delegates
        /// <summary>
        /// Handler for a manual archive request of the notification log.
        /// </summary>
        public delegate void EmailArchiveRequestHandler(object sender, EventArgs args);
        #endregion

        #region Events
        /// <summary>
        /// Raised when the person clicks Archive.
        /// </summary>
        public event EmailArchiveRequestHandler OnEmailManualArchiveRequest;
        #endregion

        #region Constructors
        public FormEmailLog()
        {
            this.Name = "FormEmailLog";
            this.Text = "SmartSystems Notification Log";
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Shows the rows of the notification log XML. Null, empty or malformed XML gives an empty table.
        /// </summary>
        /// <param name="xml">the notification log as sent by the server</param>
        public void populateEmailLogTableFromXml(string xml)
        {
            showLogXml(xml);
        }
        #endregion

        #region Protected methods
        protected override void requestArchive()
        {
            // only raise the request when someone listens
            if (OnEmailManualArchiveRequest != null)
            {
                OnEmailManualArchiveRequest(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
