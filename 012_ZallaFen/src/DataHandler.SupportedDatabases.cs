namespace ZallaFen
{
    public static partial class DataHandler
    {
        /// <summary>
        /// The databases the SQL builders tell apart. The hundred value marks the dialect that
        /// DataHandler writes: 1xx Access/Jet, 2xx SQL Server, 3xx MySQL and MariaDB, 4xx PostgreSQL,
        /// 5xx SQLite, 6xx Oracle, 8xx other OLE DB/ODBC sources.
        /// Each member's hundred follows the SQL of its branches (IIF, CLng, TOP:
        /// Access; CONVERT, ISNULL, GETDATE: SQL Server; LIMIT, IFNULL, CONCAT, backticks: MySQL;
        /// LIMIT with ||, ::casts: PostgreSQL); two names that stand as separate case labels of
        /// one switch are two members of the same hundred.
        /// </summary>
        public enum SupportedDatabases
        {
            None = 0,
            MSAccess = 100,
            MSAccess2007 = 101,
            Excel = 102,
            AccessOdbc = 103,
            MicrosoftSqlServer = 200,
            SqlServerExpress = 201,
            SqlAzure = 202,
            MicrosoftSqlServerCompact = 203,
            SQLLocalDB = 204,
            MSSQL2000 = 205,
            MsSqlNativeClient = 206,
            MsSqlOledb = 207,
            ODBCwithSQLDriver = 208,
            MySql = 300,
            MariaDB = 301,
            MySqlOdbc = 302,
            PostgreSQL = 400,
            SQLite = 500,
            Oracle = 600,
            OleDb = 800,
            Odbc = 801,
        }

        /// <summary>The dialect (hundred) of a database value.</summary>
        internal static int Dialect(SupportedDatabases db)
        {
            return (int)db / 100;
        }
    }
}
