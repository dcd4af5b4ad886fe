/*
 * Dialog that lists the format conditions of either a grid control or a pivot grid, lets the user
 * edit one at a time, and writes the edits straight onto the live condition objects. Whichever
 * control the constructor received decides every branch: grdX or pvtX is set, never both, and the
 * matching condition collection is copied into dtConditions. In that table, ConditionIndex is each
 * condition's position in the collection. Selecting a list row first flushes conditions still
 * tagged "New" through AcceptConditions, then ShowDetails loads the chosen condition into the
 * editors. Adding creates a "New" condition with default values; the editors' values reach it on
 * the next selection change or add. The accept button writes the selected condition back and
 * closes the form.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using DevExpress.XtraEditors;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraEditors.Design;

using System.ComponentModel.Design;

using ZallaFen;
using ZallaFen.Controls;

namespace ZallaFen
{
	public partial class frmGridStyleFormatCondition : XtraForm
	{
		#region -- Private Member¶ -----------------------------------------------------------------------------------

		/// <summary>
		/// Grid whose default view's format conditions are edited; null when the form was built for
		/// a pivot grid.
		/// </summary>
		private DevExpress.XtraGrid.GridControl							grdX;
		/// <summary>
		/// Pivot grid whose format conditions are edited; null when the form was built for a grid.
		/// </summary>
		private DevExpress.XtraPivotGrid.PivotGridControl				pvtX;
		/// <summary>
		/// Grid conditions as returned by SDGridHelper, indexed by the ConditionIndex column of
		/// dtConditions.
		/// </summary>
		private StyleFormatConditionCollection							colConditions;
		/// <summary>
		/// Pivot conditions, indexed the same way as colConditions; only one of the two is filled
		/// for a given form.
		/// </summary>
		private PivotGridFormatConditionCollection						colPivotConditions;
		/// <summary>
		/// Data source of lstItems, rebuilt from the condition collection on every
		/// RefreshConditions.
		/// </summary>
		private System.Data.DataTable									dtConditions;
		/// <summary>
		/// Data source of cmbColumns, with the caption as display text and the field name as value.
		/// </summary>
		private System.Data.DataTable									dtColumns;

		/// <summary>
		/// Grid columns offered in the column combo; stays null in pivot mode.
		/// </summary>
		private DevExpress.XtraGrid.Columns.GridColumnCollection		colColumns;
		/// <summary>
		/// Pivot fields offered in the column combo; stays null in grid mode.
		/// </summary>
		private DevExpress.XtraPivotGrid.PivotGridFieldCollection		colFields;

		/// <summary>
		/// True only while AddStyleFormatCondition runs, so that AcceptConditions leaves the
		/// freshly added condition at its defaults.
		/// </summary>
		private bool													bIsAddMode		= false;
		#endregion

		#region -- Constructors, Destructors, ... --------------------------------------------------------------------
	
		/// <summary>
		/// Grid mode: the form edits the format conditions of the grid's default view.
		/// </summary>
		internal frmGridStyleFormatCondition(DevExpress.XtraGrid.GridControl grd)
		{
			// Controls must exist before Load binds their data sources.
			InitializeComponent();

			this.grdX				= grd;
		}

		/// <summary>
		/// Pivot mode: the form edits pvt.FormatConditions.
		/// </summary>
		internal frmGridStyleFormatCondition(DevExpress.XtraPivotGrid.PivotGridControl pvt)
		{
			InitializeComponent();

			this.pvtX				= pvt;
		}

		#endregion

		#region -- INTERFACE FORM ------------------------------------------------------------------------------------

		/// <summary>
		/// Order matters here: the column or field collection must be set before FillTableColumns
		/// reads it, and RefreshConditions binds lstItems before the combos get their sources. Any
		/// exception stops the load at that point and is discarded.
		/// </summary>
		private void frmGridStyleFormatCondition_Load(object sender, System.EventArgs e)
		{
			try
			{
				if(this.grdX != null)
				{
					this.colColumns		= SDGridHelper.GetAllColumns(this.grdX);
				}
				else
				{
					// With no grid, pvtX is assumed set; both null would throw here.
					this.colFields		= this.pvtX.Fields;
				}
				this.FillTableColumns();
				// Loads the condition collection, builds dtConditions and binds it to the list.
				this.RefreshConditions();
				
				this.cmbColumns.DisplayMember		= "ColumnDisplayName";
				this.cmbColumns.ValueMember			= "ColumnFieldName";
				this.cmbColumns.DataSource			= this.dtColumns;

				this.cmbCondition.DisplayMember		= "Translation";
				this.cmbCondition.ValueMember		= "Id";
				// Condition ids come from a helper table; ShowDetails and ClearDetails locate
				// entries in it by the integer value of FormatConditionEnum.
				this.cmbCondition.DataSource		= SDGridHelper.FormatConditionEnumTable();

				// An empty list leaves the detail editors at their designer defaults.
				if(this.lstItems.ItemCount > 0)
				{
					this.ShowDetails();
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Closes the form without writing anything back.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Accepts the selected condition only and closes the form. With no selected row, the cast
		/// of SelectedItem yields null and the indexer throws; the catch then leaves the form open.
		/// </summary>
		private void btnCheck_Click(object sender, System.EventArgs e)
		{
			try
			{
				object		objCondition = null;

				if(this.grdX != null)
				{
					// ConditionIndex maps the list row back to the collection position assigned in
					// FillTable.
					objCondition	= this.colConditions[DataHandler.CInt(((System.Data.DataRowView)this.lstItems.SelectedItem)["ConditionIndex"])];
				}
				if(this.pvtX != null)
				{
					objCondition	 = this.colPivotConditions[DataHandler.CInt(((System.Data.DataRowView)this.lstItems.SelectedItem)["ConditionIndex"])];
				}

				// The form only closes after AcceptConditions returns without throwing.
				if(objCondition != null)
				{
					this.AcceptConditions(objCondition);
					this.Close();
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// GetColorFromDialog returns Color.Empty on cancel, so a cancelled dialog keeps the
		/// current color.
		/// </summary>
		private void btnShowMoreColorFront_Click(object sender, System.EventArgs e)
		{
			Color	colReturn	= this.GetColorFromDialog(this.colorEditForeColor.Color);

			if (colReturn != Color.Empty)
			{
				this.colorEditForeColor.Color	= colReturn;
			}
		}

		private void btnShowMoreColorBack1_Click(object sender, System.EventArgs e)
		{
			Color	colReturn	= this.GetColorFromDialog(this.colorEditBackColor1.Color);

			if (colReturn != Color.Empty)
			{
				this.colorEditBackColor1.Color	= colReturn;
			}
		}

		private void btnShowMoreColorBack2_Click(object sender, System.EventArgs e)
		{
			Color	colReturn	= this.GetColorFromDialog(this.colorEditBackColor2.Color);

			if (colReturn != Color.Empty)
			{
				this.colorEditBackColor2.Color	= colReturn;
			}
		}

		/// <summary>
		/// The editors still hold the previous row when this fires, so saving must run before
		/// ShowDetails overwrites them.
		/// </summary>
		private void lstItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.SaveUnsavedConditions();
			this.ShowDetails();
		}

		private void btnExpressionEditor_Click(object sender, System.EventArgs e)
		{
			this.EditExpression();
		}

		/// <summary>
		/// Pending "New" conditions are saved first. The flag is set only around the add, so the
		/// selection change raised inside AddStyleFormatCondition does not overwrite the new
		/// condition's defaults.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			this.SaveUnsavedConditions();

			this.bIsAddMode					= true;
			this.AddStyleFormatCondition();
			this.bIsAddMode					= false;
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			this.DeleteStyleFormatCondition();
		}

		/// <summary>
		/// Switches between expression and value editing whenever the chosen condition changes.
		/// </summary>
		private void cmbCondition_SelectedValueChanged(object sender, System.EventArgs e)
		{
			this.ShowCorrectEditMode();
		}

		#endregion

		#region -- Internal/Private Helperfunctions ------------------------------------------------------------------
		/// <summary>
		/// Draws the form border with the program-wide default font name.
		/// </summary>
		protected override DevExpress.Skins.XtraForm.FormPainter CreateFormBorderPainter()
		{
			return new XtraFormPainter(this, this.LookAndFeel, GlobalSettings.WinFormsDefaultFontName);
		}
		/// <summary>
		/// Fetches the current conditions from the grid or pivot and rebinds the list. Because the
		/// list gets a new table, its selection and displayed rows reset after every add or delete.
		/// </summary>
		private void RefreshConditions()
		{
			try
			{
				if(this.grdX != null)
				{
					colConditions	= SDGridHelper.GetStyleFormatConditions(this.grdX);
				}
				else
				{
					colPivotConditions			= SDGridHelper.GetStyleFormatConditions(this.pvtX);
				}
				this.FillTable();

				this.lstItems.DisplayMember		= "ConditionName";
				this.lstItems.ValueMember		= "ConditionIndex";
				this.lstItems.DataSource		= this.dtConditions;
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Copies each condition into one row with a running index 0, 1, 2 and so on. Example:
		/// three grid conditions give rows with ConditionIndex 0, 1 and 2, which are then used as
		/// indexers back into colConditions.
		/// </summary>
		private void FillTable()
		{
			this.dtConditions					= new DataTable("Conditions");
			this.dtConditions.Columns.Add(new DataColumn("ConditionIndex", System.Type.GetType("System.Int32")));
			this.dtConditions.Columns.Add(new DataColumn("ConditionName", System.Type.GetType("System.String")));
			this.dtConditions.Columns.Add(new DataColumn("ConditionTag", System.Type.GetType("System.String")));
			this.dtConditions.Columns.Add(new DataColumn("ConditionType", System.Type.GetType("System.Int32")));
			this.dtConditions.Columns.Add(new DataColumn("ColumnName", System.Type.GetType("System.String")));
			this.dtConditions.Columns.Add(new DataColumn("Expression", System.Type.GetType("System.String")));
			this.dtConditions.Columns.Add(new DataColumn("Value1", System.Type.GetType("System.String")));
			this.dtConditions.Columns.Add(new DataColumn("Value2", System.Type.GetType("System.String")));
			this.dtConditions.Columns.Add(new DataColumn("ApplyToRow", System.Type.GetType("System.Boolean")));

			int				nConditionIndex	= 0;
			DataRow			drNew;

			// Only one of the two collections is non-null, so the shared counter always restarts
			// at 0 for the active one.
			if(this.colConditions != null)
			{
				foreach (StyleFormatCondition styleCondition in colConditions)
				{
					drNew						= this.dtConditions.NewRow();
					drNew["ConditionIndex"]		= nConditionIndex;
					// The tag column carries "New" for unsaved conditions and a GUID string once
					// AcceptConditions has run.
					drNew["ConditionTag"]		= DataHandler.CString(styleCondition.Tag);
					drNew["ConditionName"]		= "Formatbedingung: " + styleCondition.Column.Caption;
					drNew["ConditionType"]		= (int)styleCondition.Condition;
					drNew["ColumnName"]			= styleCondition.Column.FieldName;
					drNew["Expression"]			= styleCondition.Expression;
					drNew["Value1"]				= DataHandler.CString(styleCondition.Value1);
					drNew["Value2"]				= DataHandler.CString(styleCondition.Value2);
					drNew["ApplyToRow"]			= styleCondition.ApplyToRow;

					this.dtConditions.Rows.Add(drNew);

					nConditionIndex				= nConditionIndex + 1;
				}
			}

			if(this.colPivotConditions != null)
			{
				foreach (PivotGridStyleFormatCondition styleCondition in colPivotConditions)
				{
					drNew						= this.dtConditions.NewRow();
					drNew["ConditionIndex"]		= nConditionIndex;
					drNew["ConditionTag"]		= DataHandler.CString(styleCondition.Tag);
					drNew["ConditionName"]		= "Formatbedingung: " + styleCondition.Field.Caption;
					drNew["ConditionType"]		= (int)styleCondition.Condition;
					drNew["ColumnName"]			= styleCondition.Field.FieldName;
					drNew["Expression"]			= styleCondition.Expression;
					drNew["Value1"]				= DataHandler.CString(styleCondition.Value1);
					drNew["Value2"]				= DataHandler.CString(styleCondition.Value2);
					// Pivot conditions have no whole-row option, so the column is always false for
					// them.
					drNew["ApplyToRow"]			= false;

					this.dtConditions.Rows.Add(drNew);

					nConditionIndex				= nConditionIndex + 1;
				}
			}
		}

		/// <summary>
		/// Builds the column combo's table from grid columns or pivot fields, whichever collection
		/// Load set.
		/// </summary>
		private void FillTableColumns()
		{
			this.dtColumns					= new DataTable("Columns");
			this.dtColumns.Columns.Add(new DataColumn("ColumnIndex", System.Type.GetType("System.Int32")));
			this.dtColumns.Columns.Add(new DataColumn("ColumnName", System.Type.GetType("System.String")));
			this.dtColumns.Columns.Add(new DataColumn("ColumnFieldName", System.Type.GetType("System.String")));
			this.dtColumns.Columns.Add(new DataColumn("ColumnDisplayName", System.Type.GetType("System.String")));

			DataRow					drNew;

			if(this.colColumns != null)
			{
				foreach (DevExpress.XtraGrid.Columns.GridColumn gridColumn in colColumns)
				{
					drNew						= this.dtColumns.NewRow();
					// Grid rows use the column's AbsoluteIndex, so the numbering follows the grid
					// rather than the loop order.
					drNew["ColumnIndex"]		= gridColumn.AbsoluteIndex;
					drNew["ColumnName"]			= "GridColumn" + gridColumn.AbsoluteIndex;
					drNew["ColumnDisplayName"]	= gridColumn.Caption;
					drNew["ColumnFieldName"]	= gridColumn.FieldName;
				
					this.dtColumns.Rows.Add(drNew);
				}
			}
			
			if(this.colFields != null)
			{
				// Pivot fields have no absolute index here, so a running counter starting at 0 is
				// used instead.
				int				nColumn		= 0;
				PivotGridField	field;
				DataRow			drSubRow;

				for(int i = 0; i < this.colFields.Count; i++)
				{
					field						= this.colFields[i];

					drSubRow					= this.dtColumns.NewRow();
					drSubRow["ColumnIndex"]		= nColumn;
					drSubRow["ColumnName"]		= "GridColumn" + nColumn;
					drSubRow["ColumnDisplayName"]= field.Caption;
					drSubRow["ColumnFieldName"]	= field.FieldName;
					
					this.dtColumns.Rows.Add(drSubRow);
					
					nColumn						= nColumn + 1;
				}
			}
		}

		/// <summary>
		/// Opens the DevExpress expression editor on the selected condition. On OK the result goes
		/// both into the text box and directly onto the condition, so it is kept even if the user
		/// never accepts.
		/// </summary>
		private void EditExpression()
		{
			try
			{
				// Throws when no row is selected; the catch then ends the method without opening
				// the editor.
				int				nIndex			= DataHandler.CInt(((System.Data.DataRowView)this.lstItems.SelectedItem)["ConditionIndex"]);
				object			objCondition	= null;
				if(this.colConditions != null)
				{
					 objCondition	= this.colConditions[nIndex];
				}
				// When both collections were set, the pivot condition would win; in practice only
				// one is non-null.
				if(colPivotConditions != null)
				{
					 objCondition	= this.colPivotConditions[nIndex];
				}
				if(objCondition != null)
				{
					using (UnboundColumnExpressionEditorForm editor = new UnboundColumnExpressionEditorForm(objCondition, (IDesignerHost)null))
					{
						editor.StartPosition			= FormStartPosition.CenterParent;

						if (editor.ShowDialog(this) == DialogResult.OK)
						{
							this.ptxtExpression.Text	= editor.Expression;

							// Dispatches on the runtime type name, because objCondition is typed
							// as object.
							switch(objCondition.GetType().Name)
							{
								case "StyleFormatCondition":
									StyleFormatCondition		styleFormatCondition	= (StyleFormatCondition) objCondition;
									styleFormatCondition.Expression						= editor.Expression;
									break;
								case "PivotGridStyleFormatCondition":
									PivotGridStyleFormatCondition styleFormatPivotCondition	= (PivotGridStyleFormatCondition) objCondition;
									styleFormatPivotCondition.Expression					= editor.Expression;
									break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void FocusListItemByTag(string sGuid)
		{
			for (int i = 0; i < this.lstItems.ItemCount; i++)
			{
				DataRowView		drvFormatCondition	= (DataRowView)this.lstItems.GetItem(i);
				
				if(DataHandler.CString(drvFormatCondition["ConditionTag"]) == sGuid)
				{
					this.lstItems.SelectedItem			= this.lstItems.GetItem(i);
					
					return;
				}
			}
		}
		
		/// <summary>
		/// Appends a condition to the control with fixed defaults: the first column or field,
		/// Equal, Value1 "1", black from the helper, and the tag "New". It then selects the new
		/// list row.
		/// </summary>
		private void AddStyleFormatCondition()
		{
			try
			{
				string			sFormatTag				= "New";

				int				nConditionCount			= this.lstItems.ItemCount;

				if(this.colConditions != null)
				{
					// ..New Conditions as Column-Styles
					StyleFormatCondition		styleFormatNew	= SDGridHelper.GetStyleFormatCondition(Color.Black);
					
					styleFormatNew.Tag						= sFormatTag;
					// Index 0 requires at least one column; with none, the exception is discarded
					// and nothing is added.
					styleFormatNew.Column					= SDGridHelper.GetAllColumns(this.grdX)[0];
					styleFormatNew.Condition				= FormatConditionEnum.Equal;
					styleFormatNew.Value1					= "1";
					
					BaseView		grdView					= this.grdX.DefaultView;
					grdView.FormatConditions.Add(styleFormatNew);
				}				
				if(this.colPivotConditions != null)
				{
					// ..New Conditions as Pivot-Styles
					PivotGridStyleFormatCondition	styleFormatPivotNew = SDGridHelper.GetPivotStyleFormatCondition(Color.Black);
					
					styleFormatPivotNew.Tag				= sFormatTag;
					// Same precondition in pivot mode: the pivot must have at least one field.
					styleFormatPivotNew.Field			= this.pvtX.Fields[0];
					styleFormatPivotNew.Condition		= FormatConditionEnum.Equal;
					styleFormatPivotNew.Value1			= "1";

					this.pvtX.FormatConditions.Add(styleFormatPivotNew);
				}

				// The rebuild puts the new condition last, so the old item count is its index.
				// Example: with 3 existing conditions (indices 0 to 2), the new one is row 3.
				this.RefreshConditions();

				// Select new Focus
				this.lstItems.SelectedIndex				= nConditionCount;
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Asks for confirmation, removes the selected condition from its control, then rebuilds
		/// the list; declining changes nothing.
		/// </summary>
		private void DeleteStyleFormatCondition()
		{
			try
			{
				if(this.lstItems.SelectedItem != null)
				{
					int				nIndex			= DataHandler.CInt(((System.Data.DataRowView)this.lstItems.SelectedItem)["ConditionIndex"]);
					object			objCondition	= null;
					if(this.colConditions != null)
					{
						 objCondition	= this.colConditions[nIndex];
					}
					if(colPivotConditions != null)
					{
						 objCondition	= this.colPivotConditions[nIndex];
					}
					if(objCondition != null)
					{
						if(SDMessageBox.Show(this, "Wollen Sie diese Formatbedingung wirklich löschen:" + Environment.NewLine +((System.Data.DataRowView)this.lstItems.SelectedItem)["ConditionName"],"Löschen...",MessageBoxButtons.YesNo) == DialogResult.Yes)
						{
							// The type name selects which control's collection the removal goes
							// to.
							switch(objCondition.GetType().Name)
							{
								case "StyleFormatCondition":
									StyleFormatCondition		styleFormatCondition = (StyleFormatCondition) objCondition;
									grdX.DefaultView.FormatConditions.Remove(styleFormatCondition);
									break;
								case "PivotGridStyleFormatCondition":
									PivotGridStyleFormatCondition styleFormatPivotCondition = (PivotGridStyleFormatCondition) objCondition;					
									this.pvtX.FormatConditions.Remove(styleFormatPivotCondition);
									break;
							}

							RefreshConditions();
						}
					}
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Writes the current editor values into every condition whose tag is still "New".
		/// AcceptConditions replaces that tag with a GUID, so each new condition is picked up at
		/// most once here. If several are pending, all of them receive the same editor values.
		/// </summary>
		private void SaveUnsavedConditions()
		{
			try
			{
				if(this.grdX != null)
				{
					for (int i=0; i < grdX.DefaultView.FormatConditions.Count; i++)
					{
						if(DataHandler.CString(grdX.DefaultView.FormatConditions[i].Tag) == "New")
						{
							// The live FormatConditions collection is scanned here rather than
							// colConditions; both come from the same view after RefreshConditions.
							this.AcceptConditions(grdX.DefaultView.FormatConditions[i]);
						}
					}
				}
				if(this.pvtX != null)
				{
					for (int i=0; i < pvtX.FormatConditions.Count; i++)
					{
						if(DataHandler.CString(pvtX.FormatConditions[i].Tag) == "New")
						{
							this.AcceptConditions(pvtX.FormatConditions[i]);
						}
					}
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Clears the editors, then fills them from the selected condition and enables the fields
		/// that fit its condition type. With nothing selected, the editors stay cleared.
		/// </summary>
		private void ShowDetails()
		{
			try
			{
				this.ClearDetails();

				if(this.lstItems.SelectedItem != null)
				{
					int				nIndex			= DataHandler.CInt(((System.Data.DataRowView)this.lstItems.SelectedItem)["ConditionIndex"]);
					object			objCondition	= null;
					if(this.colConditions != null)
					{
						 objCondition	= this.colConditions[nIndex];
					}
					if(colPivotConditions != null)
					{
						 objCondition	= this.colPivotConditions[nIndex];
					}
					if(objCondition != null)
					{
						switch(objCondition.GetType().Name)
						{
							case "StyleFormatCondition":
								StyleFormatCondition		styleFormatCondition = (StyleFormatCondition) objCondition;
								SDGridHelpers.InternalHelper.ComboLocate(this.cmbColumns, styleFormatCondition.Column.FieldName);
								SDGridHelpers.InternalHelper.ComboLocate(this.cmbCondition, (int)styleFormatCondition.Condition);
								this.ptxtExpression.Text			= styleFormatCondition.Expression;
								this.ptxtValue1.Text				= DataHandler.CString(styleFormatCondition.Value1);
								this.ptxtValue2.Text				= DataHandler.CString(styleFormatCondition.Value2);
								this.cmbFont.EditValue				= styleFormatCondition.Appearance.Font.Name;
								// The property grids are given the condition's own Options and
								// TextOptions objects, so edits there act on the condition
								// immediately.
								this.pgrdItemOptions.SelectedObject	= styleFormatCondition.Appearance.Options;
								this.pgrdItemTextOptions.SelectedObject	= styleFormatCondition.Appearance.TextOptions;
								this.colorEditForeColor.Color		= styleFormatCondition.Appearance.ForeColor;
								this.colorEditBackColor1.Color		= styleFormatCondition.Appearance.BackColor;
								this.colorEditBackColor2.Color		= styleFormatCondition.Appearance.BackColor2;

								this.pchkFormatCompleteRow.Checked		= styleFormatCondition.ApplyToRow;
								break;
							case "PivotGridStyleFormatCondition":
								PivotGridStyleFormatCondition styleFormatPivotCondition = (PivotGridStyleFormatCondition) objCondition;
								SDGridHelpers.InternalHelper.ComboLocate(this.cmbColumns, styleFormatPivotCondition.Field.FieldName);
								SDGridHelpers.InternalHelper.ComboLocate(this.cmbCondition, (int)styleFormatPivotCondition.Condition);
								this.ptxtExpression.Text			= styleFormatPivotCondition.Expression;
								this.ptxtValue1.Text				= DataHandler.CString(styleFormatPivotCondition.Value1);
								this.ptxtValue2.Text				= DataHandler.CString(styleFormatPivotCondition.Value2);
								this.cmbFont.EditValue				= styleFormatPivotCondition.Appearance.Font.Name;
								this.pgrdItemOptions.SelectedObject	= styleFormatPivotCondition.Appearance.Options;
								this.pgrdItemTextOptions.SelectedObject	= styleFormatPivotCondition.Appearance.TextOptions;
								this.colorEditForeColor.Color		= styleFormatPivotCondition.Appearance.ForeColor;
								this.colorEditBackColor1.Color		= styleFormatPivotCondition.Appearance.BackColor;
								this.colorEditBackColor2.Color		= styleFormatPivotCondition.Appearance.BackColor2;

								break;
						}
							
						// Needs to run after the condition combo has been located, because it
						// reads that combo's edit value.
						this.ShowCorrectEditMode();
					}
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Resets every editor. The condition combo is set to None, which puts the form into value
		/// mode via ShowCorrectEditMode.
		/// </summary>
		private void ClearDetails()
		{
			this.cmbFont.EditValue				= null;
			this.pgrdItemOptions.SelectedObject	= null;
			this.pgrdItemTextOptions.SelectedObject	= null;

			this.ptxtExpression.Text			= "";
			this.ptxtValue1.Text				= "";
			this.ptxtValue2.Text				= "";

			this.cmbColumns.EditValue			= "";

			this.colorEditForeColor.Color		= Color.Empty;
			this.colorEditBackColor1.Color		= Color.Empty;
			this.colorEditBackColor2.Color		= Color.Empty;

			SDGridHelpers.InternalHelper.ComboLocate(this.cmbCondition, (int)DevExpress.XtraGrid.FormatConditionEnum.None);
			this.pchkFormatCompleteRow.Checked	= false;
		}


		/// <summary>
		/// Copies the editor values onto an appearance. The Assign calls run first, so the Use
		/// flags set afterwards are not overwritten by the options copied from the grid.
		/// </summary>
		private void AssignAppearance(DevExpress.Utils.AppearanceObjectEx item)
		{
			// Builds a font from the existing one with the name chosen in the font combo.
			item.Font			= FontHelper.GetFontFromFont(item.Font, DataHandler.CString(cmbFont.EditValue));

			item.ForeColor		= this.colorEditForeColor.Color;

			item.BackColor		= this.colorEditBackColor1.Color;

			item.BackColor2		= this.colorEditBackColor2.Color;

			item.TextOptions.Assign((DevExpress.Utils.TextOptions)	this.pgrdItemTextOptions.SelectedObject);
			item.Options.Assign(	(DevExpress.Utils.Controls.BaseOptions) this.pgrdItemOptions.SelectedObject);

			// The font flag is forced on only for faces other than "Tahoma"; choosing Tahoma
			// leaves the flag as the options grid had it.
			if (item.Font.Name != "Tahoma")
			{
				item.Options.UseFont		= true;
			}
			if (item.ForeColor != Color.Empty)
			{
				item.Options.UseForeColor	= true;
			}
			// BackColor2 gets no flag of its own; only the fore and first back color switch their
			// Use flags on.
			if (item.BackColor != Color.Empty)
			{
				item.Options.UseBackColor	= true;
			}
		}

		/// <summary>
		/// Writes the editor values onto a grid or pivot condition and gives it a fresh GUID tag,
		/// which takes it out of the "New" set. Exceptions are rethrown for the caller's catch.
		/// </summary>
		private void AcceptConditions(object conditionItem)
		{
			try
			{
				// Skipped during an add, so the new condition keeps its defaults and its "New" tag
				// until the next save.
				if (this.bIsAddMode == true)
				{
					return;
				}

				// The runtime type name picks the branch; any other type is left untouched.
				string		sObjectType				= conditionItem.GetType().Name;

				if(	sObjectType	== "StyleFormatCondition")
				{
					// Update Column Format Conditions
					StyleFormatCondition		styleFormatCondition	= (StyleFormatCondition) conditionItem;

					// ..Column
					if(!string.IsNullOrEmpty(DataHandler.CString(this.cmbColumns.EditValue)))
					{
						// The column only changes when the combo holds a value; after ClearDetails
						// it holds "" and the old column stays.
						styleFormatCondition.Column			= colColumns.ColumnByFieldName(DataHandler.CString(((SDComboBoxItem)this.cmbColumns.SelectedValue).Value));
					}
					if(this.cmbCondition.SelectedValue !=null)
					{
						styleFormatCondition.Condition		= (DevExpress.XtraGrid.FormatConditionEnum)this.cmbCondition.SelectedValue;
					}

					// The column's DataTable type drives how the value texts are converted; an
					// unknown column gives "" and the text is kept as a string.
					string		sColumnType			= this.GetColumnType(styleFormatCondition.Column.FieldName);
					// ..Expression/Value
					if (!string.IsNullOrEmpty(this.ptxtValue1.Text))
					{
						// An empty text box leaves the stored value as it is rather than clearing
						// it.
						styleFormatCondition.Value1		= GetObjectValue(this.ptxtValue1.Text, sColumnType);
					}
					if (!string.IsNullOrEmpty(this.ptxtValue2.Text))
					{
						styleFormatCondition.Value2		= GetObjectValue(this.ptxtValue2.Text, sColumnType);
					}

					// Whole-row formatting exists only on grid conditions; the pivot branch has no
					// counterpart.
					styleFormatCondition.ApplyToRow		= this.pchkFormatCompleteRow.Checked;

					// The expression is overwritten when the condition already has one or when
					// text was typed into the expression box.
					if (!string.IsNullOrEmpty(DataHandler.CString(styleFormatCondition.Expression)) || !string.IsNullOrEmpty(this.ptxtExpression.Text))
					{
						styleFormatCondition.Expression	= this.ptxtExpression.Text;
					}

					// ..Assign Tag
					styleFormatCondition.Tag		= GuidHelper.NewGuid().ToString();

					this.AssignAppearance(styleFormatCondition.Appearance);
				}
				
				if(	sObjectType	== "PivotGridStyleFormatCondition")
				{
					// Update Pivot Format Conditions
					PivotGridStyleFormatCondition styleFormatPivotCondition = (PivotGridStyleFormatCondition) conditionItem;
					
					// ..Column
					if(!string.IsNullOrEmpty(DataHandler.CString(this.cmbColumns.EditValue)))
					{
						// The pivot branch reads the column through EditValue, while the grid
						// branch uses SelectedValue.
						styleFormatPivotCondition.Field			= SDGridHelper.GetFieldByFieldName(this.pvtX, DataHandler.CString(((SDComboBoxItem)this.cmbColumns.EditValue).Value));
					}
					if(this.cmbCondition.SelectedValue != null)
					{
						styleFormatPivotCondition.Condition		= (DevExpress.XtraGrid.FormatConditionEnum)this.cmbCondition.SelectedValue;
					}

					string		sColumnType			= this.GetColumnType(styleFormatPivotCondition.Field.FieldName);
					// ..Expression/Value
					if (!string.IsNullOrEmpty(this.ptxtValue1.Text))
					{
						styleFormatPivotCondition.Value1		= GetObjectValue(this.ptxtValue1.Text, sColumnType);
					}
					if (!string.IsNullOrEmpty(this.ptxtValue2.Text))
					{
						styleFormatPivotCondition.Value2		= GetObjectValue(this.ptxtValue2.Text, sColumnType);
					}
					// Same rule as the grid branch: the expression is overwritten only if one
					// already exists or text was typed.
					if (!string.IsNullOrEmpty(DataHandler.CString(styleFormatPivotCondition.Expression)) || !string.IsNullOrEmpty(this.ptxtExpression.Text))
					{
						styleFormatPivotCondition.Expression	= this.ptxtExpression.Text;
					}

					// ..Assign Tag
					styleFormatPivotCondition.Tag		= GuidHelper.NewGuid().ToString();

					this.AssignAppearance(styleFormatPivotCondition.Appearance);
				}
			}
			catch(Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Converts editor text to the column's CLR type name. Example: "12" for "System.Int32"
		/// goes through DataHandler.CInt, "2.5" for "System.Double" through CDouble, and anything
		/// unmatched, including "", stays a string.
		/// </summary>
		private object GetObjectValue(string sFieldText, string sDataType)
		{
			object		objReturn			= null;

			switch (sDataType)
			{
				case "System.Int16":
				case "System.Int32":
				case "System.Int64":
				{
					objReturn					= DataHandler.CInt(sFieldText);
					break;
				}
				case "System.Single":
				case "System.Double":
				case "System.Decimal":
				{
					objReturn					= DataHandler.CDouble(sFieldText);
					break;
				}
				case "System.DateTime":
				{
					objReturn					= DataHandler.CDate(sFieldText);
					break;
				}
				default:
				{
					objReturn					= sFieldText;
					break;
				}
			}
			return objReturn;
		}

		/// <summary>
		/// Looks up the column's data type in the control's DataSource, which is cast to DataTable,
		/// and returns its full type name, or "" when no table or column is found.
		/// </summary>
		private string GetColumnType(string FieldName)
		{
			string		sReturn					= "";

			DataTable	tbl						= null;

			if(this.grdX != null)
			{
				tbl									= (DataTable)this.grdX.DataSource;
			}
			if(this.pvtX != null)
			{
				tbl									= (DataTable)this.pvtX.DataSource;
			}

			if(tbl != null)
			{
				DataColumn				col							= tbl.Columns[FieldName];

				if (col != null)
				{
					sReturn					= col.DataType.ToString();
				}
			}

			return sReturn;
		}

		/// <summary>
		/// When the condition combo's edit value is "Ausdruck", only the expression box and its
		/// editor button are editable; otherwise only the two value boxes are.
		/// </summary>
		private void ShowCorrectEditMode()
		{
			if(DataHandler.CString(this.cmbCondition.EditValue) == "Ausdruck")
			{
				SDGridHelpers.InternalHelper.SetEditMode(this.ptxtExpression, true);
				SDGridHelpers.InternalHelper.SetEditMode(this.btnExpressionEditor, true);
				SDGridHelpers.InternalHelper.SetEditMode(this.ptxtValue1, false);
				SDGridHelpers.InternalHelper.SetEditMode(this.ptxtValue2, false);
			}
			else
			{
				SDGridHelpers.InternalHelper.SetEditMode(this.ptxtExpression, false);
				SDGridHelpers.InternalHelper.SetEditMode(this.btnExpressionEditor, false);
				SDGridHelpers.InternalHelper.SetEditMode(this.ptxtValue1, true);
				SDGridHelpers.InternalHelper.SetEditMode(this.ptxtValue2, true);
			}
		}

		/// <summary>
		/// Shows a full color dialog seeded with the current color. Returns Color.Empty on cancel,
		/// which callers treat as "keep the old color".
		/// </summary>
		private Color GetColorFromDialog(Color colDefault)
		{
			Color				colReturn	= Color.Empty;

			using (ColorDialog dialogColor = new ColorDialog())
			{
				dialogColor.AllowFullOpen		= true;
				dialogColor.AnyColor			= true;
				dialogColor.FullOpen			= true;
				dialogColor.Color				= colDefault;

				if (dialogColor.ShowDialog() == DialogResult.OK)
				{
					colReturn					= dialogColor.Color;
				}
			}

			return colReturn;
		}

		#endregion
	}
}
