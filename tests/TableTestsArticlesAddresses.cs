/*
 * Integration tests that drive the table classes for addresses, articles, rebate groups, price
 * lists, shops and calculations against a live MariaDB connection from MariaDb.Open. Each test
 * first empties its tables with MariaDb.Clear, so counts and single-row checks start from a known
 * state. It then runs a class through Add, field assignment and Update, or Read, Edit and Update,
 * and checks the outcome through the class's own reads or through raw MariaDb.Sql queries. Rows
 * that no class writes here, such as documents, vouchers and metal prices, are inserted with
 * parameterised SQL. Each test clears tables again before its connection is disposed.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MySqlConnector;
using Xunit;
using ZallaFen;
using ZenlaVik.Tables;
using static ZallaFen.ExHandler;

namespace ZallaFen.Tests
{
    /// <summary>The table classes of addresses, articles, price lists and calculations on the local MariaDB.</summary>
    public class TableTestsArticlesAddresses
    {
        /// <summary>
        /// Runs one address record through countries, contacts, cities, companies, history,
        /// copying, sales and payment sums, relations and deletion, all on one shared connection.
        /// </summary>
        [Fact]
        public void AddressWithContactsHistoryRelationsAndSums()
        {
            // Every table object in this test takes this connection, and the using block closes it
            // at the end.
            using (MySqlConnection con = MariaDb.Open())
            {
                // Emptying these tables first is what makes the exact counts later in the test
                // hold, such as the two cities and the two remaining addresses.
                MariaDb.Clear("tblAdress", "tblAdress_Contacts", "tblAdress_History", "tblRelations", "tblCountries", "tblCities", "tblCompanies",
                      "tblDocs", "tblDocs_Details", "tblDocs_Recipients", "tblVouchers");

                // Country number 1 is the IdCountry later given to the address and to the document
                // recipient, and its VAT1 of 19 matches the 19 % used in the sums.
                Countries country = new Countries(con);
                country.Add();
                country.Nr = 1; country.Country = "Deutschland"; country.Shortcut = "DE"; country.VAT1 = 19; country.IsMemberOfEU = true;
                country.Update();
                // ReadISO finds the country by its two-letter shortcut rather than by its number.
                Assert.True(country.ReadISO("DE", enuExHandling.ThrowException));
                Assert.Equal(19.0, Convert.ToDouble(country.VAT1));

                Adress adr = new Adress(con);
                // Add takes the key and starts a new record; the test expects IdAccount to start
                // at 0.
                adr.Add("71001");
                Assert.Equal(0, Convert.ToInt32(adr.IdAccount));
                adr.CompanyName1 = "Holzbau Meier"; adr.IdCountry = 1; adr.IsClient = true; adr.IsSupplier = false; adr.IsObstructed = false;
                adr.Update();
                // A second Add on the same object begins a new record, so the first address must
                // already have been written by the Update before it.
                adr.Add("71002");
                adr.CompanyName1 = "Meier & Sohn"; adr.IsClient = false; adr.IsSupplier = true; adr.IsObstructed = false;
                adr.Update();
                Assert.Throws<ApplicationException>(() => adr.Add("71001"));                 // a duplicate ID ends in the class's ThrowException
                // The rejected key has 16 characters, one more than the allowed 15.
                Assert.Throws<ArgumentOutOfRangeException>(() => adr.Add("7100000000000001"));      // IDs have 1 to 15 characters

                // Changing a stored row needs Read, then Edit, then Update; the raw SELECT below
                // checks that the new city reached the table and not only the object.
                Assert.True(adr.Read("71001", enuExHandling.ThrowException));
                adr.Edit();
                adr.City = "Ulm";
                adr.Update();
                Assert.Equal("Ulm", MariaDb.Sql("SELECT City FROM tblAdress WHERE ID='71001'"));
                // With IgnoreException a missing key makes Read return false instead of throwing.
                Assert.False(adr.Read("79999", enuExHandling.IgnoreException));
                // Both stored company names contain the search text, so the query returns 2 rows.
                Assert.Equal(2, adr.Query("Meier").Rows.Count);
                // The two addresses have opposite client and supplier flags, so only one matches
                // this pair of flags.
                Assert.Single(adr.Query(true, false).Rows);

                // contacts of the address, read back and in a list control
                adr.Read("71001", enuExHandling.ThrowException);
                // The contacts object comes from the address that was just read, but IdAdress is
                // still set explicitly on the new contact.
                Adress_Contacts contact = adr.Contacts;
                contact.Add();
                contact.IdAdress = "71001"; contact.Surname = "Meier"; contact.Forename = "Eva";
                contact.Update();
                // A contact is found by its address, surname and forename together.
                Assert.True(contact.Read("71001", "Meier", "Eva", enuExHandling.ThrowException));
                Assert.Single(contact.GetDataTable("71001").Rows);
                contact.Edit(); contact.Export = true; contact.Update();
                Assert.Single(contact.GetDataTable("", "true").Rows);     // the export flag as text, as the callers pass it
                // Once Export is set, the filter "0" finds no contact.
                Assert.Empty(contact.GetDataTable("", "0").Rows);
                using (ListBox box = new ListBox())
                using (Form form = new Form())
                {
                    form.Controls.Add(box);
                    // The box holds one entry after the contact fill and still one after the
                    // country fill, so each fill replaces the items rather than appending to them.
                    contact.FillListControlForeAndSurename("71001", box);
                    Assert.Equal(1, box.Items.Count);
                    country.FillListControl(box);
                    Assert.Equal(1, box.Items.Count);

                    Cities city = new Cities(con);
                    city.Add();
                    // FieldValSet writes the ID column directly for the first city; the second
                    // city below gets no ID from the class.
                    city.FieldValSet("ID", 1); city.Country = "DE"; city.Zip = "89073"; city.City = "Ulm";
                    city.Update();
                    Assert.True(city.Read("DE", "89073", enuExHandling.ThrowException));
                    Assert.False(city.Read("DE", "00000", enuExHandling.IgnoreException));
                    // "89%" is a LIKE pattern on the zip code; the items are DataRowView rows, so
                    // the box is filled from a data source.
                    city.FillListControl(box, "DE", "89%", null);
                    Assert.Equal("Ulm", ((DataRowView)box.Items[0])["City"]);
                    city.Add();                                             // the class sets no ID: the database numbers the city
                    city.Country = "DE"; city.Zip = "10115"; city.City = "Berlin";
                    city.Update();
                    Assert.True(city.Read("DE", "10115", enuExHandling.ThrowException));
                    Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblCities"));

                    Companies company = new Companies(con);
                    // A company is added under an explicit number, and the Add at 90 with the same
                    // number is expected to throw.
                    company.Add(1);
                    company.Lettering = "Zentrale"; company.IdAdress = "71001";
                    company.Update();
                    Assert.Throws<ApplicationException>(() => company.Add(1));
                    // The combo box is placed on the form and is disposed together with it.
                    ComboBox combo = new ComboBox();
                    form.Controls.Add(combo);
                    company.FillListControl(combo);
                    // With a single company, the combo shows its lettering as the selected text.
                    Assert.Equal("Zentrale", combo.Text);
                }

                // history entry with its free ID
                Adress_History history = new Adress_History(con);
                // Add without a key; the history class supplies the ID itself.
                history.Add();
                history.IdAdress = "71001"; history.Subject = "Anruf"; history.DateOfReport = DateTime.Today;
                history.Update();
                Assert.Single(history.GetDataTable("71001").Rows);

                // Copy takes every field but the key and the Outlook link
                adr.Copy("71003");
                Assert.True(adr.Read("71003", enuExHandling.ThrowException));
                Assert.Equal("Ulm", adr.City);

                // sales from a document of the afternoon of the last day: 2 x 50 net, 19 % VAT, purchase 2 x 30
                MariaDb.Sql("INSERT INTO tblDocs (IdCompany, IdDocType, IdDoc, DocDate, DocsShowRebatInPiecePrice, AdditionalRebat) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                            1, 30, 1, new DateTime(2024, 5, 2, 15, 0, 0), 0, 0);
                // The recipient row ties document 1 of type 30 in company 1 to address 71001 and
                // country 1.
                MariaDb.Sql("INSERT INTO tblDocs_Recipients (IdCompany, IdDocType, IdDoc, Line, IdAdress, IdCountry) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", 1, 30, 1, 1, "71001", 1);
                // One article line: quantity 2 at piece price 50 per price unit 1, no percentages,
                // VAT id 1 and other purchase cost 30.
                MariaDb.Sql("INSERT INTO tblDocs_Details (IdCompany, IdDocType, IdDoc, Line, PosType, Quantity, PiecePrice, PlusMinusPercent, PlusMinusPercent2, PriceUnit, IdVAT, PurchasePriceMisc) " +
                            "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)", 1, 30, 1, 1, "A", 2, 50, 0, 0, 1, 1, 30);
                // The document time is the afternoon of the range's last day and is still counted,
                // so the end date covers that whole day; the array reads net 2*50=100, VAT 19 % of
                // 100=19, quantity 2, purchase 2*30=60.
                double[] sums = adr.SumsFromDocs("71001", "1", new DateTime(2024, 5, 1), new DateTime(2024, 5, 2), 30);
                Assert.Equal(new[] { 100.0, 19.0, 2.0, 60.0 }, sums);
                // A range that begins the day after the document yields 0.
                Assert.Equal(0.0, adr.SalesFromDocs("71001", "1", new DateTime(2024, 5, 3), new DateTime(2024, 5, 9), 30));
                // A null article id sums over all articles; with one document it gives the same
                // four values as the address sums.
                Assert.Equal(sums, new Articles(con).SumsFromDocs(null, "1", new DateTime(2024, 5, 1), new DateTime(2024, 5, 2), 30));   // all articles
                // a payment of 119 at 19 % in the afternoon of the last day
                MariaDb.Sql("INSERT INTO tblVouchers (IdCompany, IdDocType, IdDoc, IdAdress, DateOfPayment, AmountOfPayment, GrossAmount, NetAmount, VAT1) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                            1, 30, "1", "71001", new DateTime(2024, 5, 2, 15, 0, 0), 119, 119, 100, 19);
                // Only net and VAT are returned: gross 119 splits into 100 net and 19 VAT, and the
                // afternoon payment still falls inside the last day.
                Assert.Equal(new[] { 100.0, 19.0 }, adr.SumsFromPayments("71001", "1", "", new DateTime(2024, 5, 1), new DateTime(2024, 5, 2), false));

                // a related address cannot be deleted; Delete takes its contacts with it
                Relations rel = new Relations(con);
                rel.Add();
                // The relation points from address 71001 in tblAdress to document 1 in tblDocs.
                rel.SourceTable = "tblAdress"; rel.SourceField = "ID"; rel.SourceId = "71001"; rel.TargetTable = "tblDocs"; rel.TargetField = "IdDoc"; rel.TargetId = "1";
                rel.Update();
                // Empty strings leave the other filters open, so only the source table and source
                // id select the row.
                Assert.Single(rel.Query("tblAdress", "", "71001", "", "", "", enuExHandling.ThrowException).Rows);
                adr.Read("71001", enuExHandling.ThrowException);
                // While a relation names the address as its source, Delete is expected to throw
                // instead of returning false.
                Assert.Throws<ApplicationException>(() => adr.Delete(false));
                // DeleteX removes the relations of source 71001; after that, Delete succeeds.
                rel.DeleteX("tblAdress", "", "71001");
                Assert.True(adr.Delete(false));
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblAdress_Contacts WHERE IdAdress='71001'"));
                // 71002 and the copy 71003 remain.
                Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblAdress"));

                MariaDb.Clear("tblAdress", "tblAdress_History", "tblCountries", "tblCities", "tblCompanies", "tblDocs", "tblDocs_Details", "tblDocs_Recipients", "tblVouchers");
            }
        }

        /// <summary>
        /// Runs articles through keys, navigation, search order, assemblies, bulk prices, stock,
        /// allocation, suppliers, movements, stock analysis, metal prices and groups.
        /// </summary>
        [Fact]
        public void ArticleWithAssemblyBulkPricesStockAndMovements()
        {
            using (MySqlConnection con = MariaDb.Open())
            {
                MariaDb.Clear("tblArticles", "tblArticles_Assemblies", "tblArticles_BulkPrices", "tblArticles_Stock", "tblArticles_Movements", "tblArticles_Groups", "tblArticles_Supplier");

                Articles art = new Articles(con);
                // A new article starts with sales price unit 1.
                art.Add("P1");
                Assert.Equal(1, Convert.ToInt32(art.SalesPriceUnit));
                art.DescriptionLine1 = "Schraube"; art.PurchasePrice = 10; art.PurchasePriceUnit = 0; art.MustHaveStock = true;
                art.Update();
                Assert.Equal(1, Convert.ToInt32(MariaDb.Sql("SELECT PurchasePriceUnit FROM tblArticles WHERE ID='P1'")));   // a price unit 0 is stored as 1
                // A1 becomes the assembly that contains P1 further down.
                art.Add("A1");
                art.DescriptionLine1 = "Baugruppe Schraube";
                art.Update();
                Assert.Throws<ApplicationException>(() => art.Add("P1"));
                Assert.False(art.Read("X9", enuExHandling.IgnoreException));
                // With an empty filter, the first record is A1 even though P1 was added first.
                Assert.True(art.MoveFirstX("", enuExHandling.ThrowException));                  // no filter
                Assert.Equal("A1", art.ID);
                // The filter is passed as a fragment beginning with " AND ", which narrows the
                // records to IDs starting with A.
                Assert.True(art.MoveLastX(" AND ID LIKE 'A%'", enuExHandling.ThrowException));
                Assert.Equal("A1", art.ID);
                // The exact match comes before A1, which the table holds first
                DataTable hits = art.Query("Schraube");
                // The exact description match P1 is listed before A1, whose description only
                // contains the search word.
                Assert.Equal(new object[] { "P1", "A1" }, hits.Rows.Cast<DataRow>().Select(r => r["ID"]));

                // A1 holds 2 x 3 pieces of P1 at 10: its purchase price is 60
                art.Read("A1", enuExHandling.ThrowException);
                // The assembly object follows the article loaded last, A1.
                Articles_Assemblies part = art.Assembly;
                part.Add();
                // Two pieces of quantity 3 each, at P1's purchase price of 10, give 2*3*10 = 60.
                part.Line = 1; part.PosType = "A"; part.ArticleId = "P1"; part.Pieces = 2; part.Quantity = 3;
                part.Update();
                part.Add();
                part.Line = 2; part.PosType = "A"; part.ArticleId = "A1";
                Assert.Throws<ApplicationException>(() => part.Update());                    // an assembly cannot contain itself
                Assert.True(art.HasAssembly);
                Assert.Equal(60.0, art.PurchasePriceIncludingAssemblies(true), 6);
                // The copy A2 gets assembly lines; the count is 1 because the self-referencing
                // line was never saved.
                art.Copy("A2", true);
                Assert.Equal(1L, MariaDb.Sql("SELECT COUNT(*) FROM tblArticles_Assemblies WHERE IdArticle='A2'"));

                // bulk price of P1 by quantity and date
                Articles_BulkPrices bulk = new Articles_BulkPrices(con);
                // IdArticle is set once before both Adds; Count("P1") returning 2 at the end shows
                // that both lines belong to P1.
                bulk.IdArticle = "P1";
                bulk.Add();
                bulk.QuantityFrom = 1; bulk.QuantityTo = 9; bulk.Price = 10; bulk.UseForSale = true;
                bulk.Update();
                bulk.Add();
                bulk.QuantityFrom = 10; bulk.QuantityTo = 99; bulk.Price = 8; bulk.UseForSale = true;
                bulk.FromDate = new DateTime(2024, 1, 1); bulk.ToDate = new DateTime(2024, 6, 30);
                bulk.Update();
                // Quantity 5 lies in 1 to 9, so the first line's price 10 applies.
                Assert.Equal(10.0, bulk.GetBulkPrice(false, 5, "", new DateTime(2024, 3, 1)));
                // Quantity 20 lies in 10 to 99, and the date is inside the second line's validity,
                // so the price is 8.
                Assert.Equal(8.0, bulk.GetBulkPrice(false, 20, "", new DateTime(2024, 3, 1)));
                // Outside that validity, quantity 20 fits no other line, and the result is 0
                // rather than the price 10.
                Assert.Equal(0.0, bulk.GetBulkPrice(false, 20, "", new DateTime(2024, 9, 1)));
                Assert.Equal(2, bulk.Count("P1"));

                // stock and a movement of P1
                Articles_Stock stock = new Articles_Stock(con);
                stock.Add();
                stock.IdCompany = 1; stock.IdArticle = "P1"; stock.IdStockRoom = 1; stock.Stock = 5;
                stock.Update();
                // A stock row is keyed by company, article and stock room.
                Assert.True(stock.Read(1, "P1", 1, enuExHandling.ThrowException));
                stock.Edit();
                stock.Stock = 3;
                stock.Update();
                // The explicit article id lets the stock be asked for P1 while A1 is still the
                // loaded article.
                Assert.Equal(3f, art.StockQuantity("P1", "", "1", ""));                    // P1 keeps stock, though the loaded article doesn't
                art.Read("P1", enuExHandling.ThrowException);
                // After P1 is loaded, the overload without an article id answers for it, again 3
                // after the edit.
                Assert.Equal(3f, art.StockQuantity("", "1", ""));
                // a production order of company 2 is no allocation of company 1
                MariaDb.Sql("DELETE FROM tblDocs WHERE IdDocType=21");
                MariaDb.Sql("DELETE FROM tblDocs_Details WHERE IdDocType=21");
                // The order belongs to company 2, is not completely processed and has a production
                // quantity of 1.
                MariaDb.Sql("INSERT INTO tblDocs (IdCompany, IdDocType, IdDoc, CompletelyProcessed, QuantityProduction) VALUES (2, 21, 1, 0, 1)");
                MariaDb.Sql("INSERT INTO tblDocs_Details (IdCompany, IdDocType, IdDoc, Line, PosType, IdArticle, Quantity, QuantityDelivered) VALUES (2, 21, 1, 1, 'A', 'P1', 4, 0)");
                // Filtering on company 1 leaves out the order, giving 0; an empty company takes
                // the 4 pieces of its line.
                Assert.Equal(0f, art.AllocatedStock("1"));
                Assert.Equal(4f, art.AllocatedStock(""));
                // The supplier object comes from P1, which is loaded now; the raw query at 219
                // confirms the new row carries P1.
                Articles_Suppliers supplier = art.Suppliers;
                supplier.Add();                                                              // keeps the article
                supplier.IdAdress = "71002"; supplier.IdCompany = 1;
                supplier.Update();
                Assert.Equal("P1", MariaDb.Sql("SELECT IdArticle FROM tblArticles_Supplier WHERE IdAdress='71002'"));
                Assert.True(supplier.Exists("71002", enuExHandling.ThrowException));
                // on a lost connection Exists answers as the caller asks: ignored, it reads false
                using (MySqlConnection lost = MariaDb.Open(), lost2 = MariaDb.Open())
                {
                    Articles_Suppliers suppliers = new Articles_Suppliers(lost);
                    Articles_Serialnumbers serials = new Articles_Serialnumbers(lost2);
                    MariaDb.Sql("KILL @p0", lost.ServerThread);
                    MariaDb.Sql("KILL @p0", lost2.ServerThread);
                    // With IgnoreException, the failed lookups report false instead of throwing.
                    Assert.False(suppliers.Exists("71002", enuExHandling.IgnoreException));
                    Assert.False(serials.Exists("P1", "S1", enuExHandling.IgnoreException));
                }
                Articles_Movements move = new Articles_Movements(con);
                move.Add();
                // A sale, not a purchase, of 2 pieces at 12 with no rebates.
                move.IdArticle = "P1"; move.IdCompany = 1; move.DateOfMovement = new DateTime(2024, 5, 2); move.Quantity = 2; move.PiecePrice = 12;
                move.PlusMinusPercent = 0; move.PlusMinusPercent2 = 0; move.AdditionalRebat = 0; move.IsPurchase = false;
                move.Update();
                Assert.Equal(1, move.Count("P1"));
                // Sales in the range are 2*12 = 24.
                Assert.Equal(24.0, art.SalesFromMovements("P1", new DateTime(2024, 5, 1), new DateTime(2024, 5, 2), false), 6);

                // the stock analysis of company 1 leaves out the stock of company 2; a correction of 1 makes the reckoned stock 1
                move.Add();
                // The second movement has quantity 1, price 0 and document type 0, and falls the
                // day after the sale.
                move.IdArticle = "P1"; move.IdCompany = 1; move.IdDocType = 0; move.DateOfMovement = new DateTime(2024, 5, 3); move.Quantity = 1; move.PiecePrice = 0;
                move.PlusMinusPercent = 0; move.PlusMinusPercent2 = 0; move.AdditionalRebat = 0; move.IsPurchase = false;
                move.Update();
                stock.Add();
                // Company 2 holds 7 pieces of P1 in its own stock room 1.
                stock.IdCompany = 2; stock.IdArticle = "P1"; stock.IdStockRoom = 1; stock.Stock = 7;
                stock.Update();
                // The analysis for company 1 is a single row whose stock is 3, not 3+7.
                DataRow analysis = (DataRow)Assert.Single(stock.Query("", "1", true, true, enuExHandling.ThrowException).Rows);
                Assert.Equal(3.0, Convert.ToDouble(analysis["Lagerstand"]));
                Assert.Equal(2.0, Convert.ToDouble(analysis["Abweichung"]));                        // 3 - 1

                // the newest metal price of the article's material, alone and in a surcharge formula
                MariaDb.Sql("DELETE FROM tblMetalPricing WHERE Materialnumber=@p0", 77);
                // The same material number @p1 is used for both rows; 4.5 carries the later date
                // and 3.5 the earlier one.
                MariaDb.Sql("INSERT INTO tblMetalPricing (MetalDate, Materialnumber, PricePer1) VALUES (@p0, @p1, @p2), (@p3, @p1, @p4)",
                            new DateTime(2024, 5, 1), 77, 4.5, new DateTime(2024, 4, 1), 3.5);
                art.IdMaterial = 77;
                // The newest price, 4.5, is returned rather than the older 3.5.
                Assert.Equal(4.5, art.CurrentMetalPrice());
                // The placeholder in braces is replaced by the current metal price of material 77,
                // giving 4.5*2.
                Assert.Equal("4.5*2", art.SurchargeFormula("{Metallpreis}*2", 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 77));
                MariaDb.Sql("DELETE FROM tblMetalPricing WHERE Materialnumber=@p0", 77);

                // groups in a list control
                Articles_Groups group = new Articles_Groups(con);
                group.Add();
                // G1 has an empty Grouping.
                group.ID = "G1"; group.Grouping = ""; group.Lettering = "Schrauben";
                group.Update();
                using (Form form = new Form())
                using (ListBox box = new ListBox())
                {
                    form.Controls.Add(box);
                    // With null as the second argument, the box lists the single group.
                    group.FillListControl(box, null);
                    Assert.Equal(1, box.Items.Count);
                }

                // The loaded article is P1, so Delete removes it although it is part of A1's
                // assembly; A1 and A2 remain.
                Assert.True(art.Delete(false));
                Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblArticles"));
                MariaDb.Clear("tblArticles", "tblArticles_Assemblies", "tblArticles_BulkPrices", "tblArticles_Stock", "tblArticles_Movements", "tblArticles_Groups", "tblArticles_Supplier");
            }
        }

        /// <summary>
        /// Runs rebate groups, price lists with their lines, rebate lookups, copying, and web shops
        /// with their users.
        /// </summary>
        [Fact]
        public void PriceListWithDetailsRebatGroupsAndShop()
        {
            using (MySqlConnection con = MariaDb.Open())
            {
                MariaDb.Clear("tblPriceLists", "tblPriceLists_Details", "tblRebatGroups", "tblIDS_Shops", "tblIDS_Users", "tblAdress", "tblArticles");
                // The address carries price list VK1, which is how Rebat at 324 reaches the list
                // from an address.
                MariaDb.Sql("INSERT INTO tblAdress (ID, IdPriceList) VALUES (@p0, @p1)", "71001", "VK1");
                // P1 has no rebate group; P2 is in S_Gold, the key of the group created below.
                MariaDb.Sql("INSERT INTO tblArticles (ID, SalesRebatGroup) VALUES (@p0, @p1), (@p2, @p3)", "P1", null, "P2", "S_Gold");

                RebatGroups group = new RebatGroups(con);
                group.Add();
                group.Type = "S"; group.Groupname = "Gold"; group.Amount = 15;
                group.Update();
                // Saving the still-new group a second time changes its existing row: the query
                // finds one row with 20 under ID S_Gold.
                group.Amount = 20; group.Update();                                            // a second save of the new group
                Assert.Equal(20.0, Convert.ToDouble(MariaDb.Sql("SELECT Amount FROM tblRebatGroups WHERE ID='S_Gold'")));
                // The ID is built from Type and Groupname as S_Gold, and the group can be read
                // back by those two parts.
                Assert.True(group.Read("S", "Gold", enuExHandling.ThrowException));
                Assert.Equal("S_Gold", group.ID);
                group.Edit();
                group.Groupname = "Silber";
                Assert.Throws<ApplicationException>(() => group.Update());                   // the key built from Type and Groupname may not change
                using (Form form = new Form())
                using (ListBox box = new ListBox())
                {
                    form.Controls.Add(box);
                    group.FillListControl("S", box);
                    Assert.Equal(1, box.Items.Count);
                    // A null type lists the groups of every type; the count is still 1 because
                    // only one group exists.
                    group.FillListControl(null, box);                                        // no type: the groups of both types
                    Assert.Equal(1, box.Items.Count);
                }

                // price list VK1: a net price for P1, 15 % on the rebate group of P2
                PriceLists list = new PriceLists(con);
                // The list is added as lower-case vk1, yet Read with VK1 finds it and Add("VK1")
                // is a duplicate.
                list.Add("vk1");
                list.Description = "Wiederverkäufer";
                list.Update();
                Assert.True(list.Read("VK1", enuExHandling.ThrowException));
                Assert.Throws<ApplicationException>(() => list.Add("VK1"));
                PriceLists_DetailsOleDb line = list.Details;
                line.Add();
                // KindOfRebat 1 on this article line makes the 9.5 a net price, as the net flag at
                // 325 shows.
                line.Line = 1; line.IdArticle = "P1"; line.KindOfRebat = 1; line.Amount = 9.5;
                line.Update();
                line.Add();
                // This line applies to the rebate group rather than to an article; KindOfRebat 0
                // makes 15 a rebate, not a net price.
                line.Line = 2; line.IdSalesRebatGroup = "S_Gold"; line.KindOfRebat = 0; line.Amount = 15;
                line.Update();
                // net and kind are passed by ref and receive the kind of price found.
                bool net = false; int kind = -1;
                // From address 71001 the lookup reaches price list VK1 and the P1 line, giving 9.5
                // with net set.
                Assert.Equal(9.5f, list.Rebat("71001", "P1", ref net, ref kind));
                Assert.True(net);
                // Asking list VK1 directly for P2 matches through P2's group S_Gold, giving 15
                // with net cleared.
                Assert.Equal(15f, list.RebatFromPricelist("VK1", "P2", ref net, ref kind));
                Assert.False(net);
                // Both lines of the source list are copied to VK2.
                list.Copy("VK2");
                Assert.Equal(2L, MariaDb.Sql("SELECT COUNT(*) FROM tblPriceLists_Details WHERE IdPriceList='VK2'"));
                Assert.True(list.Delete(false));

                // web shop of supplier 71001 with its user; Delete takes the users with it
                IDS_Shops shop = new IDS_Shops(con);
                shop.Add();
                shop.IdShop = "S1"; shop.IdAdress = "71001";
                shop.Update();
                // IdAuto is read back with raw SQL so the user row can be linked to this shop.
                object idShop = MariaDb.Sql("SELECT IdAuto FROM tblIDS_Shops WHERE IdShop='S1'");
                IDS_Users user = shop.Users;
                user.IdAutoShop = idShop; user.UserName = "meier";
                user.Update();
                // The shop can be found by its supplier address as well as by IdAuto.
                Assert.True(shop.ReadIdSupplier("71001", enuExHandling.ThrowException));
                Assert.True(shop.Read(idShop.ToString(), enuExHandling.ThrowException));
                // Reading the shop loads its users, so the user saved above is seen through
                // shop.Users.
                Assert.Equal("meier", shop.Users.UserName);
                Assert.Single(user.Query(idShop.ToString(), enuExHandling.ThrowException).Rows);
                // IdAuto "0" finds no shop; with IgnoreException, Read returns false.
                Assert.False(shop.Read("0", enuExHandling.IgnoreException));
                // The shop is read again before Delete, which removes its users too, as the count
                // of 0 shows.
                shop.Read(idShop.ToString(), enuExHandling.ThrowException);
                Assert.True(shop.Delete(false));
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblIDS_Users"));

                MariaDb.Clear("tblPriceLists", "tblPriceLists_Details", "tblRebatGroups", "tblAdress", "tblArticles");
            }
        }

        /// <summary>
        /// Runs a calculation through defaults on Add and Update, a costed article line, copying,
        /// an address check and deletion.
        /// </summary>
        [Fact]
        public void CalculationWithDetails()
        {
            using (MySqlConnection con = MariaDb.Open())
            {
                MariaDb.Clear("tblCalculations", "tblCalculations_Details", "tblAdress", "tblDocs_Ids");
                // The address must exist for Update to succeed; 79999 at 387 does not.
                MariaDb.Sql("INSERT INTO tblAdress (ID, CompanyName1) VALUES (@p0, @p1)", "71001", "Holzbau Meier");

                Calculations calc = new Calculations(con, 1, 80);
                calc.Add();
                // Add sets DeliveryYear to the current year.
                Assert.Equal(DateTime.Today.Year, Convert.ToInt32(calc.DeliveryYear));
                calc.IdDoc = 1; calc.IdAdress = "71001"; calc.Subject = "Treppe"; calc.Ordertext = ""; calc.AdditionalRebat = 5;
                calc.Update();
                // Update stores the clerk "ADMIN", and the empty Ordertext is stored as a single
                // space.
                Assert.Equal("ADMIN", MariaDb.Sql("SELECT IdClerk FROM tblCalculations WHERE IdDoc=1"));
                Assert.Equal(" ", MariaDb.Sql("SELECT Ordertext FROM tblCalculations WHERE IdDoc=1"));

                // one article line: 2 x (10 material + 30 minutes at 60 an hour + 5 other costs) = 90
                Calculations_Details line = calc.Details;
                line.Add();
                // FieldValSet writes TotalQuantity, Minutes, SalaryPerHour, PurchasePriceMisc and
                // MerchandiseArticle, which are set here only through this setter.
                line.Line = 1; line.PosType = "A"; line.FieldValSet("TotalQuantity", 2); line.PiecePrice = 10; line.PriceUnit = 1;
                line.FieldValSet("Minutes", 30); line.FieldValSet("SalaryPerHour", 60); line.FieldValSet("PurchasePriceMisc", 5); line.FieldValSet("MerchandiseArticle", false);
                line.PlusMinusPercent = 10;
                line.Update();
                // 30 minutes at 60 an hour is 30, plus 10 material and 5 other cost gives 45,
                // times 2 is 90; the 10 % set at 375 is not part of that sum.
                Assert.Equal(90.0, calc.SumPurchase(true), 6);
                // HasGroups is false here because there is only an article line.
                Assert.False(calc.HasGroups);                                           // no group ('T') line

                // Copy returns the new document number, which is nonzero, and the copy has the one
                // detail line.
                int copy = calc.Copy();
                Assert.NotEqual(0, copy);
                Assert.Equal(1L, MariaDb.Sql("SELECT COUNT(*) FROM tblCalculations_Details WHERE IdDoc=@p0", copy));
                Assert.Equal(-5.0, Convert.ToDouble(MariaDb.Sql("SELECT AdditionalRebat FROM tblCalculations WHERE IdDoc=@p0", copy)));   // as stored with the source
                // The copied line holds -10 for the 10 entered at 375, and the copied header holds
                // -5 for the rebate of 5.
                Assert.Equal(-10.0, Convert.ToDouble(MariaDb.Sql("SELECT PlusMinusPercent FROM tblCalculations_Details WHERE IdDoc=@p0", copy)));
                Assert.False(calc.Read("999", enuExHandling.IgnoreException));

                calc.IdAdress = "79999";
                calc.Edit();
                // Update is expected to throw ApplicationException because 79999 is not in
                // tblAdress.
                Assert.Throws<ApplicationException>(() => calc.Update());                    // the address must exist
                // Reading document 1 again reloads the stored record before Delete, which also
                // removes its detail lines.
                calc.Read("1", enuExHandling.ThrowException);
                Assert.True(calc.Delete(false));
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblCalculations_Details WHERE IdDoc=1"));

                MariaDb.Clear("tblCalculations", "tblCalculations_Details", "tblAdress", "tblDocs_Ids");
            }
        }
    }
}
