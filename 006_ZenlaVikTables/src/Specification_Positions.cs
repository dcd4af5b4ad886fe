/*
 * Wraps the tblSpecification_Positions table, whose rows are keyed by book, group, subgroup and
 * position number. It reads, checks, adds, copies and deletes those rows through the inherited
 * field array and command. Three scope strings hold the current book, group and subgroup. The
 * constructors, the key property setters and every successful read fill them, and the shorter
 * overloads of Exists, Read, Read2, Query, FillListControl and FreePositionNumber use them to fill
 * in the key parts they don't take. Methods that run the shared command clear it in a finally
 * block, and Details, Minutes and Delete link each position to its rows in the details table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    public class Specification_Positions : ZallaFen.TableHandlerDb
    {
        /// <summary>
        /// Built on the first read of Details and reused after that; the getter then only refreshes
        /// its transaction and key values.
        /// </summary>
        private Specification_PositionsDetails mclsDetails;
        /// <summary>
        /// Current book scope; the shorter overloads, Add and Details use it in place of a passed
        /// book id. It stays empty until a constructor, a key setter or a read fills it.
        /// </summary>
        private string msIdBook = "";
        /// <summary>
        /// Current group scope; it stays empty unless it is set by a constructor, the GroupNumber
        /// setter or a successful read.
        /// </summary>
        private string msIdGroup = "";
        /// <summary>
        /// Current subgroup scope; it stays empty unless it is set by a constructor, the
        /// SubGroupNumber setter or a successful read.
        /// </summary>
        private string msIdSubGroup = "";

        public Specification_Positions(string IdBook, string IdGroup,
            string IdSubGroup, IDbConnection conDb)
            : base(conDb)
        {
            // Init runs before the scope strings are assigned; it doesn't read them, so the order
            // makes no difference to the table setup.
            Init();
            msIdBook = IdBook;
            msIdGroup = IdGroup;
            msIdSubGroup = IdSubGroup;
        }

        /// <summary>
        /// Same as the scoped constructor, but every command of this instance runs inside the
        /// caller's transaction.
        /// </summary>
        public Specification_Positions(string IdBook, string IdGroup,
            string IdSubGroup, IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
            msIdBook = IdBook;
            msIdGroup = IdGroup;
            msIdSubGroup = IdSubGroup;
        }

        /// <summary>
        /// Book-only scope; group and subgroup stay empty until a read or setter fills them, so
        /// Exists(positionNumber) would query with empty group and subgroup.
        /// </summary>
        public Specification_Positions(string IdBook, IDbConnection conDb)
            : base(conDb)
        {
            Init();
            msIdBook = IdBook;
        }

        public Specification_Positions(string IdBook, IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
            msIdBook = IdBook;
        }

        /// <summary>
        /// With no scope, the shorter overloads use empty strings for book, group and subgroup
        /// until Read2(book, posNr) or Read3 loads them from a row.
        /// </summary>
        public Specification_Positions(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }

        public Specification_Positions(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }

        /// <summary>
        /// Binds the instance to its table and marks the four key columns. Copy relies on these
        /// PrimaryKey flags to know which fields it must not copy.
        /// </summary>
        private void Init()
        {
            // Basis Properties
            msMenuId = "mnuDatas_Specifications";
            // The menu id is set before the table init, and CheckPermission later checks menu keys
            // under this handler.
            Init("tblSpecification_Positions");

            // Primary-Key Values are not changeable after inserting the record!
            int i = FieldIndex("IdBook");
            // Each key column is looked up by name in the field array that Init(tableName) built,
            // then flagged.
            _arrFields[i].PrimaryKey = true;
            i = FieldIndex("GroupNumber");
            _arrFields[i].PrimaryKey = true;
            i = FieldIndex("SubGroupNumber");
            _arrFields[i].PrimaryKey = true;
            i = FieldIndex("PositionNumber");
            _arrFields[i].PrimaryKey = true;
        }

        public Specification_PositionsDetails Details
        {
            get
            {
                // The details object is built once and then kept in step with the current position
                // and transaction on every read. It must not keep an old position's key after
                // another Read. The book, group and subgroup always come from the stored scope
                // strings, not from the field values.
                if (mclsDetails == null)
                    mclsDetails = new Specification_PositionsDetails(
                        msIdBook, msIdGroup, msIdSubGroup, PositionNumber.ToString(), _conDb, Transaction);
                else
                {
                    // The details object follows this instance's transaction, so reads through it
                    // join any transaction that Delete or a caller has opened.
                    mclsDetails.Transaction = Transaction;
                    mclsDetails.IdBook = msIdBook;
                    mclsDetails.GroupNumber = msIdGroup;
                    mclsDetails.SubGroupNumber = msIdSubGroup;
                    // Only the position number comes from the field array; the other three key
                    // parts come from the scope strings, as the comment above says.
                    mclsDetails.PositionNumber = PositionNumber;
                }

                return mclsDetails;
            }
        }
        #region "Properties"

        public object IdBook
        {
            get
            {
                return FieldValGet("IdBook");
            }
            set
            {
                // The setter writes the field and also moves the book scope, so later Add, Exists
                // and Details calls use the new book.
                FieldValSet("IdBook", value);
                msIdBook = value.ToString();
            }
        }

        public object GroupNumber
        {
            get
            {
                return FieldValGet("GroupNumber");
            }
            set
            {
                // Writing the group also moves the group scope used by the shorter overloads and
                // by Details.
                FieldValSet("GroupNumber", value);
                msIdGroup = value.ToString();
            }
        }
        public object SubGroupNumber
        {
            get
            {
                return FieldValGet("SubGroupNumber");
            }
            set
            {
                // Writing the subgroup also moves the subgroup scope used by the shorter overloads
                // and by Details.
                FieldValSet("SubGroupNumber", value);
                msIdSubGroup = value.ToString();
            }
        }
        public object PositionNumber
        {
            get
            {
                return FieldValGet("PositionNumber");
            }
            set
            {
                // Unlike the other key setters, this one leaves the scope strings alone; position
                // number is never part of the stored scope.
                FieldValSet("PositionNumber", value);
            }
        }
        public object DescriptionLine1
        {
            get
            {
                return FieldValGet("DescriptionLine1");
            }
            set
            {
                FieldValSet("DescriptionLine1", value);
            }
        }
        public object DescriptionLine2
        {
            get
            {
                return FieldValGet("DescriptionLine2");
            }
            set
            {
                FieldValSet("DescriptionLine2", value);
            }
        }
        public object Version
        {
            get
            {
                return FieldValGet("Version");
            }
            set
            {
                FieldValSet("Version", value);
            }
        }
        public object Description
        {
            get
            {
                return FieldValGet("Description");
            }
            set
            {
                FieldValSet("Description", value);
            }
        }
        public object Comment
        {
            get
            {
                return FieldValGet("Comment");
            }
            set
            {
                FieldValSet("Comment", value);
            }
        }

        public object MainGroupNumber
        {
            get
            {
                return FieldValGet("MainGroupNumber");
            }
            set
            {
                FieldValSet("MainGroupNumber", value);
            }
        }

        public object UpperGroupNumber
        {
            get
            {
                return FieldValGet("UpperGroupNumber");
            }
            set
            {
                FieldValSet("UpperGroupNumber", value);
            }
        }

        /// <summary>
        /// PosNr is a separate column from PositionNumber; Read2 and Read3 look rows up by it, and
        /// FillDetailsFromPosNr splits such a value into its key parts.
        /// </summary>
        public object PosNr
        {
            get
            {
                return FieldValGet("PosNr");
            }
            set
            {
                FieldValSet("PosNr", value);
            }
        }

        public object Measure
        {
            get
            {
                return FieldValGet("Measure");
            }
            set
            {
                FieldValSet("Measure", value);
            }
        }
        public object Quantity
        {
            get
            {
                return FieldValGet("Quantity");
            }
            set
            {
                FieldValSet("Quantity", value);
            }
        }
        public object PiecePricePurchase
        {
            get
            {
                return FieldValGet("PiecePricePurchase");
            }
            set
            {
                FieldValSet("PiecePricePurchase", value);
            }
        }
        public object PiecePriceSales
        {
            get
            {
                return FieldValGet("PiecePriceSales");
            }
            set
            {
                FieldValSet("PiecePriceSales", value);
            }
        }
        public object SalaryPrice
        {
            get
            {
                return FieldValGet("SalaryPrice");
            }
            set
            {
                FieldValSet("SalaryPrice", value);
            }
        }
        public object MaterialPrice
        {
            get
            {
                return FieldValGet("MaterialPrice");
            }
            set
            {
                FieldValSet("MaterialPrice", value);
            }
        }
        public object SalaryPricePurchase
        {
            get
            {
                return FieldValGet("SalaryPricePurchase");
            }
            set
            {
                FieldValSet("SalaryPricePurchase", value);
            }
        }
        public object MaterialPricePurchase
        {
            get
            {
                return FieldValGet("MaterialPricePurchase");
            }
            set
            {
                FieldValSet("MaterialPricePurchase", value);
            }
        }

        public object SurchargeSalary
        {
            get
            {
                return FieldValGet("SurchargeSalary");
            }
            set
            {
                FieldValSet("SurchargeSalary", value);
            }
        }

        public object SurchargeMaterial
        {
            get
            {
                return FieldValGet("SurchargeMaterial");
            }
            set
            {
                FieldValSet("SurchargeMaterial", value);
            }
        }

        /// <summary>
        /// Derived from the two piece prices; it is not stored in a field.
        /// </summary>
        public double CalculatedSurcharge
        {
            get
            {
                double dResult = 0;

                double dblSalesPrice = DataHandler.CDouble(PiecePriceSales);
                double dblPurchasePrice = DataHandler.CDouble(PiecePricePurchase);

                // A zero purchase price would divide by zero, so the surcharge then stays 0.
                if (dblPurchasePrice != 0)
                {
                    // Example: sales 120 and purchase 100 give (1 - 1.2) * 100 = -20. That raw
                    // value then goes through NegateValue before it is returned.
                    dResult = (1 - (dblSalesPrice / dblPurchasePrice)) * 100;
                    dResult = DataHandler.CDouble(DataHandler.NegateValue(dResult));
                }

                return dResult;
            }
        }
        #endregion
        #region "Methods"
        /// <summary>
        /// Sums the Minutes column of the details rows that share this position's four key values,
        /// read from the current field values.
        /// </summary>
        public double Minutes
        {
            get
            {
                double dMinutes = 0;
                try
                {
                    // Details.Tablename is read here, so asking for Minutes builds or refreshes
                    // the Details object as a side effect.
                    string sSql = "SELECT SUM(Minutes) FROM " +
                            Details.Tablename + " WHERE IdBook='" + SqlText(IdBook) + "' AND GroupNumber='" +
                            SqlText(GroupNumber) + "' AND SubGroupNumber='" + SqlText(SubGroupNumber) +
                            "' AND PositionNumber='" + SqlText(PositionNumber) + "'";
                    Command.CommandText = sSql;
                    dMinutes = DataHandler.CDouble(Command.ExecuteScalar());
                }
                catch (Exception exc)
                {
                    // Query errors are always rethrown through the handler; this getter has no
                    // option to ignore them.
                    _clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
                }
                finally
                {
                    CommandClear();
                }
                return dMinutes;
            }
        }

        /// <summary>
        /// With no id, Add skips the id and existence checks and leaves PositionNumber as an empty
        /// string for the caller to fill.
        /// </summary>
        public override void Add()
        {
            Add("");
        }

        /// <summary>
        /// Needs the MENU_A1 permission. A non-empty id must pass CheckId and must not already
        /// exist under the current scope, or an exception is thrown before any record is started.
        /// </summary>
        public void Add(string id)
        {
            CheckPermission("MENU_A1");

            if (id != "")
            {
                CheckId(id, ExHandler.enuExHandling.ThrowException);
                // Exists here checks the id against the stored book, group and subgroup scope, not
                // against field values.
                if (Exists(id, ExHandler.enuExHandling.IgnoreException))
                    _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, id);
            }

            base.Add();
            // The key fields are written after base.Add so the new record carries the current
            // scope; with an empty scope they are empty strings.
            FieldValSet("IdBook", msIdBook);
            FieldValSet("GroupNumber", msIdGroup);
            FieldValSet("SubGroupNumber", msIdSubGroup);
            PositionNumber = id;
        }

        /// <summary>
        /// Validates a position number as a string. The bounds 1 and 30 go to
        /// DataHandler.CheckValue, and PositionNumber is passed as the field name. It returns false
        /// only when onEx lets the handler return normally.
        /// </summary>
        public bool CheckId(object id, ExHandler.enuExHandling onEx)
        {
            // Mandatory check
            try
            {
                // CheckValue is always told to throw, so any failure lands in the catch, where the
                // caller's onEx decides between throwing and returning false.
                DataHandler.CheckValue(
                    id, DataTypes.enuPeldaTix.TypeString, 1, 30, ExHandler.enuExHandling.ThrowException,
                    "PositionNumber");
                return true;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(
                    exc, onEx);
                return false;
            }
        }

        /// <summary>
        /// Creates a new record under newID with the same scope and copies every non-key field from
        /// the loaded record. The insert runs on the same connection and transaction as this
        /// instance.
        /// </summary>
        public void Copy(string newID)
        {
            try
            {
                CheckPermission("MENU_A1");

                // The copy takes its book, group and subgroup from the scope strings, so it lands
                // in the scope this instance was last set to.
                Specification_Positions clsCopy = new Specification_Positions(msIdBook, msIdGroup, msIdSubGroup,
                    Connection, Transaction);
                // Add(newID) runs the permission, id and duplicate checks again on the copy; a
                // duplicate id stops the copy before any field is written.
                clsCopy.Add(newID);
                // The four key fields are skipped because Add already gave the copy its own key.
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Dont´t copy Primary Key field
                    if (!_arrFields[i].PrimaryKey)
                        clsCopy.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                }
                clsCopy.Update();
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Needs the MENU_A2 permission before the base class switches the record into edit mode.
        /// </summary>
        public override void Edit()
        {
            CheckPermission("MENU_A2");
            base.Edit();
        }

        /// <summary>
        /// Checks the given position number against the stored book, group and subgroup scope.
        /// </summary>
        public override bool Exists(string PositionNumber, ExHandler.enuExHandling OnEx)
        {
            return Exists(msIdBook, msIdGroup, msIdSubGroup, PositionNumber, OnEx);
        }

        /// <summary>
        /// Takes the subgroup from the caller and the book and group from the scope.
        /// </summary>
        public bool Exists(string SubGroupNumber, string PositionNumber,
            ExHandler.enuExHandling OnEx)
        {
            return Exists(msIdBook, msIdGroup, SubGroupNumber, PositionNumber, OnEx);
        }

        /// <summary>
        /// Despite its first parameter's name, this overload is called with a group id; only the
        /// book comes from the scope.
        /// </summary>
        public bool Exists(string IdGroup, string SubGroupNumber, string PositionNumber,
            ExHandler.enuExHandling OnEx)
        {
            return Exists(msIdBook, IdGroup, SubGroupNumber, PositionNumber, OnEx);
        }

        /// <summary>
        /// Counts rows that match all four key parts and returns true for any count other than
        /// zero. OnEx is not used for query errors; they are always rethrown.
        /// </summary>
        public bool Exists(string IdBook, string IdGroup,
            string SubGroupNumber, string PositionNumber, ExHandler.enuExHandling OnEx)
        {
            bool flgResult = false;
            try
            {
                string sSql = "SELECT Count(*) FROM " + Tablename + " WHERE IdBook='" + SqlText(IdBook) + "'" +
                              " AND GroupNumber='" + SqlText(IdGroup) + "'" +
                              " AND SubGroupNumber='" + SqlText(SubGroupNumber) + "'" +
                              " AND PositionNumber='" + SqlText(PositionNumber) + "'";
                Command.CommandText = sSql;
                int iResult = Convert.ToInt32(Command.ExecuteScalar());
                if (iResult != 0) flgResult = true;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
            return flgResult;
        }

        /// <summary>
        /// Needs the MENU_A3 permission. With dialog true, the user is asked first and anything
        /// other than Yes returns false without touching the database. On success the details rows
        /// and the position row are deleted, pending edits are cancelled and the record is marked
        /// as nothing loaded.
        /// </summary>
        public override bool Delete(bool dialog)
        {
            CheckPermission("MENU_A3");
            bool flgLocalTransaction = false;
            try
            {
                DialogResult iAnswer = dialog ? _clsExHandler.DlgDeleteRecord(PrimaryKeyValue) : DialogResult.Yes;
                if (iAnswer == DialogResult.Yes)
                {
                    // A transaction is started only when the caller has none. In that case this
                    // method alone commits it, rolls it back and clears it afterwards.
                    if (Transaction == null)
                    {
                        Transaction = _conDb.BeginTransaction();
                        flgLocalTransaction = true;
                    }

                    // remove specification-positions details
                    string sSql = "Delete From " +
                                  "tblSpecification_PositionsDetails" +
                                  " Where " +
                                  "IdBook='" + SqlText(IdBook) + "'" +
                                  " AND GroupNumber='" + SqlText(GroupNumber) + "'" +
                                  " AND SubGroupNumber='" + SqlText(SubGroupNumber) + "'" +
                                  " AND PositionNumber='" + SqlText(PositionNumber) + "'";
                    Command.CommandText = sSql;
                    Command.ExecuteNonQuery();

                    // remove position
                    sSql = "Delete From " +
                           "tblSpecification_Positions" +
                           " Where " +
                           "IdBook='" + SqlText(IdBook) + "'" +
                           " AND GroupNumber='" + SqlText(GroupNumber) + "'" +
                           " AND SubGroupNumber='" + SqlText(SubGroupNumber) + "'" +
                           " AND PositionNumber='" + SqlText(PositionNumber) + "'";
                    Command.CommandText = sSql;
                    Command.ExecuteNonQuery();

                    if (flgLocalTransaction) Transaction.Commit();

                    // Edits still pending on the deleted record are dropped, and IsNothing marks
                    // the instance as having no loaded record.
                    CancelUpdate();
                    IsNothing = true;
                    return true;
                }
                return false;
            }
            catch (Exception exc)
            {
                // Only a transaction opened by this method is rolled back; a caller's transaction
                // is left for the caller to handle.
                if (flgLocalTransaction) Transaction.Rollback();
                _clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
                return false;
            }
            finally
            {
                CommandClear();
                // Clearing a local transaction in finally means the next call starts without a
                // transaction, whether the delete succeeded or failed.
                if (flgLocalTransaction)
                    Transaction = null;
            }
        }

        /// <summary>
        /// Lists the positions of the current book, group and subgroup with no empty item.
        /// </summary>
        public void FillListControl(Control ctlX)
        {
            FillListControl(ctlX, msIdBook, msIdGroup, msIdSubGroup, null);
        }

        public void FillListControl(Control ctlX, string sIdSubGroup)
        {
            FillListControl(ctlX, msIdBook, msIdGroup, sIdSubGroup, null);
        }

        /// <summary>
        /// With useItemsAdd false, the mode flag passed to ScreenHandler.ListControlFill stays at
        /// its default.
        /// </summary>
        public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string sIdSubGroup,
            string emptyItem)
        {
            FillListControl(ctlX, sIdBook, sIdGroup, sIdSubGroup, emptyItem, false);
        }

        public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string sIdSubGroup, 
            bool useItemsAdd)
        {
            FillListControl(ctlX, sIdBook, sIdGroup, sIdSubGroup, null, useItemsAdd);
        }

        /// <summary>
        /// The book filter is always applied. Group and subgroup filter only when they are
        /// non-empty, so an empty subgroup lists every position in the group.
        /// </summary>
        public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string sIdSubGroup, 
            string emptyItem, bool useItemsAdd)
        {
            try
            {
                string sqlStatement = "SELECT * FROM " + Tablename +
                                      " WHERE IdBook='" + SqlText(sIdBook) + "'";

                if (sIdGroup != null && sIdGroup != "")
                    sqlStatement += " AND GroupNumber='" + SqlText(sIdGroup) + "'";

                if (sIdSubGroup != null && sIdSubGroup != "")
                    sqlStatement += " AND SubGroupNumber='" + SqlText(sIdSubGroup) + "'";

                DataSet cboItemSource = new DataSet(Tablename);
                IDataAdapter clsDataAdapter = SDDBConnection.GetAdapter(
                    _conDb,
                    Transaction,
                    sqlStatement
                    );
                clsDataAdapter.Fill(cboItemSource);
                
                // DescriptionLine1 is the column shown and ID is the column used as the value.
                // Errors here are shown as a message rather than thrown.
                ScreenHandler.ListControlFill(ctlX, cboItemSource.Tables[0], "DescriptionLine1", "ID", useItemsAdd,
                    emptyItem);
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Loads a position by its number within the stored book, group and subgroup scope.
        /// </summary>
        public override bool Read(string sPositionNumber, ExHandler.enuExHandling iOnEx)
        {
            return Read(msIdBook, msIdGroup, msIdSubGroup, sPositionNumber, iOnEx);
        }

        /// <summary>
        /// Loads one row matching all four key parts into the field array and sets the scope to the
        /// arguments. Only a found row changes the scope.
        /// </summary>
        public bool Read(string sIdBook, string sIdGroup, string sIdSubGroup, string sPositionNumber,
            ExHandler.enuExHandling onEx)
        {
            IDataReader iReader = null;
            try
            {
                string strSql = "";
                // The row limit is written per database: TOP 1 on the SQL Server family, LIMIT 1
                // on MySQL and MariaDB.
                if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    strSql = "SELECT TOP 1 * FROM " + Tablename +
                             " WHERE IdBook='" + SqlText(sIdBook) + "'" +
                             " AND GroupNumber = '" + SqlText(sIdGroup) + "'" +
                             " AND SubGroupNumber = '" + SqlText(sIdSubGroup) + "'" +
                             " AND PositionNumber='" + SqlText(sPositionNumber) + "'";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MySql ||
                         mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    strSql = "SELECT * FROM " + Tablename +
                             " WHERE IdBook='" + SqlText(sIdBook) + "'" +
                             " AND GroupNumber = '" + SqlText(sIdGroup) + "'" +
                             " AND SubGroupNumber = '" + SqlText(sIdSubGroup) + "'" +
                             " AND PositionNumber='" + SqlText(sPositionNumber) + "' LIMIT 1";
                }
                Command.CommandText = strSql;
                iReader = Command.ExecuteReader();
                if (iReader.Read())
                {
                    FillFieldArray(iReader);

                    msIdBook = sIdBook;
                    msIdGroup = sIdGroup;
                    msIdSubGroup = sIdSubGroup;
                    return true;
                }
                // A missing row raises RecordNotFound inside the try, so the catch passes it to
                // onEx and the method returns false when the handler doesn't throw.
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sIdBook + " - " + sIdGroup +
                    " - " + sIdSubGroup);
                return false;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, onEx);
                return false;
            }
            finally
            {
                // The reader is closed and the command cleared on every path, including not-found
                // and errors.
                if (iReader != null)
                {
                    iReader.Close();
                    iReader.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Looks a row up by PosNr rather than PositionNumber, within the stored scope.
        /// </summary>
        public bool Read2(string sPosNr, ExHandler.enuExHandling iOnEx)
        {
            return Read2(msIdBook, msIdGroup, msIdSubGroup, sPosNr, iOnEx);
        }

        /// <summary>
        /// Same flow as Read, but it matches the PosNr column against sPosNr inside the given book,
        /// group and subgroup.
        /// </summary>
        public bool Read2(string sIdBook, string sIdGroup, string sIdSubGroup, string sPosNr,
            ExHandler.enuExHandling onEx)
        {
            IDataReader iReader = null;
            try
            {
                string sqlstatement = "";
                if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    sqlstatement = "SELECT TOP 1 * FROM " + Tablename +
                                   " WHERE IdBook='" + SqlText(sIdBook) + "'" +
                                   " AND GroupNumber = '" + SqlText(sIdGroup) + "'" +
                                   " AND SubGroupNumber = '" + SqlText(sIdSubGroup) + "'" +
                                   " AND PosNr='" + SqlText(sPosNr) + "'";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MySql ||
                         mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    sqlstatement = "SELECT * FROM " + Tablename +
                                   " WHERE IdBook='" + SqlText(sIdBook) + "'" +
                                   " AND GroupNumber = '" + SqlText(sIdGroup) + "'" +
                                   " AND SubGroupNumber = '" + SqlText(sIdSubGroup) + "'" +
                                   " AND PosNr='" + SqlText(sPosNr) + "' LIMIT 1";
                }
                Command.CommandText = sqlstatement;
                iReader = Command.ExecuteReader();
                if (iReader.Read())
                {
                    FillFieldArray(iReader);

                    msIdBook = sIdBook;
                    msIdGroup = sIdGroup;
                    msIdSubGroup = sIdSubGroup;
                    return true;
                }
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound,
                    sIdBook + " - " + sIdGroup + " - " + sIdSubGroup);
                return false;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, onEx);
                return false;
            }
            finally
            {
                if (iReader != null)
                {
                    iReader.Close();
                    iReader.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Searches PosNr within the book only. On a hit, the group and subgroup scope come from
        /// the row that was found.
        /// </summary>
        public bool Read2(string sIdBook, string sPosNr, ExHandler.enuExHandling onEx)
        {
            IDataReader iReader = null;
            try
            {
                string sqlstatement = "";
                if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    sqlstatement = "SELECT TOP 1 * FROM " + Tablename +
                                   " WHERE IdBook='" + SqlText(sIdBook) + "'" +
                                   " AND PosNr='" + SqlText(sPosNr) + "'";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MySql ||
                         mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    sqlstatement = "SELECT * FROM " + Tablename +
                                   " WHERE IdBook='" + SqlText(sIdBook) + "'" +
                                   " AND PosNr='" + SqlText(sPosNr) + "' LIMIT 1";
                }
                Command.CommandText = sqlstatement;
                iReader = Command.ExecuteReader();
                if (iReader.Read())
                {
                    FillFieldArray(iReader);

                    msIdBook = sIdBook;
                    // The scope is read from the reader before it is closed in finally, so the
                    // next shorter overloads work in the found row's group and subgroup.
                    msIdGroup = iReader["GroupNumber"].ToString();
                    msIdSubGroup = iReader["SubGroupNumber"].ToString();
                    return true;
                }
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound,
                    sIdBook + " - " + sPosNr);
                return false;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, onEx);
                return false;
            }
            finally
            {
                if (iReader != null)
                {
                    iReader.Close();
                    iReader.Dispose();
                }
                CommandClear();
            }
        }
        
        /// <summary>
        /// Searches PosNr across all books. On a hit, the whole scope is taken from the row, so the
        /// first matching row decides which book, group and subgroup become current.
        /// </summary>
        public bool Read3(string sPosNr, ExHandler.enuExHandling onEx)
        {
            IDataReader iReader = null;
            try
            {
                string sqlstatement = "";
                if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress ||
                    mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    sqlstatement = "SELECT TOP 1 * FROM " + Tablename + " WHERE PosNr='" + SqlText(sPosNr) + "'";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MySql ||
                         mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    sqlstatement = "SELECT * FROM " + Tablename + " WHERE PosNr='" + SqlText(sPosNr) + "' LIMIT 1";
                }
                Command.CommandText = sqlstatement;
                iReader = Command.ExecuteReader();
                if (iReader.Read())
                {
                    FillFieldArray(iReader);

                    msIdBook = iReader["IdBook"].ToString();
                    msIdGroup = iReader["GroupNumber"].ToString();
                    msIdSubGroup = iReader["SubGroupNumber"].ToString();
                    return true;
                }
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sPosNr);
                return false;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, onEx);
                return false;
            }
            finally
            {
                if (iReader != null)
                {
                    iReader.Close();
                    iReader.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Finds an unused position number in the stored scope.
        /// </summary>
        public string FreePositionNumber(ExHandler.enuExHandling OnEx)
        {
            return FreePositionNumber(msIdBook, msIdGroup, msIdSubGroup, OnEx);
        }

        /// <summary>
        /// Returns the smallest positive integer whose text matches no PositionNumber in the
        /// queried rows. It returns an empty string when an error is handled without throwing.
        /// </summary>
        public string FreePositionNumber(string sIdBook, string sIdGroup, string sIdSubGroup,
            ExHandler.enuExHandling OnEx)
        {
            try
            {
                // With an empty subgroup, Query returns the whole group, so the free number is
                // then unique across every subgroup of that group.
                DataTable ret = Query(sIdBook, sIdGroup, sIdSubGroup, OnEx);
                // Example: existing numbers "1", "2" and "4" give 1 found, then 2 found, then 3
                // missing, so the result is "3". The comparison is on text, so a stored "01" does
                // not block 1.
                int i = 1;

                bool fertig = false;
                // Each pass scans every row for the current candidate and moves to the next number
                // on a hit. The loop ends because the row count is finite.
                while (fertig == false)
                {
                    fertig = true;
                    for (int x = 0; x < ret.Rows.Count; x++)
                    {
                        string existingNumber = ret.Rows[x]["PositionNumber"].ToString();
                        if (i.ToString() == existingNumber)
                        {
                            fertig = false;
                        }
                    }
                    if (fertig == false)
                        i = i + 1;
                }
                return i.ToString();
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, OnEx);
                return "";
            }
        }

        /// <summary>
        /// Returns the positions of the stored scope as a table.
        /// </summary>
        public DataTable Query(ExHandler.enuExHandling OnEx)
        {
            return Query(msIdBook, msIdGroup, msIdSubGroup, OnEx);
        }

        public DataTable Query(string sIdSubGroup, ExHandler.enuExHandling OnEx)
        {
            return Query(msIdBook, msIdGroup, sIdSubGroup, OnEx);
        }

        /// <summary>
        /// Book and group are always in the filter, even when empty; subgroup filters only when
        /// non-empty. It returns null when an error is handled without throwing.
        /// </summary>
        public DataTable Query(string sIdBook, string sIdGroup, string sIdSubGroup,
            ExHandler.enuExHandling OnEx)
        {
            try
            {
                string strSql = "SELECT * FROM " + Tablename +
                                " WHERE IdBook='" + SqlText(sIdBook) + "'" +
                                " AND GroupNumber='" + SqlText(sIdGroup) + "'";

                if (sIdSubGroup != null && sIdSubGroup != "")
                    strSql += " AND SubGroupNumber='" + SqlText(sIdSubGroup) + "'";

                DataSet dstResult = new DataSet(Tablename);
                IDataAdapter clsDA = SDDBConnection.GetAdapter(_conDb, Transaction, strSql);
                clsDA.Fill(dstResult);
                
                // Fill puts the result into the first table of the new DataSet, which is returned
                // alone.
                return dstResult.Tables[0];
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, OnEx);
                return null;
            }
        }

        /// <summary>
        /// Splits a PosNr on single spaces into group, subgroup and position. Example: "3 12 7"
        /// gives "3", "12" and "7". A double space gives an empty part, so "3  7" sets an empty
        /// subgroup and "7" as position.
        /// </summary>
        public static void FillDetailsFromPosNr(string PosNr, ref string GroupNumber, ref string SubGroupNumber, 
            ref string PositionNumber)
        {
            string sPosNr = PosNr;
            string[] asDetail = sPosNr.Split(' ');
            if (asDetail.Length > 0)
            {
                // Only the first three parts are used; with fewer parts, the later ref arguments
                // keep the values the caller passed in.
                for (int i = 0; i < asDetail.Length; i++)
                {
                    if (i == 0) GroupNumber = asDetail[i];
                    if (i == 1) SubGroupNumber = asDetail[i];
                    if (i == 2) PositionNumber = asDetail[i];
                }
            }
        }

        /// <summary>
        /// Quotes a value for the SQL text by doubling each single quote, so a'b becomes a''b; null
        /// becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
        #endregion
    }
}
