/*
 * Exercises the employee table classes and their companions (permissions, setup values, working
 * times and logins) against MariaDB inside a MariaDb.Run callback whose connection con they all
 * use. The test first deletes leftover rows with IDs starting with zt. Each later section builds
 * on the employees zt1 and zt2 added at the start, and the last section deletes them again.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using MySqlConnector;
using Xunit;
using ZallaFen;
using ZenlaVik.Tables;
using enuExHandling = ZallaFen.ExHandler.enuExHandling;

namespace ZallaFen.Tests
{
    /// <summary>
    /// The office tables on the local MariaDB: each test works on rows of its own
    /// (IDs starting with "zt"), clears them first and deletes what it inserts.
    /// </summary>
    public class TableTestsOffice
    {

        private static void Employee(string id, string surname)
        {
            MariaDb.Sql("INSERT INTO tblEmployees (ID, Shortcut, Surname, Forename) VALUES (@p0, @p0, @p1, @p2)", id, surname, "Test");
        }

        [Fact]
        public void EmployeesPermissionsSetupWorkingTimesLogins()
        {
            MariaDb.Run(con =>
            {
                // Rows keyed by IdEmployee in the four dependent tables are removed before the
                // employees themselves.
                foreach (string t in new[] { "tblEmployees_Permissions", "tblEmployees_Setup", "tblEmployees_WorkingTimes", "tblLogins" })
                    MariaDb.Sql("DELETE FROM " + t + " WHERE IdEmployee LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblEmployees WHERE ID LIKE 'zt%'");

                // Employees: add with defaults, read back, edit, locate, list control, copy.
                Employees emp = new Employees(con);
                emp.Add("zt1");
                emp.Surname = "Zander"; emp.Forename = "Anna"; emp.Shortcut = "ZA";
                emp.Update();
                emp.Add("zt2");
                emp.Surname = "Zeller"; emp.Forename = "Bert"; emp.Shortcut = "ZB";
                emp.Update();
                Assert.True(emp.Read("zt1", enuExHandling.ThrowException));
                emp.Edit(); emp.City = "Berlin"; emp.Update();
                Assert.True(emp.Read("zt1", enuExHandling.ThrowException));
                Assert.Equal("Berlin", emp.City);
                // Read2 finds the employee by Shortcut, so ZB loads zt2.
                Assert.True(emp.Read2("ZB", enuExHandling.ThrowException));
                Assert.Equal("zt2", emp.ID);
                Assert.Throws<ApplicationException>(() => emp.Add("zt1"));                       // duplicate key
                Assert.Throws<ArgumentOutOfRangeException>(() => emp.Add("zt-id-longer-than-15"));      // CheckId: 1 to 15 characters
                Assert.False(emp.Read("zt9", enuExHandling.IgnoreException));
                Assert.Throws<ApplicationException>(() => emp.Read("zt9", enuExHandling.ThrowException));
                Assert.True(emp.Read("zt1", enuExHandling.ThrowException));
                // Copy writes a new row zt3 from the loaded zt1, including City, as the direct SQL
                // check shows.
                emp.Copy("zt3");
                Assert.Equal("Berlin", MariaDb.Sql("SELECT City FROM tblEmployees WHERE ID='zt3'"));
                ComboBox box = new ComboBox();
                emp.FillListControl(box, "Employee", "", true);
                DataTable list = (DataTable)box.DataSource;
                // The Employee column of the list is built as Surname, Forename.
                Assert.Single(list.Select("ID='zt1' AND Employee='Zander, Anna'"));

                // Permissions: Update writes the check value, IsAllowed compares it.
                Employees_Permissions perm = new Employees_Permissions(con);
                perm.Add();
                perm.IdEmployee = "zt1"; perm.Category = "MENU"; perm.ID = "MENU_A1";
                perm.Update();
                // Check = cross sum of "zt1MENUMENU_A1" + 15, by hand: 122+116+1 + 77+69+78+85 + 77+69+78+85+95+65+1 + 15 = 1033
                Assert.Equal(1033, Convert.ToInt32(MariaDb.Sql("SELECT `Check` FROM tblEmployees_Permissions WHERE IdEmployee='zt1'")));
                Assert.True(perm.IsAllowed("zt1", "MENU", "MENU_A1"));
                // IsAllowed matches only the exact ID, so MENU_A3 is refused while MENU_A1 is
                // allowed.
                Assert.False(perm.IsAllowed("zt1", "MENU", "MENU_A3"));
                // After this change, the stored Check no longer equals the sum computed from the
                // row.
                MariaDb.Sql("UPDATE tblEmployees_Permissions SET `Check`=`Check`+1 WHERE IdEmployee=@p0", "zt1");
                Assert.False(perm.IsAllowed("zt1", "MENU", "MENU_A1"));   // a changed check value is refused
                Assert.True(perm.Read2("zt1", "MENU", "MENU_A1", enuExHandling.ThrowException));
                Assert.Single(perm.Query("zt1", "MENU", "", enuExHandling.ThrowException).Rows);

                // A user whose rights are checked: Add needs MENU_A1, Edit needs MENU_A2.
                emp.UserId = "zt2";
                // zt2 has no permission rows, so Edit is refused with an ApplicationException.
                Assert.Throws<ApplicationException>(() => emp.Edit());
                perm.DeleteX("zt1");
                // DeleteX removed every permission row of zt1; an empty category and ID in Query
                // filter nothing.
                Assert.Empty(perm.Query("zt1", "", "", enuExHandling.ThrowException).Rows);

                // Setup values: set, overwrite, read with a default.
                Employees_Setup setup = new Employees_Setup(con);
                setup.SetContent("zt1", "Skin", "Blue");
                // The second SetContent replaces the value rather than adding a row, so one row
                // remains; an unknown key returns the given default.
                setup.SetContent("zt1", "Skin", "Black");
                Assert.Equal("Black", setup.GetContent("zt1", "Skin", "none"));
                Assert.Equal("none", setup.GetContent("zt1", "Font", "none"));
                Assert.Equal(1L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblEmployees_Setup WHERE IdEmployee='zt1'")));

                // Working times: a day worked makes the employee not free on that day.
                Employees_WorkingTimes work = new Employees_WorkingTimes(con);
                work.Add();
                work.IdEmployee = "zt1"; work.Workday = new DateTime(2024, 3, 5);
                work.DurationInHours = 2.5; work.CostingPerHour = 40;
                work.Update();
                // The working day 5 March makes zt1 not free on that date, while 6 to 7 March has
                // no entry and stays free.
                Assert.False(emp.IsEmployeeFree("zt1", new DateTime(2024, 3, 5), new DateTime(2024, 3, 5)));
                Assert.True(emp.IsEmployeeFree("zt1", new DateTime(2024, 3, 6), new DateTime(2024, 3, 7)));
                DataTable times = new DataTable();
                new MySqlDataAdapter(work.GetSqlSelect(true) + " WHERE T.IdEmployee='zt1'", con).Fill(times);
                // LoanSum is DurationInHours times CostingPerHour: 2.5 * 40 = 100; no attachments
                // exist, so AttachmentCount is 0.
                Assert.Equal(100m, Convert.ToDecimal(times.Rows[0]["LoanSum"]));
                Assert.Equal(0, Convert.ToInt32(times.Rows[0]["AttachmentCount"]));

                // Logins: login, logged in, logout, auto logout of old logins.
                Logins logins = new Logins(con);
                int id = logins.Login("zt1", enuExHandling.ThrowException);
                Assert.True(id > 0);
                Assert.True(logins.IsUsersLoggedIn("zt1"));
                Assert.Single(logins.Query("zt1", "", enuExHandling.ThrowException).Rows);
                Assert.True(logins.Logout(id, enuExHandling.ThrowException));
                Assert.False(logins.IsUsersLoggedIn("zt1"));
                logins.Login("zt2", enuExHandling.ThrowException);
                // AutoLogout ends logins older than the cutoff: five minutes ago leaves the fresh
                // zt2 login open, five minutes ahead ends it.
                logins.AutoLogout(DateTime.Now.AddMinutes(-5));
                Assert.True(logins.IsUsersLoggedIn("zt2"));
                logins.AutoLogout(DateTime.Now.AddMinutes(5));
                Assert.False(logins.IsUsersLoggedIn("zt2"));

                // Delete
                emp.UserId = "";
                foreach (string e in new[] { "zt1", "zt2", "zt3" })
                {
                    Assert.True(emp.Read(e, enuExHandling.ThrowException));
                    Assert.True(emp.Delete(false));
                }
                // The remaining zt rows of setup and working times are removed directly in SQL.
                MariaDb.Sql("DELETE FROM tblEmployees_Setup WHERE IdEmployee LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblEmployees_WorkingTimes WHERE IdEmployee LIKE 'zt%'");
                Assert.Equal(0L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblEmployees WHERE ID LIKE 'zt%'")));
            });
        }
    }
}
