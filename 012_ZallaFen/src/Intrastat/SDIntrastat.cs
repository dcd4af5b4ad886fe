/*
 * Builds small code lists as two-column DataTables (an integer "ID" and a "Text" string) for kinds
 * of business, statistical procedures for import and export, and kinds of transport, and loads one
 * of them into a Windows Forms list control. FillListControl picks the table by KindOfTable, and
 * the matching private getter builds it anew on each call, choosing the rows by the Version field
 * and each row's text by the Language field. The finished table is handed to
 * ScreenHandler.ListControlFill together with the two column names. Language and Version are plain
 * mutable state read only while a table is built, so changing them affects only fills made
 * afterwards.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace ZallaFen.Intrastat
{
    /// <summary>
    /// Summary description for SDIntrastat.
    /// </summary>
    public class SDIntrastat
    {
        /// <summary>
        /// Default language, kept by the parameterless constructor; rows are shown in German unless
        /// this is set to English.
        /// </summary>
        private IntrastatLanguage iLanguage = IntrastatLanguage.German;
        /// <summary>
        /// Default code set, kept by the parameterless constructor and by the language-only
        /// constructor.
        /// </summary>
        private IntrastatVersion iVersion = IntrastatVersion.Version2;

        #region Public Variables

        /// <summary>
        /// Unbekannte, nicht registrierte UID
        /// </summary>
        public static string sUnknownVatNumberNotRegistered = "QT999999999999";

        /// <summary>
        /// Privatperson ohne UID
        /// </summary>
        public static string sUnknownVatNumberPrivate = "QN999999999999";

        /// <summary>
        /// Sonstige Unternehmen, nicht UID-Pichtige
        /// </summary>
        public static string sUnknownVatNumberOther = "QV999999999999";

        #endregion
        /// <summary>
        /// Used only in the catch block of the four-argument FillListControl overload.
        /// </summary>
        protected ExHandler _clsExHandler = new ExHandler();
        
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SDIntrastat(IntrastatLanguage language, IntrastatVersion version)
        {
            // Set through the properties, which only write the backing fields, so this is the same
            // as assigning iLanguage and iVersion directly.
            this.Language = language;
            this.Version = version;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SDIntrastat(IntrastatLanguage language)
        {
            // Version is not set here, so it stays at the Version2 default.
            this.Language = language;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SDIntrastat()
        {
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Read by AddRowToTable for every row; only IntrastatLanguage.English selects the English
        /// text, and any other value yields German.
        /// </summary>
        public IntrastatLanguage Language
        {
            get { return iLanguage; }
            set { iLanguage = value; }
        }

        /// <summary>
        /// Read by each table getter's switch to decide which codes are added; a value matching no
        /// case yields a table with columns but no rows.
        /// </summary>
        public IntrastatVersion Version
        {
            get { return iVersion; }
            set { iVersion = value; }
        }

        #endregion
        
        #region Helpers

        /// <summary>
        /// Generates DataTable with the text of KindOfBusiness for DropDowns
        /// </summary>
        private DataTable KindOfBusiness
        {
            // Builds a new table on every read with no caching, so each fill reflects the current
            // Language and Version.
            get
            {
                try
                {
                    DataTable dtKindOfBusiness = new DataTable("tblKindOfBusiness");
                    DataColumn xCol;

                    // Type.GetType("System.Int32") resolves to the int type, so IDs are stored as
                    // numbers; for example code 11 is kept as 11, not as the text "11".
                    xCol = new DataColumn("ID", Type.GetType("System.Int32"));
                    dtKindOfBusiness.Columns.Add(xCol);

                    xCol = new DataColumn("Text", Type.GetType("System.String"));
                    dtKindOfBusiness.Columns.Add(xCol);

                    // Version1 adds codes 1 to 9 with German and English text; Version2 adds
                    // two-digit codes from 11 to 99, German only.
                    switch (this.iVersion)
                    {
                        case IntrastatVersion.Version1:
                            AddRowToTable(dtKindOfBusiness, 1, "Geschäft mit Eigentumsübergang und Gegenleistung", "Business with passage of title and return");
                            AddRowToTable(dtKindOfBusiness, 2, "Rücksendung von Ware", "Return of commodity");
                            AddRowToTable(dtKindOfBusiness, 3, "Geschäft mit Eigentumsübergang ohne Gegenleistung", "Business with passage of title without return");
                            AddRowToTable(dtKindOfBusiness, 4, "Warensendung zur Lohnveredelung oder Reparatur", "Consignment of goods to the commission processing or repair");
                            AddRowToTable(dtKindOfBusiness, 5, "Warensendung nach Lohnveredelung oder Reparatur", "Consignment of goods after commission processing or repair");
                            AddRowToTable(dtKindOfBusiness, 6, "Geschäft ohne Eigentumsübergang", "Business without passage of title");
                            AddRowToTable(dtKindOfBusiness, 7, "Warensendung im Rahmen gemeinsamer Verteidigungsprogramme", "Consignment of goods in the context of common defense programs");
                            AddRowToTable(dtKindOfBusiness, 8, "Lieferung von Baumaterial und Ausrüstung", "Supply of building material and equipment");
                            AddRowToTable(dtKindOfBusiness, 9, "Andere Geschäfte", "Other business");
                            break;
                        case IntrastatVersion.Version2:
                            // The three-argument overload passes the German text as the English
                            // text too, so in English mode these Version2 rows still show German.
                            AddRowToTable(dtKindOfBusiness, 11, "Endgültiger Verkauf/Kauf, ausgenommen direkter Handel mit/durch private(n) Verbraucher(n)");
                            AddRowToTable(dtKindOfBusiness, 12, "Direkter Handel mit/durch private(n) Verbraucher(n) (einschließlich Fernverkauf)");
                            AddRowToTable(dtKindOfBusiness, 21, "Rücksendung von Waren");
                            AddRowToTable(dtKindOfBusiness, 22, "Ersatz für zurückgesandte Waren");
                            AddRowToTable(dtKindOfBusiness, 23, "Ersatz (z.B. wegen Garantie) für nicht zurückgesandte Waren");
                            AddRowToTable(dtKindOfBusiness, 31, "Beförderungen in/aus ein(em) Lager (ausgenommen Auslieferungs- und Konsignationslager)");
                            AddRowToTable(dtKindOfBusiness, 32, "Ansichts- oder Probesendungen (einschließlich Auslieferungs- und Konsignationslager)");
                            AddRowToTable(dtKindOfBusiness, 33, "Finanzierungsleasing");
                            AddRowToTable(dtKindOfBusiness, 34, "Geschäfte mit Eigentumsübertragung ohne finanzielle Gegenleistung");
                            AddRowToTable(dtKindOfBusiness, 41, "Waren, die voraussichtlich in den ursprünglichen Ausfuhrmitgliedstaat zurückgelangen");
                            AddRowToTable(dtKindOfBusiness, 42, "Waren, die voraussichtlich nicht in den ursprünglichen Ausfuhrmitgliedstaat zurückgelangen");
                            AddRowToTable(dtKindOfBusiness, 51, "Waren, die in den ursprünglichen Ausfuhrmitgliedstaat zurückgelangen");
                            AddRowToTable(dtKindOfBusiness, 52, "Waren, die nicht in den ursprünglichen Ausfuhrmitgliedstaat zurückgelangen");
                            AddRowToTable(dtKindOfBusiness, 71, "Überführung von Waren in den zollrechtlich freien Verkehr in einem Mitgliedstaat mit anschließender Ausfuhr in einen anderen Mitgliedstaat (für INTRASTAT in Österreich nicht melderelevant)");
                            AddRowToTable(dtKindOfBusiness, 72, "Verbringung von Waren aus einem Mitgliedstaat in einen anderen Mitgliedstaat zur Überführung der Waren in das Ausfuhrverfahren (für INTRASTAT in Österreich derzeit nicht melderelevant)");
                            AddRowToTable(dtKindOfBusiness, 80, "Geschäfte mit Lieferung von Baumaterial und technischen Ausrüstungen im Rahmen von Hoch- oder Tiefbauarbeiten als Teil eines Generalvertrags, bei denen keine einzelnen Waren in Rechnung gestellt werden, sondern eine einzige Rechnung über den Gesamtwert des Vertrags ausgestellt wird");
                            AddRowToTable(dtKindOfBusiness, 91, "Miete, Leihe und Operate Leasing über mehr als 24 Monate");
                            AddRowToTable(dtKindOfBusiness, 99, "Sonstige");
                            break;
                    }

                    // Rows appear in the order of the AddRowToTable calls above, and that is the
                    // order handed to the list control; nothing sorts them.
                    return dtKindOfBusiness;
                }
                catch
                {
                    // Any exception while building yields null rather than a partially filled
                    // table; FillListControl passes that null on to ScreenHandler unchanged.
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds a row to the DataTable
        /// </summary>
        /// <param name="dtRecords">DataTable, to which the record will be added</param>
        /// <param name="iValue">Value</param>
        /// <param name="sTextGerman">The record's German text</param>
        private void AddRowToTable(DataTable dtRecords, int iValue, string sTextGerman)
        {
            // Duplicates the German text into the English slot, so the row reads the same whatever
            // Language is set.
            AddRowToTable(dtRecords, iValue, sTextGerman, sTextGerman);
        }

        /// <summary>
        /// Adds a row to the DataTable
        /// </summary>
        /// <param name="dtRecords">DataTable, to which the record will be added</param>
        /// <param name="iValue">Value</param>
        /// <param name="sTextGerman">The record's German text</param>
        /// <param name="sTextEnglish">The record's English text</param>
        private void AddRowToTable(DataTable dtRecords, int iValue, string sTextGerman, string sTextEnglish)
        {
            // NewRow takes the table's schema, so the "ID" and "Text" columns must already exist
            // before the first call or the indexer assignments below throw.
            DataRow drNew = dtRecords.NewRow();
            drNew["ID"] = (iValue);
            // Any language other than English falls back to German; e.g. with Language = English,
            // code 2 in Version1 gives "Return of commodity".
            drNew["Text"] = (this.iLanguage == IntrastatLanguage.English ? sTextEnglish : sTextGerman);
            // The row is only attached to the table here; before this call NewRow has produced a
            // detached row.
            dtRecords.Rows.Add(drNew);
        }

        /// <summary>
        /// Generates a DataTable with the statistical procedure for imports
        /// </summary>
        private DataTable StatisticProcedureImport
        {
            get
            {
                try
                {
                    // Same two-column layout as KindOfBusiness, so the display and value names
                    // used in FillListControl fit every table.
                    DataTable dtStatisticProcedure = new DataTable("tblStatisticProcedureImport");
                    DataColumn xCol;

                    xCol = new DataColumn("ID", Type.GetType("System.Int32"));
                    dtStatisticProcedure.Columns.Add(xCol);

                    xCol = new DataColumn("Text", Type.GetType("System.String"));
                    dtStatisticProcedure.Columns.Add(xCol);

                    // Only Version1 has import procedure codes: three five-digit values; Version2
                    // leaves the table empty.
                    switch (this.iVersion)
                    {
                        case IntrastatVersion.Version1:
                            AddRowToTable(dtStatisticProcedure, 40000, "Endgültiger Eingang", "Final entrance");
                            AddRowToTable(dtStatisticProcedure, 51004, "Vorübergehender Eingang zur wirtschaftlichen Lohnveredlung", "Temporary entrance to the economic wage refinement");
                            AddRowToTable(dtStatisticProcedure, 61215, "Wiedereingang nach wirtschaftlicher Lohnveredlung", "Reentrance after economic wage refinement");
                            break;
                        case IntrastatVersion.Version2:
                            // No rows for Version2, so a list filled from this table under
                            // Version2 has only the optional empty item.
                            break;
                    }

                    return dtStatisticProcedure;
                }
                catch
                {
                    // Same rule as the other getters: a failure returns null.
                    return null;
                }
            }
        }

        /// <summary>
        /// Generates a DataTable with the statistical procedure for exports
        /// </summary>
        private DataTable StatisticProcedureExport
        {
            get
            {
                try
                {
                    DataTable dtStatisticProcedure = new DataTable("tblStatisticProcedureExport");
                    DataColumn xCol;

                    xCol = new DataColumn("ID", Type.GetType("System.Int32"));
                    dtStatisticProcedure.Columns.Add(xCol);

                    xCol = new DataColumn("Text", Type.GetType("System.String"));
                    dtStatisticProcedure.Columns.Add(xCol);

                    // Only Version1 has export procedure codes: three five-digit values.
                    switch (this.iVersion)
                    {
                        case IntrastatVersion.Version1:
                            AddRowToTable(dtStatisticProcedure, 10000, "Endgültige Versendung", "Final dispatching");
                            AddRowToTable(dtStatisticProcedure, 22002, "Vorübergehende Versendung zur wirtschaftlichen Lohnveredlung", "Temporary dispatching to the economic wage refinement");
                            AddRowToTable(dtStatisticProcedure, 31514, "Wiedereingang nach wirtschaftlicher Lohnveredlung", "Reentrance after economic wage refinement");
                            break;
                        case IntrastatVersion.Version2:
                            // As for imports, Version2 produces an empty table with both columns.
                            break;
                    }

                    return dtStatisticProcedure;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Generates a DataTable with the kind of transport
        /// </summary>
        private DataTable KindOfTransport
        {
            get
            {
                try
                {
                    DataTable dtKindOfTransport = new DataTable("tblKindOfTransport");
                    DataColumn xCol;

                    xCol = new DataColumn("ID", Type.GetType("System.Int32"));
                    dtKindOfTransport.Columns.Add(xCol);

                    xCol = new DataColumn("Text", Type.GetType("System.String"));
                    dtKindOfTransport.Columns.Add(xCol);

                    // Version1 lists seven transport codes between 2 and 9 with German and English
                    // text.
                    switch (this.iVersion)
                    {
                        case IntrastatVersion.Version1:
                            AddRowToTable(dtKindOfTransport, 2, "Eisenbahnverkehr", "Railway traffic");
                            AddRowToTable(dtKindOfTransport, 3, "Strassenverkehr", "Traffic");
                            AddRowToTable(dtKindOfTransport, 4, "Luftverkehr", "Air traffic");
                            AddRowToTable(dtKindOfTransport, 5, "Postverkehr", "Postal traffic");
                            AddRowToTable(dtKindOfTransport, 7, "Festinstallierte Transporteinrichtungen", "Fixedinstalled transport equipment");
                            AddRowToTable(dtKindOfTransport, 8, "Binnenschiffsverkehr", "River boat traffic");
                            AddRowToTable(dtKindOfTransport, 9, "Eigenantrieb", "Propulsion");
                            break;
                        case IntrastatVersion.Version2:
                            // Version2 adds no transport rows, giving an empty table.
                            break;
                    }

                    return dtKindOfTransport;
                }
                catch
                {
                    // Returns null on any exception, as the other getters do.
                    return null;
                }
            }
        }

        #endregion

        #region Fill UI-Elements

        /// <summary>
        /// Fill a list control object
        /// </summary>
        /// <param name="kind">Kind of ListControl to Fill</param>
        /// <param name="ctlX">The control to Fill</param>
        public void FillListControl(KindOfTable kind, Control ctlX)
        {
            // Shortest overload: passes useItemsAdd = false and goes through the boolean overload,
            // which supplies null for emptyItem.
            this.FillListControl(kind, ctlX, false);
        }

        /// <summary>
        /// Fill a list control object
        /// </summary>
        /// <param name="kind">Kind of ListControl to Fill</param>
        /// <param name="ctlX">The control to Fill</param>
        /// <param name="emptyItem">An empty item to add at the top of the list</param>
        public void FillListControl(KindOfTable kind, Control ctlX, string emptyItem)
        {
            // Keeps the given empty item and passes useItemsAdd = false.
            this.FillListControl(kind, ctlX, emptyItem, false);
        }

        /// <summary>
        /// Fill a list control object
        /// </summary>
        /// <param name="kind">Kind of ListControl to Fill</param>
        /// <param name="ctlX">The control to Fill</param>
        /// <param name="useItemsAdd">Whether the ItemsAdd method shall be used to fill the control</param>
        public void FillListControl(KindOfTable kind, Control ctlX, bool useItemsAdd)
        {
            // Passes null for emptyItem; all overloads end in the four-argument one below.
            this.FillListControl(kind, ctlX, null, useItemsAdd);
        }

        /// <summary>
        /// Fill a list control object
        /// </summary>
        /// <param name="kind">Kind of ListControl to Fill</param>
        /// <param name="ctlX">The control to Fill</param>
        /// <param name="emptyItem">An empty item to add at the top of the list</param>
        /// <param name="useItemsAdd">Whether the ItemsAdd method shall be used to fill the control</param>
        public void FillListControl(KindOfTable kind, Control ctlX, string emptyItem, bool useItemsAdd)
        {
            try
            {
                // This empty table is what is passed on if kind matches none of the cases below.
                DataTable dt = new DataTable();

                // Each case reads one private getter, which builds a fresh table each time; the
                // result may be null if building failed.
                switch (kind)
                {
                    case KindOfTable.KindOfBusiness:
                        dt = KindOfBusiness;
                        break;

                    case KindOfTable.StatisticProcedureImport:
                        dt = StatisticProcedureImport;
                        break;

                    case KindOfTable.StatisticProcedureExport:
                        dt = StatisticProcedureExport;
                        break;

                    case KindOfTable.KindOfTransport:
                        dt = KindOfTransport;
                        break;
                }

                // "Text" and "ID" are the column names created by every table getter, so renaming
                // a column there means changing it here as well.
                ScreenHandler.ListControlFill(ctlX, dt, "Text", "ID", useItemsAdd, emptyItem);
            }
            catch (Exception ex)
            {
                // Any exception from selecting or filling is passed to ExHandler with the
                // ShowErrorMessage option and not rethrown, so the caller gets no error back.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        #endregion

    }
}
