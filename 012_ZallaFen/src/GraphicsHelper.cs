/*
 * Maps SystemIconType values to the framework's SystemIcons and saves an Image into a MemoryStream
 * in a chosen format, so that the image can be read back from its first byte.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZallaFen
{
    /// <summary>Graphics helpers: the system icons and images as streams.</summary>
    public static class GraphicsHelper
    {
        public enum SystemIconType
        {
            Application,
            Asterisk,
            Error,
            Exclamation,
            Hand,
            Information,
            Question,
            Shield,
            Warning,
            WinLogo,
        }

        public static Icon GetSystemIcon(SystemIconType iconType)
        {
            switch (iconType)
            {
                case SystemIconType.Asterisk: return SystemIcons.Asterisk;
                case SystemIconType.Error: return SystemIcons.Error;
                case SystemIconType.Exclamation: return SystemIcons.Exclamation;
                case SystemIconType.Hand: return SystemIcons.Hand;
                case SystemIconType.Information: return SystemIcons.Information;
                case SystemIconType.Question: return SystemIcons.Question;
                case SystemIconType.Shield: return SystemIcons.Shield;
                case SystemIconType.Warning: return SystemIcons.Warning;
                case SystemIconType.WinLogo: return SystemIcons.WinLogo;
                // Application and any value outside the enum both give the application icon.
                default: return SystemIcons.Application;
            }
        }

        /// <summary>The image saved in the format into a memory stream positioned at its start.</summary>
        public static Stream ImageToStream(Image image, ImageFormat format)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, format);
            // Saving leaves the position at the end, so without this reset a reader of the stream
            // would get no bytes.
            stream.Position = 0;
            return stream;
        }
    }
}
