/*
 * Shows three fixed lines of text about where the notification-area icon is, what its right-click
 * menu offers and what a double-click does. A single OK button closes the window, and it also
 * answers Enter and Escape. Nothing is read or written beyond building the controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysMonClientDialogs
{
    /// <summary>
    /// First-run window telling the person where the SmartSystems Console icon is and how to use it.
    /// </summary>
    public class FormIconLocation : System.Windows.Forms.Form
    {
        #region Designer members
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelIconLocation;
        private System.Windows.Forms.Label labelIconMenu;
        private System.Windows.Forms.Label labelIconDoubleClick;
        private System.Windows.Forms.Button buttonOK;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the icon location window.
        /// </summary>
        public FormIconLocation()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are disposed only when called through Dispose, never from the
            // finalizer; the base call always runs.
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
            this.labelIconLocation = new System.Windows.Forms.Label();
            this.labelIconMenu = new System.Windows.Forms.Label();
            this.labelIconDoubleClick = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelIconLocation
            // 
            this.labelIconLocation.Location = new System.Drawing.Point(12, 12);
            this.labelIconLocation.Name = "labelIconLocation";
            this.labelIconLocation.Size = new System.Drawing.Size(416, 44);
            this.labelIconLocation.TabIndex = 0;
            this.labelIconLocation.Text = "The SmartSystems Console icon sits in the notification area of the taskbar, " +
                "near the clock.";
            // 
            // labelIconMenu
            // 
            this.labelIconMenu.Location = new System.Drawing.Point(12, 62);
            this.labelIconMenu.Name = "labelIconMenu";
            this.labelIconMenu.Size = new System.Drawing.Size(416, 44);
            this.labelIconMenu.TabIndex = 1;
            this.labelIconMenu.Text = "Right-click the icon to open its menu: Explore, Configure, Services, About " +
                "and Close Tray Icon.";
            // 
            // labelIconDoubleClick
            // 
            this.labelIconDoubleClick.Location = new System.Drawing.Point(12, 112);
            this.labelIconDoubleClick.Name = "labelIconDoubleClick";
            this.labelIconDoubleClick.Size = new System.Drawing.Size(416, 44);
            this.labelIconDoubleClick.TabIndex = 2;
            this.labelIconDoubleClick.Text = "Double-click the icon to open the SmartSystems Console.";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(353, 165);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // FormIconLocation
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOK;
            this.ClientSize = new System.Drawing.Size(440, 200);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelIconDoubleClick);
            this.Controls.Add(this.labelIconMenu);
            this.Controls.Add(this.labelIconLocation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormIconLocation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SmartSystems Console Icon";
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #region Event handlers
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Escape and Enter both end up here, because OK is the form's accept and cancel
            // button.
            this.Close();
        }
        #endregion
    }
}
