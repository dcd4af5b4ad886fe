using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZallaFen
{
    /// <summary>
    /// Settings of an ini file, one "Key=Value" a line; [Section] lines and lines starting with ; or #
    /// are kept but not read as keys. Keys are matched without regard to case. SetValue writes the
    /// file back at once.
    /// </summary>
    public class IniFileHandler
    {
        public enum enuExHandling
        {
            Ignore,
            Log,
            Throw,
        }

        private readonly List<string> mLines = new List<string>();
        private string msPath;

        public string Path
        {
            get { return msPath; }
        }

        /// <summary>Reads the file; a file that can't be read leaves no keys and is handled as onEx says.</summary>
        public bool Read(string path, enuExHandling onEx)
        {
            msPath = path;
            mLines.Clear();
            try
            {
                mLines.AddRange(File.ReadAllLines(path, Encoding.Default));
                return true;
            }
            catch (Exception ex)
            {
                if (onEx == enuExHandling.Throw) throw;
                if (onEx == enuExHandling.Log)
                    ExHandlerFunctions.HandleException(ex, "IniFileHandler", ExHandler.enuExHandling.LogException);
                return false;
            }
        }

        private int IndexOf(string key)
        {
            for (int i = 0; i < mLines.Count; i++)
            {
                string line = mLines[i];
                int pos = line.IndexOf('=');
                if (pos > 0 && !line.StartsWith(";") && !line.StartsWith("#")
                    && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>The value of the key, or the default where the file has none.</summary>
        public object GetValue(string key, object defaultValue)
        {
            int i = IndexOf(key);
            if (i < 0) return defaultValue;
            return mLines[i].Substring(mLines[i].IndexOf('=') + 1).Trim();
        }

        public void SetValue(string key, string value)
        {
            int i = IndexOf(key);
            if (i < 0) mLines.Add(key + "=" + value);
            else mLines[i] = mLines[i].Substring(0, mLines[i].IndexOf('=') + 1) + value;
            if (!string.IsNullOrEmpty(msPath)) File.WriteAllLines(msPath, mLines.ToArray(), Encoding.Default);
        }
    }
}
