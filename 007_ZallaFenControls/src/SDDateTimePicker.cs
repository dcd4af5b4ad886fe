/*
 * Wraps a DevExpress date editor and adds a data-field tag, a modified flag and the option to
 * follow the parent's font. The constructor first creates the component container and then sets up
 * the editor: a single combo dropdown button, DateTime.MinValue as the empty date shown as blank
 * text, and a German-culture mask that also serves as the display format. Every change of the edit
 * value sets Modified, and only callers clear it through the setter. While UseParentFont is true,
 * the font is copied from the parent at layout time and again whenever the parent's font changes.
 */
using DevExpress.XtraEditors.Controls;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.XtraEditors;
using System.Drawing;

namespace ZallaFen.Controls
{
    public class SDDateTimePicker : DateEdit
    {
        private string msDataField = "";
        private bool mbModified;
        bool mbUseParentFont = true;
        private System.ComponentModel.Container components;

        #region Properties
        [Description("Reference to a field i.g. in a database-table")]
        public string DataField
        {
            get { return msDataField; }
            set { msDataField = value; }
        }

        [Description("get/set Use Fornt From Parent - default true")]
        public bool UseParentFont
        {
            get { return mbUseParentFont; }
            set { mbUseParentFont = value; }
        }

        /// <summary>
        /// Setting this also sets Enabled to the opposite value, so a read-only picker is disabled
        /// and clearing ReadOnly enables it again.
        /// </summary>
        public bool ReadOnly
        {
            get { return Properties.ReadOnly; }
            set
            {
                Properties.ReadOnly = value;
                Enabled = !value;
            }
        }

        public bool Modified { get { return mbModified; } set { mbModified = value; } }

        public override string Text
        {
            get
            {
                var result = base.Text;

                // If the base text is empty but a real date is set, the date's ToString() is
                // returned; a value equal to NullDate (MinValue) counts as empty and gives the
                // empty base text.
                if (string.IsNullOrEmpty(result) && EditValue != null && !EditValue.Equals(Properties.NullDate))
                {
                    result = EditValue.ToString();
                }

                return result;
            }
        }
        #endregion

        #region Constructor
        public SDDateTimePicker()
        {
            InitializeComponent();
            InitControl();
        }
        #endregion

        private void InitControl()
        {
            // Clearing first leaves the new combo button as the only button.
            Properties.Buttons.Clear();
            var editorButton = new EditorButton();
            editorButton.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Combo;
            editorButton.Visible = true;
            Properties.Buttons.Add(editorButton);

            Properties.NullDate = DateTime.MinValue;
            Properties.NullText = string.Empty;

            // The control shows its dates by German rules; the thread's culture stays as it is.
            Properties.Mask.Culture = new System.Globalization.CultureInfo("de-DE");
            Properties.Mask.UseMaskAsDisplayFormat = true;

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        protected override void OnEditValueChanged()
        {
            // The flag is set before the base call, so anything that call triggers already sees
            // Modified as true.
            this.mbModified = true;
            base.OnEditValueChanged();
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            if (this.Parent != null && this.mbUseParentFont)
            {
                // A new Font is built from the parent's family, size and style rather than sharing
                // the parent's Font object.
                this.Font = new Font(this.Parent.Font.FontFamily, this.Parent.Font.Size, this.Parent.Font.Style);
            }
        }

        protected override void OnParentFontChanged(EventArgs e)
        {
            base.OnParentFontChanged(e);
            if (this.mbUseParentFont)
            {
                this.Font = new Font(this.Parent.Font.FontFamily, this.Parent.Font.Size, this.Parent.Font.Style);
            }
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
