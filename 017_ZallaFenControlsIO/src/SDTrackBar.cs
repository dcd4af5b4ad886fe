/*
 * Pairs a track bar that fills the control with a 40-pixel label docked right that shows the bar's
 * current value. Each ValueChanged rewrites the label and sets the modified flag, which stays set
 * until a caller writes IsModified back to false.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// A track bar bound to a database field with a label that shows its position; IsModified is
    /// set by every move.
    /// </summary>
    public class SDTrackBar : XtraUserControl
    {
        private string msDataField = "";
        private bool mbModified;
        private TrackBarControl trackBar;
        private LabelControl label;

        public SDTrackBar()
        {
            InitializeComponent();
        }

        [Description("get/set Referenziertes Datenbankfeld")]
        public string DataField
        {
            get { return msDataField; }
            set { msDataField = value; }
        }

        public bool IsModified
        {
            get { return mbModified; }
            set { mbModified = value; }
        }

        public TrackBarControl TrackBar
        {
            get { return trackBar; }
        }

        public LabelControl Label
        {
            get { return label; }
        }

        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            label.Text = trackBar.Value.ToString(CultureInfo.CurrentCulture);
            mbModified = true;
        }

        /// <summary>
        /// The label is added after the fill-docked bar; WinForms docks later-added controls first,
        /// so the label claims its right strip before the bar fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.trackBar = new TrackBarControl();
            this.label = new LabelControl();
            this.SuspendLayout();
            this.label.Dock = DockStyle.Right;
            this.label.AutoSize = false;
            this.label.Width = 40;
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label.Text = "0";
            this.trackBar.Dock = DockStyle.Fill;
            this.trackBar.ValueChanged += new EventHandler(this.trackBar_ValueChanged);
            this.Controls.Add(this.trackBar);
            this.Controls.Add(this.label);
            this.Name = "SDTrackBar";
            this.Size = new System.Drawing.Size(200, 45);
            this.ResumeLayout(false);
        }
    }
}
