using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MySqlConnector;
using Xunit;

namespace ZallaFen.Tests
{
    /// <summary>
    /// The local MariaDB that .ci/run starts on 127.0.0.1 (database zallafen_test, user zallafen;
    /// ZALLAFEN_TEST_DB names another database), with the shipped schema loaded.
    /// </summary>
    internal static class MariaDb
    {
        public static readonly string Database = Environment.GetEnvironmentVariable("ZALLAFEN_TEST_DB") ?? "zallafen_test";
        public static readonly string Connect = "Server=127.0.0.1;Database=" + Database + ";User ID=zallafen;Password=zallafen";

        /// <summary>An open connection on a database with the schema of 006_ZenlaVikTables/sql/mariadb.sql.</summary>
        public static MySqlConnection Open()
        {
            LoadSchema();
            MySqlConnection con = new MySqlConnection(Connect);
            con.Open();
            return con;
        }

        private static bool sLoaded;

        public static void LoadSchema()
        {
            if (sLoaded) return;
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../006_ZenlaVikTables/sql/mariadb.sql"));
            foreach (string statement in schema.Split(';'))
            {
                string sql = string.Join("\n", Array.FindAll(statement.Split('\n'), l => !l.TrimStart().StartsWith("--")));
                if (sql.Trim() != "") Sql(sql);
            }
            sLoaded = true;
        }

        /// <summary>Runs a statement with its values as parameters @p0, @p1 …; answers the first column of the first row.</summary>
        public static object Sql(string sql, params object[] values)
        {
            using (MySqlConnection con = new MySqlConnection(Connect))
            using (MySqlCommand cmd = new MySqlCommand(sql, con))
            {
                con.Open();
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>Message boxes closed by the watcher of Run while a body ran.</summary>
        public static int BoxesClosed;

        /// <summary>
        /// Runs the body on an STA thread with an open connection; a timer closes every message box
        /// that an error path shows (and counts it), so no modal box is left waiting.
        /// </summary>
        public static void Run(Action<MySqlConnection> body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.Visible && f.GetType().Name.Contains("MessageBox")) { BoxesClosed++; f.Close(); break; }
                };
                timer.Start();
                try
                {
                    using (MySqlConnection con = Open()) body(con);
                }
                catch (Exception ex) { error = ex; }
                timer.Stop();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(120000), "table test timed out");
            if (error != null) throw new Exception(error.Message, error);
        }

        /// <summary>Asserts that the call ends in the class's own thrown error (ThrowException mode).</summary>
        public static void Refused(Action call)
        {
            Assert.ThrowsAny<Exception>(call);
        }
    }
}
