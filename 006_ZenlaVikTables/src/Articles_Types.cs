namespace ZenlaVik.Tables {
    /// <summary>
    /// Table handler bound to tblArticles_Types; both constructors run Init, so the table name is
    /// set whether or not a transaction is passed in.
    /// </summary>
    public class Articles_Types : ZallaFen.TableHandlerDb {
        public Articles_Types(System.Data.IDbConnection conDb)
            : base(conDb) {
            Init();
        }
        public Articles_Types(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction)
            : base(conDb, transaction) {
            Init();
        }
        private void Init() {
            Init("tblArticles_Types");
        }
        public object ID {
            get {
                return FieldValGet("ID");
            }
            set {
                FieldValSet("ID", value);
            }
        }

        /// <summary>
        /// Lettering reads and writes the Description column. It is not the computed Lettering
        /// column that GetDataTable returns.
        /// </summary>
        public object Lettering {
            get {
                return FieldValGet("Description");
            }
            set {
                FieldValSet("Description", value);
            }

        }

        public object ArticleType {
            get {
                return FieldValGet("ArticleType");
            }
            set {
                FieldValSet("ArticleType", value);
            }
        }


        /// <summary>
        /// Returns ID, Description and a computed "ID - Description" column named Lettering, sorted
        /// by ID. A NULL Description gives "3 - " for ID 3. On failure the error is shown and
        /// logged, and an empty table is returned.
        /// </summary>
        public System.Data.DataTable GetDataTable() {
            System.Data.DataTable dtabReturn = new System.Data.DataTable();
            try {
                var strSQL = "SELECT ID, Description, ";

                // Each database family needs its own null function and concatenation syntax, so
                // the Lettering expression is built per dialect.
                if (mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MSAccess) {
                    strSQL += "ID + ' - ' + IIF(Description IS NULL, '', Description) AS Lettering";
                }
                else if (mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServerCompact) {
                    strSQL += "ID + ' - ' + ISNULL(Description, '') AS Lettering";
                }
                else {
                    strSQL += "CONCAT(ID, ' - ', IFNULL(Description, '')) AS Lettering";
                }

                strSQL += " FROM " + this.Tablename + " ORDER BY ID ASC";

                System.Data.IDataAdapter adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, strSQL);

                var dset = new System.Data.DataSet();
                adapter.Fill(dset);
                return dset.Tables[0];
            }
            catch (System.Exception ex) {
                this._clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ShowAndLog);
                return dtabReturn;
            }
        }

        /// <summary>
        /// Displays the computed Lettering column by default. The value member is always ID.
        /// </summary>
        public void FillListControl(System.Windows.Forms.Control ctlX, string emptyItem) {
            FillListControl(ctlX, emptyItem, "Lettering");
        }

        public void FillListControl(System.Windows.Forms.Control ctlX, string emptyItem, string DisplayMember) {
            try {
                ZallaFen.ScreenHandler.ListControlFill(ctlX, GetDataTable(), DisplayMember, "ID", false, emptyItem);
            }
            catch (System.Exception ex) {
                this._clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ShowAndLog);
            }
        }

    }
}
