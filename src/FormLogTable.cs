/*
 * Serves as the base window for log viewers: a resizable, read-only grid that shows whole rows,
 * with Archive and Close buttons anchored to the bottom right so the grid grows with the window. A
 * derived class passes log XML to showLogXml to replace the whole table. It overrides
 * requestArchive to act on the Archive button. Escape closes the window through the Close button.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SysMonClientDialogs
{
    /// <summary>
    /// The window the monitoring and notification logs share: a read-only table of the server's
    /// log entries, an Archive button and a Close button.
    /// </summary>
    public class FormLogTable : System.Windows.Forms.Form
    {
        #region Designer members
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridViewLog;
        private System.Windows.Forms.Button buttonArchive;
        private System.Windows.Forms.Button buttonClose;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the log window with an empty table.
        /// </summary>
        public FormLogTable()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Gives the grid a source before any log arrives, so it starts with no columns rather
            // than unbound.
            dataGridViewLog.DataSource = new DataTable();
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
            this.dataGridViewLog = new System.Windows.Forms.DataGridView();
            this.buttonArchive = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLog)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewLog
            // 
            this.dataGridViewLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewLog.AllowUserToAddRows = false;
            this.dataGridViewLog.AllowUserToDeleteRows = false;
            this.dataGridViewLog.AllowUserToResizeRows = false;
            this.dataGridViewLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewLog.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewLog.Location = new System.Drawing.Point(12, 12);
            this.dataGridViewLog.Name = "dataGridViewLog";
            this.dataGridViewLog.ReadOnly = true;
            this.dataGridViewLog.RowHeadersVisible = false;
            this.dataGridViewLog.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewLog.Size = new System.Drawing.Size(560, 308);
            this.dataGridViewLog.TabIndex = 0;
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
            // FormLogTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonArchive);
            this.Controls.Add(this.dataGridViewLog);
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "FormLogTable";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLog)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #region Protected methods
        /// <summary>
        /// Shows the first table of the log XML. Null, empty or malformed XML gives an empty
        /// table.
        /// </summary>
        protected void showLogXml(string xml)
        {
            DataTable table;
            try
            {
                // Any failure while reading the XML, whatever its kind, falls back to an empty
                // table instead of leaving the previous log on screen.
                table = DataTableXml.readFirstTable(xml);
            }
            catch (System.Exception)
            {
                table = new DataTable();
            }
            // Assigning a new table drops the old columns; the grid builds new ones from this
            // table and Fill mode spreads them across the width.
            dataGridViewLog.DataSource = table;
        }

        /// <summary>
        /// Raises the window's archive request.
        /// </summary>
        protected virtual void requestArchive()
        {
        }
        #endregion

        #region Event handlers
        private void buttonArchive_Click(object sender, System.EventArgs e)
        {
            // The base requestArchive does nothing, so Archive has an effect only in a class that
            // overrides it.
            requestArchive();
        }

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
