using System.ComponentModel;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// The multi-line text field of the forms: the input box's memo (SDMultiLineTextBox4Input:
    /// DataField, MaxLength, automatic scroll bars) with a type code for ScreenHandler.CheckInput.
    /// </summary>
    public class SDMultiLineTextBox : ZallaFen.SDMultiLineTextBox4Input
    {
        private int miTypeCode = 0;

        public SDMultiLineTextBox()
        {
        }

        public SDMultiLineTextBox(IContainer container)
            : base(container)
        {
        }

        [Description("get/set TypeCode")]
        public int TypeCode
        {
            get { return miTypeCode; }
            set { miTypeCode = value; }
        }
    }
}
