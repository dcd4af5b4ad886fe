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
    /// The appointment, room, service-object and privacy tables on the local MariaDB (jobs T7-T10): each test works on rows of its own
    /// (IDs starting with "zt"), clears them first and deletes what it inserts.
    /// </summary>
    public class TableTestsRooms
    {
        /// <summary>Message boxes closed by the watcher while the body ran.</summary>
        private static int sBoxes;

        /// <summary>
        /// Runs the body on an STA thread with an open connection; a timer closes every message box
        /// that an error path shows (and counts it), so no modal box is left waiting.
        /// </summary>
        private static void Run(Action<MySqlConnection> body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in System.Windows.Forms.Application.OpenForms)
                        if (f.Visible && f.GetType().Name.Contains("MessageBox")) { sBoxes++; f.Close(); break; }
                };
                timer.Start();
                try
                {
                    using (MySqlConnection con = MariaDb.Open()) body(con);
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
        private static void Refused(Action call)
        {
            Assert.ThrowsAny<Exception>(call);
        }

        [Fact]
        public void T7_AppointmentsWithContactsAndReminder()
        {
            Run(con =>
            {
                MariaDb.Sql("DELETE FROM tblAppointments_Contacts WHERE IdAppointment LIKE 'zt%' OR IdEmployee LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblAppointments WHERE ID LIKE 'zt%' OR IdEmployee LIKE 'zt%'");

                Appointments app = new Appointments(con);
                app.Add();
                Assert.Equal(36, app.ID.ToString().Length);            // a new GUID
                app.ID = "zt1"; app.IdEmployee = "zt9"; app.Subject = "Visit";
                app.Begins = new DateTime(2024, 3, 5, 9, 0, 0); app.Ends = new DateTime(2024, 3, 5, 10, 0, 0);
                app.Remind = new DateTime(2024, 3, 5, 8, 30, 0);
                app.Update();
                app.Add();
                app.ID = "zt2"; app.IdEmployee = "zt9"; app.Subject = "Call";
                app.Begins = new DateTime(2024, 3, 4, 9, 0, 0); app.Ends = app.Begins;
                app.Remind = new DateTime(2024, 3, 4, 8, 0, 0);
                app.Update();
                Assert.True(app.Read("zt1", enuExHandling.ThrowException));
                Assert.Equal("Visit", app.Subject);
                app.Edit(); app.Location = "Berlin"; app.Update();
                Assert.True(app.Read("zt1", enuExHandling.ThrowException));
                Assert.Equal("Berlin", app.Location);
                Assert.True(app.MoveNext("zt1", enuExHandling.ThrowException));
                Assert.Equal("zt2", app.ID);
                Assert.True(app.MovePrevious("zt2", enuExHandling.ThrowException));
                Assert.Equal("zt1", app.ID);
                Refused(() => { app.Add(); app.ID = "zt1"; app.Update(); });   // duplicate key

                // A contact of zt2 is an employee zt8: zt8's next reminder is zt2's.
                Appointments_Contacts contact = app.Contacts;
                contact.Add();
                contact.IdAppointment = "zt2"; contact.IdEmployee = "zt8"; contact.IdAdress = "zt-adr";
                contact.Update();
                Assert.True(app.LocateNextReminder("zt9", enuExHandling.ThrowException));
                Assert.Equal("zt2", app.ID);                               // 8:00 on the 4th comes first
                Assert.True(app.LocateNextReminder("zt8", enuExHandling.ThrowException));
                Assert.Equal("zt2", app.ID);
                Assert.False(app.LocateNextReminder("zt7", enuExHandling.IgnoreException));

                // The list of an employee's appointments (its ORDER BY stands in a derived table, which
                // MariaDB leaves unsorted); with the contacts' employees and by address.
                Assert.Equal(2, app.GetDataTable("zt9", "", "", false, "", "").Rows.Count);
                Assert.Single(app.GetDataTable("zt8", "", "", "", true, "", "", "").Rows);
                Assert.Single(app.GetDataTable("zt9", "zt-adr", "", "", false, "", "", "").Rows);

                // Delete takes the contacts with it.
                Assert.True(app.Read("zt2", enuExHandling.ThrowException));
                Assert.True(app.Delete(false));
                Assert.Equal(0L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblAppointments_Contacts WHERE IdAppointment='zt2'")));
                Assert.False(app.Read("zt2", enuExHandling.IgnoreException));
                Assert.True(app.Read("zt1", enuExHandling.ThrowException));
                Assert.True(app.Delete(false));
            });
        }
    }
}
