/*
 * Converts loosely typed values such as database fields, strings and boxed numbers into .NET
 * values, display text and SQL literals, with the SQL dialect chosen by Dialect from a
 * SupportedDatabases value. The C* converters are the base: each maps null and DBNull to an empty
 * value and turns parse or cast failures into that empty value. CVal, CSqlVal, FormatValue and the
 * checks all build on them. Type codes go through StorageType before any switch, so only their low
 * byte decides the conversion. The check methods throw inside their own try block, hand the
 * exception to ExHandler with the caller's handling mode, and return false when the handler
 * returns.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using static ZallaFen.DataTypes;

namespace ZallaFen
{
    /// <summary>
    /// Converters between database values, the type codes of DataTypes.enuPeldaTix and SQL literals.
    /// A null or DBNull value converts to the type's empty value ("" , 0, false, DateTime.MinValue).
    /// </summary>
    public static partial class DataHandler
    {
        #region Converters

        private static bool IsEmpty(object value)
        {
            // Both null references and DBNull count as empty; an empty string does not, so each
            // caller handles "" itself.
            return value == null || value == DBNull.Value;
        }

        public static string CString(object value)
        {
            if (IsEmpty(value)) return "";
            // Formats with the current culture, so a double or DateTime reads as it would on
            // screen, not in invariant form.
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public static double CDouble(object value)
        {
            if (IsEmpty(value)) return 0;
            // Strings are parsed with NumberStyles.Any, which also accepts group separators,
            // currency symbols and parentheses. The current culture is tried before the invariant
            // one, so under de-DE "1,5" gives 1.5. A string that neither culture reads gives 0
            // rather than throwing.
            if (value is string)
            {
                double d;
                string s = ((string)value).Trim();
                if (s == "") return 0;
                if (double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out d)) return d;
                if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return d;
                return 0;
            }
            if (value is bool) return (bool)value ? 1 : 0;
            // A DateTime becomes its OLE Automation number, with the time as the fraction; this is
            // the reverse of the FromOADate branch in CDate.
            if (value is DateTime) return ((DateTime)value).ToOADate();
            // Any other type goes through Convert; a type it rejects, or a value it cannot
            // convert, yields 0.
            try { return Convert.ToDouble(value, CultureInfo.CurrentCulture); }
            catch (Exception) { return 0; }
        }

        public static float CFloat(object value)
        {
            return (float)CDouble(value);
        }

        public static double CNum(object value)
        {
            return CDouble(value);
        }

        public static int CInt(object value)
        {
            // Rounds half away from zero before the cast: 2.5 gives 3 and -2.5 gives -3, where the
            // default banker's rounding would give 2 and -2.
            return (int)Math.Round(CDouble(value), MidpointRounding.AwayFromZero);
        }

        public static long CLong(object value)
        {
            // Same rounding as CInt, but into 64 bits.
            return (long)Math.Round(CDouble(value), MidpointRounding.AwayFromZero);
        }

        public static bool CBoolean(object value)
        {
            if (IsEmpty(value)) return false;
            if (value is bool) return (bool)value;
            if (value is string)
            {
                string s = ((string)value).Trim().ToLowerInvariant();
                // Accepts English and German words plus "x" (as in a ticked column), after
                // trimming and without regard to case. Any other string, such as "1" or "0", falls
                // through to the numeric test below, where a non-numeric string gives 0 and so
                // false.
                if (s == "true" || s == "ja" || s == "yes" || s == "wahr" || s == "x") return true;
                if (s == "false" || s == "nein" || s == "no" || s == "falsch" || s == "") return false;
            }
            return CDouble(value) != 0;
        }

        public static DateTime CDate(object value)
        {
            if (IsEmpty(value)) return DateTime.MinValue;
            if (value is DateTime) return (DateTime)value;
            if (value is string)
            {
                DateTime d;
                string s = ((string)value).Trim();
                // Tried in order: current culture, invariant, then German. The first culture that
                // reads the string wins, so an ambiguous day/month string follows the current
                // culture. An unreadable string gives MinValue, which the rest of the class treats
                // as no date.
                if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
                if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
                if (DateTime.TryParse(s, CultureInfo.GetCultureInfo("de-DE"), DateTimeStyles.None, out d)) return d;
                return DateTime.MinValue;
            }
            // Floating and decimal numbers are read as OLE Automation dates, the reverse of
            // CDouble's DateTime branch.
            if (value is double || value is float || value is decimal) return DateTime.FromOADate(CDouble(value));
            // Other values go through Convert.ToDateTime; anything it rejects gives MinValue
            // instead of an exception.
            try { return Convert.ToDateTime(value, CultureInfo.CurrentCulture); }
            catch (Exception) { return DateTime.MinValue; }
        }

        public static DateTime CDateOnly(object value)
        {
            // Drops the time part; MinValue stays MinValue.
            return CDate(value).Date;
        }

        /// <summary>"Ja" or "Nein".</summary>
        public static string CJaNein(bool value)
        {
            return value ? "Ja" : "Nein";
        }

        /// <summary>The value converted to the system type of a type code.</summary>
        public static object CVal(object value, enuPeldaTix type)
        {
            // Only the low byte of the code chooses the branch, via StorageType.
            switch (StorageType(type))
            {
                case enuPeldaTix.TypeBoolean: return CBoolean(value);
                case enuPeldaTix.TypeInt16: return (short)CInt(value);
                case enuPeldaTix.TypeInt32: return CInt(value);
                case enuPeldaTix.TypeInt64: return CLong(value);
                // Negative values are clamped to 0 before the cast, so -5 gives 0.
                case enuPeldaTix.TypeUInt64: return (ulong)Math.Max(0, CLong(value));
                case enuPeldaTix.TypeSingle: return CFloat(value);
                case enuPeldaTix.TypeDouble: return CDouble(value);
                // Goes through double, so the decimal carries only a double's precision.
                case enuPeldaTix.TypeDecimal: return (decimal)CDouble(value);
                case enuPeldaTix.TypeDateTime:
                case enuPeldaTix.TypeTime: return CDate(value);
                case enuPeldaTix.TypeDate: return CDateOnly(value);
                case enuPeldaTix.TypeDateOrNull:
                case enuPeldaTix.TypeDateTimeOrNull:
                    // For these two codes an empty or unreadable value gives DBNull, where
                    // TypeDate and TypeDateTime would give DateTime.MinValue.
                    if (CDate(value) == DateTime.MinValue) return DBNull.Value;
                    return StorageType(type) == enuPeldaTix.TypeDateOrNull ? CDateOnly(value) : CDate(value);
                case enuPeldaTix.TypeString:
                case enuPeldaTix.TypeMemo:
                case enuPeldaTix.TypeEncryptedString: return CString(value);
                // Upper case follows the current culture.
                case enuPeldaTix.TypeUcaseString: return CString(value).ToUpper();
                // Codes without a branch, TypeObject among them, pass the value through unchanged.
                default: return value;
            }
        }

        /// <summary>The storage type of a type code: its low byte (see DataTypes.enuPeldaTix).</summary>
        internal static enuPeldaTix StorageType(enuPeldaTix type)
        {
            // Masks off every bit above the low byte, so a code that carries extra bits in its
            // upper bytes switches like its plain storage type.
            return (enuPeldaTix)((uint)type & 0xFF);
        }

        public static enuPeldaTix CInt2SDType(int type)
        {
            // A plain cast; there is no check that the number is a defined code.
            return (enuPeldaTix)type;
        }

        public static int CSDType2Int(enuPeldaTix type)
        {
            return (int)type;
        }

        public static enuPeldaTix CSystem2SDType(Type type)
        {
            // Type.GetTypeCode gives an enum its underlying integer code, so enums map like their
            // integers. A Nullable<T> has TypeCode.Object and ends in the default branch.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return enuPeldaTix.TypeBoolean;
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16: return enuPeldaTix.TypeInt16;
                case TypeCode.Int32:
                case TypeCode.UInt32: return enuPeldaTix.TypeInt32;
                case TypeCode.Int64: return enuPeldaTix.TypeInt64;
                case TypeCode.UInt64: return enuPeldaTix.TypeUInt64;
                case TypeCode.Single: return enuPeldaTix.TypeSingle;
                case TypeCode.Double: return enuPeldaTix.TypeDouble;
                case TypeCode.Decimal: return enuPeldaTix.TypeDecimal;
                case TypeCode.DateTime: return enuPeldaTix.TypeDateTime;
                case TypeCode.String:
                case TypeCode.Char: return enuPeldaTix.TypeString;
                default:
                    // TimeSpan has no TypeCode of its own, so it is caught here before the
                    // fallback to TypeObject.
                    if (type == typeof(TimeSpan)) return enuPeldaTix.TypeTime;
                    return enuPeldaTix.TypeObject;
            }
        }

        #endregion

        #region SQL literals

        /// <summary>A value as SQL literal of its type code for the database; NULL for an empty value.</summary>
        public static string CSqlVal(object value, enuPeldaTix type, SupportedDatabases database = SupportedDatabases.None)
        {
            enuPeldaTix storage = StorageType(type);
            // Empty values give NULL for every non-string code. String codes go on and give '', so
            // a text column gets an empty string rather than NULL.
            if (IsEmpty(value) && storage != enuPeldaTix.TypeString && storage != enuPeldaTix.TypeMemo
                && storage != enuPeldaTix.TypeUcaseString && storage != enuPeldaTix.TypeEncryptedString)
            {
                return "NULL";
            }
            switch (storage)
            {
                case enuPeldaTix.TypeBoolean:
                    return CSqlBool(CBoolean(value), database);
                case enuPeldaTix.TypeInt16:
                case enuPeldaTix.TypeInt32:
                case enuPeldaTix.TypeInt64:
                case enuPeldaTix.TypeUInt64:
                    // All integer codes are written as a rounded long with invariant digits; for
                    // example 2.5 gives 3.
                    return CLong(value).ToString(CultureInfo.InvariantCulture);
                case enuPeldaTix.TypeSingle:
                case enuPeldaTix.TypeDouble:
                case enuPeldaTix.TypeDecimal:
                    return CSqlNum(CDouble(value));
                case enuPeldaTix.TypeDate:
                    return CSqlDate(CDate(value), database);
                case enuPeldaTix.TypeDateOrNull:
                    // The OrNull codes turn an unreadable or MinValue date into NULL; TypeDate and
                    // TypeDateTime would write MinValue as a literal.
                    return CDate(value) == DateTime.MinValue ? "NULL" : CSqlDate(CDate(value), database);
                case enuPeldaTix.TypeDateTimeOrNull:
                    return CDate(value) == DateTime.MinValue ? "NULL" : CSqlDateTime(CDate(value), database);
                case enuPeldaTix.TypeDateTime:
                case enuPeldaTix.TypeTime:
                    return CSqlDateTime(CDate(value), database);
                case enuPeldaTix.TypeUcaseString:
                    return CSqlString(CString(value).ToUpper(), database);
                default:
                    // TypeString, TypeMemo, TypeEncryptedString, TypeObject and any other code end
                    // here as quoted text.
                    return CSqlString(CString(value), database);
            }
        }

        public static string CSqlBool(object flag, SupportedDatabases database)
        {
            bool value = CBoolean(flag);
            // Dialect 1 (Access) and dialect 4 (PostgreSQL) get boolean words; every other
            // dialect, SQL Server and MySQL included, gets a digit. For example, MySql (300) is
            // dialect 3 and so gives "1" for true.
            switch (Dialect(database))
            {
                case 1: return value ? "True" : "False";
                case 4: return value ? "TRUE" : "FALSE";
                default: return value ? "1" : "0";
            }
        }

        public static string CSqlNum(double value)
        {
            // Uses an invariant point, no group separators and at most ten decimals, with trailing
            // zeros dropped: 1234.5 gives "1234.5", 2.0 gives "2" and 1/3 gives "0.3333333333".
            return value.ToString("0.##########", CultureInfo.InvariantCulture);
        }

        public static string CSqlDate(object date, SupportedDatabases database)
        {
            DateTime value = CDate(date);
            switch (Dialect(database))
            {
                // Access needs #month/day/year#. The slashes are escaped so the format writes a
                // literal slash and never the culture's date separator.
                case 1: return value.ToString("#MM\\/dd\\/yyyy#", CultureInfo.InvariantCulture);
                // yyyyMMdd without separators is the form SQL Server reads the same way under any
                // language or DATEFORMAT setting.
                case 2: return "'" + value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'";
                // Oracle gets an explicit TO_DATE mask, so the literal does not depend on the
                // session's date format.
                case 6: return "TO_DATE('" + value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD')";
                // MySQL, PostgreSQL, SQLite, None and the generic sources get an ISO yyyy-MM-dd
                // string.
                default: return "'" + value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
            }
        }

        public static string CSqlDateTime(object date, SupportedDatabases database)
        {
            DateTime value = CDate(date);
            switch (Dialect(database))
            {
                case 1: return value.ToString("#MM\\/dd\\/yyyy HH:mm:ss#", CultureInfo.InvariantCulture);
                // The 24-hour HH keeps afternoon times apart from morning ones in every dialect.
                case 2: return "'" + value.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case 6: return "TO_DATE('" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS')";
                default: return "'" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
        }

        /// <summary>A string literal in single quotes; MySQL also escapes the backslash.</summary>
        public static string CSqlString(string value, SupportedDatabases database)
        {
            // Doubling each single quote keeps it inside the literal: it's becomes 'it''s'.
            string s = (value ?? "").Replace("'", "''");
            // MySQL treats the backslash as an escape in string literals by default, so a\b is
            // written 'a\\b'; other dialects keep the backslash as it is.
            if (Dialect(database) == 3) s = s.Replace("\\", "\\\\");
            return "'" + s + "'";
        }

        /// <summary>The field, or the replacement where the field is NULL, in the database's function.</summary>
        public static string IsNullCondition(string field, string replacement, SupportedDatabases database)
        {
            switch (Dialect(database))
            {
                // Access has no COALESCE, so the condition is built from IIF and ISNULL, and the
                // field text appears twice.
                case 1: return "IIF(ISNULL(" + field + ")," + replacement + "," + field + ")";
                case 2: return "ISNULL(" + field + "," + replacement + ")";
                case 3:
                case 5: return "IFNULL(" + field + "," + replacement + ")";
                case 6: return "NVL(" + field + "," + replacement + ")";
                // PostgreSQL, the OLE DB and ODBC groups and None fall to the standard COALESCE.
                default: return "COALESCE(" + field + "," + replacement + ")";
            }
        }

        public static string IsNullCondition(string field, SupportedDatabases database)
        {
            // The replacement is the empty string literal, so a NULL text field compares as "".
            return IsNullCondition(field, "''", database);
        }

        /// <summary>A field name quoted for the database ([x] Access/SQL Server, `x` MySQL, "x" others); a table prefix stays.</summary>
        public static string EscapeSqlField(string field, SupportedDatabases database)
        {
            if (string.IsNullOrEmpty(field)) return field;
            // Each dotted part is quoted on its own, after trimming any bracket, backtick or
            // double quote it already has, so quoting twice gives the same result. For example,
            // t.[Name] becomes [t].[Name] for SQL Server and `t`.`Name` for MySQL.
            string[] parts = field.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i].Trim('[', ']', '`', '"');
                switch (Dialect(database))
                {
                    case 1:
                    case 2: parts[i] = "[" + p + "]"; break;
                    case 3: parts[i] = "`" + p + "`"; break;
                    // PostgreSQL, Oracle, SQLite, the generic sources and None use the standard
                    // double quote.
                    default: parts[i] = "\"" + p + "\""; break;
                }
            }
            return string.Join(".", parts);
        }

        #endregion

        #region Checks and formats

        /// <summary>
        /// Checks that a value fits its type code and lies between min and max (strings: their
        /// length; numbers: their value); a failure is handled as onEx says (ExHandler.HandleException).
        /// </summary>
        public static bool CheckValue(object value, enuPeldaTix type, object min, object max, ExHandler.enuExHandling onEx, string fieldname = "")
        {
            // Bounds are turned into text with the invariant culture; a null bound becomes "" and
            // so sets no limit.
            return CheckValue(value, type, Convert.ToString(min, CultureInfo.InvariantCulture), Convert.ToString(max, CultureInfo.InvariantCulture), onEx, fieldname);
        }

        public static bool CheckValue(object value, enuPeldaTix type, string min)
        {
            // Sets only a lower bound, and a failed check is handled by throwing.
            return CheckValue(value, type, min, "", ExHandler.enuExHandling.ThrowException, "");
        }

        public static bool CheckValue(object value, enuPeldaTix type, string min, string max, ExHandler.enuExHandling onEx, string fieldname = "")
        {
            try
            {
                // "Wert" is the name used in the messages when no field name is given.
                string name = string.IsNullOrEmpty(fieldname) ? "Wert" : fieldname;
                enuPeldaTix storage = StorageType(type);
                bool isString = storage == enuPeldaTix.TypeString || storage == enuPeldaTix.TypeMemo || storage == enuPeldaTix.TypeUcaseString
                    || storage == enuPeldaTix.TypeEncryptedString || storage == enuPeldaTix.TypeObject;
                bool isDate = storage == enuPeldaTix.TypeDate || storage == enuPeldaTix.TypeDateTime || storage == enuPeldaTix.TypeTime
                    || storage == enuPeldaTix.TypeDateOrNull || storage == enuPeldaTix.TypeDateTimeOrNull;
                string s = CString(value);
                double measure;
                if (isString)
                {
                    // For text, and for TypeObject, the bounds limit the length: with min "3",
                    // "ab" fails.
                    measure = s.Length;
                }
                else if (isDate)
                {
                    if (s.Trim() != "" && !IsDate(value))
                        throw new ArgumentException(string.Format("{0}: '{1}' ist kein gültiges Datum.", name, s));
                    // Dates are only checked for being readable; min and max are not applied to
                    // them, and an empty value passes.
                    return true;
                }
                else
                {
                    // A bool passes as a number and counts as 1 or 0 through CDouble; an empty
                    // value passes and measures 0.
                    if (s.Trim() != "" && !(value is bool) && !IsNumeric(s))
                        throw new ArgumentException(string.Format("{0}: '{1}' ist keine gültige Zahl.", name, s));
                    measure = CDouble(value);
                }
                // An empty bound string means no limit on that side. For example, with max "100"
                // the value 150 throws "Wert darf höchstens 100 sein."
                if (min != "" && measure < CDouble(min))
                    throw new ArgumentOutOfRangeException(name, string.Format(isString ? "{0} muss mindestens {1} Zeichen lang sein." : "{0} muss mindestens {1} sein.", name, min));
                if (max != "" && measure > CDouble(max))
                    throw new ArgumentOutOfRangeException(name, string.Format(isString ? "{0} darf höchstens {1} Zeichen lang sein." : "{0} darf höchstens {1} sein.", name, max));
                return true;
            }
            catch (Exception ex)
            {
                // The exception goes to ExHandler with onEx; if the handler returns, the check
                // reports false.
                new ExHandler().HandleException(ex, onEx);
                return false;
            }
        }

        /// <summary>
        /// Checks that week is a calendar week (ISO 8601) of year: 1 to 52, or 53 in a year that
        /// has one; a failure is handled as onEx says, like CheckValue.
        /// </summary>
        public static bool CheckWeek(object year, object week, ExHandler.enuExHandling onEx, string fieldname = "")
        {
            try
            {
                string name = string.IsNullOrEmpty(fieldname) ? "Woche" : fieldname;
                // The year must read as a number from 1 to 9998 before a DateTime is built from
                // it.
                if (!IsNumeric(CString(year)) || CInt(year) < 1 || CInt(year) > 9998)
                    throw new ArgumentOutOfRangeException(name, string.Format("{0}: '{1}' ist kein gültiges Jahr.", name, CString(year)));
                if (!IsNumeric(CString(week)))
                    throw new ArgumentException(string.Format("{0}: '{1}' ist keine gültige Kalenderwoche.", name, CString(week)));
                // December 28 always lies in the last ISO week of its year, so its week number is
                // the year's week count, 52 or 53.
                int weeks = DateTimeUtilities.Week(new DateTime(CInt(year), 12, 28));
                // The week is rounded by CInt first, so 52.4 counts as week 52.
                if (CInt(week) < 1 || CInt(week) > weeks)
                    throw new ArgumentOutOfRangeException(name, string.Format("{0} muss zwischen 1 und {1} liegen.", name, weeks));
                return true;
            }
            catch (Exception ex)
            {
                new ExHandler().HandleException(ex, onEx);
                return false;
            }
        }

        /// <summary>The value in a .NET format string; a string that reads as a date or number is formatted as one.</summary>
        public static string FormatValue(object value, string format)
        {
            if (IsEmpty(value)) return "";
            if (string.IsNullOrEmpty(format)) return CString(value);
            object v = value;
            if (value is string)
            {
                string s = (string)value;
                // A string is formatted as a number if it reads as one, else as a date, else
                // returned unchanged. For example, "3" with "0.00" gives "3.00" with the current
                // culture's decimal sign.
                if (IsNumeric(s)) v = CDouble(s);
                else if (IsDate(s)) v = CDate(s);
                else return s;
            }
            IFormattable f = v as IFormattable;
            // Values that are not IFormattable, bool among them, ignore the format and come back
            // as plain text.
            return f != null ? f.ToString(format, CultureInfo.CurrentCulture) : CString(v);
        }

        /// <summary>The value as text of its type code (dates without a time, numbers in the current culture).</summary>
        public static string FormatValue(object value, enuPeldaTix type)
        {
            if (IsEmpty(value)) return "";
            switch (StorageType(type))
            {
                case enuPeldaTix.TypeDate:
                case enuPeldaTix.TypeDateOrNull:
                    // MinValue, the empty date of CDate, shows as ""; the TypeTime branch below
                    // has no such check.
                    return CDate(value) == DateTime.MinValue ? "" : CDate(value).ToShortDateString();
                case enuPeldaTix.TypeDateTime:
                case enuPeldaTix.TypeDateTimeOrNull:
                    return CDate(value) == DateTime.MinValue ? "" : CDate(value).ToString(CultureInfo.CurrentCulture);
                case enuPeldaTix.TypeTime:
                    return CDate(value).ToShortTimeString();
                case enuPeldaTix.TypeBoolean:
                    // bool.ToString gives "True" or "False", not the Ja/Nein of CJaNein.
                    return CBoolean(value).ToString();
                case enuPeldaTix.TypeInt16:
                case enuPeldaTix.TypeInt32:
                case enuPeldaTix.TypeInt64:
                case enuPeldaTix.TypeUInt64:
                    return CLong(value).ToString(CultureInfo.CurrentCulture);
                case enuPeldaTix.TypeSingle:
                case enuPeldaTix.TypeDouble:
                case enuPeldaTix.TypeDecimal:
                    return CDouble(value).ToString(CultureInfo.CurrentCulture);
                case enuPeldaTix.TypeUcaseString:
                    return CString(value).ToUpper();
                default:
                    return CString(value);
            }
        }

        /// <summary>A price rounded commercially to the given digits.</summary>
        public static double FormatPrice(object value, int digits)
        {
            // Rounding is left to Routines.RoundCommercial, and the result stays a number.
            return Routines.RoundCommercial(CDouble(value), digits);
        }

        public static double NegateValue(double value) { return -value; }
        public static float NegateValue(float value) { return -value; }
        /// <summary>
        /// Any value goes through CDouble first, so a non-numeric value negates 0.
        /// </summary>
        public static object NegateValue(object value) { return -CDouble(value); }

        /// <summary>"" for an empty or zero value, else the value as text.</summary>
        public static string Zero2Space(object value)
        {
            string s = CString(value).Trim();
            // A number that is zero in any written form also gives "", such as "0,00" in a culture
            // with a decimal comma.
            if (s == "" || (IsNumeric(s) && CDouble(s) == 0)) return "";
            return s;
        }

        public static bool IsNumeric(string value)
        {
            if (value == null) return false;
            double d;
            // Only the current culture is tried, while CDouble falls back to the invariant one, so
            // IsNumeric can be false for a string that CDouble still reads.
            return double.TryParse(value.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out d);
        }

        public static bool IsDate(object value)
        {
            if (IsEmpty(value)) return false;
            // DateTime.MinValue counts as no date, matching the empty value CDate returns.
            if (value is DateTime) return (DateTime)value != DateTime.MinValue;
            DateTime d;
            string s = CString(value).Trim();
            // Tries the current culture, then the invariant one; the German fallback of CDate is
            // not tried here.
            return DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }

        /// <summary>The decimal separator of the current culture.</summary>
        public static string SysDecimalSign
        {
            // Read on each call, so it follows the thread's culture at that moment.
            get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
        }

        /// <summary>A string stored encrypted by SDEncryption, decrypted.</summary>
        public static string DecryptString(string value)
        {
            // A new SDEncryption is made for each call.
            return new Encryption.SDEncryption().Decrypt(value);
        }

        #endregion
    }
}
