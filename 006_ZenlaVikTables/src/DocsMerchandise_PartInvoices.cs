/*
 * Links partial and deposit invoices to a merchandise document and lists them with their totals.
 * Links are Relations rows with source tblDocs/ID and a source id built as "company|doctype|doc"
 * from the write-only properties, so those properties must be set before Add, DeleteAll or Query.
 * For an invoice, Query reads these links; for any other document type, it searches tblDocs for
 * documents whose source is this document. In both cases FillDatarow completes each result row
 * through one shared DocsMerchandise instance.
 */
using System;
using System.Data;
using ZallaFen.DBConnection;
using static ZallaFen.DataHandler;
using static ZallaFen.ExHandler;

namespace ZenlaVik.Tables
{
    public class DocsMerchandise_PartInvoices
    {
		private Relations mclsRelations;
		private int miIdCompany;
		private int miIdDocType;
		private int miIdDoc;
		/// <summary>
		/// Optional second source document; Query uses it only when both values are positive and
		/// the type is not the invoice type.
		/// </summary>
		private int miSourceIdDocType;
		private int miSourceIdDoc;

		public DocsMerchandise_PartInvoices(IDbConnection conDb, SDDBConnection.DBConnectionType type, IDbTransaction transaction) 
        {   
            mclsRelations = new Relations(conDb, transaction);          
        }

		public int IdCompany
		{
			set { miIdCompany = value; }
		}
		public int IdDocType
		{
			set { miIdDocType = value; }
		}
		public int IdDoc
		{
			set { miIdDoc = value; }
		}

		public int SourceIdDoc
		{
			set { miSourceIdDoc = value; }
		}
		public int SourceIdDocType
		{
			set { miSourceIdDocType = value; }
		}


		/// <summary>
		/// Key of the current document, e.g. company 2, type 10 and document 15 give "2|10|15".
		/// Add, DeleteAll and the invoice branch of Query all use it as the relation source id.
		/// </summary>
		private string SourceId
		{
			get
			{ return miIdCompany + "|" + miIdDocType + "|" + miIdDoc; }
		}		

		public IDbTransaction Transaction
		{
			get { return mclsRelations.Transaction; }
			set { mclsRelations.Transaction = value; }
		}

		/// <summary>
		///   Returns the DataAccess class instance
		/// </summary>
		public Relations Relations
		{
			get { return mclsRelations; }
		}

		/// <summary>
		/// Creates a relation from the current document to one line of invoice idDoc; the target id
		/// adds the line, e.g. "2|40|88|1". Before Update, Exists is called with "%" in place of
		/// the line. When it reports a match, an exception is thrown and no relation is written.
		/// </summary>
		public void Add(int idCompany, int idDocType, int idDoc, int line)
		{
			mclsRelations.Add();
			mclsRelations.SourceTable = "tblDocs";
            mclsRelations.SourceField = "ID";
			mclsRelations.SourceId = SourceId;
			mclsRelations.TargetTable = mclsRelations.SourceTable;
			mclsRelations.TargetField = "tblDocs_PartInvoices";
            mclsRelations.TargetId = idCompany + "|" + idDocType + "|" + idDoc + "|" + line;

         

            if (mclsRelations.Exists(mclsRelations.SourceTable.ToString(), mclsRelations.SourceField.ToString(),
                mclsRelations.SourceId.ToString(), mclsRelations.TargetTable.ToString(), 
				mclsRelations.TargetField.ToString(), idCompany + "|" + idDocType + "|" + idDoc + "|%", enuExHandling.IgnoreException))
			{
				throw new Exception("PartInvoice " + idCompany + "/" + idDoc  + " already linked !");
			}
            mclsRelations.Update();
		}

		public void DeleteAll()
		{
            // Removes every relation whose source is tblDocs/ID with the current SourceId, that
            // is, all invoice links of this document.
            mclsRelations.DeleteX("tblDocs", "ID", SourceId);
		}

		public DataTable Query()
		{
            return Query(false);
		}

