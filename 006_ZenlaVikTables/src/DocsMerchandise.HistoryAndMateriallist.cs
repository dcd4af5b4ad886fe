/*
 * Builds two views of documents as DataTables: a document history and a flat material list.
 * HistoryTableStructure gives the empty history table. AddHistoryDestinationRows grows that table
 * with the documents that follow each row. UpdateSourceRows then fills in each row's source
 * document key and, for invoices, the specification text. Materiallist walks the positions from
 * Details and turns each into one or more rows through AddRowMateriallist, expanding assemblies
 * and specification positions into their component articles with multiplied quantities;
 * UpdateSourceRows, AddHistoryDestinationRows and Materiallist catch errors and pass them to the
 * exception handler instead of throwing.
 */
using System;
using System.Data;
using ZallaFen;
using ZallaFen.DBConnection;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Klasse zur Verwaltung von Documenten / Belegen
    /// </summary>
    public partial class DocsMerchandise : TableHandlerDb
    {
        #region 1) Suchen/Navigieren im Datensatz


        /// <summary>
        /// Ergänzt die Source-Informationen und Dokumenttexte in mdtblHistory.
        /// </summary>
        /// <param name="mdtblHistory"></param>
        /// <param name="bOnlyDocText"></param>
        private void UpdateSourceRows(ref DataTable mdtblHistory, bool bOnlyDocText)
        {

            try
            {
                // Documents are read into a separate instance that shares the connection and
                // transaction, so the rows' documents are loaded there and not into this instance.
                DocsMerchandise clsDocs = new DocsMerchandise(_conDb, Transaction);

                // The source lookup runs only when bOnlyDocText is false and the row has no
                // SourceIdDoc yet, and only for rows whose document clsDocs can read; a failed
                // read is ignored and the row keeps its values.
                for (int i = 0; i < mdtblHistory.Rows.Count; i++)
                {
                    //Nicht immer informationen über SourceIdDoc geschrieben werden da auslesen des Wertes sehr aufreaubend.
                    if (!bOnlyDocText && DataHandler.CInt(mdtblHistory.Rows[i]["SourceIdDoc"])==0 && clsDocs.Read(mdtblHistory.Rows[i]["IdDoc"].ToString(), mdtblHistory.Rows[i]["IdDocType"].ToString(), mdtblHistory.Rows[i]["IdCompany"].ToString(), ExHandler.enuExHandling.IgnoreException))
                    {

                        // The document's direct source counts only if that source is itself a row
                        // of the table; its key is then written into this row, so every source
                        // link set here points to another row of the same history.
                        if (SDTableHelper.Select(mdtblHistory, "IdDoc=" + clsDocs.SourceIdDoc + " AND IdDocType=" +clsDocs.SourceIdDocType + " AND IdCompany=" + clsDocs.SourceIdCompany).Rows.Count > 0)
                        {
                            mdtblHistory.Rows[i]["SourceIdDoc"] = DataHandler.CInt(clsDocs.SourceIdDoc);
                            mdtblHistory.Rows[i]["SourceIdDocType"] = DataHandler.CInt(clsDocs.SourceIdDocType);
                            mdtblHistory.Rows[i]["SourceIdCompany"] = DataHandler.CInt(clsDocs.SourceIdCompany);
                            
                        }
                        else
                        {

                            //Falls Eintrag in Tabelle ist, der nicht direkt auslesbar ist. Z.B: der Eintrag nicht direkt als Source angehängt ist. Dann einzeln iterieren.
                            DataTable dtSourceIdentifier = SourceDocs(clsDocs.IdCompany.ToString(), clsDocs.IdDocType.ToString(), clsDocs.IdDoc.ToString());
                            // Otherwise the document's other sources from SourceDocs are tried in
                            // order, and the first one present in the table wins; the break stops
                            // later matches from overwriting it, and with no match the row keeps
                            // its old source columns.
                            for (int j = 0; j < dtSourceIdentifier.Rows.Count; j++)
                            {
                                if (SDTableHelper.Select(mdtblHistory, "IdDoc=" + dtSourceIdentifier.Rows[j]["SourceIdDoc"] + " AND IdDocType=" + dtSourceIdentifier.Rows[j]["SourceIdDocType"] + " AND IdCompany=" + dtSourceIdentifier.Rows[j]["SourceIdCompany"]).Rows.Count > 0)
                                {
                                    mdtblHistory.Rows[i]["SourceIdDoc"] = dtSourceIdentifier.Rows[j]["SourceIdDoc"];
                                    mdtblHistory.Rows[i]["SourceIdDocType"] = dtSourceIdentifier.Rows[j]["SourceIdDocType"];
                                    mdtblHistory.Rows[i]["SourceIdCompany"] = dtSourceIdentifier.Rows[j]["SourceIdCompany"];
                                    
                                    break;
                                }

                            }
                        }
                    }

                    //Documenttext für Rechnung aus DB holen. Da dieser im Gegensatz zu allen andenen Dokumenten nicht im Datasatz selber enthalten ist
                    if (DataHandler.CInt(mdtblHistory.Rows[i]["IdDocType"]) == cDocTypeInvoice && DataHandler.CInt(mdtblHistory.Rows[i]["IdDocSpecification"]) > 0)
                    {
                        // Invoice rows with a specification id above zero get DocText from
                        // DocSpecificationText; this step runs whatever bOnlyDocText is, so a call
                        // with true does only this.
                        mdtblHistory.Rows[i]["DocText"] = DocSpecificationText(DataHandler.CInt(mdtblHistory.Rows[i]["IdDocSpecification"]));

                    }

                }


            }
            catch (Exception ex)
            {
                // An exception ends the loop: rows handled before it keep their changes, later
                // rows stay untouched, and the caller gets no sign of it beyond the shown message.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);

            }


        }

        /// <summary>
        /// Fügt die folgenden Dokumente zu mdtblHistory hinzu.
        /// </summary>
        /// <param name="mdtblHistory"></param>
        private bool AddHistoryDestinationRows(ref DataTable mdtblHistory)
        {
            bool boolAdded = false;
            try
            {


                // Rows.Count is read on each pass, so rows imported below are visited later in the
                // same call; one call thus follows chains forward, e.g. starting from A with
                // target B whose target is C, both B and C end up in the table.
                for (int i = 0; i < mdtblHistory.Rows.Count; i++)
                {
                    DataTable targets = TargetDocs(mdtblHistory.Rows[i]["IdCompany"].ToString(),mdtblHistory.Rows[i]["IdDocType"].ToString(),mdtblHistory.Rows[i]["IdDoc"].ToString() );


                    foreach (DataRow targetDoc in targets.Rows)
                    {

                        // The key check on IdCompany, IdDocType and IdDoc keeps a document reached
                        // from two rows from being added twice, and since each key goes in only
                        // once the walk ends when no new targets turn up.
                        if (
                            !SDTableHelper.DataTable_RowExists(mdtblHistory, targetDoc,new string[] {"IdCompany","IdDocType","IdDoc"}))
                        {

                                // ImportRow copies the target's values into the columns whose
                                // names match the history table; other columns of the target row
                                // are dropped.
                                mdtblHistory.ImportRow(targetDoc);
                                boolAdded= true;
                        }


                    }
                }

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);

            }
            // True means at least one row was added; after an exception it still reports rows
            // added before it.
            return boolAdded;
        }

        /// <summary>
        /// Liefert eine leere Tabelle zurück die dem Aufbau der History Tabelle aus ZenlaVik entspricht.
        /// </summary>
        /// <returns></returns>
        public DataTable HistoryTableStructure()
        {
            // The column names are the ones UpdateSourceRows and AddHistoryDestinationRows read
            // and write; the three source columns are filled in by UpdateSourceRows.
            DataTable dtblHistory = new DataTable("History");
            // AllowNew false keeps controls bound to the default view from appending blank rows;
            // code can still add rows to the table itself.
            dtblHistory.DefaultView.AllowNew = false;
            dtblHistory.Columns.Add(new DataColumn("IdCompany", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("IdDocType", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("DocText", System.Type.GetType("System.String")));
            dtblHistory.Columns.Add(new DataColumn("IdDoc", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("IdDocSpecification", System.Type.GetType("System.Int32")));

            dtblHistory.Columns.Add(new DataColumn("DocDate", System.Type.GetType("System.DateTime")));
            dtblHistory.Columns.Add(new DataColumn("CompletelyProcessed", System.Type.GetType("System.Boolean")));
            dtblHistory.Columns.Add(new DataColumn("SourceIdCompany", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("SourceIdDocType", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("SourceIdDoc", System.Type.GetType("System.Int32")));
            return dtblHistory;
        }

        /// <summary>
        /// Empty table for Materiallist; AddRowMateriallist sets every column, while rows copied
        /// with ImportRow fill only the columns whose names match.
        /// </summary>
        public DataTable MateriallistTableStructure()
        {
            DataTable dtblHistory = new DataTable("Materiallist");
            dtblHistory.DefaultView.AllowNew = false;
            dtblHistory.Columns.Add(new DataColumn("IdCompany", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("IdDocType", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("IdDoc", System.Type.GetType("System.Int32")));
            dtblHistory.Columns.Add(new DataColumn("PosNr", System.Type.GetType("System.String")));
            dtblHistory.Columns.Add(new DataColumn("IdArticle", System.Type.GetType("System.String")));
            dtblHistory.Columns.Add(new DataColumn("DescriptionLine1", System.Type.GetType("System.String")));
            dtblHistory.Columns.Add(new DataColumn("DescriptionLine2", System.Type.GetType("System.String")));
            dtblHistory.Columns.Add(new DataColumn("Measure", System.Type.GetType("System.String")));
            dtblHistory.Columns.Add(new DataColumn("Quantity", System.Type.GetType("System.Double")));
            return dtblHistory;
        }

        public DataTable Materiallist( ExHandler.enuExHandling OnEx)
        {
            DataTable dtblMaterial = MateriallistTableStructure();
            try
            {


                // The four position types handled by the switch below: A, M and G expand through
                // articles and assemblies, R through specification positions.
                char[] typArt = new char[] { 'A', 'M', 'G', 'R' };
                DataTable Positions = Details.Query("", typArt, OnEx);

                DataTable dtblassemblydetails = null;

                for (int i = 0; i < Positions.Rows.Count; i++)
                {
                    switch (DataHandler.CString(Positions.Rows[i]["PosType"]))
                    {
                        case "A":
                        case "M":
                        case "G":



                            // Reset for each position so an assembly resolved for an earlier
                            // position is not reused when this one has none.
                            dtblassemblydetails = null;

                            string idArticle = DataHandler.CString(Positions.Rows[i]["IdArticle"]);
                            string assemblyVersion = DataHandler.CString(Positions.Rows[i]["AssemblyVersion"]);



                            // Articles is one shared object that each Read refills, so
                            // IsLoanArticle, HasAssembly and SalesMeasure are checked right after
                            // the Read they belong to.
                            if (Articles.Read(idArticle, ExHandler.enuExHandling.IgnoreException))
                            {
                                if (Articles.IsLoanArticle)
                                {
                                    // A loan article drops the whole position, including any
                                    // assembly behind it.
                                    continue;
                                }
                                // An AssemblyVersion other than "0" names an assembly header to
                                // resolve; with "0" the article's own assembly is used if it has
                                // one.
                                if (assemblyVersion != "0")
                                {
                                    if (AssemblyHeaders.Read(assemblyVersion, ExHandler.enuExHandling.IgnoreException))
                                    {
                                        dtblassemblydetails = AssemblyHeaders.ResolveAssembly(true);
                                    }

                                }
                                else
                                {
                                    if (Articles.HasAssembly)
                                    {
                                        dtblassemblydetails = Articles.ResolveAssembly(true);

                                    }
                                }

                                // Without an assembly the position itself becomes one row with its
                                // own quantity, measure and position number.
                                if (dtblassemblydetails == null)
                                {
                                    AddRowMateriallist(ref dtblMaterial, Positions.Rows[i], DataHandler.CDouble(Positions.Rows[i]["Quantity"]), DataHandler.CString(Positions.Rows[i]["Measure"]), DataHandler.CString(Positions.Rows[i]["PosNr"]));
                                }
                                else
                                {

                                    // Each component becomes a row under the position's number,
                                    // skipping unreadable and loan articles; quantity is component
                                    // quantity times position quantity, e.g. 2 per unit on a
                                    // position of 3 gives 6, and the measure is the component
                                    // article's SalesMeasure.
                                    foreach (DataRow dr in dtblassemblydetails.Rows)
                                    {
                                        if (Articles.Read(DataHandler.CString(dr["IdArticle"]), OnEx) && !Articles.IsLoanArticle)
                                        {
                                            AddRowMateriallist(ref dtblMaterial, dr, DataHandler.CDouble(dr["Quantity"]) * DataHandler.CDouble(Positions.Rows[i]["Quantity"]), DataHandler.CString(Articles.SalesMeasure), DataHandler.CString(Positions.Rows[i]["PosNr"]));
                                        }
                                    }

                                }
                            }
                            else
                            {

                                // When the article cannot be read and no assembly version is set,
                                // the position row is copied by matching column names instead of
                                // going through AddRowMateriallist.
                                if (assemblyVersion == "0")
                                {
                                    dtblMaterial.ImportRow(Positions.Rows[i]);
                                 }
                                else
                                {
                                    if (AssemblyHeaders.Read(assemblyVersion, ExHandler.enuExHandling.IgnoreException))
                                    {
                                        dtblassemblydetails = AssemblyHeaders.ResolveAssembly(true);

                                    }

                                    // If the header cannot be read, the reset above leaves the
                                    // table null and the position adds nothing.
                                    if (dtblassemblydetails != null)
                                    {

                                        foreach (DataRow dr in dtblassemblydetails.Rows)
                                        {
                                            if (Articles.Read(DataHandler.CString(dr["IdArticle"]), OnEx) &&!Articles.IsLoanArticle)
                                            {

                                                AddRowMateriallist(ref dtblMaterial, dr, DataHandler.CDouble(dr["Quantity"]) * DataHandler.CDouble(Positions.Rows[i]["Quantity"]), DataHandler.CString(Articles.SalesMeasure), DataHandler.CString(Positions.Rows[i]["PosNr"]));

                                            }
                                        }

                                    }

                                }
                            }


                            break;
                        case "R":

                            dtblassemblydetails = null;

                            string articleId = DataHandler.CString(Positions.Rows[i]["IdArticle"]);
                            string specBookId = DataHandler.CString(Positions.Rows[i]["IdSpecificationBook"]);
                            string specId = DataHandler.CString(Positions.Rows[i]["SpecificationGuid"]);

                            // An R position adds rows only when it has both an article id and a
                            // SpecificationGuid; its specification positions are then expanded
                            // like assembly components, multiplied by the position quantity.
                            if (!string.IsNullOrEmpty(articleId))
                            {

                                if (!string.IsNullOrEmpty(specId))
                                {
                                    dtblassemblydetails = Specification_Positions.Query(specId, "", OnEx);

                                }

                                if (dtblassemblydetails != null)
                                {
                                    foreach (DataRow dr in dtblassemblydetails.Rows)
                                    {
                                        if (Articles.Read(DataHandler.CString(dr["IdArticle"]), OnEx) && !Articles.IsLoanArticle)
                                        {

                                            AddRowMateriallist(ref dtblMaterial, dr, DataHandler.CDouble(dr["Quantity"]) * DataHandler.CDouble(Positions.Rows[i]["Quantity"]), DataHandler.CString(Articles.SalesMeasure), DataHandler.CString(Positions.Rows[i]["PosNr"]));

                                        }
                                    }
                                }
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {

                // On error the caller gets null rather than the partly filled list.
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }

                return dtblMaterial;


        }

        private void AddRowMateriallist(ref DataTable dtMateriallist, DataRow dr, double Quantity, string Measure,string Posnr)
        {
            // Every row gets the key of the document this instance holds, not of the row passed
            // in; dr supplies only IdArticle and the two description lines, so it must have those
            // columns.
            DataRow drNew = dtMateriallist.NewRow();
            drNew["IdCompany"] = this.IdCompany;
            drNew["IdDoc"] = this.IdDoc;
            drNew["IdDocType"] = this.IdDocType;
            drNew["PosNr"] = Posnr;
            drNew["Quantity"] = Quantity;
            drNew["IdArticle"] = dr["IdArticle"];
            drNew["DescriptionLine1"] = dr["DescriptionLine1"];
            drNew["DescriptionLine2"] = dr["DescriptionLine2"];
            drNew["Measure"] = Measure;
            dtMateriallist.Rows.Add(drNew);
        }



        #endregion

        private static int staticDocSumsDigits = 2;

    }
}
