namespace ZallaFen.Controls
{
    /// <summary>
    /// A combo box entry: the text shown (Field) and the value returned for it (Value). It is the
    /// input box's item, so SDComboBox finds it by value or text like its own.
    /// </summary>
    public class SDComboBoxItem : ZallaFen.SDComboBoxItem4Input
    {
        public SDComboBoxItem()
        {
        }

        public SDComboBoxItem(string Field, object Value)
            : base(Field, Value)
        {
        }
    }
}
