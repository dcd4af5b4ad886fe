using System.Text;

namespace ZallaFen
{
    /// <summary>Checks of SQL text built from field values.</summary>
    public static class SQLExtensions
    {
        /// <summary>
        /// The SQL without what could end the statement or comment out its rest outside string
        /// literals (";", "--", "/*", "*/"); text inside single quotes stays as it is.
        /// </summary>
        public static string SqlValidate(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            StringBuilder sb = new StringBuilder(sql.Length);
            bool inLiteral = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') inLiteral = !inLiteral;
                if (!inLiteral)
                {
                    char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                    if (c == ';') continue;
                    if ((c == '-' && next == '-') || (c == '/' && next == '*') || (c == '*' && next == '/')) { i++; continue; }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
