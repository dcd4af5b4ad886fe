/*
 * Builds a two-column name/value table that describes the current document and binds it to a
 * DevExpress grid. When the grid's default view is an advanced banded view, the view is first
 * rebuilt as one captionless band. That band holds two read-only columns bound to "Fieldname" and
 * "Fieldvalue". The rows come in a fixed order: number and date first, then a block chosen by
 * document type, drawn from the partial class's own properties and helpers such as Recipients,
 * Sums, TargetDocs and CalcWeightSum. Any exception is caught and passed to
 * _clsExHandler.ShowException instead of reaching the caller.
 */
using System;
using System.Data;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid;

using ZallaFen;

namespace ZenlaVik.Tables
{
    public partial class DocsMerchandise :TableHandlerDb
    {
        /// <summary>
        /// Lists fields as table rows rather than columns, so the grid shows one document's
        /// properties vertically, one label and one preformatted string per row. The grid's
        /// DataSource is replaced on each successful call.
        /// </summary>
        public void FillIntoGrid(DevExpress.XtraGrid.GridControl grdX, bool compact)
        {
            try
            {
                // The view is matched by its runtime type's simple name, so both the DevExpress
                // class and the SD-prefixed class enter the rebuild. Any other view type keeps its
                // existing columns and shows data only where their FieldName matches "Fieldname"
                // or "Fieldvalue".
                switch (grdX.DefaultView.GetType().Name)
                {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        var aGrdV = grdX.DefaultView as AdvBandedGridView;
                        var aBandX = new SDGridBand();
                        aBandX.Caption = "";
                        aBandX.Name = "gridBand1";
                        aBandX.OptionsBand.ShowCaption = false;
                        // Bands and columns are cleared before new ones are added, so calling the
                        // method again on the same grid rebuilds the layout instead of stacking
                        // duplicate columns.
                        aBandX.Columns.Clear();
                        aGrdV.Bands.Clear();
                        aGrdV.Columns.Clear();
                        BandedGridColumn aColX;
                        aColX = new BandedGridColumn();
                        aColX.Caption = "Feldname";
                        aColX.FieldName = "Fieldname";
                        aColX.Name = "GridColumnFieldname";
                        aColX.OptionsColumn.AllowEdit = false;
                        // Grouping is allowed but sorting is switched off, so rows stay in the
                        // order they were added below, which keeps related fields such as address
                        // lines together.
                        aColX.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
                        aColX.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                        aColX.OptionsColumn.ReadOnly = true;
                        aColX.Visible = true;
                        aColX.Width = 120;
                        // Each column goes into the band, which places it in the layout, and into
                        // the view's Columns collection, which binds it to the data source; a
                        // banded view needs both.
                        aBandX.Columns.Add(aColX);
                        aGrdV.Columns.Add(aColX);
                        aColX = new BandedGridColumn();
                        aColX.Caption = "Feldinhalt";
                        aColX.FieldName = "Fieldvalue";
                        aColX.Name = "GridColumnFieldvalue";
                        aColX.OptionsColumn.AllowEdit = false;
                        aColX.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
                        aColX.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                        aColX.OptionsColumn.ReadOnly = true;
                        aColX.Visible = true;
                        // The value column is wider than the name column (160 against 120) because
                        // values such as addresses and source references are longer than the
                        // labels.
                        aColX.Width = 160;
                        aBandX.Columns.Add(aColX);
                        aGrdV.Columns.Add(aColX);
                        // The band is attached only after both columns are in it, so the view
                        // receives a complete band in one step.
                        aGrdV.Bands.Add(aBandX);
                        break;
                }
                // Both table columns hold strings, so every number, date and flag below is
                // formatted to text before it is stored; the grid shows these values exactly as
                // built here.
                DataTable aTbl = new DataTable("tbltemp");
                DataColumn aColT = new DataColumn("Fieldname", System.Type.GetType("System.String"));
                aTbl.Columns.Add(aColT);
                aColT = new DataColumn("Fieldvalue", System.Type.GetType("System.String"));
                aTbl.Columns.Add(aColT);
                DataRow aRow = aTbl.NewRow();
                // The document type is converted to int once and then used for both switches and
                // for the comparisons against type constants and the limit of 80.
                int aIdDocType = (int)IdDocType;
                aRow["Fieldname"] = "Nr.";
                aRow["Fieldvalue"] = IdDocFormatted();
                // The specification text is appended only for a specification id above zero. For
                // example, a formatted number "X" with specification 2 becomes "X (text for 2)";
                // with 0 the row keeps the bare number.
                if (Convert.ToInt32(IdDocSpecification) > 0)
                {
                    aRow["Fieldvalue"] = aRow["Fieldvalue"] + " (" + DocSpecificationText(Convert.ToInt32(IdDocSpecification)) + ")";
                }
                aTbl.Rows.Add(aRow);
                aRow = aTbl.NewRow();
                aRow["Fieldname"] = "vom";
                // The document date goes through DataHandler.FormatValue with format code "d", the
                // same call used later for target document dates.
                aRow["Fieldvalue"] = DataHandler.FormatValue(DocDate,"d");
                aTbl.Rows.Add(aRow);
                // An e-mail shows sender and recipient with an e-mail address and a sent date; an
                // incoming e-mail swaps the roles, so the address fields are captioned as sender. A letter shows
                // a postal address and the printed flag. Every other type takes the default branch
                // with totals and status.
                switch (aIdDocType)
                {
                    // An outgoing e-mail lists sender address, recipient id, both company lines,
                    // recipient address, subject and a sent state, in that order; it gets no
                    // totals and no completion row.
                    case cDocTypeEMail:
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Absender";
                        aRow["Fieldvalue"] = Recipients.EmailFrom.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-ID";
                        aRow["Fieldvalue"] = IdAdress.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Firma1";
                        aRow["Fieldvalue"] = CompanyName1.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Firma2";
                        aRow["Fieldvalue"] = CompanyName2.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger eMail";
                        aRow["Fieldvalue"] = Recipients.Email.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Betreff";
                        aRow["Fieldvalue"] = Subject.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Gesendet";
                        // The "Gesendet" row shows the last shipment date as text only when
                        // DataHandler.IsDate accepts it; any other value, such as an empty one, is
                        // shown as "Nein".
                        if (DataHandler.IsDate(Recipients.LastDateOfShipment))
                        {
                            aRow["Fieldvalue"] = Recipients.LastDateOfShipment.ToString();
                        }
                        else
                        {
                            aRow["Fieldvalue"] = "Nein";
                        }
                        aTbl.Rows.Add(aRow);
                        break;
                    // An incoming e-mail reads the same properties as an outgoing one, but
                    // Recipients.Email is labelled as recipient while IdAdress, the company lines
                    // and EmailFrom are labelled as sender. It has no sent row.
                    case cDocTypeEMailIn:
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger";
                        aRow["Fieldvalue"] = Recipients.Email.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Absender-ID";
                        aRow["Fieldvalue"] = IdAdress.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Absender-Firma1";
                        aRow["Fieldvalue"] = CompanyName1.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Absender-Firma2";
                        aRow["Fieldvalue"] = CompanyName2.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Absender eMail";
                        aRow["Fieldvalue"] = Recipients.EmailFrom.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Betreff";
                        aRow["Fieldvalue"] = Subject.ToString();
                        aTbl.Rows.Add(aRow);
                        break;
                    // A letter shows the full postal address, the attention line, the subject and
                    // the printed flag, but no amounts, weights or completion row.
                    case cDocTypeLetter:
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-ID";
                        aRow["Fieldvalue"] = IdAdress.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Firma1";
                        aRow["Fieldvalue"] = CompanyName1.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Firma2";
                        aRow["Fieldvalue"] = CompanyName2.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Strasse";
                        aRow["Fieldvalue"] = Street.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Plz/Ort";
                        aRow["Fieldvalue"] = Zip.ToString() + " " + City.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "zu Händen";
                        aRow["Fieldvalue"] = AttentionTo.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Betreff";
                        aRow["Fieldvalue"] = Subject.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Gedruckt";
                        aRow["Fieldvalue"] = DataHandler.CJaNein(PrintoutOk);
                        aTbl.Rows.Add(aRow);
                        break;
                    // Every other document type gets the recipient address, an optional delivery
                    // address, source and target references, and amounts. It then gets the printed
                    // flag, weights, a type-specific block and, last, the "Erledigt" row.
                    default:
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-ID";
                        aRow["Fieldvalue"] = IdAdress.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Firma1";
                        aRow["Fieldvalue"] = CompanyName1.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Firma2";
                        aRow["Fieldvalue"] = CompanyName2.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Strasse";
                        aRow["Fieldvalue"] = Street.ToString();
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Empfänger-Plz/Ort";
                        aRow["Fieldvalue"] = Zip.ToString() + " " + City.ToString();
                        aTbl.Rows.Add(aRow);
                        // Only orders, service orders and delivery notes show a separate delivery
                        // address block.
                        if ((aIdDocType == cDocTypeOrder) || (aIdDocType == cDocTypeOrderService)|| (aIdDocType == cDocTypeDeliveryNote))
                        {
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Lieferanschrift-Firma1";
                            aRow["Fieldvalue"] = DeliveryAdress1.ToString();
                            aTbl.Rows.Add(aRow);
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Lieferanschrift-Firma2";
                            aRow["Fieldvalue"] = DeliveryAdress2.ToString();
                            aTbl.Rows.Add(aRow);
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Lieferanschrift-Strasse";
                            aRow["Fieldvalue"] = DeliveryStreet.ToString();
                            aTbl.Rows.Add(aRow);
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Lieferanschrift-Plz/Ort";
                            aRow["Fieldvalue"] = DeliveryZip.ToString() + " " + DeliveryCity.ToString();
                            aTbl.Rows.Add(aRow);
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Lieferanschrift-Land";
                            // The delivery country id is converted by DataHandler.CInt and
                            // resolved to its "Country" text through Country.
                            aRow["Fieldvalue"] = Country(DataHandler.CInt(IdDeliveryCountry), "Country");
                            aTbl.Rows.Add(aRow);
                        }
                        if (DataHandler.CInt(SourceIdDoc) != 0)
                        {
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Quellbeleg";
                            aRow["Fieldvalue"] = DocText((int)SourceIdDocType) + " Nr. " + SourceIdCompany.ToString() + "/"+ SourceIdDoc.ToString();
                            aTbl.Rows.Add(aRow);
                        }
                        // TargetDocs returns a table, or null, which skips the block. Each of its
                        // rows adds one "Zielbeleg" entry, so a document with three targets gets
                        // three rows with the same label. Each row needs columns DocText,
                        // IdCompany, IdDoc, DocDate and Description.
                        DataTable aSrcTable = TargetDocs();
                        if (aSrcTable != null)
                        {
                            foreach (DataRow aRow1 in aSrcTable.Rows)
                            {
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Zielbeleg";
                                aRow["Fieldvalue"] = aRow1["DocText"] + " Nr. " + aRow1["IdCompany"] + "/" + aRow1["IdDoc"] + " vom " + DataHandler.FormatValue(aRow1["DocDate"], "d");
                                // The description is appended in parentheses only when it is not
                                // DBNull; an empty but non-null description still adds " ()".
                                if (!Convert.IsDBNull(aRow1["Description"]))
                                {
                                    aRow["Fieldvalue"] = aRow["Fieldvalue"] + " (" + aRow1["Description"] + ")";
                                }
                                aTbl.Rows.Add(aRow);
                            }
                        }
                        // Sums(3) returns an array from which index 0 is read as the net amount
                        // and index 2 as the tax amount; index 1 is not used here.
                        double[] aSums = Sums(3);
                        double aSumWE = aSums[0];
                        double aSumTax = aSums[2];
                        float aHrsD = 0;
                        float aHrsI = 0;
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Nettobetrag";
                        // Format "#,##0.00" gives thousands grouping and two decimals in the
                        // current culture. For example, net 1000 and tax 190 show as 1,000.00 and
                        // 190.00, and the gross row as 1,190.00.
                        aRow["Fieldvalue"] = aSumWE.ToString("#,##0.00");
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Mwst - betrag";
                        aRow["Fieldvalue"] = aSumTax.ToString("#,##0.00");
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Bruttobetrag";
                        aRow["Fieldvalue"] = (aSumWE + aSumTax).ToString("#,##0.00");
                        aTbl.Rows.Add(aRow);
                        // Purchase cost and contribution margin rows appear only for documents
                        // that are not purchase documents and whose type id is below 80.
                        if (!IsPurchaseDoc()&& (aIdDocType < 80))
                        {
                            var aPurchasePriceMaterial = PurchasePriceArticle;
                            var aPurchasePriceLabour = PurchasePriceSalary;
                            // The purchase total is material plus labour. The margin below is net
                            // minus that total: net 1000, material 400 and labour 250 give a total
                            // of 650 and a margin of 350.
                            var aSumPrice = aPurchasePriceMaterial + aPurchasePriceLabour;
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "EK Material";
                            aRow["Fieldvalue"] = aPurchasePriceMaterial.ToString("#,##0.00");
                            aTbl.Rows.Add(aRow);
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "EK Lohn";
                            aRow["Fieldvalue"] = aPurchasePriceLabour.ToString("#,##0.00");
                            aTbl.Rows.Add(aRow);
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Einkaufswert Gesamt";
                            aRow["Fieldvalue"] = aSumPrice.ToString("#,##0.00");
                            aTbl.Rows.Add(aRow);
                            aRow = aTbl.NewRow();
                            aRow["Fieldname"] = "Deckungsbeitrag";
                            aRow["Fieldvalue"] = (aSumWE-aSumPrice).ToString("#,##0.00");
                            aTbl.Rows.Add(aRow);
                        }
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Gedruckt";
                        aRow["Fieldvalue"] = DataHandler.CJaNein(PrintoutOk);
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Nettogewicht";
                        // CalcWeightSum(true) supplies the net weight and CalcWeightSum(false) the
                        // gross weight; its results are stored as returned, without the number
                        // format used for amounts.
                        aRow["Fieldvalue"] = CalcWeightSum(true);
                        aTbl.Rows.Add(aRow);
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Bruttogewicht";
                        aRow["Fieldvalue"] = CalcWeightSum(false);
                        aTbl.Rows.Add(aRow);
                        // The second switch adds rows for a few types only; a type without a case
                        // here, such as a delivery note, goes straight from the weights to the
                        // "Erledigt" row.
                        switch (aIdDocType)
                        {
                            case cDocTypeOrder:
                                // Expected and booked hours come from HoursExpected and
                                // HoursIndeed, and the difference is expected minus booked. For
                                // example, 8 expected and 10 booked show as -2.00.
                                aHrsD = HoursExpected;
                                aHrsI = HoursIndeed;
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Dokument Stunden";
                                aRow["Fieldvalue"] = aHrsD.ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Gebuchte Stunden";
                                aRow["Fieldvalue"] = aHrsI.ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Stunden Differenz";
                                aRow["Fieldvalue"] = (aHrsD-aHrsI).ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Ausgeliefert";
                                // Delivery state is "Nein" when nothing was delivered, "Teilweise"
                                // when delivered is below ordered, and "Komplett" otherwise, which
                                // includes delivering more than ordered. For example, with 10
                                // ordered, 4 gives "Teilweise" and 12 gives "Komplett".
                                if (this.QuantityDelivered == 0)
                                {
                                    aRow["Fieldvalue"] = "Nein";
                                }
                                else
                                {
                                    aRow["Fieldvalue"] = this.QuantityDelivered < this.QuantityOrdered ? "Teilweise" : "Komplett";
                                }
                                aTbl.Rows.Add(aRow);
                                break;
                            case cDocTypeOrderService:
                                aHrsD = HoursExpected;
                                aHrsI = HoursIndeed;
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Dokument Stunden";
                                aRow["Fieldvalue"] = aHrsD.ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Gebuchte Stunden";
                                aRow["Fieldvalue"] = aHrsI.ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Stunden Differenz";
                                aRow["Fieldvalue"] = (aHrsD - aHrsI).ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Termin";
                                // Only the term date is checked with DataHandler.IsDate; when it
                                // passes, the term time is converted as well and appended as a
                                // short time. A date comment follows only while the order is not
                                // completely processed.
                                if (DataHandler.IsDate(ServiceOrder.TermDate))
                                {
                                    DateTime aDate = Convert.ToDateTime(ServiceOrder.TermDate);
                                    // Completed orders get an empty string in place of the date
                                    // comment, so their term line ends with a trailing space.
                                    aRow["Fieldvalue"] = aDate.ToShortDateString() + " " + Convert.ToDateTime(ServiceOrder.TermTime).ToShortTimeString()
                                        + " " + (CompletelyProcessed ? "" : DateTimeUtilities.DateComment(aDate));
                                }
                                else
                                {
                                    // Without a valid term date the "Termin" row is still added,
                                    // with an empty value, so the row count does not depend on the
                                    // date.
                                    aRow["Fieldvalue"] = "";
                                }
                                aTbl.Rows.Add(aRow);
                                break;
                            // Manufacturing orders show only booked hours, with no expected hours
                            // or difference, and report their progress under "Gefertigt" using the
                            // same three-way quantity rule as orders.
                            case cDocTypeOrderManufacturing:
                                aHrsI = HoursIndeed;
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Gebuchte Stunden";
                                aRow["Fieldvalue"] = aHrsI.ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Gefertigt";
                                if (this.QuantityDelivered == 0)
                                {
                                    aRow["Fieldvalue"] = "Nein";
                                }
                                else
                                {
                                    aRow["Fieldvalue"] = this.QuantityDelivered < this.QuantityOrdered ? "Teilweise" : "Komplett";
                                }
                                aTbl.Rows.Add(aRow);
                                break;
                            // Invoices and credit advices show stock, movement, part invoice and payment
                            // figures.
                            case cDocTypeInvoice:
                            case cDocTypeCreditAdvice:
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Vom Lager abgebucht";
                                aRow["Fieldvalue"] = DataHandler.CJaNein(StockUpdated);
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Hat Lagerbewegungen";
                                aRow["Fieldvalue"] = DataHandler.CJaNein(MovementsUpdated);
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Summe Teilrechnungen";
                                // The part invoice total is read including VAT, so it can be
                                // compared with the gross amount above rather than the net one.
                                aRow["Fieldvalue"] = SumPartInvoicesInclVAT.ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Bezahlt";
                                aRow["Fieldvalue"] = AmountOfPayment.ToString("#,##0.00");
                                aTbl.Rows.Add(aRow);
                                break;
                            // Supplier orders show their receipt state as "Geliefert" with the
                            // same quantity rule: zero delivered is "Nein", less than ordered is
                            // "Teilweise", otherwise "Komplett".
                            case cDocTypeSupplierOrder:
                                aRow = aTbl.NewRow();
                                aRow["Fieldname"] = "Geliefert";
                                if (this.QuantityDelivered == 0)
                                {
                                    aRow["Fieldvalue"] = "Nein";
                                }
                                else
                                {
                                    aRow["Fieldvalue"] = this.QuantityDelivered < this.QuantityOrdered ? "Teilweise" : "Komplett";
                                }
                                aTbl.Rows.Add(aRow);
                                break;
                        }
                        // The completion flag is the last row for every document in the default
                        // branch, whatever the type-specific block added.
                        aRow = aTbl.NewRow();
                        aRow["Fieldname"] = "Erledigt";
                        aRow["Fieldvalue"] = DataHandler.CJaNein(CompletelyProcessed);
                        aTbl.Rows.Add(aRow);
                        break;
                }
                // The table is bound only after all rows are built, so a failure partway through
                // leaves the grid's previous data source in place, even though the view's columns
                // may already have been rebuilt.
                grdX.DataSource = aTbl;
            }
            catch (Exception exc)
            {
                // The exception is shown through the shared handler and not rethrown, so callers
                // cannot tell from the return whether the grid was filled.
                _clsExHandler.ShowException(exc);
            }
        }
    }
}
