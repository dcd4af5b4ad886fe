/*
 * Colours keyword occurrences in a RichTextBox by selecting each match and setting the selection
 * colour, and supplies a fixed keyword-to-colour map to feed into ColorKeywords. ColorKeywords
 * changes the box's selection as it works and leaves it on the last match it coloured.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;   //DLL LoadLibrary
using System.Windows.Forms;

namespace ZallaFen
{
    public class RichTextHelper
    {
        /// <summary>
        /// Win32 LoadLibrary returns a module handle, or a zero handle on failure instead of
        /// throwing.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern System.IntPtr LoadLibrary(string lpFileName);

        public static void LoadRichedLibrary()
        {
            try
            {
                // The returned handle is discarded and any exception from the call is swallowed,
                // so this method never reports whether the library loaded.
                LoadLibrary("riched20");
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Keywords are applied in dictionary order, so a later keyword recolours any overlap.
        /// RichTextBoxFinds.None matches case-insensitively and inside words, so "int" also colours
        /// the "int" in "Print".
        /// </summary>
        public static void ColorKeywords(RichTextBox richTextBox1, Dictionary<string, Color> keywords)
        {
            foreach (KeyValuePair<string, Color> pair in keywords)
            {
                // Each match is found in turn, searching on after the previous one, so every
                // occurrence of a keyword is coloured.
                int index = richTextBox1.Find(pair.Key, 0, RichTextBoxFinds.None);
                while (index >= 0)
                {
                    richTextBox1.SelectionStart = index;
                    richTextBox1.SelectionLength = pair.Key.Length;
                    richTextBox1.SelectionColor = pair.Value;
                    // The search stops once a match ends at the end of the text, so Find is never
                    // called with a start at or past TextLength.
                    int next = index + pair.Key.Length;
                    if (next >= richTextBox1.TextLength)
                        break;
                    index = richTextBox1.Find(pair.Key, next, RichTextBoxFinds.None);
                }
            }
        }

        /// <summary>
        /// A new dictionary is built on each call. The "//" entry colours only the two slash
        /// characters, not the rest of the line.
        /// </summary>
        public static Dictionary<string, Color> LanguageCDictionary()
        {
            Color key = Color.FromArgb(27, 74, 239);
            Color color2 = Color.FromArgb(0x6d, 0xde, 0xff);
            Color color3 = Color.FromArgb(120, 181, 127);

            Dictionary<string, Color> dictionary = new Dictionary<string, Color>
            {
                { "public", key },
                { "static", key },
                { "void", key },
                { "new", key },
                { "string", key },
                { "using", key },
                { "foreach", key },
                { "int", key },
                { "if", key },
                { "else", key },
                { "get", key },
                { "set", key },
                { "return", key },
                { "value", key },
                { "private", key },
                { "null", key },
                { "//", color3 },
                { "Color", color2 },
                { "Dictionary", color2 }
            };
            return dictionary;
        }
    }
}
