using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using MySqlConnector;
using Npgsql;

namespace ZallaFen.DBConnection
{
    /// <summary>
    /// Opens connections of the kinds the ini names (OLE DB, ODBC, SQL Server, MySQL/MariaDB,
    /// PostgreSQL), tells which database a connection reaches, and gives adapters and schemas for it.
    /// </summary>
    public static class SDDBConnection
    {
        /// <summary>The ADO.NET provider of a connection; the ini names it (ConnectionType=…, read without case).</summary>
        public enum DBConnectionType
        {
            ConnectionTypeNone,
            ConnectionTypeOLEDB,
            ConnectionTypeODBC,
            ConnectionTypeSQL,
            ConnectionTypeMySQL,
            ConnectionTypePostgreSQL,
        }

        /// <summary>
        /// A new, closed connection of the type. With ConnectionTypeNone the connection string
        /// decides: a Provider= string is OLE DB, a Driver= or DSN= string ODBC, any other SQL Server.
        /// </summary>
        public static IDbConnection GetConnection(string connectionString, DBConnectionType type)
        {
            if (type == DBConnectionType.ConnectionTypeNone)
            {
                string s = (connectionString ?? "").ToUpperInvariant();
                if (s.Contains("PROVIDER=")) type = DBConnectionType.ConnectionTypeOLEDB;
                else if (s.Contains("DRIVER=") || s.Contains("DSN=")) type = DBConnectionType.ConnectionTypeODBC;
                else type = DBConnectionType.ConnectionTypeSQL;
            }
            switch (type)
            {
                case DBConnectionType.ConnectionTypeOLEDB: return new OleDbConnection(connectionString);
                case DBConnectionType.ConnectionTypeODBC: return new OdbcConnection(connectionString);
                case DBConnectionType.ConnectionTypeMySQL: return new MySqlConnection(connectionString);
                case DBConnectionType.ConnectionTypePostgreSQL: return new NpgsqlConnection(connectionString);
                default: return new SqlConnection(connectionString);
            }
        }

        public static DBConnectionType GetConnectionType(IDbConnection connection)
        {
            if (connection is OleDbConnection) return DBConnectionType.ConnectionTypeOLEDB;
            if (connection is OdbcConnection) return DBConnectionType.ConnectionTypeODBC;
            if (connection is SqlConnection) return DBConnectionType.ConnectionTypeSQL;
            if (connection is MySqlConnection) return DBConnectionType.ConnectionTypeMySQL;
            if (connection is NpgsqlConnection) return DBConnectionType.ConnectionTypePostgreSQL;
            return DBConnectionType.ConnectionTypeNone;
        }

        /// <summary>The database an ini's DatabaseType names: a member name (without case) or a known product name in it.</summary>
        public static DataHandler.SupportedDatabases GetDatabaseFromString(string database)
        {
            DataHandler.SupportedDatabases result;
            string s = (database ?? "").Trim();
            if (Enum.TryParse(s, true, out result) && Enum.IsDefined(typeof(DataHandler.SupportedDatabases), result)) return result;
            s = s.ToLowerInvariant();
            if (s.Contains("maria") || s.Contains("mysql")) return DataHandler.SupportedDatabases.MySql;
            if (s.Contains("postgre") || s.Contains("npgsql")) return DataHandler.SupportedDatabases.PostgreSQL;
            if (s.Contains("access") || s.Contains("jet")) return DataHandler.SupportedDatabases.MSAccess;
            if (s.Contains("sql")) return DataHandler.SupportedDatabases.MicrosoftSqlServer;
            return DataHandler.SupportedDatabases.None;
        }

        /// <summary>
        /// The database a connection reaches. A MySQL or MariaDB server answers MySql, the member
        /// that the MySQL branches of the SQL builders name; OLE DB and ODBC by their provider or driver.
        /// </summary>
        public static DataHandler.SupportedDatabases GetDatabaseFromConnection(IDbConnection connection)
        {
            string cs = (connection.ConnectionString ?? "").ToLowerInvariant();
            switch (GetConnectionType(connection))
            {
                case DBConnectionType.ConnectionTypeMySQL: return DataHandler.SupportedDatabases.MySql;
                case DBConnectionType.ConnectionTypePostgreSQL: return DataHandler.SupportedDatabases.PostgreSQL;
                case DBConnectionType.ConnectionTypeSQL: return DataHandler.SupportedDatabases.MicrosoftSqlServer;
                case DBConnectionType.ConnectionTypeOLEDB:
                    if (cs.Contains("jet.oledb") || cs.Contains("ace.oledb")) return DataHandler.SupportedDatabases.MSAccess;
                    if (cs.Contains("sqloledb") || cs.Contains("msoledbsql") || cs.Contains("sqlncli")) return DataHandler.SupportedDatabases.MicrosoftSqlServer;
                    return DataHandler.SupportedDatabases.OleDb;
                case DBConnectionType.ConnectionTypeODBC:
                    if (cs.Contains("mysql") || cs.Contains("maria")) return DataHandler.SupportedDatabases.MySqlOdbc;
                    if (cs.Contains("access") || cs.Contains(".mdb")) return DataHandler.SupportedDatabases.AccessOdbc;
                    if (cs.Contains("sql server")) return DataHandler.SupportedDatabases.ODBCwithSQLDriver;
                    return DataHandler.SupportedDatabases.Odbc;
                default: return DataHandler.SupportedDatabases.None;
            }
        }

