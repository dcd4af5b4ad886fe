using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace ZallaFen
{
    /// <summary>
    /// A parameter string of key=value pairs, "Key1=Value1|Key2=Value2". The delimiter may be changed
    /// after construction (ParamDelimiter); the string is read with the delimiter in force.
    /// Keys are matched without regard to case; an unknown key reads as "".
    /// </summary>
    public class ParamString
    {
        private readonly List<string> mKeys = new List<string>();
        private readonly List<string> mValues = new List<string>();
        private string msSource;
        private string msDelimiter = "|";

        public ParamString(string paramString)
        {
            msSource = paramString ?? "";
        }

        public string ParamDelimiter
        {
            get { return msDelimiter; }
            set { msDelimiter = string.IsNullOrEmpty(value) ? "|" : value; }
        }

        private void Parse()
        {
            if (msSource == null) return;
            string source = msSource;
            msSource = null;
            foreach (string part in source.Split(new[] { msDelimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                int pos = part.IndexOf('=');
                if (pos < 0) Set(part.Trim(), "");
                else Set(part.Substring(0, pos).Trim(), part.Substring(pos + 1));
            }
        }

        private void Set(string key, string value)
        {
            int i = IndexOf(key);
            if (i < 0) { mKeys.Add(key); mValues.Add(value); }
            else mValues[i] = value;
        }

        private int IndexOf(string key)
        {
            return mKeys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The keys in the order they were first set.</summary>
        public List<string> Fieldnames
        {
            get { Parse(); return new List<string>(mKeys); }
        }

        public object GetValue(string key)
        {
            Parse();
            int i = IndexOf(key);
            return i < 0 ? "" : mValues[i];
        }

        public void SetValue(string key, object value)
        {
            Parse();
            Set(key, DataHandler.CString(value));
        }

        /// <summary>The pairs joined with the delimiter.</summary>
        public string String
        {
            get
            {
                Parse();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < mKeys.Count; i++)
                {
                    if (i > 0) sb.Append(msDelimiter);
                    sb.Append(mKeys[i]).Append('=').Append(mValues[i]);
                }
                return sb.ToString();
            }
        }

        public override string ToString()
        {
            return String;
        }

        /// <summary>The columns of the reader's current row as pairs.</summary>
        public static ParamString FromDataReader(IDataReader reader)
        {
            ParamString ps = new ParamString("");
            for (int i = 0; i < reader.FieldCount; i++)
                ps.SetValue(reader.GetName(i), reader.IsDBNull(i) ? "" : reader.GetValue(i));
            return ps;
        }
    }
}