		/// <summary>
		/// Returns null when anything fails, because the catch swallows all exceptions. With
		/// bVatDetails, the table also gets twelve VAT columns covering up to four rates.
		/// </summary>
		public DataTable Query(bool bVatDetails)
		{
			DataTable dt = null;
            DataTable dtLinks = null;
			DataRow dr;
			DataColumn dc;
            DocsMerchandise clsDocs = null;
            bool bSourceIdDocTypeSearch = false;

            try
            {
                // In the invoice branch, dt starts with only three key columns and no rows; rows
                // come from the links further down. If the relation query returns null, dt stays
                // null and so does the result.
                if (miIdDocType == DocsMerchandise.cDocTypeInvoice)
                {
                    dtLinks = mclsRelations.Query("tblDocs", "ID", SourceId, "", "", "", enuExHandling.LogException, " ORDER BY TargetId ASC");
                    if (dtLinks != null)
                    {
                        bSourceIdDocTypeSearch = true;
                        dt = new DataTable("tblDocs");
                        dc = new DataColumn("IdCompany", System.Type.GetType("System.Int32"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("IdDocType", System.Type.GetType("System.Int32"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("IdDoc", System.Type.GetType("System.Int32"));
                        dt.Columns.Add(dc);
                    }
                }
                else
                {
                    // The outer parentheses group the source conditions, so the OR added below
                    // stays inside them and the IdDocSpecification and IdDocType filters apply to
                    // both.
                    string sCmd = "SELECT IdCompany, IdDocType, IdDoc FROM tblDocs WHERE ((SourceIdCompany=" + miIdCompany + " AND SourceIdDocType=" + CInt(miIdDocType) + " AND SourceIdDoc=" + CInt(miIdDoc) + ")";

                    if (CInt(miSourceIdDocType) > 0 && CInt(miSourceIdDocType) != DocsMerchandise.cDocTypeInvoice && CInt(miSourceIdDoc) > 0)
                    {
                        sCmd += " OR (SourceIdCompany=" + miIdCompany + " AND SourceIdDocType=" + CInt(miSourceIdDocType) + " AND SourceIdDoc=" + CInt(miSourceIdDoc) + ")";
                    }

                    // Suche nur Teilrechnungen ...
                    sCmd += ") AND IdDocSpecification IN (" + DocsMerchandise.cDocSpecIncvoicePart + ", " + DocsMerchandise.cDocSpecIncvoiceDeposit + ") AND IdDocType=30";
                    DataSet ds = new DataSet();
                    IDataAdapter IAdapter = SDDBConnection.GetAdapter(mclsRelations.Connection, Transaction, sCmd);
                    IAdapter.Fill(ds);
                    dt = ds.Tables[0].Copy();
                }

                // The summary columns are appended after the key columns in both branches and stay
                // DBNull for any row whose document cannot be read.
                if (dt != null)
                {
                    dc = new DataColumn("SumNet", System.Type.GetType("System.Double"));
                    dt.Columns.Add(dc);
                    dc = new DataColumn("SumVAT", System.Type.GetType("System.Double"));
                    dt.Columns.Add(dc);
                    dc = new DataColumn("AdditionalRebat", System.Type.GetType("System.Double"));
                    dt.Columns.Add(dc);
                    dc = new DataColumn("AmountOfPayment", System.Type.GetType("System.Double"));
                    dt.Columns.Add(dc);
                    dc = new DataColumn("DocDate", System.Type.GetType("System.DateTime"));
                    dt.Columns.Add(dc);

                    if (bVatDetails)
                    {
                        dc = new DataColumn("IdVAT1", System.Type.GetType("System.Int32"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATSum1", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATNetSum1", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("IdVAT2", System.Type.GetType("System.Int32"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATSum2", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATNetSum2", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("IdVAT3", System.Type.GetType("System.Int32"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATSum3", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATNetSum3", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("IdVAT4", System.Type.GetType("System.Int32"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATSum4", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                        dc = new DataColumn("VATNetSum4", System.Type.GetType("System.Double"));
                        dt.Columns.Add(dc);
                    }


                    if (bSourceIdDocTypeSearch)
                    {
                        char[] ca = "|".ToCharArray();
                        string[] s;
                        foreach (DataRow row in dtLinks.Rows)
                        {
                            // A TargetId such as "2|40|88|1" splits into company, document type,
                            // document and line. Only entries whose type part equals the invoice
                            // type become rows.
                            s = row["TargetId"].ToString().Split(ca);
                            if (CInt(s[1]) == DocsMerchandise.cDocTypeInvoice)
                            {
                                dr = dt.NewRow();
                                dr["IdCompany"] = s[0];
                                dr["IdDocType"] = s[1];
                                dr["IdDoc"] = s[2];

                                // One DocsMerchandise instance is created from the first row's
                                // company and type and reused for every later row; each Read loads
                                // another document into it.
                                if (clsDocs == null)
                                {
                                    clsDocs = new DocsMerchandise(mclsRelations.Connection, mclsRelations.Transaction, CInt(dr["IdCompany"]), CInt(dr["IdDocType"]));
                                }
                                this.FillDatarow(ref dr, clsDocs, bVatDetails);
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    else
                    {
                        foreach (DataRow myRow in dt.Rows)
                        {
                            if (clsDocs == null)
                            {
                                clsDocs = new DocsMerchandise(mclsRelations.Connection, mclsRelations.Transaction, CInt(myRow["IdCompany"]), CInt(myRow["IdDocType"]));
                            }
                            // Rows from the SQL search are already in dt, so they are completed in
                            // place rather than added.
                            dr = myRow;
                            this.FillDatarow(ref dr, clsDocs, bVatDetails);
                        }
                    }
                }             
            }
            catch
            {
                return null;
            }
	        return dt;
		}

        /// <summary>
        /// Fills the summary columns of dr from the document named by its IdDoc, IdDocType and
        /// IdCompany. When Read fails, the row keeps DBNull values. Any exception is swallowed,
        /// leaving only the columns filled so far.
        /// </summary>
        private void FillDatarow(ref DataRow dr, DocsMerchandise clsDoc, bool bVatDetails)
        {
            double[] dSums;
            int[] iVATArray;
            try
            {
                if (clsDoc.Read(dr["IdDoc"].ToString(), dr["IdDocType"].ToString(), dr["IdCompany"].ToString(), enuExHandling.IgnoreException))
                {
                    // Of the array returned by Sums(3), index 0 goes to SumNet and index 2 to
                    // SumVAT.
                    dSums = clsDoc.Sums(3);
                    dr["SumNet"] = dSums[0];
                    dr["SumVAT"] = dSums[2];
                    dr["AmountOfPayment"] = clsDoc.AmountOfPayment;
                    dr["AdditionalRebat"] = clsDoc.AdditionalRebat;
                    dr["DocDate"] = CDate(clsDoc.DocDate); ;

                    if (bVatDetails)
                    {
                        string sIdCountry;
                        // The country comes from the delivery address when one is set, otherwise
                        // from the recipient.
                        if (clsDoc.IdDeliveryAdress.ToString() != "")
                        {
                            sIdCountry = clsDoc.IdDeliveryCountry.ToString();
                        }
                        else
                        {
                            sIdCountry = clsDoc.Recipients.IdCountry.ToString();
                        }

                        iVATArray = clsDoc.IdVATs;
                        // VAT columns are numbered from 1: the first entry of IdVATs fills IdVAT1,
                        // VATSum1 and VATNetSum1, with the sums computed for that VAT id.
                        for (int i = 0; i < iVATArray.Length; i++)
                        {
                            dr["IdVAT" + CString(i + 1)] = iVATArray[i];
                            dr["VATSum" + CString(i + 1)] = clsDoc.CalcVATSum(0, iVATArray[i]);
                            dr["VATNetSum" + CString(i + 1)] = clsDoc.CalcNetSum(0, iVATArray[i]);

                        }
                    }
                }
            }
            catch
            { }
              

        }
    }
}
