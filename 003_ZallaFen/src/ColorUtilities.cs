/*
 * Converts colors to and from strings and packed integers. ColorFromString chooses a parse by the
 * text's shape: a comma list, optionally written as RGB(...), then a leading "#", else a color
 * name. ColorToRGB and ColorToHex write the first two shapes back.
 */
using System;
using System.Drawing;

namespace ZallaFen
{
    public class ColorUtilities
    {
        public static Color ColorFromString(string sValue)
        {
            Color rc = Color.Empty;
            try
            {
                if (sValue.Contains(","))
                {
                    if (sValue.StartsWith("RGB"))
                        sValue = sValue.Substring(4).Replace("(", "").Replace(")", "");

                    string[] aVals = sValue.Split(new char[] { ',' });
                    // Any other count, including a four-value list with alpha, leaves Color.Empty.
                    if (aVals.Length == 3)
                        rc = Color.FromArgb(DataHandler.CInt(aVals[0]), DataHandler.CInt(aVals[1]), DataHandler.CInt(aVals[2]));
                }
                else if (sValue.StartsWith("#"))
                {
                    rc = ColorTranslator.FromHtml(sValue);
                }
                else
                {
                    rc = Color.FromName(sValue);
                }
            }
            catch (Exception)
            { }
            // Null input or an out-of-range component throws inside the try and yields
            // Color.Empty.
            return rc;
        }

        public static string ColorToName(Color c)
        {
            return c.Name;
        }

        public static string ColorToHex(Color c)
        {
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2"); ;
        }

        public static string ColorToRGB(Color c)
        {
            return "RGB(" + c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString() + ")";
        }

        public static Color RemoveTransparency(Color col)
        {
            return Color.FromArgb(255, col.R, col.G, col.B);
        }

        public static Color IntToColor(int rgb)
        {
            // 0x0A141E gives R 10, G 20, B 30. Bits above 24 are dropped, and alpha is 255.
            return Color.FromArgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }

        public static Color ColorFromInt(int rgb)
        {
            return IntToColor(rgb);
        }
    }
}