        /// <summary>Opens a closed or broken connection; a failure leaves it closed for the caller to see.</summary>
        public static void EnsureOpen(IDbConnection connection)
        {
            if (connection == null) return;
            try
            {
                if (connection.State == ConnectionState.Broken) connection.Close();
                if (connection.State == ConnectionState.Closed) connection.Open();
            }
            catch (Exception)
            {
            }
        }

        public static IDataAdapter GetAdapter(IDbConnection connection, string sql)
        {
            return GetAdapter(connection, null, sql);
        }

        /// <summary>An adapter of the connection's provider whose select command runs the SQL in the transaction.</summary>
        public static IDataAdapter GetAdapter(IDbConnection connection, IDbTransaction transaction, string sql)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            DbDataAdapter adapter;
            switch (GetConnectionType(connection))
            {
                case DBConnectionType.ConnectionTypeOLEDB: adapter = new OleDbDataAdapter((OleDbCommand)command); break;
                case DBConnectionType.ConnectionTypeODBC: adapter = new OdbcDataAdapter((OdbcCommand)command); break;
                case DBConnectionType.ConnectionTypeMySQL: adapter = new MySqlDataAdapter((MySqlCommand)command); break;
                case DBConnectionType.ConnectionTypePostgreSQL: adapter = new NpgsqlDataAdapter((NpgsqlCommand)command); break;
                default: adapter = new SqlDataAdapter((SqlCommand)command); break;
            }
            return adapter;
        }

        public static void SetAdapterTimeout(IDataAdapter adapter, int seconds)
        {
            DbDataAdapter a = adapter as DbDataAdapter;
            if (a != null && a.SelectCommand != null) a.SelectCommand.CommandTimeout = seconds;
        }

        /// <summary>
        /// An empty table with the columns of the database table: DataType, AllowDBNull, MaxLength,
        /// AutoIncrement, Unique (primary key columns too) and, with withDefaults, the columns'
        /// default values as the server states them.
        /// </summary>
        public static DataTable GetSchema(IDbConnection connection, string tablename, IDbTransaction transaction, bool withDefaults)
        {
            EnsureOpen(connection);
            DbDataAdapter adapter = (DbDataAdapter)GetAdapter(connection, transaction, "SELECT * FROM " + tablename + " WHERE 1=0");
            DataTable dt = new DataTable(tablename);
            adapter.FillSchema(dt, SchemaType.Source);
            foreach (DataColumn pk in dt.PrimaryKey) pk.Unique = true;
            if (withDefaults) ReadDefaults(connection, transaction, dt);
            return dt;
        }

        /// <summary>Fills the columns' DefaultValue from information_schema where the server has one (MySQL, PostgreSQL, SQL Server).</summary>
        private static void ReadDefaults(IDbConnection connection, IDbTransaction transaction, DataTable dt)
        {
            DBConnectionType type = GetConnectionType(connection);
            if (type != DBConnectionType.ConnectionTypeMySQL && type != DBConnectionType.ConnectionTypePostgreSQL && type != DBConnectionType.ConnectionTypeSQL)
                return;
            using (IDbCommand cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "SELECT COLUMN_NAME, COLUMN_DEFAULT FROM information_schema.COLUMNS WHERE TABLE_NAME = @table"
                    + (type == DBConnectionType.ConnectionTypeMySQL ? " AND TABLE_SCHEMA = DATABASE()" : "");
                IDbDataParameter p = cmd.CreateParameter();
                p.ParameterName = "@table";
                p.Value = type == DBConnectionType.ConnectionTypePostgreSQL ? dt.TableName.ToLowerInvariant() : dt.TableName;
                cmd.Parameters.Add(p);
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DataColumn column = dt.Columns[reader.GetString(0)];
                        if (column == null || reader.IsDBNull(1) || column.AutoIncrement) continue;
                        string value = reader.GetValue(1).ToString().Trim();
                        while (value.StartsWith("(") && value.EndsWith(")")) value = value.Substring(1, value.Length - 2);
                        int cast = value.IndexOf("::", StringComparison.Ordinal);
                        if (cast > 0) value = value.Substring(0, cast);
                        if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
                            value = value.Substring(1, value.Length - 2).Replace("''", "'");
                        else if (string.Equals(value, "NULL", StringComparison.OrdinalIgnoreCase) || value.Contains("("))
                            continue;
                        try
                        {
                            column.DefaultValue = column.DataType == typeof(bool)
                                ? (value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
                                : Convert.ChangeType(value, column.DataType, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }
}
