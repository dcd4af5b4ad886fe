using System;
using System.Globalization;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Helpers to put values safely into SQL statements
    /// </summary>
    internal static class SqlValue
    {
        /// <summary>
        /// Escape a value that is placed inside a quoted SQL string literal
        /// </summary>
        public static string Text(string value, ZallaFen.DataHandler.SupportedDatabases databaseType)
        {
            // A null value stays null so the caller decides how to write it; concatenated into a
            // quoted literal it becomes an empty string.
            if (value == null)
            {
                return null;
            }
            if ((databaseType == ZallaFen.DataHandler.SupportedDatabases.MySql) ||
                (databaseType == ZallaFen.DataHandler.SupportedDatabases.MariaDB))
            {
                // MySQL and MariaDB treat backslash as an escape character inside string literals,
                // so it is doubled before quotes are doubled.
                value = value.Replace("\\", "\\\\");
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Return an integer value for use in SQL; anything else yields NULL
        /// </summary>
        public static string Number(string value)
        {
            long lValue;
            // Only whole numbers in invariant format pass; "12.5", "" or a value outside the long
            // range all give NULL.
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
            {
                return lValue.ToString(CultureInfo.InvariantCulture);
            }
            return "NULL";
        }
    }
}
