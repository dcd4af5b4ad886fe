using System;
using System.IO;
using System.Text;

namespace ZallaFen
{
    /// <summary>Reads and writes text files line by line in a chosen code page (ANSI windows-1252 by default).</summary>
    public class AnsiFileHandler
    {
        public enum enuCodepages
        {
            windows_1252 = 1252,
            utf8 = 65001,
        }

        internal static Encoding GetEncoding(enuCodepages codepage)
        {
            return codepage == enuCodepages.utf8 ? new UTF8Encoding(false) : Encoding.GetEncoding((int)codepage);
        }

        /// <summary>Reads a text file line by line; the code page may be set before the first line is read.</summary>
        public class Reader : IDisposable
        {
            private readonly FileStream mStream;
            private StreamReader mReader;
            private enuCodepages mCodepage = enuCodepages.windows_1252;

            public Reader(string path)
            {
                mStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }

            public enuCodepages Codepage
            {
                get { return mCodepage; }
                set { mCodepage = value; mReader = null; }
            }

            public long FileLength
            {
                get { return mStream.Length; }
            }

            /// <summary>The next line, or null at the end of the file.</summary>
            public string ReadLine()
            {
                if (mReader == null) mReader = new StreamReader(mStream, GetEncoding(mCodepage), false);
                return mReader.ReadLine();
            }

            public void Dispose()
            {
                if (mReader != null) mReader.Dispose();
                mStream.Dispose();
            }
        }

        /// <summary>Writes a text file; lines end with CR LF as the file formats want.</summary>
        public class Writer : IDisposable
        {
            private readonly FileStream mStream;
            private StreamWriter mWriter;
            private enuCodepages mCodepage = enuCodepages.windows_1252;

            public Writer(string path) : this(path, FileMode.Create)
            {
            }

            public Writer(string path, FileMode mode)
            {
                mStream = new FileStream(path, mode, FileAccess.Write, FileShare.Read);
            }

            public enuCodepages Codepage
            {
                get { return mCodepage; }
                set { if (mWriter != null) mWriter.Flush(); mCodepage = value; mWriter = null; }
            }

            private StreamWriter Stream
            {
                get
                {
                    if (mWriter == null) mWriter = new StreamWriter(mStream, GetEncoding(mCodepage)) { NewLine = "\r\n" };
                    return mWriter;
                }
            }

            public void WriteLine(string line)
            {
                Stream.WriteLine(line);
            }

            public void WriteText(string text)
            {
                Stream.Write(text);
            }

            public void Dispose()
            {
                if (mWriter != null) mWriter.Dispose();
                else mStream.Dispose();
            }
        }
    }
}
