using System;
using System.Linq;
using System.Windows.Forms;

namespace ZallaFen
{
    /// <summary>
    /// This portion of the form is device-specific and contains UI and
    /// layout specific items.  It can be created using the visual designer:
    /// WaitForm.Designer.cs
    /// </summary>
    public partial class WaitForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.LabelControl lblStatusText;
        private DevExpress.XtraEditors.MarqueeProgressBarControl progressBar1;
        private System.Windows.Forms.Timer UpdateTimer;

        /// <summary>
        /// Include additional constructors and methods below
        /// 
        /// == CONSTRUCTORS == 
        /// Action from string variable in and return nothing
        /// call with:
        ///   new WaitForm(
        ///         file => LoadSqlFromFile(file, true), strSql, "Daten verarbeiten", "Summertime" //skinname in dieser Formular ist LookAndFeelsettings
        ///     ).ShowDialog();
        ///     
        /// Action with return nothing
        /// call with:
        ///      new WaitForm(
        ///         () => LoadSqlFromFile(file, true),                       
        ///         "Daten verarbeiten",
        ///         "Summertime"
        ///     ).ShowDialog();
        ///      
        /// </summary>
        public WaitForm(Action<string> codeToRun, string sSqlQuery, string sStatustext, string lookAndFeel)
        {
            InitializeComponent();
            if (codeToRun == null)
            {
                throw new ArgumentNullException();
            }
            mStringAction = codeToRun;
            msSql = sSqlQuery;
            mStatusText = sStatustext;
            ms_LookAndFeel = lookAndFeel;
        }
        public WaitForm(Action codeToRun, string sStatustext, string lookAndFeel)
        {
            InitializeComponent();
            if (codeToRun == null)
            {
                throw new ArgumentNullException();
            }
            mDefaultAction = codeToRun;
            mStatusText = sStatustext;
            ms_LookAndFeel = lookAndFeel;
        }

        /// <summary>
        /// Background Thread starten
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (mStringAction != null)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() => mStringAction(msSql))
                .ContinueWith(t => { if (t.Exception != null) DialogResult = DialogResult.Abort; Close(); }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }

            if (mDefaultAction != null)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() => mDefaultAction())
                .ContinueWith(t => { if (t.Exception != null) DialogResult = DialogResult.Abort; Close(); }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblStatusText = new DevExpress.XtraEditors.LabelControl();
            this.progressBar1 = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.UpdateTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.progressBar1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblStatusText
            // 
            this.lblStatusText.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatusText.Appearance.Options.UseFont = true;
            this.lblStatusText.Location = new System.Drawing.Point(12, 7);
            this.lblStatusText.Name = "lblStatusText";
            this.lblStatusText.Size = new System.Drawing.Size(0, 19);
            this.lblStatusText.TabIndex = 37;
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.EditValue = 0;
            this.progressBar1.Location = new System.Drawing.Point(0, 32);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(267, 24);
            this.progressBar1.TabIndex = 38;
            // 
            // UpdateTimer
            // 
            this.UpdateTimer.Interval = TIMER_INTERVAL;
            this.UpdateTimer.Tick += new System.EventHandler(this.UpdateTimer_Tick);
            // 
            // WaitForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(267, 56);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblStatusText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.LookAndFeel.SkinName = "Money Twins";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "bitte warten ...";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmWait_Load);
            this.Shown += new System.EventHandler(this.frmWait_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.progressBar1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


}
