using System.Drawing;

namespace ZallaFen
{
    /// <summary>
    /// Contains necessary settings for various applications to run with their own globalScheme
    /// </summary>
    public class GlobalSettings
    {
        
        public static string WinFormsDefaultFontName = "Tahoma";
        /// <summary>
        /// Read as points by the Font constructor.
        /// </summary>
        public static float WinFormsDefaultFontSize = 8.25F;
        public static int WinFormsAutoScalingMode = 0;

        /// <summary>
        /// Represents the default Font to use as base for controls like Panels, GroupBoxes etc.
        /// </summary>
        public static Font WinFormsDefaultFont
        {
            get
            {
                // Each read builds a new Font that the caller owns and should dispose; changes to
                // the fields above affect only later reads.
                return new Font(WinFormsDefaultFontName, WinFormsDefaultFontSize, FontStyle.Regular);
            }
        }
    }
}
