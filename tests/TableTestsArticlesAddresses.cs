using System;
using System.Data;
using System.Windows.Forms;
using MySqlConnector;
using Xunit;
using ZallaFen;
using ZenlaVik.Tables;
using static ZallaFen.ExHandler;

namespace ZallaFen.Tests
{
    /// <summary>The table classes of the jobs T1, T2, T3 and T5 on the local MariaDB.</summary>
    public class TableTestsArticlesAddresses
    {
        private static void Clear(params string[] tables)
        {
            foreach (string t in tables) MariaDb.Sql("DELETE FROM " + t);
        }

        private static void AssertFails(Action call)
        {
            Assert.ThrowsAny<Exception>(call);
        }

        [Fact]
        public void T1_AddressWithContactsHistoryRelationsAndSums()
        {
            using (MySqlConnection con = MariaDb.Open())
            {
                Clear("tblAdress", "tblAdress_Contacts", "tblAdress_History", "tblRelations", "tblCountries", "tblCities", "tblCompanies",
                      "tblDocs", "tblDocs_Details", "tblDocs_Recipients");

                Countries country = new Countries(con);
                country.Add();
                country.Nr = 1; country.Country = "Deutschland"; country.Shortcut = "DE"; country.VAT1 = 19; country.IsMemberOfEU = true;
                country.Update();
                Assert.True(country.ReadISO("DE", enuExHandling.ThrowException));
                Assert.Equal(19.0, Convert.ToDouble(country.VAT1));

                Adress adr = new Adress(con);
                adr.Add("71001");
                Assert.Equal(0, Convert.ToInt32(adr.IdAccount));
                adr.CompanyName1 = "Holzbau Meier"; adr.IdCountry = 1; adr.IsClient = true; adr.IsSupplier = false; adr.IsObstructed = false;
                adr.Update();
                adr.Add("71002");
                adr.CompanyName1 = "Meier & Sohn"; adr.IsClient = false; adr.IsSupplier = true; adr.IsObstructed = false;
                adr.Update();
                AssertFails(() => adr.Add("71001"));                 // a duplicate ID ends in the class's ThrowException
                AssertFails(() => adr.Add("7100000000000001"));      // IDs have 1 to 15 characters

                Assert.True(adr.Read("71001", enuExHandling.ThrowException));
                Assert.Equal("Holzbau Meier", adr.CompanyName1);
                adr.Edit();
                adr.City = "Ulm";
                adr.Update();
                Assert.Equal("Ulm", MariaDb.Sql("SELECT City FROM tblAdress WHERE ID='71001'"));
                Assert.True(adr.MoveFirst(enuExHandling.ThrowException));
                Assert.Equal("71001", adr.ID);
                Assert.True(adr.MoveNext("71001", enuExHandling.ThrowException));
                Assert.Equal("71002", adr.ID);
                Assert.False(adr.MoveNext("71002", enuExHandling.IgnoreException));
                Assert.False(adr.Read("79999", enuExHandling.IgnoreException));
                Assert.Equal(2, adr.Query("Meier").Rows.Count);
                Assert.Single(adr.Query(true, false).Rows);

                // contacts of the address, read back and in a list control
                adr.Read("71001", enuExHandling.ThrowException);
                Adress_Contacts contact = adr.Contacts;
                contact.Add();
                contact.IdAdress = "71001"; contact.Surname = "Meier"; contact.Forename = "Eva";
                contact.Update();
                Assert.True(contact.Read("71001", "Meier", "Eva", enuExHandling.ThrowException));
                Assert.Single(contact.GetDataTable("71001").Rows);
                using (ListBox box = new ListBox())
                using (Form form = new Form())
                {
                    form.Controls.Add(box);
                    contact.FillListControlForeAndSurename("71001", box);
                    Assert.Equal(1, box.Items.Count);
                    country.FillListControl(box);
                    Assert.Equal(1, box.Items.Count);

                    Cities city = new Cities(con);
                    city.Add();
                    city.FieldValSet("ID", 1); city.Country = "DE"; city.Zip = "89073"; city.City = "Ulm";
                    city.Update();
                    Assert.True(city.Read("DE", "89073", enuExHandling.ThrowException));
                    Assert.False(city.Read("DE", "00000", enuExHandling.IgnoreException));
                    city.FillListControl(box, "DE", "89%", null);
                    Assert.Equal("Ulm", ((DataRowView)box.Items[0])["City"]);

                    Companies company = new Companies(con);
                    company.Add(1);
                    company.Lettering = "Zentrale"; company.IdAdress = "71001";
                    company.Update();
                    AssertFails(() => company.Add(1));
                    ComboBox combo = new ComboBox();
                    form.Controls.Add(combo);
                    company.FillListControl(combo);
                    Assert.Equal("Zentrale", combo.Text);
                }

                // history entry with its free ID
                Adress_History history = new Adress_History(con);
                history.Add();
                history.IdAdress = "71001"; history.Subject = "Anruf"; history.DateOfReport = DateTime.Today;
                history.Update();
                Assert.Single(history.GetDataTable("71001").Rows);

                // Copy takes every field but the key and the Outlook link
                adr.Copy("71003");
                Assert.True(adr.Read("71003", enuExHandling.ThrowException));
                Assert.Equal("Ulm", adr.City);

                // sales from a document: 2 x 50 net, 19 % VAT, purchase 2 x 30
                MariaDb.Sql("INSERT INTO tblDocs (IdCompany, IdDocType, IdDoc, DocDate, DocsShowRebatInPiecePrice, AdditionalRebat) VALUES (1, 30, 1, @p0, 0, 0)", new DateTime(2024, 5, 2));
                MariaDb.Sql("INSERT INTO tblDocs_Recipients (IdCompany, IdDocType, IdDoc, Line, IdAdress, IdCountry) VALUES (1, 30, 1, 1, '71001', 1)");
                MariaDb.Sql("INSERT INTO tblDocs_Details (IdCompany, IdDocType, IdDoc, Line, PosType, Quantity, PiecePrice, PlusMinusPercent, PlusMinusPercent2, PriceUnit, IdVAT, PurchasePriceMisc) " +
                            "VALUES (1, 30, 1, 1, 'A', 2, 50, 0, 0, 1, 1, 30)");
                double[] sums = adr.SumsFromDocs("71001", "1", new DateTime(2024, 5, 1), new DateTime(2024, 5, 2), 30);
                Assert.Equal(new[] { 100.0, 19.0, 2.0, 60.0 }, sums);
                Assert.Equal(0.0, adr.SalesFromDocs("71001", "1", new DateTime(2024, 5, 3), new DateTime(2024, 5, 9), 30));

                // a related address cannot be deleted; Delete takes its contacts with it
                Relations rel = new Relations(con);
                rel.Add();
                rel.SourceTable = "tblAdress"; rel.SourceField = "ID"; rel.SourceId = "71001"; rel.TargetTable = "tblDocs"; rel.TargetField = "IdDoc"; rel.TargetId = "1";
                rel.Update();
                Assert.Single(rel.Query("tblAdress", "", "71001", "", "", "", enuExHandling.ThrowException).Rows);
                adr.Read("71001", enuExHandling.ThrowException);
                AssertFails(() => adr.Delete(false));
                rel.DeleteX("tblAdress", "", "71001");
                Assert.True(adr.Delete(false));
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblAdress_Contacts WHERE IdAdress='71001'"));
                Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblAdress"));

                Clear("tblAdress", "tblAdress_History", "tblCountries", "tblCities", "tblCompanies", "tblDocs", "tblDocs_Details", "tblDocs_Recipients");
            }
        }
    }
}
