using System;
using System.IO;
using System.Windows.Forms;
using MySqlConnector;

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

        public static void Clear(params string[] tables)
        {
            foreach (string t in tables) Sql("DELETE FROM " + t);
        }

        /// <summary>Germany (country 49, VAT 19 and 7 %) and the VAT setting 10 "Inland" that documents take.</summary>
        public static void InlandVat()
        {
            Sql("INSERT INTO tblCountries (Nr, Country, IsMemberOfEU, VAT1, VAT2) VALUES (@p0, @p1, @p2, @p3, @p4)", 49, "Deutschland", 1, 19, 7);
            Sql("INSERT INTO tblVAT_Settings (ID, ShortText, VATSetting1, VATSetting2, VATSetting3, VATSetting4, VATSetting5) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                10, "Inland", 1, 2, 3, 4, 5);
        }

        /// <summary>Message boxes closed by the watcher of CloseBoxes.</summary>
        public static int BoxesClosed;

        /// <summary>Starts a timer on this thread that closes every message box an error path shows (and counts it), so no modal box is left waiting.</summary>
        public static Timer CloseBoxes()
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Visible && f.GetType().Name.Contains("MessageBox")) { BoxesClosed++; f.Close(); break; }
            };
            timer.Start();
            return timer;
        }

        /// <summary>Runs the body on an STA thread with an open connection, with CloseBoxes watching.</summary>
        public static void Run(Action<MySqlConnection> body)
        {
            Helpers.RunSta(() =>
            {
                Timer timer = CloseBoxes();
                try { using (MySqlConnection con = Open()) body(con); }
                finally { timer.Stop(); }
            });
        }
    }
}
