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
        }

        public static Icon GetSystemIcon(SystemIconType iconType)
        {
            return SystemIcons.Application;
        }

        /// <summary>The image saved in the format into a memory stream positioned at its start.</summary>
        public static Stream ImageToStream(Image image, ImageFormat format)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, format);
            stream.Position = 0;
            return stream;
        }
    }
}
