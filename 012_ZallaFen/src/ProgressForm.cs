using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ZallaFen
{
    /// <summary>
    /// A small window with a status line and a progress bar for a loop of known length: Show it,
    /// call StepAndStatus once per step, then CloseAndDispose. It paints itself on each step, so
    /// the loop need not return to the message loop.
    /// </summary>
    public class ProgressForm : XtraForm
    {
        private LabelControl lblStatus;
        private ProgressBar progressBar;

        public ProgressForm(string caption, string status, int maximum)
            : this(caption, status, maximum, GlobalSettings.WinFormsDefaultFontSize)
        {
        }

        public ProgressForm(string caption, string status, int maximum, float fontSize)
        {
            InitializeComponent();
            Text = caption;
            lblStatus.Font = new Font(GlobalSettings.WinFormsDefaultFontName, fontSize);
            lblStatus.Text = status;
            progressBar.Maximum = maximum > 0 ? maximum : 1;
        }

        /// <summary>Moves the bar one step on and shows the status text.</summary>
        public void StepAndStatus(string status)
        {
            if (progressBar.Value < progressBar.Maximum)
            {
                progressBar.Value++;
            }
            lblStatus.Text = status;
            Refresh();
            Application.DoEvents();
        }

        public void CloseAndDispose()
        {
            Close();
            Dispose();
        }

        private void InitializeComponent()
        {
            this.lblStatus = new LabelControl();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            this.lblStatus.AutoSize = false;
            this.lblStatus.Location = new Point(12, 10);
            this.lblStatus.Size = new Size(336, 22);
            this.progressBar.Location = new Point(12, 38);
            this.progressBar.Size = new Size(336, 20);
            this.progressBar.Minimum = 0;
            this.ClientSize = new Size(360, 70);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressBar);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
