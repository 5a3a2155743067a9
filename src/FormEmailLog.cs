using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SysMonClientDialogs
{
    /// <summary>
    /// The notification log window: shows the server's notification (email) log and asks for manual archiving.
    /// </summary>
    public class FormEmailLog : System.Windows.Forms.Form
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

        #region Designer members
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridViewEmailLog;
        private System.Windows.Forms.Button buttonArchive;
        private System.Windows.Forms.Button buttonClose;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the notification log window with an empty table.
        /// </summary>
        public FormEmailLog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            LogTableGrid.prepareGrid(dataGridViewEmailLog);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewEmailLog = new System.Windows.Forms.DataGridView();
            this.buttonArchive = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEmailLog)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewEmailLog
            // 
            this.dataGridViewEmailLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewEmailLog.Location = new System.Drawing.Point(12, 12);
            this.dataGridViewEmailLog.Name = "dataGridViewEmailLog";
            this.dataGridViewEmailLog.Size = new System.Drawing.Size(560, 308);
            this.dataGridViewEmailLog.TabIndex = 0;
            // 
            // buttonArchive
            // 
            this.buttonArchive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonArchive.Location = new System.Drawing.Point(416, 328);
            this.buttonArchive.Name = "buttonArchive";
            this.buttonArchive.Size = new System.Drawing.Size(75, 23);
            this.buttonArchive.TabIndex = 1;
            this.buttonArchive.Text = "Archive";
            this.buttonArchive.UseVisualStyleBackColor = true;
            this.buttonArchive.Click += new System.EventHandler(this.buttonArchive_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(497, 328);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // FormEmailLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonArchive);
            this.Controls.Add(this.dataGridViewEmailLog);
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "FormEmailLog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SmartSystems Notification Log";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEmailLog)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #region Public methods
        /// <summary>
        /// Shows the rows of the notification log XML. Null, empty or malformed XML gives an empty table.
        /// </summary>
        /// <param name="xml">the notification log as sent by the server</param>
        public void populateEmailLogTableFromXml(string xml)
        {
            LogTableGrid.showXml(dataGridViewEmailLog, xml);
        }
        #endregion

        #region Event handlers
        private void buttonArchive_Click(object sender, System.EventArgs e)
        {
            // only raise the request when someone listens
            if (OnEmailManualArchiveRequest != null)
            {
                OnEmailManualArchiveRequest(this, EventArgs.Empty);
            }
        }

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
