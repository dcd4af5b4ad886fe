// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.Data and
// DevExpress.Data.Filtering: column types and sort orders of grid columns, and filter criteria.
// A criterion writes itself in the filter syntax of DataTable.Select (so a grid's filter string can
// be handed to a DataTable), and Expression reads that syntax, plus the functions of calculated
// columns, and evaluates it on one row at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Only Like exists in this stub, whereas DevExpress's BinaryOperatorType also has Equal,
    /// NotEqual, Greater, Less, GreaterOrEqual, LessOrEqual and arithmetic and bitwise operators.
    /// </summary>
    public enum BinaryOperatorType { Like }

    /// <summary>
    /// Only Or exists here, whereas DevExpress's GroupOperatorType has both And and Or.
    /// </summary>
    public enum GroupOperatorType { Or }

    /// <summary>A filter criterion; ToString gives it in DataTable.Select syntax.</summary>
    public abstract class CriteriaOperator
    {
        internal static string Literal(object value)
        {
            if (value == null || value is DBNull) return "Null";
            if (value is string) return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is bool) return (bool)value ? "True" : "False";
            if (value is DateTime) return "#" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return Literal(value.ToString());
        }
    }

    /// <summary>A comparison of a column with a value, e.g. [Name] = 'Meier'.</summary>
    public class BinaryOperator : CriteriaOperator
    {
        private readonly string msPropertyName;
        private readonly object mValue;
        private readonly BinaryOperatorType mType;

        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
        {
            msPropertyName = propertyName;
            mValue = value;
            mType = type;
        }

        /// <summary>Like compares the column's text, so it works on columns of any type.</summary>
        public override string ToString()
        {
            // DevExpress's ToString writes its own criteria language, so a Like comes out as
            // [Name] Like 'x'. This stub instead wraps the column in Convert to System.String, and
            // it also turns the value into invariant-culture text before quoting it.
            string column = "[" + msPropertyName + "]";
            switch (mType)
            {
                case BinaryOperatorType.Like: return "Convert(" + column + ", 'System.String') Like " + Literal(Convert.ToString(mValue, CultureInfo.InvariantCulture));
                default: return column + " = " + Literal(mValue);
            }
        }
    }

    /// <summary>Criteria joined with And or Or; a group without operands filters nothing.</summary>
    public class GroupOperator : CriteriaOperator
    {
        private readonly GroupOperatorType mType;
        private readonly CriteriaOperator[] mOperands;

        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            mType = type;
            mOperands = operands ?? new CriteriaOperator[0];
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (CriteriaOperator operand in mOperands)
            {
                string text = operand == null ? "" : operand.ToString();
                if (text.Length > 0) parts.Add(parts.Count == 0 && mOperands.Length == 1 ? text : "(" + text + ")");
            }
            return string.Join(mType == GroupOperatorType.Or ? " Or " : " And ", parts.ToArray());
        }
    }

    /// <summary>
    /// An expression in DataTable.Select syntax ([Column] or Column, 'text', #date#, numbers, True,
    /// False, Null, + - * / %, = &lt;&gt; &lt; &gt; &lt;= &gt;=, And, Or, Not, Like with % or * anywhere, In, Is
    /// [Not] Null) with the functions IIF, IsNull, Convert, Len, Trim, Substring (from 1), Upper,
    /// Lower, Concat, ToStr, Contains, StartsWith, EndsWith, Round and Abs. Text compares without
    /// case; a comparison with Null is false.
    /// </summary>
    internal sealed class Expression
    {
        private delegate object Node(Func<string, object> field);

        private static readonly Dictionary<string, Expression> smCache = new Dictionary<string, Expression>();
        private readonly Node mRoot;
        private readonly List<string> mTokens = new List<string>();
        private int miPos;

        private Expression(string text)
        {
            Tokenize(text);
            mRoot = ParseOr();
            if (miPos < mTokens.Count) throw new FormatException("Unexpected '" + mTokens[miPos] + "' in: " + text);
        }

        /// <summary>The parsed expression (kept per text); FormatException where the text is no expression.</summary>
        public static Expression Parse(string text)
        {
            lock (smCache)
            {
                Expression expression;
                if (!smCache.TryGetValue(text, out expression))
                {
                    expression = new Expression(text);
                    smCache[text] = expression;
                }
                return expression;
            }
        }

        /// <summary>The value on one row; field gives a column's value by name.</summary>
        public object Evaluate(Func<string, object> field)
        {
            return mRoot(field);
        }

        public bool IsTrue(Func<string, object> field)
        {
            object value = Evaluate(field);
            return value is bool && (bool)value;
        }

        // ---- tokens: names in brackets keep their brackets, texts their quotes, dates their #
        private void Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (c == '[')
                {
                    i = text.IndexOf(']', i);
                    if (i < 0) throw new FormatException("Missing ] in: " + text);
                    i++;
                }
                else if (c == '\'')
                {
                    i++;
                    while (i < text.Length && !(text[i] == '\'' && (i + 1 >= text.Length || text[i + 1] != '\''))) i += text[i] == '\'' ? 2 : 1;
                    if (i >= text.Length) throw new FormatException("Missing ' in: " + text);
                    i++;
                }
                else if (c == '#')
                {
                    i = text.IndexOf('#', i + 1);
                    if (i < 0) throw new FormatException("Missing # in: " + text);
                    i++;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                }
                else if (i + 1 < text.Length && (text.Substring(i, 2) == "<=" || text.Substring(i, 2) == ">=" || text.Substring(i, 2) == "<>" || text.Substring(i, 2) == "!=" || text.Substring(i, 2) == "=="))
                {
                    i += 2;
                }
                else
                {
                    i++;
                }
                mTokens.Add(text.Substring(start, i - start));
            }
        }

        private string Peek { get { return miPos < mTokens.Count ? mTokens[miPos] : ""; } }

        private bool Accept(string token)
        {
            if (string.Equals(Peek, token, StringComparison.OrdinalIgnoreCase)) { miPos++; return true; }
            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token)) throw new FormatException("Expected '" + token + "' at '" + Peek + "'");
        }

        // ---- grammar
        private Node ParseOr()
        {
            Node left = ParseAnd();
            while (Accept("Or") || Accept("||"))
            {
                Node a = left, b = ParseAnd();
                left = f => IsTrueValue(a(f)) || IsTrueValue(b(f));
            }
            return left;
        }

        private Node ParseAnd()
        {
            Node left = ParseNot();
            while (Accept("And") || Accept("&&"))
            {
                Node a = left, b = ParseNot();
                left = f => IsTrueValue(a(f)) && IsTrueValue(b(f));
            }
            return left;
        }

        private Node ParseNot()
        {
            if (Accept("Not") || Accept("!"))
            {
                Node a = ParseNot();
                return f => !IsTrueValue(a(f));
            }
            return ParseComparison();
        }

        private Node ParseComparison()
        {
            Node left = ParseAdditive();
            string op = Peek;
            switch (op)
            {
                case "=": case "==": case "<>": case "!=": case "<": case ">": case "<=": case ">=":
                    {
                        miPos++;
                        Node a = left, b = ParseAdditive();
                        return f => CompareWith(op, a(f), b(f));
                    }
            }
            if (Accept("Is"))
            {
                bool negate = Accept("Not");
                Expect("Null");
                Node a = left;
                return f => IsNullValue(a(f)) != negate;
            }
            bool not = Accept("Not");
            if (Accept("Like"))
            {
                Node a = left, b = ParseAdditive();
                return f => Like(a(f), b(f)) != not;
            }
            if (Accept("In"))
            {
                Expect("(");
                List<Node> items = new List<Node>();
                do { items.Add(ParseAdditive()); } while (Accept(","));
                Expect(")");
                Node a = left;
                return f =>
                {
                    object value = a(f);
                    foreach (Node item in items)
                        if (CompareValues(value, item(f)) == 0) return !not;
                    return not;
                };
            }
            if (not) throw new FormatException("Expected Like or In after Not");
            return left;
        }

        private Node ParseAdditive()
        {
            Node left = ParseMultiplicative();
            while (Peek == "+" || Peek == "-")
            {
                string op = mTokens[miPos++];
                Node a = left, b = ParseMultiplicative();
                left = f => Arithmetic(op, a(f), b(f));
            }
            return left;
        }

        private Node ParseMultiplicative()
        {
            Node left = ParseUnary();
            while (Peek == "*" || Peek == "/" || Peek == "%")
            {
                string op = mTokens[miPos++];
                Node a = left, b = ParseUnary();
                left = f => Arithmetic(op, a(f), b(f));
            }
            return left;
        }

        private Node ParseUnary()
        {
            if (Accept("-"))
            {
                Node a = ParseUnary();
                return f => Arithmetic("-", 0, a(f));
            }
            if (Accept("+")) return ParseUnary();
            return ParsePrimary();
        }

        private Node ParsePrimary()
        {
            if (miPos >= mTokens.Count) throw new FormatException("Unexpected end of expression");
            string token = mTokens[miPos++];
            if (token == "(")
            {
                Node inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (token.StartsWith("'"))
            {
                string text = token.Substring(1, token.Length - 2).Replace("''", "'");
                return f => text;
            }
            if (token.StartsWith("#"))
            {
                DateTime date = DateTime.Parse(token.Trim('#'), CultureInfo.InvariantCulture);
                return f => date;
            }
            if (token.StartsWith("["))
            {
                string name = token.Substring(1, token.Length - 2);
                return f => f(name);
            }
            if (char.IsDigit(token[0]) || token[0] == '.')
            {
                object number = token.Contains(".") ? (object)decimal.Parse(token, CultureInfo.InvariantCulture) : long.Parse(token, CultureInfo.InvariantCulture);
                return f => number;
            }
            if (string.Equals(token, "True", StringComparison.OrdinalIgnoreCase)) return f => true;
            if (string.Equals(token, "False", StringComparison.OrdinalIgnoreCase)) return f => false;
            if (string.Equals(token, "Null", StringComparison.OrdinalIgnoreCase)) return f => null;
            if (char.IsLetter(token[0]) || token[0] == '_')
            {
                if (Accept("("))
                {
                    List<Node> args = new List<Node>();
                    if (!Accept(")"))
                    {
                        do { args.Add(ParseOr()); } while (Accept(","));
                        Expect(")");
                    }
                    return Function(token, args);
                }
                return f => f(token);
            }
            throw new FormatException("Unexpected '" + token + "'");
        }

        private static Node Function(string name, List<Node> args)
        {
            Func<int, Node> arg = i =>
            {
                if (i >= args.Count) throw new FormatException(name + " needs " + (i + 1) + " arguments");
                return args[i];
            };
            switch (name.ToLowerInvariant())
            {
                case "iif": return f => IsTrueValue(arg(0)(f)) ? arg(1)(f) : arg(2)(f);
                case "isnull": return f => { object v = arg(0)(f); return IsNullValue(v) ? arg(1)(f) : v; };
                case "convert":
                    return f =>
                    {
                        object v = arg(0)(f);
                        Type type = Type.GetType(Convert.ToString(arg(1)(f)), true, true);
                        return IsNullValue(v) ? null : Convert.ChangeType(v, type, CultureInfo.CurrentCulture);
                    };
                case "len": return f => { object v = arg(0)(f); return IsNullValue(v) ? (object)null : (long)Text(v).Length; };
                case "trim": return f => { object v = arg(0)(f); return IsNullValue(v) ? null : Text(v).Trim(); };
                case "upper": return f => { object v = arg(0)(f); return IsNullValue(v) ? null : Text(v).ToUpper(); };
                case "lower": return f => { object v = arg(0)(f); return IsNullValue(v) ? null : Text(v).ToLower(); };
                case "tostr": return f => { object v = arg(0)(f); return IsNullValue(v) ? null : Text(v); };
                case "substring":
                    return f =>
                    {
                        object v = arg(0)(f);
                        if (IsNullValue(v)) return null;
                        string s = Text(v);
                        int start = Math.Max(0, Convert.ToInt32(arg(1)(f)) - 1), length = Convert.ToInt32(arg(2)(f));
                        return start >= s.Length ? "" : s.Substring(start, Math.Min(length, s.Length - start));
                    };
                case "concat":
                    return f =>
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (Node a in args) { object v = a(f); if (!IsNullValue(v)) sb.Append(Text(v)); }
                        return sb.ToString();
                    };
                case "contains": return f => Text(arg(0)(f)).IndexOf(Text(arg(1)(f)), StringComparison.CurrentCultureIgnoreCase) >= 0;
                case "startswith": return f => Text(arg(0)(f)).StartsWith(Text(arg(1)(f)), StringComparison.CurrentCultureIgnoreCase);
                case "endswith": return f => Text(arg(0)(f)).EndsWith(Text(arg(1)(f)), StringComparison.CurrentCultureIgnoreCase);
                case "abs": return f => { object v = arg(0)(f); return IsNullValue(v) ? (object)null : Math.Abs(ToDecimal(v)); };
                case "round":
                    return f =>
                    {
                        object v = arg(0)(f);
                        int digits = args.Count > 1 ? Convert.ToInt32(arg(1)(f)) : 0;
                        return IsNullValue(v) ? (object)null : Math.Round(ToDecimal(v), digits, MidpointRounding.AwayFromZero);
                    };
            }
            throw new FormatException("Unknown function " + name);
        }

        // ---- values
        internal static bool IsNullValue(object value)
        {
            return value == null || value is DBNull;
        }

        private static bool IsTrueValue(object value)
        {
            if (IsNullValue(value)) return false;
            if (value is bool) return (bool)value;
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        private static string Text(object value)
        {
            if (IsNullValue(value)) return "";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static bool IsNumber(object value)
        {
            return value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal
                || value is sbyte || value is ushort || value is uint || value is ulong;
        }

        private static decimal ToDecimal(object value)
        {
            return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
        }

        /// <summary>A number from a number or a numeric text (current culture, then invariant).</summary>
        private static bool TryNumber(object value, out decimal number)
        {
            number = 0;
            if (IsNumber(value))
            {
                try { number = ToDecimal(value); return true; }
                catch (OverflowException) { return false; }
            }
            string text = value as string;
            return text != null && (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number)
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number));
        }

        /// <summary>Order of two values: numbers as numbers, dates as dates, else text without case.</summary>
        internal static int CompareValues(object a, object b)
        {
            if (IsNullValue(a) || IsNullValue(b)) return IsNullValue(a) == IsNullValue(b) ? 0 : (IsNullValue(a) ? -1 : 1);
            decimal x, y;
            if ((IsNumber(a) || IsNumber(b)) && TryNumber(a, out x) && TryNumber(b, out y)) return x.CompareTo(y);
            if (a is DateTime || b is DateTime)
            {
                DateTime da, db;
                if (TryDate(a, out da) && TryDate(b, out db)) return da.CompareTo(db);
            }
            if (a is bool || b is bool)
            {
                try { return IsTrueValue(a).CompareTo(IsTrueValue(b)); }
                catch (FormatException) { }
            }
            return string.Compare(Text(a), Text(b), StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool TryDate(object value, out DateTime date)
        {
            if (value is DateTime) { date = (DateTime)value; return true; }
            return DateTime.TryParse(Text(value), CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
        }

        private static object CompareWith(string op, object a, object b)
        {
            if (IsNullValue(a) || IsNullValue(b)) return false;
            int order = CompareValues(a, b);
            switch (op)
            {
                case "<>": case "!=": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                case ">=": return order >= 0;
                default: return order == 0;
            }
        }

        private static bool Like(object value, object pattern)
        {
            if (IsNullValue(value) || IsNullValue(pattern)) return false;
            string regex = "^" + Regex.Escape(Text(pattern)).Replace("%", ".*").Replace("\\*", ".*") + "$";
            return Regex.IsMatch(Text(value), regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static object Arithmetic(string op, object a, object b)
        {
            if (IsNullValue(a) || IsNullValue(b)) return null;
            if (op == "+" && (a is string || b is string) && !(TryNumberPair(a, b))) return Text(a) + Text(b);
            if (a is DateTime && b is TimeSpan) return op == "-" ? (DateTime)a - (TimeSpan)b : (DateTime)a + (TimeSpan)b;
            if (a is DateTime && b is DateTime && op == "-") return (DateTime)a - (DateTime)b;
            if (a is double || b is double || a is float || b is float)
            {
                double x = Convert.ToDouble(a, CultureInfo.CurrentCulture), y = Convert.ToDouble(b, CultureInfo.CurrentCulture);
                switch (op) { case "+": return x + y; case "-": return x - y; case "*": return x * y; case "/": return x / y; default: return x % y; }
            }
            decimal m, n;
            if (!TryNumber(a, out m) || !TryNumber(b, out n)) throw new InvalidCastException("Cannot compute " + Text(a) + " " + op + " " + Text(b));
            decimal result;
            switch (op) { case "+": result = m + n; break; case "-": result = m - n; break; case "*": result = m * n; break; case "/": result = m / n; break; default: result = m % n; break; }
            bool integral = !(a is decimal || b is decimal) && decimal.Truncate(m) == m && decimal.Truncate(n) == n && op != "/";
            return integral ? (object)(long)result : result;
        }

        private static bool TryNumberPair(object a, object b)
        {
            decimal x, y;
            return (IsNumber(a) || IsNumber(b)) && TryNumber(a, out x) && TryNumber(b, out y);
        }
    }
}
