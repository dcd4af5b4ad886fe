/*
 * Maps tblVouchersCashBook, whose rows carry a date, a company and two values, and whose IdAuto is
 * used as the closing number. MaxIdAuto and PreviousIdAuto run scalar MAX queries per company, and
 * FillIntoGrid lists the company's closings in a DevExpress banded grid with the newest date
 * first. Errors in the two scalar methods go to the handler in ThrowException mode, while the grid
 * method only shows them.
 */
using System;
using System.Data;
using ZallaFen;
using DevExpress.XtraGrid.Views.BandedGrid;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Zusammenfassung für VouchersCashBook.
	/// </summary>
    public class VouchersCashBook : ZallaFen.TableHandlerDb
    {
        public VouchersCashBook(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        public VouchersCashBook(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }
        private void Init()
        {
            // Binds the handler to tblVouchersCashBook and marks DateOfCashBook as a date field,
            // the only field given a type here.
            Init("tblVouchersCashBook");
            int iFieldIndex = FieldIndex("DateOfCashBook");
            _arrFields[iFieldIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;
        }
        public System.Object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }
        public System.Object DateOfCashBook
        {
            get { return FieldValGet("DateOfCashBook"); }
            set { FieldValSet("DateOfCashBook", value); }
        }
        public System.Object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            set { FieldValSet("IdCompany", value); }
        }
        public System.Object ValueSystem
        {
            get { return FieldValGet("ValueSystem"); }
            set { FieldValSet("ValueSystem", value); }
        }
        public System.Object ValueManual
        {
            get { return FieldValGet("ValueManual"); }
            set { FieldValSet("ValueManual", value); }
        }
        /// <summary>
        /// Gets last closing number from VouchersCashBook table
        /// </summary>
        /// <returns> Last closing number </returns>
        public Int32 MaxIdAuto(Int32 IdCompany)
        {
            string sSql;
            try
            {
                // MAX yields SQL NULL when the company has no rows, and that result goes through
                // DataHandler.CInt before it is returned.
                sSql = "SELECT MAX(IdAuto) FROM "+ Tablename + " WHERE IdCompany="+IdCompany.ToString();
                this.Command.CommandText = sSql;
                return ZallaFen.DataHandler.CInt(this.Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // The handler runs in ThrowException mode here, so the return 0 below runs only if
                // it does not throw.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                return 0;
            }
            finally
            {
                this.CommandClear();
            }
        }
        /// <summary>
        /// Gets previous closing number from VouchersCashBook table
        /// </summary>
        /// <param name="IdAuto">
        /// Closing number to look for
        /// </param>
        /// <returns>
        /// Previous closing number
        /// </returns>
        public Int32 PreviousIdAuto(Int32 IdCompany,Int32 IdAuto)
        {
            string sSql;
            try
            {
                // Finds the largest IdAuto strictly below the given one within the company.
                // Example: with rows 4, 9 and 15, IdAuto 15 gives 9; IdAuto 4 leaves MAX with no
                // row and yields NULL.
                sSql = "SELECT MAX(IdAuto) FROM "+ Tablename + " WHERE IdCompany=" + IdCompany.ToString()+" AND IdAuto<"+IdAuto.ToString();
                this.Command.CommandText = sSql;
                return ZallaFen.DataHandler.CInt(this.Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                return 0;
            }
            finally
            {
                this.CommandClear();
            }
        }
        /// <summary>
        /// Columns are rebuilt only when the grid's default view type is named AdvBandedGridView or
        /// SDAdvBandedGridView; other view types keep their columns and only receive the new
        /// DataSource.
        /// </summary>
        public void FillIntoGrid(DevExpress.XtraGrid.GridControl grdX, string sIdCompany)
        {
            try
            {
                BandedGridColumn objColBuffer;
                BandedGridView objView;
                GridBand objGridBand;
                DataTable dtbTable;
                string sSql;
                IDataAdapter adapDBAdapter;
                DataSet dstData;
                int iIdCompany;
                //--->gridcontrol anlegen

                switch (grdX.DefaultView.GetType().Name)
                {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        objView = grdX.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView;
                        objGridBand = new GridBand();
                        objGridBand.Caption = "";
                        objGridBand.Name = "gridBand1";
                        objGridBand.OptionsBand.ShowCaption = false;
                        //--- definiere die Columns der Child Tabelle innerhalb des Bandes
                        objGridBand.Columns.Clear();
                        // Bands and columns are cleared first, so repeated calls do not stack
                        // duplicate columns.
                        objView.Bands.Clear();
                        objView.Columns.Clear();
                        objColBuffer = new BandedGridColumn();
                        objColBuffer.Caption = "Abschluß Nr.";
                        objColBuffer.FieldName = "IdAuto";
                        objColBuffer.Name = "GridColumnIdAuto";
                        objColBuffer.OptionsColumn.AllowEdit = false;
                        objColBuffer.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                        objColBuffer.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
                        objColBuffer.OptionsColumn.ReadOnly = true;
                        objColBuffer.Visible = true;
                        objColBuffer.Width = 80;
                        // Each column goes into both the band, for layout, and the view's column
                        // collection.
                        objGridBand.Columns.Add(objColBuffer);
                        objView.Columns.Add(objColBuffer);
                        objColBuffer = new BandedGridColumn();
                        objColBuffer.Caption = "Datum";
                        objColBuffer.FieldName = "DateOfCashBook";
                        objColBuffer.Name = "GridColumnDateOfCashBook";
                        objColBuffer.OptionsColumn.AllowEdit = false;
                        objColBuffer.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                        objColBuffer.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
                        objColBuffer.OptionsColumn.ReadOnly = true;
                        objColBuffer.Visible = true;
                        objColBuffer.Width = 120;
                        objGridBand.Columns.Add(objColBuffer);
                        objView.Columns.Add(objColBuffer);
                        objView.Bands.Add(objGridBand);
                        break;
                }

                int.TryParse(sIdCompany, out iIdCompany);
                // The subquery drops the company's lowest IdAuto row. Example: rows 1, 5 and 8
                // show only 5 and 8, sorted by DateOfCashBook with the newest date on top.
                sSql="SELECT IdAuto, DateOfCashBook FROM "+Tablename+" WHERE IdCompany="+iIdCompany.ToString()+" AND IdAuto <> (SELECT MIN(IdAuto) FROM " + Tablename + " WHERE IdCompany=" + iIdCompany.ToString() + ") ORDER By DateOfCashBook DESC";
                // This adapter is built from the connection alone, without this object's
                // transaction.
                adapDBAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this.Connection, sSql);
                dstData = new DataSet();
                adapDBAdapter.Fill(dstData);

                // The copied table stays bound to the grid after the DataSet is disposed.
                dtbTable = dstData.Tables[0].Copy();
                dstData.Dispose();
                grdX.DataSource = dtbTable;
            }
            catch (Exception ex)
            {
                // Failures are shown through ShowException and not passed to the caller, so the
                // grid can be left with its columns cleared but no new data.
                _clsExHandler.ShowException(ex);
            }
        }
    }
}
