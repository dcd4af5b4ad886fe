/*
 * Copies a merchandise document into a new one for a chosen company, deletes a document together
 * with its dependent rows and files, checks whether a document exists, finds an open target
 * document for the same address, and fills two combo boxes with lookup tables. Copy carries over
 * the header and recipient fields, detail lines, assemblies, specifications, part-invoice links,
 * additional addresses and the PDF file. Copy and Delete share the Transaction property: each
 * opens its own transaction only when none is set, and only then commits, rolls back and clears
 * it. A caller that set Transaction beforehand therefore decides the commit itself. Exists
 * delegates to Exists2 with this instance's company and document type, and both lookup tables
 * start with a blank (0, "") row.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;

using ZallaFen;
using ZallaFen.Controls.IO;
using ZenlaVik.Tables;

namespace ZenlaVik.Tables
{
	#region DocsMerchandise
	public partial class DocsMerchandise : TableHandlerDb
	{

		/// <summary>
		/// Builds the copy as tmpDoc in several steps: the header is saved first, then each detail
		/// line with fresh assembly and specification keys, then part invoices and additional
		/// addresses, and the PDF last. Returns the new IdDoc, or 0 when the commit step is not
		/// reached.
		/// </summary>
		public int Copy(bool UseNewDateOnCopy, int idCompany)
		{

			// True only when this call opened the transaction, so commit, rollback and clearing
			// are left to an outer caller otherwise.
			bool bInternalTransaction = false;
			DataTable dt;

			int iRetVal = 0;

			try
			{
				// The permission check runs before any record is created, so a denied user writes
				// nothing.
				CheckPermission("MENU_A1");

				CommandClear();

				// The copy shares this connection and keeps this document's type; only the company
				// can differ from the source.
				DocsMerchandise tmpDoc = new DocsMerchandise(Connection, idCompany, miIdDocType);
				tmpDoc.AppPath = AppPath;
				tmpDoc.UserId = msUserId;

				// Joins a transaction the caller already opened; a new one is started only when
				// none exists.
				if ((Transaction == null))
				{
					Transaction = _conDb.BeginTransaction();
					bInternalTransaction = true;

				}
				// tmpDoc and all its child objects below write inside this same transaction, so
				// the whole copy commits or rolls back as one unit.
				tmpDoc.Transaction = Transaction;

				// Add runs before the field loops so that FieldValSet writes into the new record.
				// Primary-key fields are skipped so this document's key does not overwrite the new
				// one's.
				tmpDoc.Add();

				// Copy existing (this) doc data into the new doc __________________________________
				for (int i = 0; i < _arrFields.Length; i++)
				{
					if (!_arrFields[i].PrimaryKey)
					{
						tmpDoc.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
					}
				}
				// Recipient fields are set on tmpDoc by field name, in the same way as the header
				// fields above.
				for (int i = 0; i < Recipients.FieldArray.Length; i++)
				{
					if (!Recipients.FieldArray[i].PrimaryKey)
					{
						tmpDoc.FieldValSet(Recipients.FieldArray[i].Fieldname, Recipients.FieldArray[i].Val);
					}
				}
				// Shipment state is reset so the copy starts with no recorded shipments.
				tmpDoc.Recipients.LastDateOfShipment = "";
				tmpDoc.NoOfShipments = 0;

				// When UseNewDateOnCopy is false, the document, order and delivery dates keep the
				// source values copied above.
				if (UseNewDateOnCopy)
				{
					tmpDoc.DocDate = DateTime.Today;
					tmpDoc.DateOfOrder = DateTime.Today;
					tmpDoc.DeliveryDate = DateTime.Today;
				}
				// These status flags are cleared so the copy does not inherit the source's
				// printed, stock, voucher, invoice or mail state.
				tmpDoc.StockUpdated = false;
				tmpDoc.PrintoutOk = false;
				tmpDoc.VoucherGenerated = false;
				tmpDoc.CompletelyProcessed = false;
				tmpDoc.HasInvoice = false;
				tmpDoc.SentAsMail = false;

				// Set again after the field copy, which may have carried over the source
				// document's company.
				tmpDoc.IdCompany = idCompany;

				// The header is saved before any detail lines are added.
				tmpDoc.Update();

				// Copy existing Doc details...
				dt = Details.Query("", "", ExHandler.enuExHandling.ThrowException);
				int line = 1;

				foreach (DataRow dr1 in dt.Rows)
				{
					tmpDoc.Details.Add();
					foreach (DataColumn col in dr1.Table.Columns)
					{
						// Columns are matched to fields by name; a column with no matching field
						// (index -1) or a primary-key field is skipped.
						int index = tmpDoc.Details.FieldIndex(col.ColumnName);
						if ((index != -1) && (!tmpDoc.Details.FieldIsPrimaryKey(index)))
						{
							tmpDoc.Details.FieldValSet(index, dr1.ItemArray.GetValue(col.Ordinal));
						}
					}

					// Delivered quantity goes back to 0, because nothing of the copy has been
					// delivered yet.
					tmpDoc.Details.Line = line;
					tmpDoc.Details.QuantityDelivered = 0;
					tmpDoc.Details.IdCompany = idCompany;

					//handle assemblies _________________________________________________________
					string assemblyVersion = tmpDoc.Details.AssemblyVersion.ToString();
					// An AssemblyVersion of "0" or "" means the line has no assembly. Otherwise
					// the line gets a new version from FreeId, and the old header and its rows are
					// duplicated under that version. The new version is assigned even if the old
					// header cannot be read.
					if ((assemblyVersion != "0") && (assemblyVersion != ""))
					{
						// ass reads the source header and tmpAss writes the duplicate, both in the
						// same transaction.
						DocsMerchandise_Details_AssembliesHeader ass = new DocsMerchandise_Details_AssembliesHeader(_conDb, Transaction);
						DocsMerchandise_Details_AssembliesHeader tmpAss = new DocsMerchandise_Details_AssembliesHeader(_conDb, Transaction);
						tmpDoc.Details.AssemblyVersion = ass.FreeId;

						if (ass.Read(assemblyVersion, ExHandler.enuExHandling.ThrowException))
						{
							tmpAss.Add();
							tmpAss.ParamString = ass.ParamString;
							tmpAss.AssemblyVersion = tmpDoc.Details.AssemblyVersion;
							tmpAss.Update();


							// Each source assembly row is loaded into a new record, and then its
							// AssemblyVersion is replaced so it points to the copied header.
							DataTable dtAssembly = ass.Assembly.Query("", ExHandler.enuExHandling.ThrowException);
							for (int x = 0; x < dtAssembly.Rows.Count; x++)
							{
								tmpAss.Assembly.Transaction = Transaction;
								tmpAss.Assembly.Add();
								tmpAss.Assembly.dataRow = dtAssembly.Rows[x];
								tmpAss.Assembly.AssemblyVersion = tmpDoc.Details.AssemblyVersion;
								tmpAss.Assembly.Update();
							}
						}
					};

					// handle specs  _____________________________________________________________
					string oldSpecGuid = dr1["SpecificationGuid"].ToString();

					// The old GUID is taken from the source row. A new GUID gives the copy its own
					// specification rows, so later edits to them do not touch the source's.
					if ((oldSpecGuid != ""))
					{

						DocsMerchandise_Details_Specifications newSpec = new DocsMerchandise_Details_Specifications(_conDb, Transaction);
						string newSpecGuid = Guid.NewGuid().ToString();
						tmpDoc.Details.SpecificationGuid = newSpecGuid;

						// The same object first queries the rows under the old GUID and then adds
						// each one again under the new GUID.
						DataTable dtSpec = newSpec.Query(oldSpecGuid, "", ExHandler.enuExHandling.ThrowException);
						for (int x = 0; x < dtSpec.Rows.Count; x++)
						{
							newSpec.Transaction = Transaction;
							newSpec.Add();
							newSpec.dataRow = dtSpec.Rows[x];
							newSpec.SpecificationGuid = newSpecGuid;
							newSpec.Update();
						}
					}
					// end specs ____________________________________________

					tmpDoc.Details.Update();

					line++;
				}
				// end doc Details

				// strat doc PartInvoices

				if ((miIdCompany == idCompany)
					&& ((int)IdDocType == cDocTypeInvoice))
				{
					// Reached only when an invoice is copied within the same company. The linked
					// documents keep their ids, while the sequence numbers restart at 1 in query
					// order.
					dt = PartInvoices.Query();
					if ((dt != null) && (dt.Rows.Count > 0))
					{
						int iSeqno = 0;
						foreach (DataRow dr1 in dt.Rows)
						{
							iSeqno = iSeqno + 1;
							tmpDoc.PartInvoices.Add(Convert.ToInt32(dr1["IdCompany"]), Convert.ToInt32(dr1["IdDocType"]), Convert.ToInt32(dr1["IdDoc"]), iSeqno);
						}
					}
				}
				// end doc PartInvoices

				// Start doc AdditionalAddresses ________________________________________
				dt = AdditionAdresses.GetDataTable(DataHandler.CInt(IdDoc), miIdDocType, miIdCompany);
				// Additional addresses are read by this document's keys. Each copied row then has
				// its document, type and company replaced with tmpDoc's.
				if ((dt != null) && (dt.Rows.Count > 0))
				{
					foreach (DataRow drow in dt.Rows)
					{
						tmpDoc.AdditionAdresses.Add();
						tmpDoc.AdditionAdresses.dataRow = drow;
						tmpDoc.AdditionAdresses.IdDoc = tmpDoc.IdDoc;
						tmpDoc.AdditionAdresses.IdDocType = tmpDoc.IdDocType;
						tmpDoc.AdditionAdresses.IdCompany = tmpDoc.IdCompany;
						tmpDoc.AdditionAdresses.Update();
					}
				}
				// end AdditionalAddresses  _____________________________________________

				//Copy pdf data ____________________________________________

				string fFilename = DocPath + Filename;

				// Both paths are built while the document objects are still current; the file copy
				// itself happens after the commit.
				string tmpFilename = tmpDoc.DocPath + tmpDoc.Filename;

				if ((bInternalTransaction))
				{
					// Committed only when this call owns the transaction; an outer transaction
					// stays open for the caller.
					Transaction.Commit();
				}
				// Set only after the commit step, so a failure earlier leaves the result at 0.
				iRetVal = Convert.ToInt32(tmpDoc.IdDoc);

				// Finally the pdf data
				FileInfo fSource = new FileInfo(fFilename);
				// A missing source PDF is skipped; an existing target file is overwritten.
				if (fSource.Exists)
				{
					fSource.CopyTo(tmpFilename, true);
				}
				//End pdf data ____________________________________________
			}
			catch (Exception e)
			{
				// Rolls back only this call's own transaction, leaving an outer transaction for
				// the caller to handle.
				if ((bInternalTransaction))
				{
					Transaction.Rollback();
				}
				_clsExHandler.HandleException(e, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				// Clearing Transaction lets the next call open a fresh one.
				if ((bInternalTransaction))
				{
					Transaction = null;
				}
				CommandClear();
			}

			return iRetVal;
		}

		/// <summary>
		/// Deletes the current document and everything attached to it, optionally after asking the
		/// user. Returns true on success, and false when the user declines or an exception is
		/// handled.
		/// </summary>
		override public bool Delete(bool dialog)
		{
			bool bInternalTransaction = false;
			try
			{
				CheckPermission("MENU_A3");
				DialogResult dlgResult;
				if (dialog)
				{
					// The prompt names the document by its type text and formatted id.
					dlgResult = _clsExHandler.DlgDeleteRecord("" + DocText() + " " + IdDocFormatted() + "");
				}
				else
				{
					dlgResult = DialogResult.Yes;
				}

				// Any answer other than Yes cancels before a transaction is opened or a row is
				// touched.
				if (dlgResult != DialogResult.Yes)
				{
					return false;
				}

				// Delete dependent specs, assemblies or other dependent record
				string[] arrSpecGuid = SpecificationGuids;
				// Both key lists are read before Details.DeleteAll further down, which removes the
				// detail lines.
				string[] arrAssemblyV = AssemblyVersions;

				if ((Transaction == null))
				{
					Transaction = _conDb.BeginTransaction();
					bInternalTransaction = true;
				}

				for (int i = 0; i < arrSpecGuid.Length; i++)
				{
					if (arrSpecGuid[i] != "")
					{
						// Single quotes are doubled so the GUID stays inside the SQL string
						// literal.
						Command.CommandText = "DELETE FROM tblDocs_Details_Specifications WHERE SpecificationGuid='" + arrSpecGuid[i].Replace("'", "''") + "'";
						Command.ExecuteNonQuery();
					}
				}

				for (int i = 0; i < arrAssemblyV.Length; i++)
				{
					if (arrAssemblyV[i] != "")
					{
						// A non-numeric version makes Convert.ToInt64 throw, which ends in the
						// catch and rolls back an internal transaction.
						long assemblyVersion = Convert.ToInt64(arrAssemblyV[i]);

						// Assembly rows are deleted before their header row for the same version.
						Command.CommandText = "DELETE FROM tblDocs_Details_Assemblies WHERE AssemblyVersion=" + assemblyVersion + "";
						Command.ExecuteNonQuery();

						Command.CommandText = "DELETE FROM tblDocs_Details_AssembliesHeader WHERE AssemblyVersion=" + assemblyVersion + "";
						Command.ExecuteNonQuery();
					}
				}

				Details.DeleteAll();
				Recipients.DeleteAll();

				// Only the two service order types have a linked service order; it is deleted
				// without a second prompt.
				if (((int)IdDocType == cDocTypeOrderService)
					|| ((int)IdDocType == cDocTypeTemplateOrderService))
				{
					ServiceOrder.Delete(false);
				}


				if ((int)IdDocType == cDocTypeInvoice)
				{
					PartInvoices.DeleteAll();
				}


				if ((int)IdDocType == cDocTypeEMailIn)
				{
					// For e-mail documents, attachments are first looked up by the combined "ID"
					// key. If none are found, they are looked up by the separate IdDoc, IdDocType
					// and IdCompany columns, and the matching files are removed from disk.
					DataTable dt = FileAttachments.Query(Tablename, "ID", IdCompany + "|" + IdDocType + "|" + IdDoc, ExHandler.enuExHandling.ThrowException);

					int iCountRemaining = dt.Rows.Count;
					if (iCountRemaining == 0)
					{
						dt = FileAttachments.Query(Tablename, "IdDoc|IdDocType|IdCompany", IdDoc + "|" + IdDocType + "|" + IdCompany, ExHandler.enuExHandling.ThrowException);
					}
					foreach (DataRow dr_file in dt.Rows)
					{
						// File names combine the attachment folder, the company, type and document
						// number (formatted with "00" and "00000000"), and the stored FileName,
						// joined with underscores.
						string pName_file = DocPath + AttachmentPath + DataHandler.FormatValue(IdCompany, "00") + "_" + IdDocType + "_" + DataHandler.FormatValue(IdDoc, "00000000") + "_" + dr_file["FileName"].ToString();
						FileInfo fi = new FileInfo(pName_file);
						if (fi.Exists)
						{
							fi.Delete();
						}
					}
				}

				// Attachment records are removed under both key forms for every document type, not
				// only e-mail.
				FileAttachments.DeleteX(Tablename, "ID", IdCompany + "|" + IdDocType + "|" + IdDoc);
				FileAttachments.DeleteX(Tablename, "IdDoc|IdDocType|IdCompany", IdDoc + "|" + IdDocType + "|" + IdCompany);

				// Now delete item serialnumbers
				DeleteSerialnumbers("");

				// Delete now other pdf file
				string pName = DocPath + Filename;
				// The document's PDF is removed when present; a missing file is not an error.
				FileInfo f = new FileInfo(pName);
				if (f.Exists)
				{
					f.Delete();
				}

				// ....and remove the document

				Command.CommandText = "DELETE FROM " + Tablename + SqlWhere;
				// The document row itself is deleted last, after all dependent rows.
				Command.ExecuteNonQuery();

				if ((bInternalTransaction))
				{
					Transaction.Commit();
				}
				// Success leaves the object out of any edit mode.
				EditMode = enuEditModes.EditModeNone;
				return true;
			}
			catch (Exception e)
			{
				// Rolls back only a transaction this call opened.
				if ((bInternalTransaction))
				{
					Transaction.Rollback();
				}
				_clsExHandler.HandleException(e, ExHandler.enuExHandling.ThrowException);
				return false;
			}
			finally
			{
				CommandClear();
				if ((bInternalTransaction))
				{
					Transaction = null;
				}
			}
		}

		/// <summary>
		/// Checks existence within this instance's company and document type.
		/// </summary>
		public bool Exists(object IdDoc, ExHandler.enuExHandling OnEx = ExHandler.enuExHandling.IgnoreException)
		{
			return Exists2(miIdCompany, miIdDocType, IdDoc, OnEx);
		}

		/// <summary>
		/// Counts rows matching the three keys. A count of 0 raises RecordNotFound, which
		/// HandleException treats according to OnEx, and the result stays false. With the default,
		/// a missing document only yields false.
		/// </summary>
		public bool Exists2(int idCompany, int idDocType, object idDoc, ExHandler.enuExHandling OnEx = ExHandler.enuExHandling.IgnoreException)
		{
			bool b = false;
			try
			{
				// The id is validated before it is converted and put into the SQL.
				CheckId(idDoc);
				// Converting to Int64 puts the id into the SQL as a number only.
				string c = "SELECT Count(*) FROM " + Tablename + " WHERE IdCompany=" + idCompany + " AND IdDocType=" + idDocType + " AND IdDoc=" + Convert.ToInt64(idDoc);
				Command.CommandText = c;
				int i = Convert.ToInt32(Command.ExecuteScalar());
				if (i == 0)
				{
					_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, idDoc, Tablename);
				}
				b = true;
			}
			catch (Exception e)
			{
				_clsExHandler.HandleException(e, OnEx);
			}
			finally
			{
				CommandClear();
			}
			return b;
		}

		/// <summary>
		/// Returns the highest IdDoc of the target type in this company whose recipient has the
		/// same IdAdress and which is neither printed nor completely processed. Returns 0 when
		/// nothing matches or an error is shown.
		/// </summary>
		public int FindTargetDoc(int idTargetDocType)
		{
			IDataReader r = null;
			try
			{
				string s = ""; // for performance, always qtery on idCompany..
				// The dialects differ in how they pick one row: TOP 1 for Access and SQL Server,
				// LIMIT 1 for MySQL and MariaDB. MySQL and MariaDB also get backslashes doubled,
				// because they treat backslash as an escape character inside string literals.
				switch (this.mDatabaseType)
				{
					case DataHandler.SupportedDatabases.MSAccess:
					case DataHandler.SupportedDatabases.MSAccess2007:
					case DataHandler.SupportedDatabases.MicrosoftSqlServer:
						s = "SELECT TOP 1 D.IdDoc FROM " + Tablename + " D INNER JOIN tblDocs_Recipients R ON (D.IdCompany=R.IdCompany AND D.IdDocType=R.IdDocType AND D.IdDoc=R.IdDoc) " + "WHERE D.IdCompany=" + IdCompany + " AND D.IdDocType=" + idTargetDocType + " AND R.IdAdress='" + Convert.ToString(IdAdress).Replace("'", "''") + "' AND D.PrintOutOk=0 AND D.CompletelyProcessed=0 ORDER BY D.IdDoc DESC";
						break;
					case DataHandler.SupportedDatabases.MySql:
					case DataHandler.SupportedDatabases.MariaDB:
						s = "SELECT D.IdDoc FROM " + Tablename + " D INNER JOIN tblDocs_Recipients R ON (D.IdCompany=R.IdCompany AND D.IdDocType=R.IdDocType AND D.IdDoc=R.IdDoc) " + "WHERE D.IdCompany=" + IdCompany + " AND D.IdDocType=" + idTargetDocType + " AND R.IdAdress='" + Convert.ToString(IdAdress).Replace("\\", "\\\\").Replace("'", "''") + "' AND D.PrintOutOk=0 AND D.CompletelyProcessed=0 ORDER BY D.IdDoc DESC LIMIT 1";
						break;
				}
				Command.CommandText = s;
				r = Command.ExecuteReader();
				// Only the first row is read; the descending order makes it the newest match.
				if (r.Read())
				{
					return DataHandler.CInt(r["IdDoc"]);
				}
				return 0;
			}
			catch (Exception e)
			{
				_clsExHandler.HandleException(e, ExHandler.enuExHandling.ShowErrorMessage);
				return 0;
			}
			finally
			{
				// The reader is closed before CommandClear, on both the success and error paths.
				if (r != null)
				{
					r.Close();
					r.Dispose();
				}
				CommandClear();
			}
		}

		/// <summary>
		/// Builds the choices for the specification combo. The column is typed as string, so the
		/// numeric codes are stored as text and converted back to int when their display text is
		/// looked up.
		/// </summary>
		private DataTable SpecificationTable(int DocType)
		{
			DataTable dt = new DataTable("Specifications");
			try
			{
				DataColumn col = new DataColumn();
				col.DataType = Type.GetType("System.String");
				col.ColumnName = "Specification";
				dt.Columns.Add(col);

				col = new DataColumn();
				col.DataType = Type.GetType("System.String");
				col.ColumnName = "Text";
				dt.Columns.Add(col);

				// The blank first row with code 0 lets the combo show no specification.
				DataRow dr = dt.NewRow();
				dr["Specification"] = 0;
				dr["Text"] = "";
				dt.Rows.Add(dr);

				// Only the invoice type gets the six further specification entries; every other
				// type gets the blank row alone.
				switch (DocType)
				{
					case cDocTypeInvoice:
						dr = dt.NewRow();
						dr["Specification"] = cDocSpecIncvoiceService;
						dr["Text"] = DocSpecificationText(Convert.ToInt32(dr["Specification"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["Specification"] = cDocSpecIncvoicePart;
						dr["Text"] = DocSpecificationText(Convert.ToInt32(dr["Specification"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["Specification"] = cDocSpecIncvoiceDeposit;
						dr["Text"] = DocSpecificationText(Convert.ToInt32(dr["Specification"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["Specification"] = cDocSpecIncvoiceFinal;
						dr["Text"] = DocSpecificationText(Convert.ToInt32(dr["Specification"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["Specification"] = cDocSpecCashSale;
						dr["Text"] = DocSpecificationText(Convert.ToInt32(dr["Specification"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["Specification"] = cDocSpecIncvoiceReversal;
						dr["Text"] = DocSpecificationText(Convert.ToInt32(dr["Specification"]));
						dt.Rows.Add(dr);
						break;
				}
			}
			catch (Exception e)
			{
				_clsExHandler.HandleException(e, ExHandler.enuExHandling.ShowErrorMessage);
			}
			return dt;
		}


		/// <summary>
		/// Builds the list of document types a given type can be created from. Any type not named
		/// in the switch gets only the blank row.
		/// </summary>
		private DataTable SourceDocTypesTable(int DocType)
		{
			DataTable dt = new DataTable("SourceDocTypes");
			try
			{
				DataColumn col = new DataColumn();
				col.DataType = Type.GetType("System.Int32");
				col.ColumnName = "IdDocType";
				dt.Columns.Add(col);

				col = new DataColumn();
				col.DataType = Type.GetType("System.String");
				col.ColumnName = "Text";
				dt.Columns.Add(col);

				// Blank entry with IdDocType 0 for "no source".
				DataRow dr = dt.NewRow();
				dr["IdDocType"] = 0;
				dr["Text"] = "";
				dt.Rows.Add(dr);

				switch (DocType)
				{
					// Offers and orders also list the literal type ids 5 and 3 as sources.
					case cDocTypeOffer:
						dr = dt.NewRow();
						dr["IdDocType"] = 5;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = 3;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
					case cDocTypeOrder:
						dr = dt.NewRow();
						dr["IdDocType"] = 5;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = 3;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOffer;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeTemplateOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						break;
					case cDocTypeOrderService:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOffer;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeTemplateOrderService;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
					case cDocTypeOrderManufacturing:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
					case cDocTypeDeliveryNote:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrderService;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;

					case cDocTypeInvoice:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeDeliveryNote;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrderService;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeInvoice;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeTemplateInvoice;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
					case cDocTypeCreditAdvice:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeInvoice;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeCashSale;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
					case cDocTypeSupplierOrder:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrderService;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeSupplierPriceRequest;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						break;
					case cDocTypeSupplierDeliveryNote:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeSupplierOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
					case cDocTypeSupplierInvoice:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeSupplierDeliveryNote;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
					case cDocTypeCashSale:
						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeOrder;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);

						dr = dt.NewRow();
						dr["IdDocType"] = cDocTypeInvoice;
						dr["Text"] = DocText(Convert.ToInt32(dr["IdDocType"]));
						dt.Rows.Add(dr);
						break;
				}
			}
			catch (Exception e)
			{
				_clsExHandler.HandleException(e, ExHandler.enuExHandling.ShowErrorMessage);
			}
			return dt;
		}

		/// <summary>
		/// Binds the specification table to the combo. Display and value members are set before
		/// DataSource, so the binding uses the "Text" and "Specification" columns.
		/// </summary>
		public void FillComboSpecifications(int DocType, SDComboBox ctlX)
		{
			try
			{
				DataTable dt = SpecificationTable(DocType);
				ctlX.DisplayMember = "Text";
				ctlX.ValueMember = "Specification";
				ctlX.DataSource = dt;
			}
			catch (Exception e)
			{
				_clsExHandler.HandleException(e, ExHandler.enuExHandling.ShowErrorMessage);
			}
		}

		/// <summary>
		/// Binds the source document type table to the combo, showing "Text" and returning
		/// "IdDocType" as the selected value.
		/// </summary>
		public void FillComboSourceDocTypes(int DocType, SDComboBox ctlX)
		{
			try
			{
				DataTable dt = SourceDocTypesTable(DocType);
				ctlX.DisplayMember = "Text";
				ctlX.ValueMember = "IdDocType";
				ctlX.DataSource = dt;
			}
			catch (Exception e)
			{
				_clsExHandler.HandleException(e, ExHandler.enuExHandling.ShowErrorMessage);
			}
		}

	}

	#endregion

}
