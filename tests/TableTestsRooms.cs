/*
 * Exercises the appointment, room, instrument, car, driver's log, service-object and privacy table
 * classes against the local MariaDB. Each test runs inside MariaDb.Run with its own connection.
 * Rows are kept apart by IDs starting with "zt", company 9901 and addresses 99001 and 99002. Each
 * test first deletes those rows, then adds, reads, edits, navigates, queries and deletes through
 * the classes. MariaDb.Sql checks the stored state directly; its COUNT(*) results are compared as
 * long. Two tests compare MariaDb.BoxesClosed at the start and end, so that any error path showing
 * a message box fails them.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using MySqlConnector;
using Xunit;
using ZallaFen;
using ZallaFen.Controls.IO;
using ZenlaVik.Tables;
using enuExHandling = ZallaFen.ExHandler.enuExHandling;

namespace ZallaFen.Tests
{
    /// <summary>
    /// The appointment, room, service-object and privacy tables on the local MariaDB: each test works on rows of its own
    /// (IDs starting with "zt"), clears them first and deletes what it inserts.
    /// </summary>
    public class TableTestsRooms
    {
        [Fact]
        public void AppointmentsWithContactsAndReminder()
        {
            MariaDb.Run(con =>
            {
                // Contacts go before appointments, since they reference appointment and employee
                // IDs.
                MariaDb.Sql("DELETE FROM tblAppointments_Contacts WHERE IdAppointment LIKE 'zt%' OR IdEmployee LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblAppointments WHERE ID LIKE 'zt%' OR IdEmployee LIKE 'zt%'");

                Appointments app = new Appointments(con);
                app.Add();
                // Add fills in a 36-character ID, the text form of a GUID, which the test then
                // overwrites with its own key.
                Assert.Equal(36, app.ID.ToString().Length);            // a new GUID
                app.ID = "zt1"; app.IdEmployee = "zt9"; app.Subject = "Visit";
                app.Begins = new DateTime(2024, 3, 5, 9, 0, 0); app.Ends = new DateTime(2024, 3, 5, 10, 0, 0);
                app.Remind = new DateTime(2024, 3, 5, 8, 30, 0);
                app.Update();
                app.Add();
                app.ID = "zt2"; app.IdEmployee = "zt9"; app.Subject = "Call";
                // zt2 begins and ends at the same moment, one day before zt1.
                app.Begins = new DateTime(2024, 3, 4, 9, 0, 0); app.Ends = app.Begins;
                app.Remind = new DateTime(2024, 3, 4, 8, 0, 0);
                app.Update();
                // Adding a row again under zt1 fails in Update with the server's duplicate-key
                // error.
                Assert.Equal(MySqlErrorCode.DuplicateKeyEntry, Assert.Throws<MySqlException>(() => { app.Add(); app.ID = "zt1"; app.Update(); }).ErrorCode);   // duplicate key

                // A contact of zt2 is an employee zt8: zt8's next reminder is zt2's.
                Appointments_Contacts contact = app.Contacts;
                contact.Add();
                contact.IdAppointment = "zt2"; contact.IdEmployee = "zt8"; contact.IdAdress = "zt-adr";
                contact.Update();
                // zt9 owns both appointments; zt2's reminder lies a day before zt1's, so the
                // earliest reminder is zt2's.
                Assert.True(app.LocateNextReminder("zt9", enuExHandling.ThrowException));
                Assert.Equal("zt2", app.ID);                               // 8:00 on the 4th comes first
                // zt8 has no appointment of its own and reaches zt2 only through the contact row.
                Assert.True(app.LocateNextReminder("zt8", enuExHandling.ThrowException));
                Assert.Equal("zt2", app.ID);
                // zt7 has neither an appointment nor a contact, so under IgnoreException the
                // result is false.
                Assert.False(app.LocateNextReminder("zt7", enuExHandling.IgnoreException));

                // The list of an employee's appointments (its ORDER BY stands in a derived table, which
                // MariaDB leaves unsorted); with the contacts' employees and by address.
                Assert.Equal(2, app.GetDataTable("zt9", "", "", false, "", "").Rows.Count);
                // With the eight-argument overload and the flag true, zt8 gets the one appointment
                // it is a contact on.
                Assert.Single(app.GetDataTable("zt8", "", "", "", true, "", "", "").Rows);
                // Filtering zt9's list by the contact's address zt-adr leaves only zt2.
                Assert.Single(app.GetDataTable("zt9", "zt-adr", "", "", false, "", "", "").Rows);

                // Delete takes the contacts with it.
                Assert.True(app.Read("zt2", enuExHandling.ThrowException));
                Assert.True(app.Delete(false));
                // No contact row of zt2 is left after the delete.
                Assert.Equal(0L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblAppointments_Contacts WHERE IdAppointment='zt2'")));
                Assert.False(app.Read("zt2", enuExHandling.IgnoreException));
                Assert.True(app.Read("zt1", enuExHandling.ThrowException));
                // zt1 is deleted too, so no appointment rows of this test remain.
                Assert.True(app.Delete(false));
            });
        }

        [Fact]
        public void RoomsInstrumentsCarsAndDriversLog()
        {
            MariaDb.Run(con =>
            {
                // Bookings, movements and log rows go before the rooms, instruments and cars they
                // refer to.
                MariaDb.Sql("DELETE FROM tblRooms_Booking WHERE IdRoom LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblRooms WHERE ID LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblInstruments_Movements WHERE IdInstrument LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblInstruments WHERE ID LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblLogBook_Driver WHERE IdCar LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblCars WHERE ID LIKE 'zt%'");
                // Midnight of the test day; every time below is this day plus hours or days.
                DateTime day = new DateTime(2024, 3, 5);

                // Rooms: add, read, edit, copy; a duplicate or too long ID is refused.
                Rooms room = new Rooms(con);
                // This Add takes the new ID and refuses one that exists or is too long, as the
                // checks below show.
                room.Add("zt1"); room.DescriptionLine1 = "Hall"; room.Update();
                room.Add("zt2"); room.DescriptionLine1 = "Office"; room.Update();
                Assert.True(room.Read("zt1", enuExHandling.ThrowException));
                room.Edit(); room.SquareMeters = 40.5; room.Update();
                Assert.Equal(40.5, Convert.ToDouble(MariaDb.Sql("SELECT SquareMeters FROM tblRooms WHERE ID=@p0", "zt1")));
                // Copy duplicates the current record, zt1 after its edit, under zt3, so the copy
                // also reads Hall.
                room.Copy("zt3");
                Assert.Equal("Hall", MariaDb.Sql("SELECT DescriptionLine1 FROM tblRooms WHERE ID='zt3'"));
                Assert.Throws<ApplicationException>(() => room.Add("zt1"));
                // The ID has 20 characters, more than the 15 allowed.
                Assert.Throws<ArgumentOutOfRangeException>(() => room.Add("zt-id-longer-than-15"));

                // A booking from 9 to 12 on the 5th: free before, booked within, counted once.
                Rooms_Booking booking = new Rooms_Booking(con);
                booking.Add();
                // Room zt1 is booked from 9 to 12 on the test day.
                booking.IdRoom = "zt1"; booking.DateOfBookingStart = day.AddHours(9); booking.DateOfBookingEnd = day.AddHours(12);
                booking.Update();
                // 6 to 8 ends before the booking starts.
                Assert.True(room.IsRoomFree("zt1", day.AddHours(6), day.AddHours(8)));
                // 11 to 14 overlaps the end of the booking.
                Assert.False(room.IsRoomFree("zt1", day.AddHours(11), day.AddHours(14)));
                Assert.False(room.IsRoomFree("zt1", day.AddHours(10), day.AddHours(11)));      // booked around the whole period
                // The booking is for zt1 only, so zt2 is free at the same time.
                Assert.True(room.IsRoomFree("zt2", day.AddHours(11), day.AddHours(14)));
                Assert.True(room.IsRoomFree());                     // nothing booked now
                // One booking row exists for zt1.
                Assert.Equal(1, room.BookingsCount("zt1"));

                // Instruments: a movement makes it busy on its days (compared by date).
                Instruments inst = new Instruments(con);
                inst.Add("zt1"); inst.DescriptionLine1 = "Drill"; inst.Update();
                inst.Add("zt2"); inst.DescriptionLine1 = "Saw"; inst.Update();
                Assert.Throws<ApplicationException>(() => inst.Add("zt2"));
                Instruments_Movements move = new Instruments_Movements(con);
                move.Add();
                // zt1 moves out at 8:00 on the test day and back at 8:00 the next day.
                move.IdInstrument = "zt1"; move.DateOfBookingStart = day.AddHours(8); move.DateOfBookingEnd = day.AddDays(1).AddHours(8);
                move.Update();
                // The next day is still covered by the movement.
                Assert.False(inst.IsInstrumentFree("zt1", day.AddDays(1), day.AddDays(2)));
                // Two days later the movement has ended.
                Assert.True(inst.IsInstrumentFree("zt1", day.AddDays(2), day.AddDays(3)));
                // zt2 has no movement yet, so even the one-day period on the test day is free.
                Assert.True(inst.IsInstrumentFree("zt2", day, day));
                Assert.Equal(1, inst.BookingsCount("zt1"));
                move.Add();
                // zt2 is out from the day before until three days after, which covers the whole
                // period asked below.
                move.IdInstrument = "zt2"; move.DateOfBookingStart = day.AddDays(-1); move.DateOfBookingEnd = day.AddDays(3);
                move.Update();
                Assert.False(inst.IsInstrumentFree("zt2", day, day.AddDays(1)));                // taken around the whole period

                // Cars with the driver's log: 100 -> 150 and 150 -> 230 km give 130 km, last 230.
                Cars car = new Cars(con);
                car.Add("zt1"); car.CarName1 = "Van"; car.Update();
                car.Add("zt2"); car.CarName1 = "Truck"; car.Update();
                LogBook_Driver log = new LogBook_Driver(con);
                // Two trips on zt1: 150 - 100 = 50 km and 230 - 150 = 80 km.
                foreach (double[] trip in new[] { new[] { 100.0, 150.0 }, new[] { 150.0, 230.0 } })
                {
                    log.Add();
                    log.IdCar = "zt1"; log.DateOfBooking = day; log.StartValue = trip[0]; log.EndValue = trip[1];
                    log.Update();
                }
                // 50 + 80 = 130 km in total.
                Assert.Equal(130, car.KMFromMovements("zt1"));
                Assert.Equal(230, car.MaxKMFromMovements("zt1"));
                // LastEndValue reports the end value of the last trip written through this object.
                Assert.Equal(230, log.LastEndValue);
                // A car without log rows gives 0.
                Assert.Equal(0, car.KMFromMovements("zt2"));
                ComboBox box = new ComboBox();
                // FillListControl binds a DataTable with the columns ID and CarName1 as the box's
                // data source.
                car.FillListControl(box);
                Assert.Single(((DataTable)box.DataSource).Select("ID='zt2' AND CarName1='Truck'"));

                // Delete: a room with a file attached is refused; then all rows go.
                MariaDb.Sql("INSERT INTO tblFileAttachments (SourceTable, SourceId, FileName) VALUES (@p0, @p1, @p2)", "tblRooms", "zt2", "zt.txt");
                Assert.True(room.Read("zt2", enuExHandling.ThrowException));
                Assert.Throws<ApplicationException>(() => room.Delete(false));
                MariaDb.Sql("DELETE FROM tblFileAttachments WHERE SourceTable='tblRooms' AND SourceId='zt2'");
                foreach (string id in new[] { "zt1", "zt2", "zt3" })
                    Assert.True(room.Read(id, enuExHandling.ThrowException) && room.Delete(false));
                foreach (string id in new[] { "zt1", "zt2" })
                {
                    Assert.True(inst.Read(id, enuExHandling.ThrowException) && inst.Delete(false));
                    Assert.True(car.Read(id, enuExHandling.ThrowException) && car.Delete(false));
                }
                // These rows are removed directly so that the next run starts without them.
                MariaDb.Sql("DELETE FROM tblRooms_Booking WHERE IdRoom LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblInstruments_Movements WHERE IdInstrument LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblLogBook_Driver WHERE IdCar LIKE 'zt%'");
            });
        }

        [Fact]
        public void ServiceObjectsWithDetailsAndHistory()
        {
            MariaDb.Run(con =>
            {
                // Sampled first and compared at the end, so that any message box shown in between
                // fails the test.
                int boxes = MariaDb.BoxesClosed;                  // no error path may show its message here
                // Service objects of company 9901, type 1; their numbers come from tblDocs_Ids.
                foreach (string t in new[] { "tblObjects_Details_History", "tblObjects_Details", "tblObjects", "tblDocs_Ids" })
                    MariaDb.Sql("DELETE FROM " + t + " WHERE IdCompany=9901");
                MariaDb.Sql("DELETE FROM tblObjects_Groups WHERE ID LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblAdress WHERE ID='99001'");
                // The address is recreated with a known Matchcode that the objects read back
                // below.
                MariaDb.Sql("INSERT INTO tblAdress (ID, Matchcode) VALUES (@p0, @p1)", "99001", "ZT OBJECTS");

                // The objects belong to company 9901, type 1; the asserts below show the same pair
                // keying their row in tblDocs_Ids.
                Objects obj = new Objects(con, 9901, 1);
                obj.Add();
                obj.IdAdress = "99001"; obj.ObjectName = "Boiler";
                obj.Update();
                Assert.Equal(1, Convert.ToInt32(obj.IdDoc));                      // first number drawn
                obj.Add();
                obj.IdAdress = "99001"; obj.ObjectName = "Pump";
                obj.Update();
                Assert.Equal(2, Convert.ToInt32(obj.IdDoc));
                // Two draws leave 3 as the next number.
                Assert.Equal(3, Convert.ToInt32(MariaDb.Sql("SELECT NextDocId FROM tblDocs_Ids WHERE IdCompany=9901 AND IdDocType=1")));
                Assert.True(obj.Read("1", enuExHandling.ThrowException));
                Assert.Equal("Boiler", obj.ObjectName);
                // A fresh instance has not loaded the address yet, so AdressFieldValGet has to
                // read it.
                Objects fresh = new Objects(con, 9901, 1);
                Assert.True(fresh.Read("1", enuExHandling.ThrowException));
                Assert.Equal("ZT OBJECTS", fresh.AdressFieldValGet("Matchcode"));  // the address is read on first use
                obj.Edit(); obj.FreeTextField1 = "cellar"; obj.Update();
                // MoveNext from 1 reaches 2, and MovePrevious from 2 comes back to 1 with the
                // edited text stored.
                Assert.True(obj.MoveNext("1", enuExHandling.ThrowException));
                Assert.Equal("Pump", obj.ObjectName);
                Assert.True(obj.MovePrevious("2", enuExHandling.ThrowException));
                Assert.Equal("cellar", obj.FreeTextField1);
                // The two-argument Read finds an object by address and company.
                Assert.True(obj.Read("99001", "9901", enuExHandling.ThrowException));  // by address
                // Object 7 does not exist: false under IgnoreException, an ApplicationException
                // under ThrowException.
                Assert.False(obj.Read("7", enuExHandling.IgnoreException));
                Assert.Throws<ApplicationException>(() => obj.Read("7", enuExHandling.ThrowException));

                // Details: two lines on object 1; each line keeps its service history.
                Assert.True(obj.Read("1", enuExHandling.ThrowException));
                // The details object follows the object currently read, here object 1.
                Objects_Details det = obj.Details;
                det.Add(); det.Line = 1; det.Description = "Burner"; det.Update();
                det.Add(); det.Line = 2; det.Description = "Valve"; det.Update();
                Assert.Equal(2, det.LastLine);
                Assert.Equal(2, det.Query("", enuExHandling.ThrowException).Rows.Count);
                Assert.True(det.Read("1", enuExHandling.ThrowException));
                det.Edit(); det.Producer = "Acme"; det.Update();
                Assert.Equal("Acme", det.Query("1", enuExHandling.ThrowException).Rows[0]["Producer"]);
                Assert.True(det.MoveNext("1", enuExHandling.ThrowException));
                Assert.Equal("Valve", det.Description);
                Assert.True(det.Read("1", enuExHandling.ThrowException));
                // Copy returns the new line number, one past LastLine.
                Assert.Equal(3, det.Copy());                                     // the copy becomes line 3

                det.Line = 1;
                Objects_Details_History hist = det.History;
                foreach (DateTime d in new[] { new DateTime(2024, 1, 10), new DateTime(2024, 6, 10) })
                {
                    // Reports for the two dates read "checked 1" and "checked 6", after their
                    // months.
                    hist.Add(); hist.DateOfReport = d; hist.Report = "checked " + d.Month; hist.Update();
                }
                // A null date returns every report of the line, while a date returns only that
                // day's.
                Assert.Equal(2, hist.Query(null, enuExHandling.ThrowException).Rows.Count);
                Assert.Single(hist.Query(new DateTime(2024, 6, 10), enuExHandling.ThrowException).Rows);
                // Exists and Locate take the report date as yyyy-MM-dd text.
                Assert.True(hist.Exists("2024-01-10", enuExHandling.ThrowException));
                // MoveNext from the first report lands on the later one.
                Assert.True(hist.Locate("2024-01-10", TableHandler.enuMoveDirections.MoveNext, enuExHandling.ThrowException));
                Assert.Equal("checked 6", hist.Report);
                // There is no report after the last one, so Locate gives false under
                // IgnoreException.
                Assert.False(hist.Locate("2024-06-10", TableHandler.enuMoveDirections.MoveNext, enuExHandling.IgnoreException));

                // Moving line 1 to object 2 takes its history along.
                Assert.True(det.Read("1", enuExHandling.ThrowException));
                Assert.Equal(1, det.MoveToObject("2"));
                Assert.Equal(2L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblObjects_Details_History WHERE IdCompany=9901 AND IdDoc=2 AND Line=1")));
                Assert.Equal(0L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblObjects_Details WHERE IdCompany=9901 AND IdDoc=1 AND Line=1")));

                // Groups: main groups have an empty grouping, sub groups name their main group.
                Objects_Groups groups = obj.Groups;
                // zt1 is a main group with an empty grouping; zt2 names zt1 as its main group.
                groups.Add(); groups.ID = "zt1"; groups.Grouping = ""; groups.Lettering = "Heating"; groups.Update();
                groups.Add(); groups.ID = "zt2"; groups.Grouping = "zt1"; groups.Lettering = "Burners"; groups.Update();
                ListBox main = new ListBox();
                groups.FillListControlOnlyMain(main, "");
                DataTable mains = (DataTable)main.DataSource;
                // The main list shows each group as "ID - Lettering" in Description and leaves out
                // sub groups.
                Assert.Single(mains.Select("ID='zt1' AND Description='zt1 - Heating'"));
                Assert.Empty(mains.Select("ID='zt2'"));
                ComboBox sub = new ComboBox();
                groups.FillListControlOnlySub(sub, "zt1", "");
                Assert.Single(((DataTable)sub.DataSource).Select("ID='zt2' AND Lettering='Burners'"));
                // DeleteSubs removes zt1's sub groups, leaving only zt1.
                groups.DeleteSubs("zt1");
                Assert.Equal(1L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblObjects_Groups WHERE ID LIKE 'zt%'")));

                // Deleting an object takes its detail lines with it.
                Assert.True(obj.Read("1", enuExHandling.ThrowException));
                Assert.True(obj.Delete(false));
                // No detail line of object 1 is left after the delete.
                Assert.Equal(0L, Convert.ToInt64(MariaDb.Sql("SELECT COUNT(*) FROM tblObjects_Details WHERE IdCompany=9901 AND IdDoc=1")));
                Assert.True(obj.Read("2", enuExHandling.ThrowException));
                Assert.True(obj.Delete(false));
                // History and number rows of company 9901 are removed directly, along with the
                // groups and the address.
                foreach (string t in new[] { "tblObjects_Details_History", "tblDocs_Ids" })
                    MariaDb.Sql("DELETE FROM " + t + " WHERE IdCompany=9901");
                MariaDb.Sql("DELETE FROM tblObjects_Groups WHERE ID LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblAdress WHERE ID='99001'");
                Assert.Equal(boxes, MariaDb.BoxesClosed);
            });
        }

        [Fact]
        public void PrivacyRegisterPermissionsRequests()
        {
            MariaDb.Run(con =>
            {
                // Sampled first and compared at the end, so that any message box shown in between
                // fails the test.
                int boxes = MariaDb.BoxesClosed;                  // no error path may show its message here
                // Rows of company 9901, address 99002, employee zt1 and the constants Nr 99001-2.
                foreach (string child in new[] { "tblPrivacy_DataTypes", "tblPrivacy_Documentation", "tblPrivacy_Recipients" })
                    MariaDb.Sql("DELETE FROM " + child + " WHERE IdAutoPrivacy IN (SELECT IdAuto FROM tblPrivacy_Relations WHERE IdCompany=9901)");
                MariaDb.Sql("DELETE FROM tblPrivacy_Relations WHERE IdCompany=9901");
                MariaDb.Sql("DELETE FROM tblPrivacy_Permissions WHERE IdAdress='99002' OR IdEmployee LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblPrivacy_Request WHERE IdCompany=9901");
                MariaDb.Sql("DELETE FROM tblConstants WHERE ID LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblAdress WHERE ID='99002'");
                MariaDb.Sql("INSERT INTO tblAdress (ID, CompanyName1, CompanyName2) VALUES (@p0, @p1, @p2)", "99002", "Zett", "GmbH");
                // Both constants share the grouping PRIVPERM; their Nr values 99001 and 99002
                // become the items of the permission list below.
                MariaDb.Sql("INSERT INTO tblConstants (ID, `Grouping`, Nr, Lettering) VALUES (@p0, @p1, @p2, @p3), (@p4, @p1, @p5, @p6)",
                    "zt1", "PRIVPERM", 99001, "Newsletter", "zt2", 99002, "Phone calls");

                // The register: two entries, read, edit, move within the company.
                Privacy_Relations reg = new Privacy_Relations(con, 9901);
                // The key used from here on is taken from MaxId after each Update, not from the ID
                // set here.
                reg.Add(); reg.ID = 1; reg.DescriptionLine1 = "Customers"; reg.Update();
                int first = Convert.ToInt32(reg.MaxId);
                reg.Add(); reg.ID = 2; reg.DescriptionLine1 = "Staff"; reg.Update();
                int second = Convert.ToInt32(reg.MaxId);
                Assert.True(reg.Read(first.ToString(), enuExHandling.ThrowException));
                // IdCompany comes from the constructor.
                Assert.Equal(9901, Convert.ToInt32(reg.IdCompany));
                reg.Edit(); reg.HasSensibleDatas = true; reg.Update();
                // Locate with MoveNext from the first entry reaches the second, and from the
                // second it finds nothing.
                Assert.True(reg.Locate(first.ToString(), TableHandler.enuMoveDirections.MoveNext, enuExHandling.ThrowException));
                Assert.Equal("Staff", reg.DescriptionLine1);
                Assert.False(reg.Locate(second.ToString(), TableHandler.enuMoveDirections.MoveNext, enuExHandling.IgnoreException));
                Assert.True(reg.Read(first.ToString(), enuExHandling.ThrowException));
                Assert.True(reg.HasSensibleDatas);

                // Its data types, recipients and documentation.
                Privacy_DataTypes types = reg.DataTypesRecords;
                // The child rows hang on the first entry through IdAutoPrivacy.
                types.Add(); types.IdAutoPrivacy = first; types.Fieldname = "eMail"; types.Update();
                Privacy_Recipients rcp = reg.Recipients;
                rcp.Add(); rcp.IdAutoPrivacy = first; rcp.IdAdress = "99002"; rcp.Description = "Tax office"; rcp.Update();
                Privacy_Documentation doc = reg.Documentation;
                doc.Add(); doc.IdAutoPrivacy = first; doc.WorkingDescription = "Checked"; doc.Update();
                DataTable typeRows = types.Query(first, "Fieldname", enuExHandling.ThrowException);
                // The data type query joins the register entry, so its description comes along.
                Assert.Equal("Customers", typeRows.Rows[0]["DescriptionLine1"]);   // joined with its register entry
                // The recipient query joins the address, whose company name comes back as
                // ACompanyName1.
                Assert.Equal("Zett", rcp.Query(first, enuExHandling.ThrowException).Rows[0]["ACompanyName1"]);
                Assert.Single(doc.Query(first, enuExHandling.ThrowException).Rows);
                Assert.Equal(1, doc.Count(first));
                // A working time linked to the documentation by a relation (documentation IdAuto -> working time IdAuto).
                MariaDb.Sql("DELETE FROM tblEmployees_WorkingTimes WHERE IdAuto=@p0 OR IdEmployee=@p1", 99014, "zt9");
                MariaDb.Sql("DELETE FROM tblEmployees WHERE ID=@p0", "zt9");
                MariaDb.Sql("INSERT INTO tblEmployees (ID, Surname) VALUES (@p0, @p1)", "zt9", "Zett");
                MariaDb.Sql("INSERT INTO tblEmployees_WorkingTimes (IdAuto, IdEmployee, WorkingDescription) VALUES (@p0, @p1, @p2)", 99014, "zt9", "Erased");
                MariaDb.Sql("INSERT INTO tblEmployees_WorkingTimes (IdEmployee, WorkingDescription) VALUES (@p0, @p1)", "zt9", "Other");
                int docId = Convert.ToInt32(MariaDb.Sql("SELECT IdAuto FROM tblPrivacy_Documentation WHERE IdAutoPrivacy=@p0", first));
                Assert.True(doc.Read(docId.ToString(), enuExHandling.ThrowException));
                Relations link = doc.Relations;
                link.Add();
                link.SourceTable = "tblPrivacy_Documentation"; link.SourceField = "IdAuto"; link.SourceId = docId.ToString();
                link.TargetTable = "tblEmployees_WorkingTimes"; link.TargetField = "IdAuto"; link.TargetId = "99014";
                link.Update();
                // Only the linked working time comes back, not the other one of the same employee.
                Assert.Equal("Erased", ((DataRow)Assert.Single(doc.QueryWorkingTimes(docId, enuExHandling.ThrowException).Rows))["WorkingDescription"]);
                // The relation, working times and employee are removed again right away.
                MariaDb.Sql("DELETE FROM tblRelations WHERE SourceTable=@p0 AND SourceId=@p1", "tblPrivacy_Documentation", docId.ToString());
                MariaDb.Sql("DELETE FROM tblEmployees_WorkingTimes WHERE IdEmployee=@p0", "zt9");
                MariaDb.Sql("DELETE FROM tblEmployees WHERE ID=@p0", "zt9");

                // A register entry with data types is not deleted; DeleteX takes the children along.
                Assert.Throws<ApplicationException>(() => reg.Delete(false));
                int copy = reg.Copy();
                // The copy names the first entry as its parent.
                Assert.Equal(first, Convert.ToInt32(MariaDb.Sql("SELECT IdParent FROM tblPrivacy_Relations WHERE IdAuto=@p0", copy)));
                // (the children are asked afresh through reg: the handles above hold Copy's ended transaction)
                Assert.Equal(1, reg.DataTypesRecords.Count(copy));
                Assert.Equal(1, reg.Recipients.Count(copy));
                Assert.True(reg.DeleteX(false));
                // The counts show DeleteX removed the first entry's data types, recipients and
                // documentation.
                Assert.Equal(0, reg.DataTypesRecords.Count(first) + reg.Recipients.Count(first) + reg.Documentation.Count(first));
                // The second entry and the copy are cleared the same way.
                foreach (int id in new[] { second, copy })
                {
                    Assert.True(reg.Read(id.ToString(), enuExHandling.ThrowException));
                    Assert.True(reg.DeleteX(false));
                }

                // Permissions of an address (joined with its names) and of an employee.
                Privacy_Permissions perm = new Privacy_Permissions(con);
                // The address permission grants constant 99001 and the employee permission grants
                // 99002, both checked.
                perm.Add(); perm.TypeOfContact = 0; perm.IdAdress = "99002"; perm.PrivacyId = 99001; perm.IsChecked = true; perm.Update();
                perm.Add(); perm.TypeOfContact = 2; perm.IdEmployee = "zt1"; perm.PrivacyId = 99002; perm.IsChecked = true; perm.Update();
                DataTable adr = perm.Query("99002", Privacy_Permissions.enuTypeOfContact.Adress, "", enuExHandling.ThrowException);
                // The address query joins the address names, giving Name1.
                Assert.Equal("Zett", adr.Rows[0]["Name1"]);
                // The employee's count is 1, for its one permission.
                Assert.Equal(1, perm.Count("zt1", Privacy_Permissions.enuTypeOfContact.Employee));
                SDCheckedListBoxControl list = new SDCheckedListBoxControl();
                perm.FillListPrivacy(list, "99002", Privacy_Permissions.enuTypeOfContact.Adress);
                // Both start as Indeterminate, so a constant missing from the list fails the
                // asserts below.
                CheckState newsletter = CheckState.Indeterminate, phone = CheckState.Indeterminate;
                for (int i = 0; i < list.Items.Count; i++)
                {
                    if (list.Items[i].Value.ToString() == "99001") newsletter = list.Items[i].CheckState;
                    if (list.Items[i].Value.ToString() == "99002") phone = list.Items[i].CheckState;
                }
                Assert.Equal(CheckState.Checked, newsletter);
                Assert.Equal(CheckState.Unchecked, phone);                   // stored for the employee only
                // Every PRIVPERM constant is listed, at least the two added here.
                perm.FillListPrivacy(list, "", Privacy_Permissions.enuTypeOfContact.Contact);   // a new contact: all listed, none checked
                Assert.True(list.Items.Count >= 2);
                perm.Delete("99002", Privacy_Permissions.enuTypeOfContact.Adress);
                perm.Delete("zt1", Privacy_Permissions.enuTypeOfContact.Employee);
                // Deleting by address and type leaves no permission of 99002.
                Assert.Equal(0, perm.Count("99002", Privacy_Permissions.enuTypeOfContact.Adress));

                // A request runs one month from today.
                Privacy_Request req = new Privacy_Request(con);
                // Update gives the request an end date one month after today, which the next line
                // reads back.
                req.Add(); req.IdCompany = 9901; req.IdAdress = "99002"; req.DescriptionLine1 = "Information"; req.Update();
                Assert.Equal(DateTime.Today.AddMonths(1), Convert.ToDateTime(MariaDb.Sql("SELECT EndDate FROM tblPrivacy_Request WHERE IdCompany=9901")));
                // MaxId is the request just added.
                Assert.True(req.Read(req.MaxId.ToString(), enuExHandling.ThrowException));
                Assert.True(req.Delete(false));

                // The constants and the address are removed, so the test leaves none of its rows
                // behind.
                MariaDb.Sql("DELETE FROM tblConstants WHERE ID LIKE 'zt%'");
                MariaDb.Sql("DELETE FROM tblAdress WHERE ID='99002'");
                Assert.Equal(boxes, MariaDb.BoxesClosed);
            });
        }
    }
}
