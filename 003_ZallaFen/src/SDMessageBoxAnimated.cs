using System.Drawing;

namespace ZallaFen
{
    //--------------- P R I V A T E   c l a s s   SDMessageBoxAnimated----------------
    /// <summary>
    /// Helper class to store new size and animation style of the message box
    /// </summary>
    internal class SDMessageBoxAnimated
    {
        //-- Variables ------
        public System.Drawing.Size FormSize;
        /// <summary>
        /// Both values are stored as given; the constructor checks neither the size nor the style.
        /// </summary>
        public SDMessageBoxExtended.AnimateStyle Style;

        //-- Constructor ------
        public SDMessageBoxAnimated(Size formSize, SDMessageBoxExtended.AnimateStyle style)
        {
            FormSize = formSize;
            Style = style;
        }
    }
    
}
