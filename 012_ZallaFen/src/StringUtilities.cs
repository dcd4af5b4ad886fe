using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace ZallaFen
{
    /// <summary>String helpers for fixed-width files, texts and mails.</summary>
    public static class StringUtilities
    {
        /// <summary>The text left-aligned in a field of the given length, filled with the character and cut to the length.</summary>
        public static string Fill(string text, int length, char fillChar)
        {
            string s = text ?? "";
            if (length <= 0) return "";
            return s.Length >= length ? s.Substring(0, length) : s.PadRight(length, fillChar);
        }

        /// <summary>The text right-aligned in a field of the given length, filled on the left with the fill string (numbers with leading zeros, a minus sign before them).</summary>
        public static string PadRight(string text, string fill, int length)
        {
            string s = text ?? "";
            if (s.Length >= length) return s.Substring(s.Length - length);
            char c = string.IsNullOrEmpty(fill) ? ' ' : fill[0];
            if (c == '0' && s.StartsWith("-")) return "-" + s.Substring(1).PadLeft(length - 1, c);
            return s.PadLeft(length, c);
        }

        /// <summary>The text cut to at most the given length.</summary>
        public static string Truncate(string text, int length)
        {
            if (text == null) return "";
            if (length <= 0) return "";
            return text.Length > length ? text.Substring(0, length) : text;
        }

        public static string RemoveNewLines(string text)
        {
            return (text ?? "").Replace("\r", "").Replace("\n", "");
        }

        public static int CountChars(string text, char c)
        {
            int n = 0;
            foreach (char x in text ?? "") if (x == c) n++;
            return n;
        }

        /// <summary>The text without HTML or XML tags.</summary>
        public static string StripTags(string text)
        {
            return Regex.Replace(text ?? "", "<[^>]*>", "");
        }

        public static string UppercaseFirst(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>The text in the encoding its XML declaration names (UTF-8 without one), led by that encoding's byte-order mark, in a stream positioned at its start.</summary>
        public static Stream ToStream(string text)
        {
            Match m = Regex.Match(text ?? "", "^<\\?xml[^>]*encoding=[\"']([^\"']+)[\"']");
            Encoding encoding = m.Success ? Encoding.GetEncoding(m.Groups[1].Value) : Encoding.UTF8;
            byte[] bom = encoding.GetPreamble();
            byte[] bytes = encoding.GetBytes(text ?? "");
            MemoryStream stream = new MemoryStream(bom.Length + bytes.Length);
            stream.Write(bom, 0, bom.Length);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
            return stream;
        }
    }
}
