/*
 * Hosts a flow panel holding a caption label and a text box inside a tool strip, so both appear as
 * one menu item. The constructor hands the panel to the base host, then adds the label before the
 * text box so the caption reads first. Caption and ControlText read and write the two child
 * controls directly, and Enter in the box is consumed and raised as TextField_EnterPressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// A menu entry with a caption and a text field (e.g. "Suchbegriff:" in the result window's
    /// menu); Enter in the field raises TextField_EnterPressed.
    /// </summary>
    public class SDToolStripTextBox : ToolStripControlHost
    {
        private readonly Label lblCaption;
        private readonly TextBox txtField;

        public SDToolStripTextBox()
            : base(new FlowLayoutPanel())
        {
            // The cast holds because the base constructor received a FlowLayoutPanel, which
            // Control returns.
            FlowLayoutPanel panel = (FlowLayoutPanel)Control;
            panel.AutoSize = true;
            // Without wrapping, caption and field stay on one row however narrow the strip gets.
            panel.WrapContents = false;
            panel.BackColor = Color.Transparent;
            lblCaption = new Label();
            lblCaption.AutoSize = true;
            lblCaption.Anchor = AnchorStyles.Left;
            txtField = new TextBox();
            txtField.Width = 150;
            txtField.KeyDown += new KeyEventHandler(txtField_KeyDown);
            panel.Controls.Add(lblCaption);
            panel.Controls.Add(txtField);
        }

        public event EventHandler TextField_EnterPressed;

        public string Caption
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }

        /// <summary>The text typed into the field.</summary>
        public string ControlText
        {
            get { return txtField.Text; }
            set { txtField.Text = value; }
        }

        public void SetFont(Font font)
        {
            lblCaption.Font = font;
            txtField.Font = font;
        }

        private void txtField_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                // SuppressKeyPress keeps the Enter keystroke from reaching the text box at all.
                e.SuppressKeyPress = true;
                if (TextField_EnterPressed != null)
                {
                    TextField_EnterPressed(this, EventArgs.Empty);
                }
            }
        }
    }
}
