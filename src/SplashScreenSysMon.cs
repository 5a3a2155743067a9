using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysMonClientDialogs
{
    /// <summary>
    /// Splash screen shown while the SmartSystems Console tray icon starts.
    /// </summary>
    public class SplashScreenSysMon : System.Windows.Forms.Form
    {
        #region Constants
        // how long the splash screen stays when it closes by itself
        private const int CLOSE_BY_ITSELF_MILLISECONDS = 3000;
        #endregion

        #region Designer members
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelProductName;
        private System.Windows.Forms.Label labelLoading;
        private System.Windows.Forms.Timer timerCloseSplash;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the splash screen; it is not shown until ShowAsSplashScreen is called.
        /// </summary>
        public SplashScreenSysMon()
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
            this.components = new System.ComponentModel.Container();
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelLoading = new System.Windows.Forms.Label();
            this.timerCloseSplash = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelProductName
            // 
            this.labelProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold);
            this.labelProductName.Location = new System.Drawing.Point(12, 45);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.Size = new System.Drawing.Size(336, 40);
            this.labelProductName.TabIndex = 0;
            this.labelProductName.Text = "SmartSystems Console";
            this.labelProductName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelProductName.Click += new System.EventHandler(this.splashScreen_Click);
            // 
            // labelLoading
            // 
            this.labelLoading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.labelLoading.Location = new System.Drawing.Point(12, 100);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Size = new System.Drawing.Size(336, 28);
            this.labelLoading.TabIndex = 1;
            this.labelLoading.Text = "Loading...";
            this.labelLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelLoading.Click += new System.EventHandler(this.splashScreen_Click);
            // 
            // timerCloseSplash
            // 
            this.timerCloseSplash.Interval = CLOSE_BY_ITSELF_MILLISECONDS;
            this.timerCloseSplash.Tick += new System.EventHandler(this.timerCloseSplash_Tick);
            // 
            // SplashScreenSysMon
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(360, 180);
            this.Controls.Add(this.labelLoading);
            this.Controls.Add(this.labelProductName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreenSysMon";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SmartSystems Console";
            this.TopMost = true;
            this.Click += new System.EventHandler(this.splashScreen_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.splashScreen_Paint);
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #region Public methods
        /// <summary>
        /// Shows the splash screen without blocking the caller.
        /// </summary>
        /// <param name="closeByItself">true to close the splash screen after three seconds</param>
        public void ShowAsSplashScreen(bool closeByItself)
        {
            this.Show();
            this.BringToFront();
            this.Refresh();

            if (closeByItself)
            {
                timerCloseSplash.Start();
            }
        }
        #endregion

        #region Event handlers
        private void timerCloseSplash_Tick(object sender, System.EventArgs e)
        {
            // close only once
            timerCloseSplash.Stop();
            this.Close();
        }

        private void splashScreen_Click(object sender, System.EventArgs e)
        {
            timerCloseSplash.Stop();
            this.Close();
        }

        private void splashScreen_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // a thin frame, since the window has no border of its own
            Rectangle frame = new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
        }
        #endregion
    }
}
