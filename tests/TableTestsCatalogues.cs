/*
 * Integration tests that drive the catalogue table classes against a live MariaDB connection and
 * check their effects with direct SQL through MariaDb.Sql. Each test first deletes the rows it
 * will create, then builds records through the handlers' Add, Edit and Update cycle. It reads them
 * back by key, navigation or query, and ends by deleting them again so the tables are left as they
 * were found. List-filling methods are checked on real WinForms controls hosted on a shown form,
 * because the program's screens fill them the same way.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MySqlConnector;
using Xunit;
using ZenlaVik.Tables;
using static ZallaFen.ExHandler;

namespace ZallaFen.Tests
{
    /// <summary>
    /// The catalogue tables of ZenlaVik.Tables on the local MariaDB: specification books,
    /// constants and error catalogues, complaints, file attachments. Each test clears its own rows.
    /// </summary>
    public class TableTestsCatalogues : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test opens its own connection
        /// here and Dispose closes it afterwards.
        /// </summary>
        private readonly MySqlConnection mCon = MariaDb.Open();

        public void Dispose()
        {
            mCon.Dispose();
        }

        /// <summary>Fills a control on a shown form, as the program's screens do.</summary>
        private static T Filled<T>(Form form, T ctl, Action<T> fill) where T : Control
        {
            // The control is added to the form before the form is shown and before filling, so it
            // has a parent and a window handle when the fill method binds or adds items.
            form.Controls.Add(ctl);
            if (!form.Visible) form.Show();
            fill(ctl);
            // Pending window messages are processed so that binding results such as SelectedValue
            // are in place before the caller inspects the control.
            System.Windows.Forms.Application.DoEvents();
            return ctl;
        }

        private static string[] Texts(ListControl ctl)
        {
            // ComboBox and ListBox keep separate item collection types, but both implement IList,
            // so one loop can read either of them.
            var items = ctl is ComboBox ? (System.Collections.IList)((ComboBox)ctl).Items : ((ListBox)ctl).Items;
            string[] texts = new string[items.Count];
            // GetItemText applies the control's DisplayMember, so bound rows come back as their
            // shown text rather than as DataRowView objects.
            for (int i = 0; i < texts.Length; i++) texts[i] = ctl.GetItemText(items[i]);
            return texts;
        }

        [Fact]
        public void SpecificationBookDownToDetails()
        {
            // Child tables are cleared before the books table, deepest level first, so no detail,
            // position, subgroup or group row is left pointing at a deleted book.
            foreach (string table in new[] { "PositionsDetails", "Positions", "SubGroups", "Groups" })
                MariaDb.Sql("DELETE FROM tblSpecification_" + table + " WHERE IdBook LIKE @p0", "T12%");
            MariaDb.Sql("DELETE FROM tblSpecification_Books WHERE ID LIKE @p0", "T12%");

            var book = new Specification_Books(mCon);
            foreach (string id in new[] { "T12A", "T12B" })
            {
                book.Add(id);
                book.DescriptionLine1 = "LV " + id; book.Version = "1";
                book.Update();
            }
            // Adding an ID that already exists is refused with ApplicationException, and a
            // 51-character ID is rejected as out of range.
            Assert.Throws<ApplicationException>(() => book.Add("T12A"));
            Assert.Throws<ArgumentOutOfRangeException>(() => book.Add(new string('X', 51)));
            Assert.True(book.Read("T12A", enuExHandling.ThrowException));
            book.Edit();
            book.Comment = "Rohbau";
            book.Update();
            // The copy T12C takes over the comment just saved on T12A, which the direct SELECT
            // then confirms.
            book.Copy("T12C");
            Assert.Equal("Rohbau", MariaDb.Sql("SELECT Comment FROM tblSpecification_Books WHERE ID = 'T12C'"));

            // Groups, subgroups, positions and details of book A.
            Specification_Groups groups = book.Groups;
            foreach (string nr in new[] { "01", "02" })
            {
                // Add() without an argument leaves the group number open, so it is set afterwards
                // together with the position number text.
                groups.Add();
                groups.GroupNumber = nr; groups.DescriptionLine1 = "Gruppe " + nr; groups.PosNr = nr;
                groups.Update();
            }
            Assert.Throws<ApplicationException>(() => groups.Add("01"));
            Assert.Equal(2, groups.Count("T12A"));
            // Read2 finds a group by its number inside the handler's current book T12A, without
            // naming the book again.
            Assert.True(groups.Read2("02", enuExHandling.ThrowException));
            Assert.Equal("Gruppe 02", groups.DescriptionLine1);
            Assert.True(groups.Read("T12A", "01", enuExHandling.ThrowException));

            var sub = new Specification_SubGroups("T12A", "01", mCon);
            sub.Add();
            sub.SubGroupNumber = "1"; sub.DescriptionLine1 = "Mauerwerk"; sub.PosNr = "01 1";
            sub.Update();
            Assert.True(sub.Read("T12A", "01", "1", enuExHandling.ThrowException));
            Assert.True(sub.Read2("T12A", "01", "01 1", enuExHandling.ThrowException));
            // The closer is stopped immediately after the single Add call, so it only covers the
            // length check on the sub-group number.
            var closer = MariaDb.CloseBoxes();
            Assert.Throws<ArgumentOutOfRangeException>(() => sub.Add(new string('X', 31)));   // numbers have 1 to 30 characters, and no box waits
            closer.Stop();

            var pos = new Specification_Positions("T12A", "01", "1", mCon);
            // With no positions yet the first free number is "1". After numbers 1, 2 and 4 exist,
            // the lowest gap "3" is returned instead of 5.
            Assert.Equal("1", pos.FreePositionNumber(enuExHandling.ThrowException));
            foreach (string nr in new[] { "1", "2", "4" })
            {
                pos.Add();
                pos.PositionNumber = nr; pos.DescriptionLine1 = "Position " + nr; pos.PosNr = "01 1 " + nr;
                pos.PiecePricePurchase = 100; pos.PiecePriceSales = 120;
                pos.Update();
            }
            Assert.Equal("3", pos.FreePositionNumber(enuExHandling.ThrowException));
            Assert.Throws<ApplicationException>(() => pos.Add("2"));
            Assert.True(pos.Read("T12A", "01", "1", "2", enuExHandling.ThrowException));
            // With a purchase price of 100 and a sales price of 120 the handler reports a
            // surcharge of 20, which is checked to six decimals.
            Assert.Equal(20, pos.CalculatedSurcharge, 6);
            // Read3 locates a position through its full position text "01 1 4" alone, and the
            // number field then holds "4".
            Assert.True(pos.Read3("01 1 4", enuExHandling.ThrowException));
            Assert.Equal("4", pos.PositionNumber);
            Assert.Equal(3, pos.Query(enuExHandling.ThrowException).Rows.Count);
            string g = "", s = "", p = "";
            // FillDetailsFromPosNr splits the space-separated text into group "01", sub-group "1"
            // and position "4" through its ref parameters.
            Specification_Positions.FillDetailsFromPosNr("01 1 4", ref g, ref s, ref p);
            Assert.Equal(new[] { "01", "1", "4" }, new[] { g, s, p });

            // Add(id) and so Copy set the keys above their own number (in book B).
            var groupsB = new Specification_Groups("T12B", mCon);
            groupsB.Add("01"); groupsB.DescriptionLine1 = "Gruppe B"; groupsB.Update();
            groupsB.Copy("02");
            Assert.Equal("Gruppe B", MariaDb.Sql("SELECT DescriptionLine1 FROM tblSpecification_Groups WHERE IdBook=@p0 AND GroupNumber=@p1", "T12B", "02"));
            var subB = new Specification_SubGroups("T12B", "01", mCon);
            subB.Add("1"); subB.DescriptionLine1 = "Putz"; subB.Update();
            subB.Copy("2");
            Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblSpecification_SubGroups WHERE IdBook=@p0 AND GroupNumber=@p1", "T12B", "01"));
            var posB = new Specification_Positions("T12B", "01", "1", mCon);
            posB.Add("1"); posB.DescriptionLine1 = "Position B"; posB.Update();
            posB.Copy("2");
            Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblSpecification_Positions WHERE IdBook=@p0 AND SubGroupNumber=@p1", "T12B", "1"));
            // Before any Read, the sub-groups keep the handler's own book on every get.
            var groupsC = new Specification_Groups("T12B", mCon);
            groupsC.GroupNumber = "01";
            // The SubGroups property already answers before any Read, using the book given to the
            // constructor and the group number set on the line above.
            Assert.NotNull(groupsC.SubGroups);
            Assert.True(groupsC.SubGroups.Read("2", enuExHandling.ThrowException));

            Assert.True(pos.Read("T12A", "01", "1", "2", enuExHandling.ThrowException));
            Specification_PositionsDetails details = pos.Details;
            Assert.Equal(1, details.NextLine());
            foreach (double minutes in new[] { 30.0, 15.0 })
            {
                details.Add();
                details.Line = details.NextLine();
                details.DescriptionLine1 = "Arbeit"; details.Minutes = minutes; details.SalaryPrice = 50; details.SurchargeSalary = 10;
                details.MaterialPrice = 20; details.SurchargeMaterial = 25; details.Quantity = 3; details.PriceUnit = 1;
                details.Update();
            }
            Assert.Equal(3, details.NextLine());
            // The position's minutes are 45 after the two details of 30 and 15 minutes are saved,
            // so the position carries their sum.
            Assert.Equal(45, pos.Minutes);
            Assert.True(details.Read("T12A", "01", "1", "2", "1", enuExHandling.ThrowException));
            details.Edit();
            details.DescriptionLine2 = "Mauern";
            details.Update();
            DataTable dt = details.Query(enuExHandling.ThrowException);
            Assert.Equal(2, dt.Rows.Count);
            // The expected values agree with this arithmetic: 30 minutes at a salary price of 50
            // is 25, plus the 10 % surcharge gives 27.5. Material is 20 plus 25 % times quantity
            // 3, which is 75.
            Assert.Equal(27.5, Convert.ToDouble(dt.Rows[0]["SalaryCalculated"]), 6);
            Assert.Equal(25, Convert.ToDouble(dt.Rows[0]["SalaryCalculatedExcl"]), 6);
            Assert.Equal(75, Convert.ToDouble(dt.Rows[0]["MaterialCalculated"]), 6);
            Assert.Equal("Mauern", dt.Rows[0]["DescriptionLine2"]);

            using (var form = new Form())
            {
                // Books are listed by their first description line, so the text "LV T12A" from the
                // setup must appear.
                var books = Filled(form, new ListBox(), x => book.FillListControl(x));
                Assert.Contains("LV T12A", Texts(books));
                var groupList = Filled(form, new ComboBox(), x => groups.FillListControl(x, "T12A", ""));
                Assert.Equal(new[] { "Gruppe 01", "Gruppe 02" }, Texts(groupList));
                var subList = Filled(form, new ComboBox(), x => sub.FillListControl(x, "T12A", "01"));
                Assert.Equal(new[] { "Mauerwerk" }, Texts(subList));
                // With the last argument true the positions are listed by their description texts,
                // in number order 1, 2, 4.
                var posList = Filled(form, new ComboBox(), x => pos.FillListControl(x, "T12A", "01", "1", null, true));
                Assert.Equal(new[] { "Position 1", "Position 2", "Position 4" }, Texts(posList));
                var posValues = Filled(form, new ComboBox(), x => pos.FillListControl(x, "T12A", "01", "1", null, false));
                Assert.IsType<int>(posValues.SelectedValue);                   // the value is the column ID
                // Details of position 2 bind an integer ID as their value, just as the positions
                // do.
                var detailValues = Filled(form, new ListBox(), x => details.FillListControl(x, "T12A", "01", "1", "2", null));
                Assert.IsType<int>(detailValues.SelectedValue);
            }

            // Deleting a position takes its details; deleting a book takes everything below it.
            Assert.True(pos.Read("T12A", "01", "1", "4", enuExHandling.ThrowException));
            // Deleting position 4 leaves exactly positions 1 and 2 in book T12A.
            Assert.True(pos.Delete(false));
            Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblSpecification_Positions WHERE IdBook = 'T12A'"));
            details.DeleteAll(enuExHandling.ThrowException);
            // After DeleteAll the re-read position reports 0 minutes. The -1 fallback makes the
            // assertion fail if the read itself fails.
            Assert.Equal(0d, pos.Read("T12A", "01", "1", "2", enuExHandling.ThrowException) ? pos.Minutes : -1);
            Assert.True(groups.Read("T12A", "02", enuExHandling.ThrowException));
            Assert.True(groups.Delete(false));
            Assert.True(book.Read("T12A", enuExHandling.ThrowException));
            // Deleting the book removes every level below it, and the loop that follows checks
            // each child table for leftover T12A rows.
            Assert.True(book.Delete(false));
            foreach (string table in new[] { "PositionsDetails", "Positions", "SubGroups", "Groups" })
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblSpecification_" + table + " WHERE IdBook = 'T12A'"));
            foreach (string id in new[] { "T12B", "T12C" })
            {
                Assert.True(book.Read(id, enuExHandling.ThrowException));
                Assert.True(book.Delete(false));
            }
        }

        [Fact]
        public void ConstantsAndErrorCatalogues()
        {
            // Error codes and groups are keyed by their own test prefix T13E, and constants by the
            // grouping T13GRP.
            MariaDb.Sql("DELETE FROM tblConstants WHERE `Grouping` = @p0", "T13GRP");
            MariaDb.Sql("DELETE FROM tblError_Codes WHERE `Grouping` = @p0", "T13E");
            MariaDb.Sql("DELETE FROM tblError_Groups WHERE ID LIKE @p0", "T13E%");

            // Constants: the ID is built from grouping and number on every update.
            var c = new Constants(mCon);
            c.Add();
            c.Grouping = "T13GRP"; c.Nr = 7; c.Lettering = "Zahlbar in {Nettotage} Tagen";
            c.Update();
            c.Add();
            c.Grouping = "T13GRP"; c.Nr = 12; c.Lettering = null;
            c.Update();
            // The constant with grouping T13GRP and number 7 gets the ID "T13GRP_0007": the
            // grouping, an underscore and the number padded to four digits.
            Assert.Equal("T13GRP_0007", MariaDb.Sql("SELECT ID FROM tblConstants WHERE `Grouping` = @p0 AND Nr = 7", "T13GRP"));

            Assert.True(c.Read("T13GRP", 7, enuExHandling.ThrowException));
            c.Edit();
            c.Lettering = "Rein netto";
            c.Update();
            Assert.Equal("Rein netto", MariaDb.Sql("SELECT Lettering FROM tblConstants WHERE ID = @p0", "T13GRP_0007"));
            // The key must not change in an edit; a second record with the same key is refused.
            c.Edit();
            // Changing the number during an edit would change the derived ID, so Update refuses it
            // with ApplicationException.
            c.Nr = 8;
            Assert.Throws<ApplicationException>(() => c.Update());
            c.Add();
            c.Grouping = "T13GRP"; c.Nr = 12;
            // A second T13GRP/12 record gets past the handler but is rejected by the database
            // itself, so a MySqlException surfaces here.
            Assert.Throws<MySqlException>(() => c.Update());
            // A missing number returns false with IgnoreException and throws ApplicationException
            // with ThrowException, which is the pattern every Read here follows.
            Assert.False(c.Read("T13GRP", 99, enuExHandling.IgnoreException));
            Assert.Throws<ApplicationException>(() => c.Read("T13GRP", 99, enuExHandling.ThrowException));

            Assert.True(c.Read("T13GRP_0007", enuExHandling.ThrowException));
            // MoveNext from "T13GRP_0007" lands on "T13GRP_0012", the next ID in this grouping,
            // and MovePrevious returns to number 7.
            Assert.True(c.MoveNext("T13GRP_0007", enuExHandling.ThrowException));
            Assert.Equal("T13GRP_0012", c.ID);
            Assert.True(c.MovePrevious("T13GRP_0012", enuExHandling.ThrowException));
            Assert.Equal(7, Convert.ToInt32(c.Nr));

            DataTable dt = c.GetDataTable("T13GRP");
            // The Description column joins number and lettering with " - ", so the null lettering
            // of number 12 gives "12 - ".
            Assert.Equal(new object[] { "7 - Rein netto", "12 - " }, new object[] { dt.Rows[0]["Description"], dt.Rows[1]["Description"] });
            // The extra arguments rename the text and value columns, and the values still come
            // back in number order, 7 before 12.
            dt = c.GetDataTable("T13GRP", "Text", "Value");
            Assert.Equal(12, Convert.ToInt32(dt.Rows[1]["Value"]));

            // The arguments are title, first name and last name. A combined placeholder joins its
            // parts with single spaces, and an empty title leaves no leading space.
            Assert.Equal("Sehr geehrter Dr. Muster, Hallo Anna", Constants.ReplaceVarsContact("Sehr geehrter {Titel+Name}, Hallo {Vorname}", "Dr.", "Anna", "Muster"));
            Assert.Equal("Anna Muster", Constants.ReplaceVarsContact("{Titel+Vorname+Name}", "", "Anna", "Muster"));
            string pay = Constants.ReplaceVarsPayment("{Nettotage}/{Skontotage}/{Skonto%}/{Skontowert}/{Skontozahlungswert}", 30, 10, 2f, new DateTime(2024, 1, 1), 3);
            Assert.StartsWith("30/10/2", pay);
            // Only the start and the end of the payment text are compared: the net days, the
            // discount days and the discount value, followed by the amount after discount.
            Assert.EndsWith("/3/147", pay);
            var ps = new ParamString("Quantity=5|Measure=NULL");
            // The ParamString value NULL for Measure is replaced by nothing, so only the quantity
            // and the literal word remain.
            Assert.Equal("5 Stück", Constants.ReplaceVarsPositionField("{Quantity} Stück{Measure}", ps));
            // The quantity is formatted with "0.000" in the current culture, so the expected value
            // is built the same way instead of as a fixed string.
            Assert.Equal(2.5.ToString("0.000") + " / 100", Constants.ReplaceVarsSurcharge("{Menge} / {Preiseinheit}", 2.5f, 1, 2, 100, 0, 0));

            using (var form = new Form())
            {
                // Without an empty-entry text the combo shows only the lettering, and the null
                // lettering of number 12 appears as an empty string.
                var combo = Filled(form, new ComboBox(), x => c.FillListControl("T13GRP", x));
                Assert.Equal(new[] { "Rein netto", "" }, Texts(combo));
                // With an empty-entry text, that entry comes first, and the items show number and
                // lettering.
                var list = Filled(form, new ListBox(), x => c.FillListControl("T13GRP", x, "(keine)"));
                Assert.Equal(new[] { "(keine)", "7 - Rein netto", "12 - " }, Texts(list));

                // Error groups with their codes.
                var g = new Error_Groups(mCon);
                g.mbUseSqlValidation = true;                              // its own INSERT and UPDATE are no injection
                Assert.False(TableHandler.CheckForSqlInjection("Notable"));
                g.Add();
                g.ID = "T13E"; g.Description = "Elektrik";
                // The main and sub group values are written through FieldValSet, and Read2 later
                // finds the group by exactly this pair.
                g.FieldValSet("IdObjectMainGroup", "M1"); g.FieldValSet("IdObjectSubGroup", "S1");
                g.Update();
                g.Add();
                g.ID = "T13E2"; g.Description = "Richard, unendlich";      // a name holds "char", a word the infinity fix
                g.Update();
                Assert.Equal("Richard, unendlich", MariaDb.Sql("SELECT Description FROM tblError_Groups WHERE ID = 'T13E2'"));
                Assert.True(TableHandler.CheckForSqlInjection("SELECT CHAR(39)"));
                Assert.True(g.Read2("M1", "S1", enuExHandling.ThrowException));
                Assert.Equal("Elektrik", g.Description);
                // An unknown sub group S9 gives false rather than an exception because
                // IgnoreException is passed.
                Assert.False(g.Read2("M1", "S9", enuExHandling.IgnoreException));
                // MoveNext moves by ID, so from "T13E" the next group is "T13E2".
                Assert.True(g.MoveNext("T13E", enuExHandling.ThrowException));
                Assert.Equal("T13E2", g.ID);
                var groups = Filled(form, new ComboBox(), x => g.FillListControl(x, null));
                Assert.Contains("T13E - Elektrik", Texts(groups));

                Error_Codes codes = g.Codes;
                foreach (string id in new[] { "E01", "E02" })
                {
                    codes.Add();
                    codes.ID = id; codes.Grouping = "T13E"; codes.ErrorType = "A"; codes.Description = "Kurzschluss " + id;
                    codes.Update();
                }
                codes.Add();
                codes.ID = "E01"; codes.Grouping = "T13E"; codes.ErrorType = "B";
                codes.Update();
                Assert.True(codes.Read2("T13E", "E02", "A", enuExHandling.ThrowException));
                codes.Edit();
                codes.Details = "Sicherung";
                codes.Update();
                Assert.Equal("Sicherung", MariaDb.Sql("SELECT Details FROM tblError_Codes WHERE ID = 'E02' AND `Grouping` = @p0 AND ErrorType = 'A'", "T13E"));
                Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblError_Codes WHERE ID = 'E01' AND `Grouping` = @p0", "T13E"));
                Assert.False(codes.Read2("T13E", "E03", "A", enuExHandling.IgnoreException));
                using (var tx = mCon.BeginTransaction())                  // the codes of a group in a transaction
                    Assert.True(new Error_Groups(mCon, tx).Codes.Read2("T13E", "E01", "A", enuExHandling.ThrowException));
                // Only codes of grouping T13E and error type A are listed, so the type B row of
                // E01 does not appear.
                var codeList = Filled(form, new ListBox(), x => codes.FillListControl("T13E", "A", x));
                Assert.Equal(new[] { "E01 - Kurzschluss E01", "E02 - Kurzschluss E02" }, Texts(codeList));

                // DeleteAll removes every code of the grouping, whatever its error type.
                codes.DeleteAll("T13E");
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblError_Codes WHERE `Grouping` = @p0", "T13E"));
                Assert.True(g.Read("T13E2", enuExHandling.ThrowException));
                Assert.True(g.Delete(false));
                Assert.True(g.Read("T13E", enuExHandling.ThrowException));
                Assert.True(g.Delete(false));
            }
            Assert.True(c.Read("T13GRP", 12, enuExHandling.ThrowException));
            Assert.True(c.Delete(false));
            Assert.True(c.Read("T13GRP", 7, enuExHandling.ThrowException));
            Assert.True(c.Delete(false));
            Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblConstants WHERE `Grouping` = @p0", "T13GRP"));
        }

        [Fact]
        public void ComplaintWithTeamAndActions()
        {
            // The complaint tables are emptied completely because the test later relies on
            // MAX(IdComplaint) and MoveFirst seeing only its own rows. Actions and team rows are
            // deleted before the complaints that own them.
            MariaDb.Sql("DELETE FROM tblComplaint_Action");
            MariaDb.Sql("DELETE FROM tblComplaint_Team");
            MariaDb.Sql("DELETE FROM tblComplaint");
            MariaDb.Sql("DELETE FROM tblEmployees WHERE ID = @p0", "T14EMP");
            // The employee is inserted without a first name, and queries later show it as the
            // surname followed by ", " with nothing after it.
            MariaDb.Sql("INSERT INTO tblEmployees (ID, Surname, Forename) VALUES (@p0, @p1, @p2)", "T14EMP", "Muster", null);
            MariaDb.Sql("DELETE FROM tblConstants WHERE ID = @p0", "COMPSTATE_0002");
            // State number 2 of the COMPSTATE constants gives the state text that the extended
            // action query shows for IdComplaintState 2.
            MariaDb.Sql("INSERT INTO tblConstants (ID, `Grouping`, Nr, Lettering) VALUES (@p0, @p1, @p2, @p3)", "COMPSTATE_0002", "COMPSTATE", 2, "In Arbeit");

            var c = new Complaint(mCon);
            foreach (string nr in new[] { "R-1", "R-2" })
            {
                c.Add();
                c.ComplaintNumber = nr; c.IdComplaintState = 2; c.StartDate = new DateTime(2024, 3, 1); c.EndDate = new DateTime(2024, 3, 9);
                c.CostsInternal = 120.5; c.CostsExternal = 30;
                c.Update();
            }
            // Complaint IDs are generated by the database, so the ID of R-1 is read back by its
            // number.
            int id1 = Convert.ToInt32(MariaDb.Sql("SELECT IdComplaint FROM tblComplaint WHERE ComplaintNumber = 'R-1'"));
            Assert.True(c.Read(id1.ToString(), enuExHandling.ThrowException));
            // CostsTotal adds internal and external costs: 120.5 plus 30 is 150.5.
            Assert.Equal(150.5, c.CostsTotal);
            c.Edit();
            c.ErrorDescription = "Riss im Gehäuse";
            c.Update();
            Assert.True(c.MoveNext(id1.ToString(), enuExHandling.ThrowException));
            Assert.Equal("R-2", c.ComplaintNumber);
            // From the last complaint, R-2, MoveNext finds nothing and returns false.
            Assert.False(c.MoveNext(c.IdComplaint.ToString(), enuExHandling.IgnoreException));
            Assert.Throws<ApplicationException>(() => c.Read("999999", enuExHandling.ThrowException));
            Assert.True(c.Read(id1.ToString(), enuExHandling.ThrowException));
            Assert.Equal("Riss im Gehäuse", c.ErrorDescription);

            // Team and actions of the first complaint.
            Complaint_Team team = c.Team;
            team.Add(); team.IdComplaint = id1; team.IdEmployee = "T14EMP"; team.Role = "Leitung"; team.Update();
            // A team member whose employee ID has no tblEmployees row is still saved, and its
            // Employee column comes back as DBNull.
            team.Add(); team.IdComplaint = id1; team.IdEmployee = "NOBODY"; team.Role = "Prüfer"; team.Update();
            Complaint_Action actions = c.Actions;
            var types = new[] { Complaint_Action.ComplaintActionType.Immediate, Complaint_Action.ComplaintActionType.Planed, Complaint_Action.ComplaintActionType.Planed };
            for (int i = 0; i < types.Length; i++)
            {
                actions.Add();
                // The action type is stored as the integer value of the enum, and PosNr runs 1 to
                // 3 in insertion order.
                actions.IdComplaint = id1; actions.IdActionType = (int)types[i]; actions.PosNr = i + 1; actions.IdEmployee = "T14EMP";
                actions.EndDate = new DateTime(2024, 3, 5); actions.CompletelyProcessed = true; actions.Description = "Maßnahme " + (i + 1);
                actions.Update();
            }
            // The team is sorted by Role, and the boolean argument keeps the order ascending, so
            // "Leitung" comes before "Prüfer".
            DataTable dt = team.Query(id1, "Role", true, enuExHandling.ThrowException);
            Assert.Equal(new object[] { "Leitung", "Prüfer" }, new[] { dt.Rows[0]["Role"], dt.Rows[1]["Role"] });
            Assert.Equal("Muster, ", dt.Rows[0]["Employee"]);
            Assert.Equal(DBNull.Value, dt.Rows[1]["Employee"]);
            Assert.Equal(3, actions.Count(id1));
            // Counting with a type filter gives only the two planned actions out of the three.
            Assert.Equal(2, actions.Count(id1, Complaint_Action.ComplaintActionType.Planed));
            // The order text is used as given, so the planned actions come back as PosNr 3, then
            // 2.
            dt = actions.Query(id1, Complaint_Action.ComplaintActionType.Planed, "ORDER BY PosNr DESC", enuExHandling.ThrowException);
            Assert.Equal(new object[] { 3, 2 }, new object[] { Convert.ToInt32(dt.Rows[0]["PosNr"]), Convert.ToInt32(dt.Rows[1]["PosNr"]) });
            // An order clause naming an unknown column makes the query fail, and with
            // IgnoreException the result is null.
            Assert.Null(actions.Query(id1, Complaint_Action.ComplaintActionType.Planed, "NoSuchColumn", enuExHandling.IgnoreException));

            // The action report over complaint, article, address and attachments.
            var att = new FileAttachments(mCon);
            att.Add(); att.SourceTable = "tblComplaint"; att.SourceField = "IdComplaint"; att.SourceId = id1.ToString(); att.FileName = "foto.jpg"; att.Update();
            dt = new DataTable();
            // ExtendedQuery provides the SELECT with its joins for the chosen database type, and
            // the test appends the WHERE and ORDER BY clauses with the aliases C and CA.
            using (var cmd = new MySqlCommand(Complaint_Action.ExtendedQuery(DataHandler.SupportedDatabases.MySql) + " WHERE C.IdComplaint = @id ORDER BY CA.PosNr", mCon))
            {
                cmd.Parameters.AddWithValue("@id", id1);
                new MySqlDataAdapter(cmd).Fill(dt);
            }
            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal("Sofortmaßnahme", dt.Rows[0]["ActionType"]);
            Assert.Equal("geplante Abstellmaßnahme", dt.Rows[1]["ActionType"]);
            Assert.Equal("In Arbeit", dt.Rows[0]["ComplaintState"]);
            // The single attachment saved against the complaint is counted on every action row of
            // that complaint.
            Assert.Equal(1L, Convert.ToInt64(dt.Rows[0]["AttachmentCount"]));
            Assert.Equal("Muster, ", dt.Rows[0]["Employee"]);

            // A copy is open again, without number and end date, with its own team and actions.
            c.Copy();
            int id3 = Convert.ToInt32(MariaDb.Sql("SELECT MAX(IdComplaint) FROM tblComplaint"));
            var copy = new Complaint(mCon);
            Assert.True(copy.Read(id3.ToString(), enuExHandling.ThrowException));
            Assert.Equal("", copy.ComplaintNumber);
            Assert.Equal(DBNull.Value, copy.EndDate);
            Assert.Equal("Riss im Gehäuse", copy.ErrorDescription);
            Assert.Equal(3, copy.Actions.Count(id3));
            // The copied actions come without end date and with CompletelyProcessed cleared, while
            // the originals of complaint 1 are left unchanged at three.
            Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblComplaint_Action WHERE IdComplaint = @p0 AND (EndDate IS NOT NULL OR CompletelyProcessed <> 0)", id3));
            Assert.Equal(2, copy.Team.Query(id3, "", enuExHandling.ThrowException).Rows.Count);
            Assert.Equal(3, actions.Count(id1));

            // Deleting a complaint removes its team and actions.
            Assert.True(copy.Delete(false));
            Assert.True(c.Read(id1.ToString(), enuExHandling.ThrowException));
            Assert.True(c.Delete(false));
            Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblComplaint_Action"));
            Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblComplaint_Team"));
            // With the copy and R-1 gone, only R-2 remains, so MoveFirst reaches it for the last
            // delete.
            Assert.True(c.MoveFirst(enuExHandling.ThrowException));
            Assert.True(c.Delete(false));
            Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblComplaint"));
            // Empty field and ID arguments leave those filters out, so all attachments of
            // tblComplaint are removed.
            att.DeleteX("tblComplaint", "", "");
            MariaDb.Sql("DELETE FROM tblEmployees WHERE ID = @p0", "T14EMP");
            MariaDb.Sql("DELETE FROM tblConstants WHERE ID = @p0", "COMPSTATE_0002");
        }

        [Fact]
        public void FileAttachmentsLocatedQueriedAndCopied()
        {
            MariaDb.Sql("DELETE FROM tblFileAttachments");
            MariaDb.Sql("DELETE FROM tblConstants WHERE `Grouping` = 'DMSSTATE' AND Nr = 3");
            MariaDb.Sql("INSERT INTO tblConstants (ID, `Grouping`, Nr, Lettering) VALUES (@p0, @p1, @p2, @p3)", "DMSSTATE_0003", "DMSSTATE", 3, "Geprüft");

            var a = new FileAttachments(mCon);
            int[] ids = new int[3];
            string[][] rows =
            {
                new[] { "tblDocs", "IdDoc|IdDocType|IdCompany", "457|12|3", "Rechnung.PDF", "Kunden", "2023", "2023-05-04" },
                new[] { "tblDocs", "IdDoc|IdDocType|IdCompany", "457|12|3", "Foto.jpg", "Kunden", "2024", "2024-01-10" },
                new[] { "tblAdress", "ID", "K100", "Vertrag.pdf", "Lieferanten", "A'B", "2024-02-01" },
            };
            for (int i = 0; i < rows.Length; i++)
            {
                a.Add();
                // Add fills UserCreated with "ADMIN" before any field is set.
                Assert.Equal("ADMIN", a.UserCreated);
                a.SourceTable = rows[i][0]; a.SourceField = rows[i][1]; a.SourceId = rows[i][2];
                a.FilePath = "/srv/docs"; a.FileName = rows[i][3]; a.FreeField1 = rows[i][4]; a.FreeField2 = rows[i][5];
                a.DateCreated = DateTime.Parse(rows[i][6]);
                a.Update();
                // IdAuto is generated by the database, so each new ID is read back as the current
                // maximum.
                ids[i] = Convert.ToInt32(MariaDb.Sql("SELECT MAX(IdAuto) FROM tblFileAttachments"));
            }

            // Locate within one source, edit and update.
            Assert.True(a.Locate(0, "tblDocs", "", "457|12|3", TableHandler.enuMoveDirections.MoveFirst, enuExHandling.ThrowException));
            Assert.Equal(ids[0], Convert.ToInt32(a.IdAuto));
            Assert.Equal(0, Convert.ToInt32(a.IdState));
            // Without any source filter the next attachment after the first one is simply the next
            // IdAuto.
            Assert.True(a.Locate(ids[0], "", "", "", TableHandler.enuMoveDirections.MoveNext, enuExHandling.IgnoreException));   // no source filter
            Assert.Equal(ids[1], Convert.ToInt32(a.IdAuto));
            Assert.True(a.Locate(ids[0], "tblDocs", "", "457|12|3", TableHandler.enuMoveDirections.MoveNext, enuExHandling.ThrowException));
            Assert.Equal("Foto.jpg", a.FileName);
            // Within the tblDocs source there is nothing after the second attachment, so the call
            // returns false.
            Assert.False(a.Locate(ids[1], "tblDocs", "", "457|12|3", TableHandler.enuMoveDirections.MoveNext, enuExHandling.IgnoreException));
            // The third attachment belongs to tblAdress, so looking for it at the current position
            // within tblDocs fails and throws.
            Assert.Throws<ApplicationException>(() => a.Locate(ids[2], "tblDocs", "", "", TableHandler.enuMoveDirections.ActualPosition, enuExHandling.ThrowException));
            Assert.True(a.Read(ids[0].ToString(), enuExHandling.ThrowException));
            a.Edit();
            a.IdState = 3;
            a.Details = "Rechnung.PDF";
            a.Update();
            Assert.True(a.Read(ids[0].ToString(), enuExHandling.ThrowException));
            // A Details text without key=value pairs becomes the ContentId as a whole and leaves
            // OCRText empty. The next edit shows that pairs are split into both fields.
            Assert.Equal("Rechnung.PDF", a.ContentId);
            Assert.Equal("", a.OCRText);
            a.Edit();
            a.Details = "ContentId=cid01|OCRText=Summe 12 Euro";
            a.Update();
            Assert.True(a.Read(ids[0].ToString(), enuExHandling.ThrowException));
            Assert.Equal("cid01", a.ContentId);
            Assert.Equal("Summe 12 Euro", a.OCRText);
            // The alternate path is built from the source ID parts: document 457, type 12, the
            // company padded to eight digits, then the file name.
            Assert.Equal("457_12_00000003_Rechnung.PDF", a.AlternateFilePath);

            Assert.Equal(2, a.Count("tblDocs", "IdDoc|IdDocType|IdCompany", "457|12|3"));
            // Exists with an empty ID matches any attachment of the table, while the unknown ID
            // K999 finds none.
            Assert.True(a.Exists("tblAdress", "", "", enuExHandling.ThrowException));
            Assert.False(a.Exists("tblAdress", "", "K999", enuExHandling.ThrowException));

            // Queries: by source (with state and employee), extension, year and month, free fields.
            DataTable dt = a.Query("tblDocs", "", "457|12|3", enuExHandling.ThrowException, " ORDER BY A.IdAuto", true);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Geprüft", dt.Rows[0]["StateDescription"]);
            Assert.Equal("PDF", dt.Rows[0]["Extension"]);
            Assert.Equal("jpg", dt.Rows[1]["Extension"]);
            // The extension filter "pdf" matches both Rechnung.PDF and Vertrag.pdf, so case is
            // ignored.
            Assert.Equal(2, a.Query("pdf", enuExHandling.ThrowException).Rows.Count);
            // The year and the year-month filters go by DateCreated, and only Foto.jpg falls in
            // the first month of the given year.
            Assert.Equal(2, a.Query(2024, enuExHandling.ThrowException).Rows.Count);
            Assert.Equal("Foto.jpg", a.Query(2024, 1, enuExHandling.ThrowException).Rows[0]["FileName"]);
            // The free-field value containing an apostrophe still matches exactly, and empty
            // filter values are left out of the query.
            Assert.Equal("Vertrag.pdf", a.Query("Lieferanten", "A'B", "", "", "", enuExHandling.ThrowException).Rows[0]["FileName"]);
            Assert.Equal(3, a.Query("", "", "", "", "", enuExHandling.ThrowException).Rows.Count);
            Assert.Null(a.Query("tblDocs", "", "", enuExHandling.IgnoreException, " ORDER BY NoSuchColumn"));

            // PDF and pdf are reported as one extension.
            Assert.Equal(new[] { "PDF", "jpg" }, a.UsedFileExtensions(enuExHandling.ThrowException).ToArray());
            Assert.Equal(new[] { "2023", "2024" }, a.UsedYears(enuExHandling.ThrowException).OrderBy(y => y).ToArray());
            Assert.Equal(new[] { "tblAdress", "tblDocs" }, a.UsedSourceTables(enuExHandling.ThrowException).OrderBy(y => y).ToArray());
            // No attachment has a lock, so the list holds a single empty value.
            Assert.Equal(new[] { "" }, a.UsedLockGuids(enuExHandling.ThrowException).ToArray());

            // The folder tree of the free fields.
            Assert.Equal(new[] { "Kunden", "Lieferanten" }, a.GetHierarchyFirstLevel(enuExHandling.ThrowException).ToArray());
            // Level 2 lists the distinct FreeField2 values under the first-level value "Kunden".
            Assert.Equal(new[] { "2023", "2024" }, a.GetHierarchyLevel(2, "Kunden", enuExHandling.ThrowException).ToArray());
            Assert.Equal(new[] { "" }, a.GetHierarchyLevel3("Lieferanten", "A'B", enuExHandling.ThrowException).ToArray());
            Assert.Empty(a.GetHierarchyLevel4("Kunden", "2024", "", enuExHandling.ThrowException));
            Assert.Empty(a.GetHierarchyLevel5("Kunden", "2024", "", "", enuExHandling.ThrowException));
            // There is no hierarchy level 6, so the call returns null with IgnoreException.
            Assert.Null(a.GetHierarchyLevel(6, enuExHandling.IgnoreException));

            // A document's attachments copied to another document, and to an e-mail (types 95, 96).
            a.CopyDocsAttachments(457, 12, 3, 500, 12, 3);
            Assert.Equal(2, a.Count("tblDocs", "IdDoc|IdDocType|IdCompany", "500|12|3"));
            a.CopyDocsAttachments(500, 12, 3, 77, 95, 1);
            // For an e-mail target of type 95 the copies get the source field "ID" and the source
            // ID company|type|document, here "1|95|77". The Details text comes along unchanged.
            Assert.Equal(2, a.Count("tblDocs", "ID", "1|95|77"));
            Assert.Equal("ContentId=cid01|OCRText=Summe 12 Euro", a.Query("tblDocs", "ID", "1|95|77", enuExHandling.ThrowException, " ORDER BY A.IdAuto", true).Rows[0]["Details"]);

            // An empty field argument leaves only table and source ID as the filter, so just the
            // copies for document 500 are removed.
            a.DeleteX("tblDocs", "", "500|12|3");
            Assert.Equal(0, a.Count("tblDocs", "IdDoc|IdDocType|IdCompany", "500|12|3"));
            Assert.True(a.Read(ids[2].ToString(), enuExHandling.ThrowException));
            Assert.True(a.Delete(false));
            // Empty field and ID remove every remaining tblDocs attachment, after which the table
            // must be empty.
            a.DeleteX("tblDocs", "", "");
            Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblFileAttachments"));
            MariaDb.Sql("DELETE FROM tblConstants WHERE `Grouping` = 'DMSSTATE' AND Nr = 3");
        }
    }
}
