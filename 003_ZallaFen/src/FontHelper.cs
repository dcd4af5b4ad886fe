using System.Drawing;

namespace ZallaFen
{
    /// <summary>
    /// Every method returns a new Font owned by the caller. The GetFontFromFont overloads take only
    /// the style, and in the first overload also the size, from the prototype. The prototype's unit
    /// is not copied, so the new font is in points whatever unit the prototype used. WaitForm and
    /// XtraFormPainter use this to swap in the configured family name.
    /// </summary>
    public class FontHelper
    {
        /// <summary>
        /// GetFontByName is used to construct a basic font object by calling an Overloaded version of the method.
        /// </summary>
        /// <param name="fontName">
        /// The name of the font
        /// </param>
        /// <returns>
        /// Font object
        /// </returns>
        public static Font GetFontByName(string fontName)
        {
            // Return the new font
            return GetFontByName(fontName, GlobalSettings.WinFormsDefaultFontSize);
        }

        /// <summary>
        /// GetFontByName is used to construct a basic font by passing a name and size of the font.
        /// </summary>
        /// <param name="fontName">
        /// The name of the font
        /// </param>
        /// <param name="fontSize">
        /// The size of the font
        /// </param>
        /// <returns>
        /// Font object
        /// </returns>
        public static Font GetFontByName(string fontName, float fontSize)
        {
            // Return the new font
            return GetFontByName(fontName, fontSize, FontStyle.Regular);
        }

        /// <summary>
        /// Create a new font based on a font name, size and chosen style
        /// </summary>
        /// <param name="fontName">
        /// The name of the font
        /// </param>
        /// <param name="fontSize">
        /// The size of the font
        /// </param>
        /// <param name="fontStyle">
        /// Font FontStyle enumeration.Regular,Bold,Italic, etc
        /// </param>
        /// <returns></returns>
        public static Font GetFontByName(string fontName, float fontSize, FontStyle fontStyle)
        {
            // Return the new font
            Font objFont = new Font(fontName, fontSize, fontStyle);
            // All GetFontByName overloads end here; the shorter ones supply
            // GlobalSettings.WinFormsDefaultFontSize and FontStyle.Regular.
            return objFont;
        }

        /// <summary>
        /// Return a font from a font name and a prototype
        /// </summary>
        /// <param name="prototype">
        /// Control you wish to copy font from
        /// </param>
        /// <param name="fontName">
        /// The new name of the font
        /// </param>
        /// <returns>
        /// Font object
        /// </returns>
        public static Font GetFontFromFont(Font prototype, string fontName)
        {
            // Return the new font
            return new Font(fontName, prototype.Size, prototype.Style);
        }

        /// <summary>
        /// Return a font from a font name and a prototype using a different font size
        /// </summary>
        /// <param name="prototype">
        /// Control you wish to copy font from
        /// </param>
        /// <param name="fontName">
        /// Name of the font to use
        /// </param>
        /// <param name="fontSize">
        /// New font size
        /// </param>
        /// <returns>
        /// Font
        /// </returns>
        public static Font GetFontFromFont(Font prototype, string fontName, float fontSize)
        {
            // Return the new font
            return new Font(fontName, fontSize, prototype.Style);
        }

    }
}
