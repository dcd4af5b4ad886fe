/*
 * Exposes the header columns of a merchandise document as properties that read and write through
 * FieldValGet and FieldValSet, and derives formatted ids, file names, barcode paths and
 * pipe-joined parameter strings from them. Totals and counts come from SQL run on Command against
 * the detail rows in tblDocs_Details. Those rows are keyed by miIdCompany, miIdDocType and IdDoc,
 * so the document key must be loaded before any sum is asked for. SqlCommand picks an insert or an
 * update from EditMode and, for an insert, first settles a free IdDoc. Members with a try block
 * pass errors to _clsExHandler and return a default instead of throwing.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables {
	public partial class DocsMerchandise:TableHandlerDb {

		/// <summary>
		/// Id of a document
		/// </summary>
		public object IdDoc {
			get {
				return FieldValGet("IdDoc");
			}
			set {
				FieldValSet("IdDoc", value);
			}
		}

		/// <summary>
		/// Converts the current IdCompany and IdDoc with Convert.ToInt32, which turns null into 0
		/// but throws on text that is not numeric, unlike the DataHandler.CInt conversions used
		/// elsewhere.
		/// </summary>
		public string IdDocFormatted() {
			return IdDocFormatted(Convert.ToInt32(IdCompany), Convert.ToInt32(IdDoc));
		}

		/// <summary>
		/// The document id is padded to six digits after a slash, e.g. company 3 and document 42
		/// give "3/000042"; an id with more than six digits prints in full.
		/// </summary>
		public string IdDocFormatted(int idCompany, int idDoc) {
			return idCompany.ToString() + "/" + idDoc.ToString("000000");
		}

		/// <summary>
		/// Reads IdObject from the ServiceOrder table for the given key. The result is true only
		/// when a value comes back that is neither empty nor "0", so a missing row, an empty value
		/// or zero all give false. An exception is handled by _clsExHandler and also yields false.
		/// </summary>
		public bool HasDocumentAssignedObject(int idCompany, int idDocType, int idDoc) {
			bool bHasDocumentAssignedObject = false;
			try {
				string sIdObject = "";
				Command.CommandText = "SELECT IdObject FROM " + ServiceOrder.Tablename + " WHERE IdCompany=" + idCompany.ToString() + " AND IdDocType=" + idDocType.ToString() + " AND IdDoc=" + idDoc.ToString();
				sIdObject = DataHandler.CString(Command.ExecuteScalar());
				if (!string.IsNullOrEmpty(sIdObject) && sIdObject != "0") {
					bHasDocumentAssignedObject = true;
				}
			} catch (Exception exc) {
				_clsExHandler.HandleException(exc);
			}
			return bHasDocumentAssignedObject;
		}

		/// <summary>
		/// Id of the document specification
		/// </summary>
		public object IdDocSpecification {
			get {
				return FieldValGet("IdDocSpecification");
			}
			set {
				FieldValSet("IdDocSpecification", value);
			}
		}

		/// <summary>
		/// Id of the client/supplier
		/// </summary>
		public object IdClient {
			get {
				return FieldValGet("IdClient");
			}
			set {
				FieldValSet("IdClient", value);
			}
		}

		/// <summary>
		/// Id of the delivery adress
		/// </summary>
		public object IdDeliveryAdress {
			get {
				return FieldValGet("IdDeliveryAdress");
			}
			set {
				FieldValSet("IdDeliveryAdress", value);
			}
		}

		/// <summary>
		/// Id of the delivery country
		/// </summary>
		public object IdDeliveryCountry {
			get {
				return FieldValGet("IdDeliveryCountry");
			}
			set {
				FieldValSet("IdDeliveryCountry", value);
			}
		}

		/// <summary>
		/// First line of the delivery name
		/// </summary>
		public object CompanyName1 {
			get {
				return FieldValGet("CompanyName1");
			}
			set {
				FieldValSet("CompanyName1", value);
			}
		}

		/// <summary>
		/// Secon line of the delivery name
		/// </summary>
		public object CompanyName2 {
			get {
				return FieldValGet("CompanyName2");
			}
			set {
				FieldValSet("CompanyName2", value);
			}
		}

		/// <summary>
		/// Create with detailed article list
		/// </summary>
		public object DocsUseArticleDetails {
			get {
				return FieldValGet("DocsUseArticleDetails");
			}
			set {
				FieldValSet("DocsUseArticleDetails", value);
			}
		}

		public object DocsUseGroups {
			get {
				return FieldValGet("DocsUseGroups");
			}
			set {
				FieldValSet("DocsUseGroups", value);
			}
		}

		public string FileBaseName {
			get {
				string sReturn;
				// Joins the company padded with the "00" pattern, the raw miIdDocType field (not
				// the IdDocType property) and the document id padded with "00000000", separated by
				// underscores; the same base name feeds Filename and both barcode paths.
				sReturn = DataHandler.FormatValue(IdCompany, "00") + "_" + miIdDocType + "_" + DataHandler.FormatValue(IdDoc, "00000000");
				return sReturn;
			}
		}

		/// <summary>
		/// Returns the file for a email-document depending on its Id
		/// </summary>
		public object Filename {
			get {
				string sBasename = FileBaseName;
				// Inbound e-mail documents get the ".mail" extension; every other type gets ".tx".
				if ((int)IdDocType == cDocTypeEMailIn) {
					return sBasename + ".mail";
				} else {
					return sBasename + ".tx";
				}
			}
		}

		/// <summary>
		/// Path of the RKSV barcode jpg picture
		/// </summary>
		public string RKSVBarcodePath {
			get {
				string sReturnValue = @"{AppPath}\Docs\";
				// Replace drops the placeholder together with its backslash, so the result is
				// AppPath followed directly by "Docs\". There is no separator between the base
				// name and the suffix, giving "<AppPath>Docs\<base>RKSVBarcode.jpg".
				sReturnValue = sReturnValue.Replace(@"{AppPath}\", AppPath);
				sReturnValue += this.FileBaseName;
				sReturnValue += "RKSVBarcode.jpg";
				return sReturnValue;
			}
		}

		/// <summary>
		/// Path of the payment barcode jpg picture
		/// </summary>
		public string PaymentBarcodePath {
			get {
				string sReturnValue = @"{AppPath}\Docs\";
				// Same scheme as RKSVBarcodePath, with the suffix "PaymentBarcode.jpg".
				sReturnValue = sReturnValue.Replace(@"{AppPath}\", AppPath);
				sReturnValue += this.FileBaseName;
				sReturnValue += "PaymentBarcode.jpg";
				return sReturnValue;
			}
		}

		public object NoOfShipments {
			get {
				return FieldValGet("NoOfShipments");
			}
			set {
				FieldValSet("NoOfShipments", value);
			}
		}

		/// <summary>
		/// Text after the article list
		/// </summary>
		public object Ordertext {
			get {
				return FieldValGet("Ordertext");
			}
			set {
				FieldValSet("Ordertext", value);
			}
		}

		public object PositionAllowPageBreak {
			get {
				return FieldValGet("PositionAllowPageBreak");
			}
			set {
				FieldValSet("PositionAllowPageBreak", value);
			}
		}

		public bool MovementsUpdated {
			get {
				// The stored value is converted with CBoolean on read, while the setter stores the
				// bool as given.
				return DataHandler.CBoolean(FieldValGet("MovementsUpdated"));
			}
			set {
				FieldValSet("MovementsUpdated", value);
			}
		}

		/// <summary>
		/// Only invoices and the two order types get a count; any other document type returns 0,
		/// and an exception is handled and also returns 0.
		/// </summary>
		public int NoOfPartInvoices {
			get {
				int iReturnValue;
				string sQuery = "";
				try {
					iReturnValue = 0;
					sQuery = "";
					if (DataHandler.CInt(IdDocType) == cDocTypeInvoice) {
						// The first group matches invoices whose source is this invoice itself.
						sQuery = "SELECT COUNT(*) FROM " + Tablename + " WHERE ((SourceIdCompany=" + DataHandler.CInt(IdCompany).ToString() + " AND SourceIdDocType=" + DataHandler.CInt(IdDocType).ToString() + " AND SourceIdDoc=" + DataHandler.CInt(IdDoc).ToString() + ") ";
						// If this invoice was itself created from a non-invoice document, invoices
						// made from that same source also count, so siblings of this invoice are
						// included.
						if (DataHandler.CInt(SourceIdDocType) > 0 && DataHandler.CInt(SourceIdDocType) != cDocTypeInvoice && DataHandler.CInt(SourceIdDoc) > 0) {
							sQuery += " OR (SourceIdCompany=" + DataHandler.CInt(IdCompany).ToString() + " AND SourceIdDocType=" + DataHandler.CInt(SourceIdDocType).ToString() + " AND SourceIdDoc=" + DataHandler.CInt(SourceIdDoc).ToString() + ")";
						}
						// The count is limited to part and deposit invoices and excludes this
						// document's own IdDoc.
						sQuery += ") AND IdDocSpecification IN (" + cDocSpecIncvoicePart + ", " + cDocSpecIncvoiceDeposit + ") AND IdDocType=" + cDocTypeInvoice + " AND IdDoc<>" + DataHandler.CInt(IdDoc).ToString();
						Command.CommandText = sQuery;
						iReturnValue = DataHandler.CInt(Command.ExecuteScalar());
						// Because && binds tighter than ||, this reads as (no SQL hits and this is
						// a final invoice) or (this is a part invoice). In the part-invoice case
						// the SQL count is always replaced, whatever it was.
						if (iReturnValue == 0 && DataHandler.CInt(IdDocSpecification) == cDocSpecIncvoiceFinal || (DataHandler.CInt(IdDocSpecification) == cDocSpecIncvoicePart)) {
							// Counts the relation rows stored under the key
							// "IdCompany|IdDocType|IdDoc" of this document in tblDocs.
							iReturnValue = PartInvoices.Relations.Query("tblDocs", "ID", IdCompany + "|" + IdDocType + "|" + IdDoc, "", "", "", (ExHandler.enuExHandling)ExHandler.Logs.Database, " ORDER BY TargetId ASC").Rows.Count;
						}
					} else if (DataHandler.CInt(IdDocType) == cDocTypeOrder || DataHandler.CInt(IdDocType) == cDocTypeOrderService) {
						// For an order or service order, counts the part and deposit invoices
						// whose source is this order.
						sQuery = "SELECT COUNT(*) FROM " + Tablename + " WHERE (SourceIdCompany=" + DataHandler.CInt(IdCompany).ToString() + " AND SourceIdDocType=" + DataHandler.CInt(IdDocType).ToString() + " AND SourceIdDoc=" + DataHandler.CInt(IdDoc).ToString() + ") ";
						sQuery += " AND IdDocSpecification IN (" + cDocSpecIncvoicePart + ", " + cDocSpecIncvoiceDeposit + ") AND IdDocType=" + cDocTypeInvoice;
						Command.CommandText = sQuery;
						iReturnValue = DataHandler.CInt(Command.ExecuteScalar());
					}
					return iReturnValue;
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return 0;
				}
			}
		}

		public ParamString ParamStringDocsOnly {
			get {
				// Wraps only the base header values, without the recipient or service-order parts
				// that the ParamString override appends.
				return new ParamString(base.ParamString.String);
			}
		}

		public override ParamString ParamString {
			get {
				ParamString clsParamString;
				// Service orders and their templates add the ServiceOrder values as a third
				// pipe-separated part; every other type has header and recipients only.
				if (miIdDocType == cDocTypeOrderService || miIdDocType == cDocTypeTemplateOrderService) {
					clsParamString = new ParamString(base.ParamString.String + "|" + Recipients.ParamString.String + "|" + ServiceOrder.ParamString.String);
				} else {
					clsParamString = new ParamString(base.ParamString.String + "|" + Recipients.ParamString.String);
				}
				return clsParamString;
			}
			set {
				// The setter hands the whole value to the base. Recipient and service-order parts
				// are not split out here, so get and set are not symmetric.
				base.ParamString = value;
			}
		}

		public ParamString ParamStringNoFreeFields {
			get {
				ParamString clsParamString;
				// Same layout as ParamString, except that the recipient part comes from
				// ParamStringNoFreeFields.
				if (miIdDocType == cDocTypeOrderService || miIdDocType == cDocTypeTemplateOrderService) {
					clsParamString = new ParamString(base.ParamString.String + "|" + Recipients.ParamStringNoFreeFields.String + "|" + ServiceOrder.ParamString.String);
				} else {
					clsParamString = new ParamString(base.ParamString.String + "|" + Recipients.ParamStringNoFreeFields.String);
				}
				return clsParamString;
			}
		}

		public object PaymentDays {
			get {
				return FieldValGet("PaymentDays");
			}
			set {
				FieldValSet("PaymentDays", value);
			}
		}

		public object PaymentDiscountDays {
			get {
				return FieldValGet("PaymentDiscountDays");
			}
			set {
				FieldValSet("PaymentDiscountDays", value);
			}
		}

		public object PaymentDiscount {
			get {
				return FieldValGet("PaymentDiscount");
			}
			set {
				FieldValSet("PaymentDiscount", value);
			}
		}

		public object PriceFormula {
			get {
				return FieldValGet("PriceFormula");
			}
			set {
				FieldValSet("PriceFormula", value);
			}
		}

		public bool PrintoutOk {
			get {
				return DataHandler.CBoolean(FieldValGet("PrintoutOk"));
			}
			set {
				FieldValSet("PrintoutOk", value);
			}
		}

		/// <summary>
		/// Nethod how the net price should be calculated with or without surchagres
		/// </summary>
		public int CalcNetPlusSurcharge {
			get {
				// Convert.ToInt32 returns 0 for a null field value.
				return Convert.ToInt32(FieldValGet("CalcNetPlusSurcharge"));
			}
			set {
				FieldValSet("CalcNetPlusSurcharge", value);
			}
		}

		public object Salutation {
			get {
				return FieldValGet("Salutation");
			}
			set {
				FieldValSet("Salutation", value);
			}
		}

		public object QuantityProduction {
			get {
				return FieldValGet("QuantityProduction");
			}
			set {
				FieldValSet("QuantityProduction", value);
			}
		}

		public object IdArticleProduction {
			get {
				return FieldValGet("IdArticleProduction");
			}
			set {
				FieldValSet("IdArticleProduction", value);
			}
		}

		public object EndText {
			get {
				return FieldValGet("EndText");
			}
			set {
				FieldValSet("EndText", value);
			}
		}

		public object StartText {
			get {
				return FieldValGet("StartText");
			}
			set {
				FieldValSet("StartText", value);
			}
		}

		public bool StockUpdated {
			get {
				return DataHandler.CBoolean(FieldValGet("StockUpdated"));
			}
			set {
				FieldValSet("StockUpdated", value);
			}
		}

		public object SourceIdCompany {
			get {
				return FieldValGet("SourceIdCompany");
			}
			set {
				FieldValSet("SourceIdCompany", value);
			}
		}

		public object SourceIdDoc {
			get {
				return FieldValGet("SourceIdDoc");
			}
			set {
				FieldValSet("SourceIdDoc", value);
			}
		}

		public object SourceIdDocType {
			get {
				return FieldValGet("SourceIdDocType");
			}
			set {
				FieldValSet("SourceIdDocType", value);
			}
		}

		public object Street {
			get {
				return FieldValGet("Street");
			}
			set {
				FieldValSet("Street", value);
			}
		}

		public object Subject {
			get {
				return FieldValGet("Subject");
			}
			set {
				FieldValSet("Subject", value);
			}
		}

		public override string SqlCommand {
			get {
				// With no edit mode there is nothing to write, so an empty command is returned.
				if (EditMode == enuEditModes.EditModeNone) {
					return "";
				}
				else if(EditMode == enuEditModes.EditModeAdd) {
					int iCurrentId = 0;

					// The starting id comes from DocsIds when mbUseNextDocId is set or when IdDoc
					// is empty or "0"; otherwise an id the caller already set is kept.
					if (mbUseNextDocId) {
						iCurrentId = DocsIds.GetNextId(miIdCompany, miIdDocType);
					} else if (IdDoc.ToString() != "" && IdDoc.ToString() != "0") {
						iCurrentId = DataHandler.CInt(IdDoc);
					} else {
						iCurrentId = DocsIds.GetNextId(miIdCompany, miIdDocType);
					}

					// With no related source (0), the candidate only has to be unused here.
					// Otherwise it is also raised while Exists2 reports it for the company and the
					// returned iDocId. Example: the candidate is 100, and 100 and 101 exist, so
					// 102 is used.
					int iDocId = DocsIds.GetUseNextDocIdFrom(miIdCompany, miIdDocType);
					if (iDocId == 0) {
						while (Exists(iCurrentId)) {
							iCurrentId++;
						}
					}
					else {
						while(Exists(iCurrentId) || Exists2(miIdCompany, iDocId, iCurrentId)) {
							iCurrentId++;
						}
					}

					// Reading this property in add mode writes the chosen id back into IdDoc
					// before SqlInsert is built, so each read can call DocsIds again and change
					// the id.
					IdDoc = iCurrentId;
					return SqlInsert;
				}
				else {
					return SqlUpdate;
				}
			}
		}

		public override string SqlWhere {
			get {
				// Company and type come from the miIdCompany and miIdDocType fields, and only the
				// document id from the IdDoc property via CInt.
				return " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + DataHandler.CInt(IdDoc);
			}
		}

		public string SqlWhereX {
			get {
				// Same key as SqlWhere, but each column is qualified with the Details table name
				// so the clause still resolves when the details table is joined with others.
				return " WHERE " + Details.Tablename + ".IdCompany=" + miIdCompany + " AND " + Details.Tablename + ".IdDocType=" + miIdDocType + " AND "  + Details.Tablename + ".IdDoc=" + DataHandler.CInt(IdDoc);
			}
		}

		/// <summary>
		/// Returns whether the current document is a purchase document (supplier delivery note, supplier invoice...) or not (sales document)
		/// </summary>
		/// <returns>Whether the current document is a purchase document or not</returns>
		public bool IsPurchaseDoc() {
			return IsPurchaseDoc(miIdDocType);
		}

		/// <summary>
		/// Returns whether the passed document type is a purchase document (supplier delivery note, supplier invoice...) or not (sales document)
		/// </summary>
		/// <param name="iIdDocType">Document to check</param>
		/// <returns>Whether the passed document type is a purchase document or not</returns>
		public static bool IsPurchaseDoc(int iIdDocType) {
			// Supplier orders, price requests, invoices and delivery notes are purchase documents; every
			// other type counts as a sales document.
			if (iIdDocType == cDocTypeSupplierOrder || iIdDocType == cDocTypeSupplierPriceRequest || iIdDocType == cDocTypeSupplierInvoice || iIdDocType == cDocTypeSupplierDeliveryNote) {
				return true;
			}
			return false;
		}


		public object City {
			get {
				return FieldValGet("City");
			}
			set {
				FieldValSet("City", value);
			}
		}

		public double SumInclVAT() {
			// Index 1 of the Sums array is the gross total (enuDocSum.Incl), rounded here to 2
			// digits.
			return Sums(2)[1];
		}

		public double SumInclVAT(int iDigits) {
			return Sums(iDigits)[1];
		}

		public double SumVAT() {
			return SumVAT(2);
		}

		public double SumVAT(int iDigits) {
			// The VAT total comes from CalcVATSum rather than the Sums array, then is rounded
			// commercially to iDigits.
			return Routines.RoundCommercial(CalcVATSum(true, true, false), iDigits);
		}

		/// <summary>
		/// Netto Gesamtbetrag des Auftrags
		/// </summary>
		public double SumNet() {
			return SumNet(2);
		}

		public double SumNet(int iDigits) {
			// Same arguments as the VAT sum, passed to CalcSalesSum and rounded to iDigits;
			// SumNetRemaining passes true as the third argument and is not rounded.
			return Routines.RoundCommercial(CalcSalesSum(true, true, false), iDigits);
		}

		public ParamString GetSumCalculation() {
			ParamString clsReturnParamString = new ParamString("");
			try {
				// Runs the extended document query filtered to this document. The loop keeps only
				// the last row read, so no row leaves the empty ParamString.
				Command.CommandText = this.GetDocsExtendedQuery("D.IdCompany=" + this.miIdCompany + " AND D.IdDocType=" + this.miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc), "", false);
				IDataReader objReader = null;
				objReader = Command.ExecuteReader();
				while (objReader.Read()) {
					clsReturnParamString = ParamString.FromDataReader(objReader);
				}
				if (objReader != null) {
					objReader.Close();
					objReader.Dispose();
				}
				// CommandClear runs only after the reader is closed and disposed.
				CommandClear();
				return clsReturnParamString;
			} catch (Exception exc) {
				_clsExHandler.HandleException(exc);
				return clsReturnParamString;
			}
		}

		public double[] Sums(int iDigits) {
			// Each total from CalcDocSums is rounded commercially in place; the array order
			// follows enuDocSum.
			double[] dSums = CalcDocSums(false, true);
			for (int i = 0; i < dSums.Length; i++) {
				dSums[i] = Routines.RoundCommercial(dSums[i], iDigits);
			}
			return dSums;
		}

		/// <summary>How Sums works out the totals.</summary>
		public enum enuSumsMethod {
			/// <summary>Every line with its full quantity, rounded to DocSumsDigits.</summary>
			General = 0,
		}

		/// <summary>The index of a total in the array that Sums returns.</summary>
		public enum enuDocSum {
			/// <summary>Net, without VAT.</summary>
			Ex = 0,
			/// <summary>Gross, with VAT.</summary>
			Incl = 1,
			/// <summary>The VAT.</summary>
			Tax = 2,
		}

		/// <summary>The totals net, gross and VAT (indexed by enuDocSum) by the given method.</summary>
		public double[] Sums(enuSumsMethod method) {
			// Rounds to miDocSumsDigits, the only rounding that enuSumsMethod.General uses.
			return Sums(miDocSumsDigits);
		}

		public double SumNetRemaining {
			get {
				return CalcSalesSum(true, true, true);
			}
		}

		/// <summary>
		/// Sum of article price
		/// </summary>
		public double SalesPriceArticle {
			get {
				// Subtracts only the hidden-minutes salary part from the full unrounded sales sum,
				// leaving the article share.
				return CalcSalesSum(false, false, false) - CalcSalesPriceSalary(true, false, false, false);
			}
		}

		/// <summary>
		/// Sum of the salary
		/// </summary>
		public double SalesPriceSalary {
			get {
				// Includes all four salary parts: hidden minutes, article-type salary lines,
				// specification minutes and loan articles in assemblies.
				return CalcSalesPriceSalary(true, true, true, true);
			}
		}

		/// <summary>
		/// Sum of purchase article
		/// </summary>
		public double PurchasePriceArticle {
			get {
				return CalcPurchaseSum(false);
			}
		}

		/// <summary>
		/// Sum of purchase salary
		/// </summary>
		public double PurchasePriceSalary {
			get {
				return CalcPurchaseSum(true);
			}
		}

		public double CalcSalesPriceSalary(bool bHiddenMinutes, bool bArticleType, bool bSpecifications, bool bAssemblies) {
			try {
				double dTemp = 0;
				string sQuery = "";
				// Sums SalaryPerHour times Minutes/60 over lines of type A, M or G whose article
				// type has ArticleType 0 or none at all. The RIGHT JOIN keeps detail lines without
				// an article, and their null article columns drop out of SUM.
				if (bHiddenMinutes) {
					sQuery = "SELECT SUM((SalaryPerHour * Minutes / 60)) FROM tblArticles AS A RIGHT JOIN tblDocs_Details AS D ON A.ID = D.IdArticle";
					sQuery += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType IN ('A', 'M', 'G')) AND (((SELECT ArticleType FROM tblArticles_Types " +
						" WHERE (A.ArticleType = ID)) = 0) OR " +
						"((SELECT ArticleType FROM tblArticles_Types " +
						" WHERE (A.ArticleType = ID)) IS NULL))";
					Command.CommandText = sQuery;
					dTemp = DataHandler.CDouble(Command.ExecuteScalar());
				}
				// Lines whose article type has ArticleType 1 count in full as quantity times piece
				// price.
				if (bArticleType) {
					sQuery = "SELECT SUM(D.Quantity * D.PiecePrice) " +
						" FROM tblArticles AS A RIGHT JOIN tblDocs_Details AS D ON A.ID = D.IdArticle";
					sQuery += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType IN ('A', 'M', 'G')) AND " +
						"((SELECT ArticleType FROM tblArticles_Types " +
						" WHERE (A.ArticleType = ID)) = 1)";
					Command.CommandText = sQuery;
					dTemp += DataHandler.CDouble(Command.ExecuteScalar());
				}
				// Specification lines (type R) add the salary price raised by its surcharge
				// percent, times minutes/60 and the line quantity. Example: price 60, surcharge
				// 10, 30 minutes and quantity 2 give (60 + 6) * 0.5 * 2 = 66.
				if (bSpecifications) {
					sQuery = "SELECT SUM(D.Quantity * ((S.SalaryPrice + (S.SalaryPrice * (S.SurchargeSalary / 100))) * S.Minutes / 60)) " +
						" FROM tblDocs_Details AS D INNER JOIN tblDocs_Details_Specifications AS S ON D.SpecificationGuid = S.SpecificationGuid";
					sQuery += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType = 'R') AND (S.Minutes <> 0)";
					Command.CommandText = sQuery;
					dTemp += DataHandler.CDouble(Command.ExecuteScalar());
				}
				// Adds the sales price of the loan articles inside assemblies, using the ordered
				// quantity.
				if (bAssemblies) {
					dTemp += CalcSalesPriceSalaryAssemblies(false);
				}
				return dTemp;
			} catch (Exception exc) {
				_clsExHandler.HandleException(exc);
				return 0;
			}
		}

		public double CalcSalesPriceSalaryAssemblies(bool bPurchase) {
			return CalcSalesPriceSalaryAssemblies(bPurchase, false);
		}

		/// <param name="bPurchase">Purchase price or sales price</param>
		/// <param name="useRemainingQuantity">Use remaining or ordered quantity</param>
		public double CalcSalesPriceSalaryAssemblies(bool bPurchase, bool useRemainingQuantity) {
			try {
				double dReturnValue = 0;
				DataTable objMainTable = new DataTable();
				DataTable objAssemblyChildren = null;
				string sArticleId;
				string sAssemblyHeaderId;

				// Selects article lines that either name an assembly version or, at version 0,
				// have an article with assembly rows in tblArticles_Assemblies, in line order.
				string sQuery = "SELECT D.Line, D.PosNr, D.IdArticle, D.AssemblyVersion, D.Quantity, D.QuantityDelivered FROM tblDocs_Details AS D WHERE ((D.PosType='A') AND D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + ") AND ((D.AssemblyVersion > 0) OR ((D.AssemblyVersion = 0) AND (Select Count(ArticleId) FROM tblArticles_Assemblies Where D.IdArticle=tblArticles_Assemblies.IdArticle)>0))  ORDER BY D.Line ASC";
				var dataSet = new DataSet();
				var objAdapter = SDDBConnection.GetAdapter(_conDb, mTransaction, sQuery);
				objAdapter.Fill(dataSet);
				// The table is copied so it stays usable after the DataSet is disposed.
				objMainTable = dataSet.Tables[0].Copy();
				dataSet.Dispose();
				foreach (DataRow objRow in objMainTable.Rows) {
					sArticleId = objRow["IdArticle"].ToString();
					sAssemblyHeaderId = objRow["AssemblyVersion"].ToString();
					// Version 0 takes the children from the article's own assembly; a non-zero
					// version takes them from that assembly header.
					if (sAssemblyHeaderId == "0") {
						if (this.Articles.Read(sArticleId)) {
							objAssemblyChildren = mclsArticles.Assembly.Query("");
						}
					} else {
						if (AssemblyHeaders.Read(sAssemblyHeaderId)) {
							objAssemblyChildren = AssemblyHeaders.Assembly.Query("");
						}
					}
					if (objAssemblyChildren != null) {
						foreach (DataRow objRowChild in objAssemblyChildren.Rows) {
							// The children table is fetched before this loop, because reading each
							// child into Articles overwrites the article loaded for the parent
							// line.
							if (this.Articles.Read(objRowChild["ArticleId"].ToString())) {
								if (this.Articles.IsLoanArticle) {
									double dOffset = 0;
									// Only loan-article children add to the result. With
									// useRemainingQuantity the delivered quantity is subtracted
									// from the line quantity. Example: child quantity 2, line
									// quantity 5 and 3 delivered give 2 * (5 - 3) * price.
									if (useRemainingQuantity) {
										dOffset = DataHandler.CDouble(objRow["QuantityDelivered"]);
									}

									// bPurchase selects the child's PurchasePrice; otherwise
									// SalesPriceFixed is used.
									if (bPurchase) {
										dReturnValue += DataHandler.CDouble(objRowChild["Quantity"]) * (DataHandler.CDouble(objRow["Quantity"]) - dOffset) * DataHandler.CDouble(Articles.PurchasePrice);
									} else {
										dReturnValue += DataHandler.CDouble(objRowChild["Quantity"]) * (DataHandler.CDouble(objRow["Quantity"]) - dOffset) * DataHandler.CDouble(Articles.SalesPriceFixed);
									}
								}
							}
						}
					}
				}
				objMainTable.Dispose();
				if (objAssemblyChildren != null) {
					objAssemblyChildren.Dispose();
				}
				return dReturnValue;
			} catch (Exception exc) {
				_clsExHandler.HandleException(exc);
				return 0;
			}
		}

		public double CalcWeightSum(bool bNetWeight) {
			try {
				double sngReturnValue = 0;
				string sQuery = "";
				// The flag picks the net or gross kilogram column.
				string sSuffix = "NetWeightKg";
				if (!bNetWeight) {
					sSuffix = "GrossWeightKg";
				}
				// Each weight is multiplied by the line quantity over lines of type A, M or G;
				// lines without an article add nothing to SUM.
				sQuery = "SELECT SUM(A." + sSuffix + " * D.Quantity) FROM tblArticles AS A RIGHT JOIN tblDocs_Details AS D ON A.ID = D.IdArticle";
				sQuery += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType IN ('A', 'M', 'G'))";
				Command.CommandText = sQuery;
				sngReturnValue = DataHandler.CDouble(Command.ExecuteScalar());
				return sngReturnValue;
			} catch (Exception exc) {
				_clsExHandler.HandleException(exc);
				return 0;
			}
		}
	}
}
