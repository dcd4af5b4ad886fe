/*
 * Wraps the tblPrivacy_DataTypes table. Each row is tied to a parent privacy record through
 * IdAutoPrivacy. Field properties read and write the current row through FieldValGet and
 * FieldValSet. Query joins the rows with tblPrivacy_Relations and looks up a person-group label
 * from tblConstants. Both delete paths also remove relation entries through the Relations helper,
 * which is created lazily on this handler's connection and re-pointed to its current transaction
 * on every access.
 */
using System;
using System.Data;
// SD
using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    public class Privacy_DataTypes : TableHandlerDb
    {
        /// <summary>
        /// Lazily created by the Constants property and then reused; null until first accessed.
        /// </summary>
        private Constants mclsConstants;
        #region Deklaration
        // Tables
        private Relations mclsRelations;
        #endregion // Deklaration

        /// <summary>
        /// Both constructors end in Init, so the table name is bound with or without a transaction.
        /// </summary>
        public Privacy_DataTypes(IDbConnection conDb) : base(conDb) { Init(); }
        public Privacy_DataTypes(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction) { Init(); }
        private void Init()
        {
            Init("tblPrivacy_DataTypes");
        }

        #region Objekte
        public Relations Relations
        {
            get
            {
                // On later accesses the cached helper is given this handler's current Transaction,
                // so relation deletes run in the same transaction as this handler's own commands.
                if (mclsRelations == null) { mclsRelations = new Relations(_conDb, Transaction); }
                else { mclsRelations.Transaction = Transaction; }
                return mclsRelations;
            }
        }

        public Constants Constants
        {
            get
            {
                if (mclsConstants == null) { mclsConstants = new Constants(_conDb, Transaction); }
                else { mclsConstants.Transaction = Transaction; }
                return mclsConstants;
            }
        }
        #endregion // Objekte

        #region Felder
        /// <summary>
        /// Read-only: the key is never set through this class.
        /// </summary>
        public object IdAuto
        {
            get { return this.FieldValGet("IdAuto"); }
        }
        public object IdAutoPrivacy
        {
            get { return this.FieldValGet("IdAutoPrivacy"); }
            set { this.FieldValSet("IdAutoPrivacy", value); }
        }
        public object Fieldname
        {
            get { return this.FieldValGet("Fieldname"); }
            set { this.FieldValSet("Fieldname", value); }
        }
        public object Description
        {
            get { return this.FieldValGet("Description"); }
            set { this.FieldValSet("Description", value); }
        }
        public object LegalBase
        {
            get { return this.FieldValGet("LegalBase"); }
            set { this.FieldValSet("LegalBase", value); }
        }
        public object IdPrivacyPerson
        {
            get { return this.FieldValGet("IdPrivacyPerson"); }
            set { this.FieldValSet("IdPrivacyPerson", value); }
        }
        #endregion //Felder

        #region Querys
        /// <summary>
        /// Returns every row with the given IdAutoPrivacy, with relation columns (ID, IdCompany,
        /// DescriptionLine1/2) and a PersonGroup label. The label comes from the tblConstants row
        /// with Grouping 'PRIVPERSONGRP' whose Nr equals D.IdPrivacyPerson. The INNER JOIN on
        /// D.IdAutoPrivacy = R.IdAuto drops rows without a matching relation. On any exception the
        /// handler acts per OnEx and null is returned.
        /// </summary>
        public DataTable Query(int IDAutoPrivacy, string sOrderBy, ExHandler.enuExHandling OnEx)
        {
            string strSQL;
            DataSet ds;
            IDataAdapter da;
            DataTable dt;
            try
            {
                // Wichtig: Beim PersonGroup nicht sortieren mit OrderBy.

                strSQL = "SELECT D.*, R.ID, R.IdCompany, R.DescriptionLine1, R.DescriptionLine2, (SELECT Lettering FROM "
                        + "tblConstants WHERE (" + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) + " = 'PRIVPERSONGRP') AND (Nr = D.IdPrivacyPerson)) AS PersonGroup "
                        + "FROM " + Tablename + " AS D INNER JOIN tblPrivacy_Relations AS R ON D.IdAutoPrivacy = R.IdAuto "
                        + "WHERE D.IdAutoPrivacy=" + IDAutoPrivacy.ToString();
                // A non-empty sort is appended verbatim unless it mentions PersonGroup; for
                // example "PersonGroup ASC" is dropped and the rows come back unsorted, while
                // "Fieldname DESC" becomes " ORDER BY Fieldname DESC".
                if (!string.IsNullOrEmpty(sOrderBy) && !sOrderBy.Contains("PersonGroup")) { strSQL += " ORDER BY " + sOrderBy; }
                ds = new DataSet(Tablename);
                da = SDDBConnection.GetAdapter(_conDb, this.Transaction, strSQL);
                da.Fill(ds);
                // The adapter fills a single result set, which becomes the first table of the
                // DataSet.
                dt = ds.Tables[0];
                return dt;
            }
            catch (Exception ex) { this._clsExHandler.HandleException(ex, OnEx); return null; }
        }

        /// <summary>
        /// Zählt die Datensätze mit der angegebenen IdAutoPrivacy.
        /// </summary>
        /// <returns>Gibt die Anzahl vorhandener  Datensätze zurück.</returns>
        public int Count(int IDAutoPrivacy)
        {
            // Starts at 0, so a failed query returns 0; the exception is passed on with
            // IgnoreException.
            int iCount = 0;
            try
            {
                string strSQL = "SELECT Count(IdAuto) FROM " + Tablename + " AS D WHERE D.IdAutoPrivacy=" + IDAutoPrivacy.ToString();
                Command.CommandText = strSQL;
                // The scalar COUNT result is converted with DataHandler.CInt.
                iCount = DataHandler.CInt(Command.ExecuteScalar());
                return iCount;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
                return iCount;
            }
            finally { CommandClear(); }
        }
        #endregion // Querys

        #region Delete
        /// <summary>
        /// Relation entries keyed by (Tablename, "class", IdAuto) are removed only after the base
        /// delete reports success; a failed or declined delete leaves them untouched.
        /// </summary>
        public override bool Delete(bool dialog)
        {
            bool bDeleted = base.Delete(dialog);
            if (bDeleted == true)
            {
                // Löschen der Beziehung
                this.Relations.DeleteX(Tablename, "class", this.IdAuto.ToString());
            }
            return bDeleted;
        }
        /// <summary>
        /// Deletes every row of one privacy record, one by one. For each row its relation entries
        /// are removed first, then the row itself by IdAuto. An error stops the loop and is shown
        /// as a message; rows already deleted stay deleted as far as this method is concerned.
        /// </summary>
        public void DeleteX(string IDAutoPrivacy)
        {
            try
            {
                string sID = "";
                // The string ID is converted with DataHandler.CInt before it is passed to Query.
                DataTable dtData = this.Query(DataHandler.CInt(IDAutoPrivacy), "", ExHandler.enuExHandling.ShowErrorMessage);
                for (int iRow = 0; iRow < dtData.Rows.Count; iRow++)
                {
                    sID = dtData.Rows[iRow]["IdAuto"].ToString();
                    this.Relations.DeleteX(Tablename, "class", sID);
                    // Löschen der Daten
                    Command.CommandText = "DELETE FROM " + Tablename + " WHERE IdAuto = " + sID;
                    // The shared command is attached to the current transaction so the DELETE runs
                    // alongside the Relations deletes.
                    Command.Transaction = Transaction;
                    Command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
            finally { CommandClear(); }
        }
        #endregion // Delete
    }
}
