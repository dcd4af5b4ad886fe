/*
 * Reads and writes database rows tied to the current document, which is identified by company,
 * document type and document id. GenerateVoucher rebuilds the document's voucher rows, either one
 * per VAT id or one overall, and opens and commits its own transaction when none is active. The
 * read-only properties and Get methods count or fetch related rows in detail, appointment,
 * history, working-time and serial-number tables. DeleteSerialnumbers detaches or deletes serial
 * numbers depending on IsPurchaseDoc. The members share the class's Command and Transaction
 * objects, and most catch exceptions and pass them to _clsExHandler, returning a default value
 * when the handler does not throw.
 */
using System;
using System.Data;
using System.Windows.Forms;

using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// This is the link class to the Database-Table tblDocs
    /// </summary>
    public partial class DocsMerchandise : TableHandlerDb
    {
        /// <summary>
        /// Does nothing when VoucherGenerated is already true. With bUseSplits it writes one
        /// voucher per VAT id from IdVATs, each with its own sums, VAT rate and payment-type match;
        /// otherwise it writes a single voucher from the document totals. On success it sets the
        /// VoucherGenerated status, so a later call skips the work. On failure the handler is
        /// called in ShowAndThrow mode.
        /// </summary>
        public void GenerateVoucher(bool bUseSplits)
        {
            // Records whether this call opened the transaction, so that only such a call commits,
            // rolls back and clears it; a transaction supplied by the caller is left for the
            // caller to finish.
            bool bTransactionLocal = false;

            try
            {
                if (!VoucherGenerated)
                {
                    if (Transaction == null)
                    {
                        Transaction = this._conDb.BeginTransaction();
                        bTransactionLocal = true;
                    }

                    // The voucher handler shares this connection and transaction, so the delete
                    // and every insert below commit or roll back together.
                    Vouchers oVoucher = new Vouchers(_conDb, Transaction);

                    // Rows from VouchersTable supply an optional remark, payment amount and
                    // payment date; when it has no rows those voucher fields keep whatever Add
                    // gave them.
                    DataTable oTablePaymentTypes = VouchersTable();
                    DataTable oSelectTable = null;
                    int iIdCashBook = 0;

                    //If there are vouchers delete them
                    Command.CommandText = "DELETE FROM " + oVoucher.Tablename + " WHERE IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc='" + IdDoc + "'";
                    // Existing vouchers for this document are removed first, so the rows written
                    // below are the only ones linked to it.
                    Command.ExecuteNonQuery();

                    if (bUseSplits)
                    {
                        // Each element of IdVATs yields exactly one voucher row; an empty array
                        // writes none, yet the status is still set at the end.
                        int[] avat = this.IdVATs;

                        for (int iVat = 0; iVat < avat.Length; iVat++)
                        {
                            oVoucher.Add();
                            oVoucher.IdCompany = IdCompany;
                            oVoucher.IdAdress = IdAdress;
                            oVoucher.DateOfVoucher = DocDate;
                            oVoucher.IdDocType = IdDocType;
                            oVoucher.IdDoc = IdDoc;

                            // The VAT id passed last limits the sums to that VAT id; element 0 is
                            // taken as the net amount and element 1 as the gross amount.
                            double[] dSums = CalcDocSums(true, true, false, 0, avat[iVat]);
                            oVoucher.NetAmount = Routines.RoundCommercial(dSums[0], 2);
                            oVoucher.GrossAmount = Routines.RoundCommercial(dSums[1], 2);
                            oVoucher.VAT1 = GetVATPercent(0, avat[iVat]);
                            if (DataHandler.CDouble(oVoucher.VAT1) < 0)
                            {
                                oVoucher.VAT1 = 0;
                            }
                            // The amounts already rounded to two places are passed through
                            // FormatPrice, so the stored values have the form that helper
                            // produces.
                            oVoucher.NetAmount = DataHandler.FormatPrice(DataHandler.CDouble(oVoucher.NetAmount), 2);
                            oVoucher.GrossAmount = DataHandler.FormatPrice(DataHandler.CDouble(oVoucher.GrossAmount), 2);

                            oVoucher.PaymentDays = this.PaymentDays;
                            oVoucher.PaymentDiscount = this.PaymentDiscount;
                            oVoucher.PaymentDiscountDays = this.PaymentDiscountDays;

                            // Both accounts start as the document account; in a cash sale VAT1 may
                            // be replaced by the cash account while VAT2 keeps the document
                            // account.
                            oVoucher.IdAccountVAT1 = IdAccount;
                            oVoucher.IdAccountVAT2 = oVoucher.IdAccountVAT1;

                            //Read PaymentTypes if given
                            if (oTablePaymentTypes.Rows.Count > 0)
                            {
                                // The payment-type row is chosen by matching its VAT1 column to
                                // this voucher's rate, for example VAT1 = 19 for a 19 percent
                                // split; only the first match is used.
                                oSelectTable = SDTableHelper.Select(oTablePaymentTypes, "VAT1 = " + oVoucher.VAT1.ToString());
                                if (oSelectTable.Rows.Count > 0)
                                {
                                    // Each field is copied only when the cell is non-empty or
                                    // non-zero, so blank cells do not overwrite the defaults from
                                    // Add.
                                    if (oSelectTable.Rows[0]["Remark"].ToString() != "")
                                    {
                                        oVoucher.Remark = oSelectTable.Rows[0]["Remark"].ToString();
                                    }
                                    if (DataHandler.CDouble(oSelectTable.Rows[0]["AmountOfPayment"]) != 0)
                                    {
                                        oVoucher.AmountOfPayment = (DataHandler.CDouble(oSelectTable.Rows[0]["AmountOfPayment"]));
                                    }
                                    if (oSelectTable.Rows[0]["DateOfPayment"].ToString() != "")
                                    {
                                        oVoucher.DateOfPayment = DataHandler.CDate(oSelectTable.Rows[0]["DateOfPayment"]);
                                    }
                                }
                            }
                            //in cashsale alternate accounts and cashbook
                            if (Convert.ToInt32(IdDocSpecification) == cDocSpecCashSale || Convert.ToInt32(IdDocType) == cDocTypeCashSale)
                            {
                                // A cash sale counts as paid at once: the payment date is the
                                // voucher date with a time added, and the payment amount equals
                                // the gross amount, overriding any payment-type values set above.
                                oVoucher.DateOfPayment = DateTimeUtilities.AddTimeToDate(DataHandler.CDate(oVoucher.DateOfVoucher));
                                oVoucher.AmountOfPayment = oVoucher.GrossAmount;
                                oVoucher.IdAccountVAT2 = oVoucher.IdAccountVAT1;
                                // When no cash account is found for this rate, VAT1 keeps the
                                // document account; the lookup failure is only logged and does not
                                // stop the voucher.
                                if (Accounts.ReadCashAccount(DataHandler.CDouble(oVoucher.VAT1), ExHandler.enuExHandling.LogException))
                                {
                                    oVoucher.IdAccountVAT1 = Accounts.ID;
                                }

                                //entry in cash-book
                                iIdCashBook = oVoucher.NextIdCashBook(IdCompany.ToString());
                                // NextIdCashBook is called for each voucher, so every split in a
                                // cash sale gets its own cash-book number.
                                oVoucher.IdCashBook = (iIdCashBook);
                            }
                            // Writes the row begun by Add; each loop pass adds and writes exactly
                            // one voucher.
                            oVoucher.Update();
                        }
                    }
                    else
                    {
                        //Use no Splits
                        oVoucher.Add();
                        oVoucher.IdCompany = IdCompany;
                        oVoucher.IdAdress = IdAdress;
                        oVoucher.DateOfVoucher = DocDate;
                        oVoucher.IdDocType = IdDocType;
                        oVoucher.IdDoc = IdDoc;

                        double[] dSums = Sums(3); // 3 = Netto/Brutto/VAT
                        // Unlike the split path, these totals are stored without rounding or
                        // FormatPrice.
                        oVoucher.NetAmount = dSums[0];
                        oVoucher.GrossAmount = dSums[1];
                        // The rate is derived from the ratio of gross to net: net 100 and gross
                        // 119 give (1.19 - 1) * 100 = 19. A net of 0 gives 0, avoiding a division
                        // by zero, and a gross below net gives a negative value that is then
                        // clamped to 0.
                        oVoucher.VAT1 = DataHandler.CDouble(oVoucher.NetAmount) != 0 ? ((DataHandler.CDouble(oVoucher.GrossAmount) / DataHandler.CDouble(oVoucher.NetAmount)) - 1) * 100 : 0;
                        if (DataHandler.CDouble(oVoucher.VAT1) < 0)
                        {
                            oVoucher.VAT1 = 0;
                        }

                        oVoucher.PaymentDays = this.PaymentDays;
                        oVoucher.PaymentDiscount = this.PaymentDiscount;
                        oVoucher.PaymentDiscountDays = this.PaymentDiscountDays;

                        oVoucher.IdAccountVAT1 = IdAccount;
                        oVoucher.IdAccountVAT2 = oVoucher.IdAccountVAT1;

                        //Read PaymentTypes if given
                        if (oTablePaymentTypes.Rows.Count > 0)
                        {
                            // Without splits there is no VAT match, so the first payment-types row
                            // is always the one used.
                            if (oTablePaymentTypes.Rows[0]["Remark"].ToString() != "")
                            {
                                oVoucher.Remark = oTablePaymentTypes.Rows[0]["Remark"].ToString();
                            }
                            if (DataHandler.CDouble(oTablePaymentTypes.Rows[0]["AmountOfPayment"]) != 0)
                            {
                                oVoucher.AmountOfPayment = (DataHandler.CDouble(oTablePaymentTypes.Rows[0]["AmountOfPayment"]));
                            }
                            if (oTablePaymentTypes.Rows[0]["DateOfPayment"].ToString() != "")
                            {
                                oVoucher.DateOfPayment = DataHandler.CDate(oTablePaymentTypes.Rows[0]["DateOfPayment"]);
                            }
                        }

                        //in cashsale alternate accounts and cashbook
                        if (Convert.ToInt32(IdDocSpecification) == cDocSpecCashSale || Convert.ToInt32(IdDocType) == cDocTypeCashSale)
                        {
                            oVoucher.DateOfPayment = DateTimeUtilities.AddTimeToDate(DataHandler.CDate(oVoucher.DateOfVoucher));
                            oVoucher.AmountOfPayment = oVoucher.GrossAmount;
                            oVoucher.IdAccountVAT2 = oVoucher.IdAccountVAT1;
                            if (Accounts.ReadCashAccount(DataHandler.CDouble(oVoucher.VAT1), ExHandler.enuExHandling.LogException))
                            {
                                oVoucher.IdAccountVAT1 = Accounts.ID;
                            }

                            //entry in cash-book
                            iIdCashBook = oVoucher.NextIdCashBook(IdCompany.ToString());
                            oVoucher.IdCashBook = (iIdCashBook);
                        }

                        oVoucher.Update();
                    }

                    // Written inside the transaction before the commit, so a rollback also undoes
                    // the status flag that the guard at the top checks.
                    UpdateStatus("VoucherGenerated", true);

                    if (bTransactionLocal)
                    {
                        this.Transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a transaction opened here is rolled back; an outer transaction is left for
                // its owner to handle.
                if (bTransactionLocal)
                {
                    this.Transaction.Rollback();
                }
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowAndThrow);
            }
            finally
            {
                // Runs on success and failure alike; resetting Transaction to null lets the next
                // call open a fresh transaction instead of reusing a finished one.
                CommandClear();
                if (bTransactionLocal)
                {
                    Transaction = null;
                }
            }
        }

        /// <summary>
        /// Returns the sum of quanties on the details table
        /// </summary>
        public float QuantityDelivered
        {
            get
            {
                float fOut = 0f;
                try
                {
                    // SqlWhere is followed by AND, so it must already form a WHERE clause for this
                    // document; only rows with PosType 'A' are summed, using QuantityDelivered.
                    Command.CommandText = "SELECT SUM(QuantityDelivered) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType='A'";
                    fOut = DataHandler.CFloat(Command.ExecuteScalar());

                }
                catch (Exception ex)
                {
                    // Errors are shown to the user and the property returns 0.
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return fOut;
            }
        }

        /// <summary>
        /// Returns the sum of quanties on the details table
        /// </summary>
        public float QuantityOrdered
        {
            get
            {
                float fOut = 0f;
                try
                {
                    // Same filter as QuantityDelivered, but sums the Quantity column.
                    Command.CommandText = "SELECT SUM(Quantity) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType='A'";
                    fOut = DataHandler.CFloat(Command.ExecuteScalar());

                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return fOut;
            }
        }

        /// <summary>
        /// Get the information if there are any articles with given serialnumbers
        /// </summary>
        public bool HasArticlesWithSerialnumber
        {
            get
            {
                bool bOut = false;
                try
                {
                    // Joins the detail lines to the article table and counts this document's lines
                    // whose article is flagged IsSerialnumberable; CSqlBool renders the true
                    // literal in the form mDatabaseType expects.
                    Command.CommandText = "SELECT Count(*) FROM tblDocs_Details AS D INNER JOIN tblArticles AS A ON D.IdArticle = A.ID WHERE (((D.IdDocType)=" + miIdDocType + ") AND ((D.IdCompany)=" + miIdCompany + ") AND ((D.IdDoc)=" + IdDoc.ToString() + ") AND ((A.IsSerialnumberable)=" + DataHandler.CSqlBool(true, mDatabaseType) + "))";
                    int iNumber = Convert.ToInt32(Command.ExecuteScalar());
                    if (iNumber != 0)
                    {
                        bOut = true;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return bOut;
            }
        }


        /// <summary>
        /// Get the information if there are any activities/appointments/workingtimes
        /// </summary>
        public bool HasAssociatedDatas
        {
            get
            {
                bool bOut = false;
                try
                {
                    // Checks in order appointments, activities, working times, and stops at the
                    // first true, so the later queries run only when the earlier ones find
                    // nothing.
                    bOut = HasAppointments;
                    if (bOut == false)
                    {
                        bOut = HasActivities;
                    }
                    if (bOut == false)
                    {
                        bOut = HasWorkingTimes;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return bOut;
            }
        }

        /// <summary>
        /// Get the information if there are any appointments
        /// </summary>
        public bool HasAppointments
        {
            get
            {
                bool bOut = false;
                try
                {
                    // Links are matched through the ReferTo columns; any count above zero makes
                    // the result true.
                    Command.CommandText = "SELECT Count(*) FROM tblAppointments WHERE ReferToIdDocType=" + miIdDocType.ToString() + " AND ReferToIdCompany=" + miIdCompany.ToString() + " AND ReferToIdDoc=" + IdDoc.ToString();
                    int iNumber = Convert.ToInt32(Command.ExecuteScalar());
                    if (iNumber != 0)
                    {
                        bOut = true;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return bOut;
            }
        }

        /// <summary>
        /// Get the information if there are any activities
        /// </summary>
        public bool HasActivities
        {
            get
            {
                bool bOut = false;
                try
                {
                    // Same test as HasAppointments, run against tblAdress_History.
                    Command.CommandText = "SELECT Count(*) FROM tblAdress_History WHERE ReferToIdDocType=" + miIdDocType.ToString() + " AND ReferToIdCompany=" + miIdCompany.ToString() + " AND ReferToIdDoc=" + IdDoc.ToString();
                    int iNumber = Convert.ToInt32(Command.ExecuteScalar());
                    if (iNumber != 0)
                    {
                        bOut = true;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return bOut;
            }
        }

        /// <summary>
        /// Get the information if there are any workingtimes
        /// </summary>
        public bool HasWorkingTimes
        {
            get
            {
                bool bOut = false;
                try
                {
                    // Same test as HasAppointments, run against tblEmployees_WorkingTimes.
                    Command.CommandText = "SELECT Count(*) FROM tblEmployees_WorkingTimes WHERE ReferToIdDocType=" + miIdDocType.ToString() + " AND ReferToIdCompany=" + miIdCompany.ToString() + " AND ReferToIdDoc=" + IdDoc.ToString();
                    int iNumber = Convert.ToInt32(Command.ExecuteScalar());
                    if (iNumber != 0)
                    {
                        bOut = true;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return bOut;
            }
        }


        /// <summary>
        /// True when any detail line of this document has PosType 'H'; errors are shown and give
        /// false.
        /// </summary>
        public bool HasMainGroups
        {
            get
            {
                bool bOut = false;
                try
                {
                    Command.CommandText = "SELECT Count(*) FROM tblDocs_Details WHERE IdDocType=" + miIdDocType.ToString() + " AND IdCompany=" + miIdCompany.ToString() + " AND IdDoc=" + IdDoc.ToString() + " AND PosType = 'H'";
                    int iNumber = Convert.ToInt32(Command.ExecuteScalar());
                    if (iNumber != 0)
                    {
                        bOut = true;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return bOut;
            }
        }


        /// <summary>
        /// True when any detail line of this document has PosType 'T'; errors are shown and give
        /// false.
        /// </summary>
        public bool HasSubGroups
        {
            get
            {
                bool bOut = false;
                try
                {
                    Command.CommandText = "SELECT Count(*) FROM tblDocs_Details WHERE IdDocType=" + miIdDocType.ToString() + " AND IdCompany=" + miIdCompany.ToString() + " AND IdDoc=" + IdDoc.ToString() + " AND PosType = 'T'";
                    int iNumber = Convert.ToInt32(Command.ExecuteScalar());
                    if (iNumber != 0)
                    {
                        bOut = true;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                return bOut;
            }
        }


        /// <summary>
        /// Get the number of articles with given serialnumber
        /// </summary>
        public int GetNumberOfArticlesSerialnumber(string sIdArticle)
        {
            // Returns the summed Quantity, not a count of lines, of serialnumberable lines in this
            // document. An empty or null sIdArticle covers all articles. When no line matches, SUM
            // yields NULL, Convert.ToInt32 throws on DBNull, and the catch logs the error and
            // returns 0.
            int iRet = 0;
            try
            {
                string sSql = "SELECT SUM(Quantity) FROM tblDocs_Details AS D INNER JOIN tblArticles AS A ON D.IdArticle = A.ID WHERE (((D.IdDocType)=" + miIdDocType + ") AND ((D.IdCompany)=" + miIdCompany + ") AND ((D.IdDoc)=" + IdDoc.ToString() + ")";
                if (!String.IsNullOrEmpty(sIdArticle))
                {
                    // Single quotes in the article id are doubled so the value stays inside its
                    // SQL string literal.
                    sSql = sSql + " AND ((A.ID)='" + sIdArticle.Replace("'", "''") + "')";
                }
                // Appended last because its closing parentheses close the group opened after
                // WHERE; any further condition must be added before this step to stay inside that
                // group.
                sSql = sSql + " AND ((A.IsSerialnumberable)=" + DataHandler.CSqlBool(true, mDatabaseType) + "))";

                Command.CommandText = sSql;
                iRet = Convert.ToInt32(Command.ExecuteScalar());

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
            }
            return iRet;
        }


        /// <summary>
        /// Get IdAccount from VAT-ID
        /// </summary>
        /// <param name="IDVAT"></param>
        public string GetIdAccountFromVATId(int IDVAT)
        {
            // Returns the first non-empty account among the distinct accounts of this document's
            // lines with the given VAT id, or an empty string when there is none or the query
            // fails. DISTINCT sets no order, so with several accounts the database decides which
            // comes first.
            string sRet = "";
            try
            {
                string sSql = "SELECT DISTINCT D.IdAccount FROM tblDocs_Details AS D " +
                                   " WHERE D.IdDocType=" + miIdDocType + " AND D.IdCompany=" + miIdCompany + " AND D.IdDoc=" + IdDoc.ToString() + " AND D.IdVAT=" + IDVAT.ToString();

                // The adapter runs on the current transaction, so rows written but not yet
                // committed within it are visible here.
                IDataAdapter oAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                DataSet oDataSet = new DataSet(Tablename);
                oAdapter.Fill(oDataSet);
                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                {
                    if (!String.IsNullOrEmpty(DataHandler.CString(oDataSet.Tables[0].Rows[i][0])))
                    {
                        sRet = DataHandler.CString(oDataSet.Tables[0].Rows[i][0]);
                        break;
                    }
                }
                oDataSet.Dispose();

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
            }
            return sRet;
        }

        /// <summary>
        /// Returns the VAT rate in percent for this document's qualifying lines, optionally
        /// narrowed to one line and one VAT id, by looking up each line's rate in tblCountries and
        /// averaging the results. Errors are logged and give 0.
        /// </summary>
        public double GetVATPercent(int iLine, int iIDVAT)
        {
            double sRet = 0;

            try
            {
                bool bUseAdress = true;
                bool bVatSettingsExist = true;
                string sVatCountryColumn = "";
                // When the settings record can be read, its GetVatSettingString values choose the
                // VAT column names through sub-selects; otherwise the fixed columns VAT1 to VAT5
                // are used.
                if (!VAT_Settings.Read(VATSettings.ToString(), ExHandler.enuExHandling.LogException))
                {
                    bVatSettingsExist = false;
                }
                // A non-empty delivery address makes the delivery country on tblDocs the source of
                // the rate; otherwise the recipient's country is used. A null delivery country is
                // treated as 0.
                if (IdDeliveryAdress.ToString() != "") //Here the case that a recipient adress is given
                {
                    bUseAdress = false;
                    sVatCountryColumn = DataHandler.IsNullCondition("tblDocs.IdDeliveryCountry", "0", mDatabaseType);
                }
                else
                {
                    sVatCountryColumn = "tblDocs_Recipients.IdCountry";
                }
                double sPercent = 0;
                string sSelect = "";
                // Lines of any other PosType are left out of the average.
                string sVatPosTypes = " AND PosType IN ('M', 'A','G','R')";
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess) //Access uses the IIF() Function to provide Internal if-statements
                {
                    if (bVatSettingsExist)
                    {
                        // VAT ids 1 to 4 map to their own column; any other id, including 0, falls
                        // through to the fifth. Each rate is divided by 100, so 19 percent is read
                        // as 0.19.
                        sSelect = "(IIf([tblDocs_Details].[IdVAT]=1,(SELECT VAT" + this.VAT_Settings.GetVatSettingString(1) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr)," +
                                                                    "IIf([tblDocs_Details].[IdVAT]=2,(SELECT VAT" + this.VAT_Settings.GetVatSettingString(2) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr)," +
                                                                    "IIf([tblDocs_Details].[IdVAT]=3,(SELECT VAT" + this.VAT_Settings.GetVatSettingString(3) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr)," +
                                                                    "IIf([tblDocs_Details].[IdVAT]=4,(SELECT VAT" + this.VAT_Settings.GetVatSettingString(4) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr)," +
                                                                    "(SELECT VAT" + this.VAT_Settings.GetVatSettingString(5) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr))))))/100)";
                    }
                    else
                    {
                        sSelect = "(IIf([tblDocs_Details].[IdVAT]=1,[tblCountries].[VAT1],IIf([tblDocs_Details].[IdVAT]=2,[tblCountries].[VAT2],IIf([tblDocs_Details].[IdVAT]=3,[tblCountries].[VAT3],IIf([tblDocs_Details].[IdVAT]=4,[tblCountries].[VAT4],[tblCountries].[VAT5]))))/100)";
                    }

                }
                else //the other databases do not offer  IIF() but than case statements can be used
                {
                    if (bVatSettingsExist)
                    {
                        sSelect = "(CASE tblDocs_Details.IdVat WHEN 1 THEN (SELECT VAT" + this.VAT_Settings.GetVatSettingString(1) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr) " +
                                                               "WHEN 2 THEN (SELECT VAT" + this.VAT_Settings.GetVatSettingString(2) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr) " +
                                                               "WHEN 3 THEN (SELECT VAT" + this.VAT_Settings.GetVatSettingString(3) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr) " +
                                                               "WHEN 4 THEN (SELECT VAT" + this.VAT_Settings.GetVatSettingString(4) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr) " +
                                                               "ELSE (SELECT VAT" + this.VAT_Settings.GetVatSettingString(5) + " FROM tblCountries Where " + sVatCountryColumn + " = tblCountries.Nr) END / 100)";

                    }
                    else
                    {
                        // Mirrors the Access expression above, so both database branches must map
                        // the same ids to the same columns.
                        sSelect = "(CASE tblDocs_Details.IdVat WHEN 1 THEN tblCountries.Vat1 WHEN 2 THEN tblCountries.Vat2 WHEN 3 THEN tblCountries.Vat3 WHEN 4 THEN tblCountries.Vat4 ELSE tblCountries.Vat5 END / 100)";
                    }
                }
                sSelect = "SELECT " + sSelect;
                if (bUseAdress)
                {
                    // The country comes from the recipient record, joined to the details on the
                    // three document keys. SqlWhereX is followed by AND, so it must already hold a
                    // WHERE clause.
                    sSelect = sSelect + " AS VATPercent FROM (tblDocs_Details INNER JOIN tblDocs_Recipients ON (tblDocs_Details.IdDoc = tblDocs_Recipients.IdDoc) AND (tblDocs_Details.IdDocType = tblDocs_Recipients.IdDocType) AND (tblDocs_Details.IdCompany = tblDocs_Recipients.IdCompany)) INNER JOIN tblCountries ON tblDocs_Recipients.IdCountry = tblCountries.Nr " +
                                        SqlWhereX + sVatPosTypes;
                }
                else
                {
                    // The country comes from the document header's delivery country, joined on the
                    // same three keys.
                    sSelect = sSelect + " AS VATPercent FROM (tblDocs INNER JOIN tblDocs_Details ON (tblDocs.IdDoc = tblDocs_Details.IdDoc) AND (tblDocs.IdDocType = tblDocs_Details.IdDocType) AND (tblDocs.IdCompany = tblDocs_Details.IdCompany)) INNER JOIN tblCountries ON " +
                                        DataHandler.IsNullCondition("tblDocs.IdDeliveryCountry", "0", mDatabaseType) + " = tblCountries.Nr " + SqlWhereX + sVatPosTypes;
                }

                //Take only nodes that include Material, Articles or Working hours are defined that have a VAT id
                if (iLine != 0) //If given get the right line
                {
                    // A value of 0 for the line or the VAT id adds no filter for it.
                    sSelect = sSelect + " AND tblDocs_Details.Line=" + iLine.ToString();
                }
                if (iIDVAT != 0) // if given get the right IdVat
                {
                    sSelect = sSelect + " AND tblDocs_Details.IdVAT=" + iIDVAT.ToString();
                }

                Command.CommandText = sSelect;
                int iNumberOfFields = 0;
                // With settings every matching row is read and averaged. Without settings
                // ExecuteScalar returns only the first row's value, which is counted as one row,
                // so several lines yield the first line's rate rather than the mean.
                if (bVatSettingsExist)
                {
                    IDataReader dr = null;
                    dr = Command.ExecuteReader();
                    while (dr.Read())
                    {
                        sPercent = sPercent + DataHandler.CDouble(dr["VATPercent"]);
                        iNumberOfFields = iNumberOfFields + 1;
                    }

                    if (dr != null)
                    {
                        dr.Close();
                        dr.Dispose();
                    }
                    // Clears the shared command once the reader is closed; the scalar branch
                    // leaves it as it is.
                    CommandClear();
                }
                else
                {
                    iNumberOfFields = 1;
                    sPercent = sPercent + DataHandler.CDouble(Command.ExecuteScalar());
                }

                // Averages the fractions and converts them back to percent. For example, two lines
                // at 0.19 give (0.38 / 2) * 100 = 19. When no row matches, 0 is returned.
                if (iNumberOfFields > 0)
                {
                    sRet = (sPercent / DataHandler.CDouble(iNumberOfFields)) * 100;
                }

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
            }
            return sRet;
        }

        /// <summary>
        /// Get number of already booked articles
        /// </summary>
        public int GetNumberOfBookedArticlesSerialnumber(string sIdArticle, string sLine)
        {
            // Counts serial-number rows tied to this document's lines. Purchase documents join on
            // the purchase link columns, all others on the sale link columns. An empty article or
            // line filter is skipped. A non-numeric sLine throws in Convert.ToInt32, and the error
            // is logged and 0 returned.
            int iRet = 0;
            try
            {
                string sSql = "SELECT COUNT(*) FROM tblArticles_Serialnumbers AS S INNER JOIN tblDocs_Details AS D ON ";
                if (!IsPurchaseDoc())
                {
                    sSql += "(S.LineSale = D.Line) AND (S.IdDocSale = D.IdDoc) AND (S.IdDocTypeSale = D.IdDocType) AND (S.IdCompanySale = D.IdCompany)";
                }
                else
                {
                    sSql += "(S.LinePurchase = D.Line) AND (S.IdDocPurchase = D.IdDoc) AND (S.IdDocTypePurchase = D.IdDocType) AND (S.IdCompanyPurchase = D.IdCompany)";
                }
                sSql += " WHERE ((D.IdDocType)=" + miIdDocType + ") AND ((D.IdCompany)=" + miIdCompany + ") AND ((D.IdDoc)=" + IdDoc.ToString() + ")";
                if (!String.IsNullOrEmpty(sIdArticle))
                {
                    sSql = sSql + " AND ((S.IdArticle)='" + sIdArticle.Replace("'", "''") + "')";
                }
                if (!String.IsNullOrEmpty(sLine))
                {
                    sSql = sSql + " AND ((D.Line)=" + Convert.ToInt32(sLine).ToString() + ")";
                }
                Command.CommandText = sSql;
                iRet = Convert.ToInt32(Command.ExecuteScalar());

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
            }
            return iRet;
        }

        /// <summary>
        /// Lists the serial numbers of one line as text. For an invoice or a supplier invoice the
        /// lookup moves to the matching delivery-note type, and to SourceIdDoc when that is set, so
        /// the line number must refer to that source document. Errors go to the handler in
        /// ShowAndThrow mode.
        /// </summary>
        public string GetSerialnumbersAsString(string Line, string Seperator)
        {
            string sRet = "";
            try
            {
                string sIDDocType = miIdDocType.ToString();
                string sIDDoc = IdDoc.ToString();
                if (miIdDocType == cDocTypeInvoice)
                {
                    sIDDocType = cDocTypeDeliveryNote.ToString();
                    if (SourceIdDoc.ToString() != "")
                    {
                        sIDDoc = SourceIdDoc.ToString();
                    }
                }
                if (miIdDocType == cDocTypeSupplierInvoice)
                {
                    sIDDocType = cDocTypeSupplierDeliveryNote.ToString();
                    if (SourceIdDoc.ToString() != "")
                    {
                        sIDDoc = SourceIdDoc.ToString();
                    }
                }
                string sSql = "SELECT Serialnumber, Line FROM tblArticles_Serialnumbers AS S INNER JOIN tblDocs_Details AS D ON ";
                // The join side is chosen from the current document's IsPurchaseDoc, even when the
                // lookup has been moved to the source delivery-note type above.
                if (!IsPurchaseDoc())
                {
                    sSql += "(S.LineSale = D.Line) AND (S.IdDocSale = D.IdDoc) AND (S.IdDocTypeSale = D.IdDocType) AND (S.IdCompanySale = D.IdCompany)";
                }
                else
                {
                    sSql += "(S.LinePurchase = D.Line) AND (S.IdDocPurchase = D.IdDoc) AND (S.IdDocTypePurchase = D.IdDocType) AND (S.IdCompanyPurchase = D.IdCompany)";
                }
                sSql += " WHERE ((D.IdDocType)=" + sIDDocType + ") AND ((D.IdCompany)=" + miIdCompany + ") AND ((D.Line)=" + Convert.ToInt32(Line).ToString() + ") AND ((D.IdDoc)=" + sIDDoc + ")";

                IDataAdapter oAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                DataSet oDataSet = new DataSet(Tablename);
                oAdapter.Fill(oDataSet);
                if (oDataSet.Tables[0].Rows.Count > 0)
                {
                    // The heading is added only when rows exist, so no serial numbers give an
                    // empty string.
                    sRet = sRet + "Seriennummern:" + Environment.NewLine;
                }
                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                {
                    sRet = sRet + oDataSet.Tables[0].Rows[i][0].ToString();
                    // The separator goes only between entries: rows A and B with ", " give the
                    // heading line followed by "A, B".
                    if (i < oDataSet.Tables[0].Rows.Count - 1)
                    {
                        sRet = sRet + Seperator;
                    }
                }
                oDataSet.Dispose();

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowAndThrow);
            }
            return sRet;
        }



        /// <summary>
        /// Deletes Serialnumbers which are not used any more or otherwise update if used in other sales
        /// </summary>
        public bool DeleteSerialnumbers(string sLine)
        {
            // For a purchase document the serial-number rows linked to it are deleted. For any
            // other document the rows stay and their sale link fields are set to 0, which detaches
            // them from this sale. An empty sLine covers the whole document. Returns true on
            // success; false is returned only when the handler does not throw.
            bool bTransactionLocal = false;
            try
            {
                if (Transaction == null)
                {
                    Transaction = this._conDb.BeginTransaction();
                    bTransactionLocal = true;
                }

                string sSql = "";
                if (IsPurchaseDoc())
                {
                    sSql = "DELETE FROM tblArticles_Serialnumbers WHERE IdDocPurchase=" + IdDoc.ToString() + " AND IdDocTypePurchase=" + IdDocType.ToString() + " AND IdCompanyPurchase=" + IdCompany.ToString();
                    if (!String.IsNullOrEmpty(sLine))
                    {
                        sSql = sSql + " AND LinePurchase=" + Convert.ToInt32(sLine).ToString();
                    }
                }
                else
                {
                    sSql = "UPDATE tblArticles_Serialnumbers SET IdDocSale=0, IdDocTypeSale=0, IdCompanySale=0, LineSale=0 WHERE IdDocSale=" + IdDoc.ToString() + " AND IdDocTypeSale=" + IdDocType.ToString() + " AND IdCompanySale=" + IdCompany.ToString();
                    if (!String.IsNullOrEmpty(sLine))
                    {
                        sSql = sSql + " AND LineSale=" + Convert.ToInt32(sLine).ToString();
                    }
                }
                Command.CommandText = sSql;
                Command.ExecuteNonQuery();
                if (bTransactionLocal)
                {
                    this.Transaction.Commit();
                }
                // Reached only after the statement ran and any local commit succeeded.
                EditMode = ZallaFen.TableHandler.enuEditModes.EditModeNone;
                return true;
            }
            catch (Exception ex)
            {
                if (bTransactionLocal)
                {
                    this.Transaction.Rollback();
                }
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowAndThrow);
                return false;
            }
            finally
            {
                CommandClear();
                if (bTransactionLocal)
                {
                    Transaction = null;
                }
            }
        }
        /// <summary>
        /// Delegates to Locate with MoveTo and leaves the document type and company already set on
        /// the object unchanged.
        /// </summary>
        public override bool Read(string id, ExHandler.enuExHandling onEx = ExHandler.enuExHandling.IgnoreException)
        {
            return Locate(id, ZallaFen.TableHandler.enuMoveDirections.MoveTo, onEx);
        }
        public bool Read(string id, string idDocType, ExHandler.enuExHandling onEx)
        {
            // The document type is set before Locate runs, so the search uses the new value; CInt
            // converts the string.
            miIdDocType = DataHandler.CInt(idDocType);
            return Locate(id, ZallaFen.TableHandler.enuMoveDirections.MoveTo, onEx);
        }
        public bool Read(string id, string idDocType, string idCompany, ExHandler.enuExHandling onEx)
        {
            miIdDocType = DataHandler.CInt(idDocType);
            // Sets both document type and company before Locate, for lookups across companies.
            miIdCompany = DataHandler.CInt(idCompany);
            return Locate(id, ZallaFen.TableHandler.enuMoveDirections.MoveTo, onEx);
        }

    }
}
