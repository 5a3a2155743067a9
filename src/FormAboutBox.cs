/*
 * Shows a fixed-size dialog with a title, the server version and the version of the assembly that
 * holds this form, plus a button that starts a separate program. The constructor fills both
 * version labels at once and shows the server version as unknown. A caller later passes the real
 * server version through specifyServerVersion and the program path through
 * specifyBrowseVersionsPath. These two calls can come in any order, before or after the dialog is
 * shown. OK is both the accept and the cancel button, so Enter and Escape both close the dialog.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SysMonClientDialogs
{
    /// <summary>
    /// About box showing the server and client versions, with a way to browse component versions.
    /// </summary>
    public class FormAboutBox : System.Windows.Forms.Form
    {
        #region Constants
        /// <summary>
        /// The label always reads this prefix followed by the value, never the value alone.
        /// </summary>
        private const string STR_SERVER_VERSION = "Server version: ";
        private const string STR_CLIENT_VERSION = "Client version: ";
        /// <summary>
        /// Shown in place of a server version that is null, empty or whitespace, and in place of a
        /// client assembly version that is null.
        /// </summary>
        private const string STR_UNKNOWN_VERSION = "Unknown";
        #endregion

        #region Private members
        // the program started by the Component Versions button
        private string browseVersionsPath;
        #endregion

        #region Designer members
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelProductName;
        private System.Windows.Forms.Label labelServerVersion;
        private System.Windows.Forms.Label labelClientVersion;
        private System.Windows.Forms.Button buttonComponentVersions;
        private System.Windows.Forms.Button buttonOK;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the about box; the server version shows as unknown until specified.
        /// </summary>
        public FormAboutBox()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Passing null goes through the same fallback a caller would hit, so the label reads
            // "Server version: Unknown" from the start.
            specifyServerVersion(null);
            // Replaces the designer's bare caption with the prefix and the dot-separated assembly
            // version.
            labelClientVersion.Text = STR_CLIENT_VERSION + getClientVersion();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are disposed only on an explicit Dispose call, not from the
            // finalizer; the base call runs in both cases.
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
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelServerVersion = new System.Windows.Forms.Label();
            this.labelClientVersion = new System.Windows.Forms.Label();
            this.buttonComponentVersions = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProductName
            // 
            this.labelProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.labelProductName.Location = new System.Drawing.Point(12, 12);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.Size = new System.Drawing.Size(316, 28);
            this.labelProductName.TabIndex = 0;
            this.labelProductName.Text = "SmartSystems Console";
            // 
            // labelServerVersion
            // 
            this.labelServerVersion.Location = new System.Drawing.Point(12, 50);
            this.labelServerVersion.Name = "labelServerVersion";
            this.labelServerVersion.Size = new System.Drawing.Size(316, 20);
            this.labelServerVersion.TabIndex = 1;
            this.labelServerVersion.Text = "Server version: Unknown";
            // 
            // labelClientVersion
            // 
            this.labelClientVersion.Location = new System.Drawing.Point(12, 74);
            this.labelClientVersion.Name = "labelClientVersion";
            this.labelClientVersion.Size = new System.Drawing.Size(316, 20);
            this.labelClientVersion.TabIndex = 2;
            this.labelClientVersion.Text = "Client version:";
            // 
            // buttonComponentVersions
            // 
            this.buttonComponentVersions.Location = new System.Drawing.Point(12, 110);
            this.buttonComponentVersions.Name = "buttonComponentVersions";
            this.buttonComponentVersions.Size = new System.Drawing.Size(140, 23);
            this.buttonComponentVersions.TabIndex = 3;
            this.buttonComponentVersions.Text = "Component Versions...";
            this.buttonComponentVersions.UseVisualStyleBackColor = true;
            this.buttonComponentVersions.Click += new System.EventHandler(this.buttonComponentVersions_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(253, 110);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // FormAboutBox
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOK;
            this.ClientSize = new System.Drawing.Size(340, 145);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonComponentVersions);
            this.Controls.Add(this.labelClientVersion);
            this.Controls.Add(this.labelServerVersion);
            this.Controls.Add(this.labelProductName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAboutBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About SmartSystems Console";
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #region Public methods
        /// <summary>
        /// Sets the server version shown; null or empty shows as unknown.
        /// </summary>
        /// <param name="version">the server version text</param>
        public void specifyServerVersion(string version)
        {
            // Trim is used only for the test, so whitespace-only text counts as empty, while a
            // padded version is shown with its spaces kept.
            if (version == null || version.Trim() == String.Empty)
            {
                version = STR_UNKNOWN_VERSION;
            }
            labelServerVersion.Text = STR_SERVER_VERSION + version;
        }

        /// <summary>
        /// Sets the program started by the Component Versions button.
        /// </summary>
        /// <param name="path">full path of the component versions program</param>
        public void specifyBrowseVersionsPath(string path)
        {
            // The path is only stored; nothing checks it until the button is clicked, and a dialog
            // whose path was never set tries to start null.
            browseVersionsPath = path;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads the version of the assembly that defines FormAboutBox, not of the entry program.
        /// </summary>
        private string getClientVersion()
        {
            // the version of this program's own assembly
            Version version = typeof(FormAboutBox).Assembly.GetName().Version;
            return (version == null ? STR_UNKNOWN_VERSION : version.ToString());
        }
        #endregion

        #region Event handlers
        private void buttonComponentVersions_Click(object sender, System.EventArgs e)
        {
            // Any exception from starting the program is caught and turned into a warning that
            // names the path, whatever the cause.
            try
            {
                // the process object is not needed once the program has started
                Process process = Process.Start(browseVersionsPath);
                // Process.Start can return null when no new process is started, so the handle is
                // released only when one came back.
                if (process != null)
                {
                    process.Dispose();
                }
            }
            catch (System.Exception)
            {
                // The warning is owned by this dialog so it stays in front of it; the message ends
                // with the path as stored.
                MessageBox.Show(this,
                    "The component versions program could not be started at:\n" + browseVersionsPath,
                    "SmartSystems Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Enter and Escape reach this same handler, because OK is both the accept and the
            // cancel button.
            this.Close();
        }
        #endregion
    }
}
