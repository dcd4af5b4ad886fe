/*
 * Shows a DataTable in a read-only banded grid, either as a modeless window (the ShowSelectResult
 * overloads) or as a modal dialog (the ShowSelectDialog overloads). Every static entry point
 * builds a form, records it as the static current form and shows it; the table is only bound when
 * the form's Load event runs SetupGrid, InitPanel and SetSize in that order. With the status
 * option, a "Status" column is added to the caller's table and toggled through a check editor or a
 * double-click. Otherwise a double-click raises the static DataRow_DoubleClick event. A
 * right-click menu dispatches by item Name to the sizing, export, print, filter, column and
 * grouping actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using DevExpress.UserSkins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;

// für Bildbearbeitung
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using SDImages;
using static ZallaFen.SDGridHelper;

// intern
using ZallaFen;
using ZallaFen.Controls.IO;

namespace ZallaFen
{
	/// <summary>
	/// Zusammenfassung für frmSelectResult.
	/// </summary>
	public class frmSelectResult : DevExpress.XtraEditors.XtraForm
	{
		#region Events
		// Callback-Deklaration
		public static event EventHandler<DataGridRowEventArgs> DataRow_DoubleClick = (param0, param1) => { return; };
		#endregion
		#region Constructor
		// Call by Value, "nicht modale" SearchRecords
		public static void ShowSelectResult(DataTable dtRecords)
		{
			// The one-argument constructor leaves mbUsePanel false, so InitPanel removes the
			// bottom panel and this window has no OK or Cancel button.
			frmSelectResult frmX = new frmSelectResult(dtRecords);
			ClearAndSetCurrentForm(frmX);
			frmX.Show();
		}
		// Call by Value, SelectResult
		public static DialogResult ShowSelectDialog(DataTable dtRecords)
		{
			// A null owner makes the overload below call ShowDialog without an owner window.
			Form owner = null;
			return ShowSelectDialog(dtRecords, owner);
		}
		// Call by Value, SelectResult, Centered to owner
		public static DialogResult ShowSelectDialog(DataTable dtRecords, Form owner)
		{
			// Passing true keeps the bottom panel, so the user can confirm with OK; the result
			// stays Cancel unless btnOK_Click runs.
			frmSelectResult frmX = new frmSelectResult(dtRecords, true);
			ClearAndSetCurrentForm(frmX);
			if (owner != null)
			{
				// The owner's handle is wrapped so that the dialog is shown modal to that window.
				frmX.ShowDialog(new RoutinesWin32.WindowWrapper(owner.Handle));
			}
			else
			{
				frmX.ShowDialog();
			}
			// ShowDialog blocks until the form closes, so this reads the value set by the OK or
			// Cancel button, or the initial Cancel if the form was closed another way.
			return frmX.result;
		}
		// Call by Value, SelectResult, Centered to owner
		public static DialogResult ShowSelectDialog(DataTable dtRecords, IntPtr owner)
		{
			// Same as the Form overload, but the owner arrives as a raw window handle and is
			// always wrapped, even when it is IntPtr.Zero.
			frmSelectResult frmX = new frmSelectResult(dtRecords, true);
			ClearAndSetCurrentForm(frmX);
			frmX.ShowDialog(new RoutinesWin32.WindowWrapper(owner));
			return frmX.result;
		}
		// Call by Value, SelectResult
		public static DialogResult ShowSelectDialog(DataTable dtRecords, string sCaption)
		{
			Form owner = null;
			return ShowSelectDialog(dtRecords, sCaption, owner);
		}
		// Call by Value, SelectResult, , Centered to owner
		public static DialogResult ShowSelectDialog(DataTable dtRecords, string sCaption, Form owner)
		{
			// A non-empty caption is shown in txtCaption by InitPanel; an empty or null caption
			// hides that box.
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption);
			ClearAndSetCurrentForm(frmX);
			if (owner != null)
			{
				frmX.ShowDialog(new RoutinesWin32.WindowWrapper(owner.Handle));
			}
			else
			{
				frmX.ShowDialog();
			}
			return frmX.result;
		}
		// Call by Value, SelectResult, Centered to owner
		public static DialogResult ShowSelectDialog(DataTable dtRecords, string sCaption, IntPtr owner)
		{
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption);
			ClearAndSetCurrentForm(frmX);
			frmX.ShowDialog(new RoutinesWin32.WindowWrapper(owner));
			return frmX.result;
		}
		// Call by Value, SelectResult, Position specified
		public static void ShowSelectResult(DataTable dtRecords, string sCaption)
		{
			// Modeless variant with the bottom panel; Show returns at once, so the caller gets no
			// result from it.
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption);
			ClearAndSetCurrentForm(frmX);
			frmX.Show();
		}
		// Call by Value, SelectResult, Position specified
		public static void ShowSelectResult(DataTable dtRecords, FormStartPosition startpos)
		{
			// StartPosition must be set before Show, because the form uses it when it first
			// appears; SetSize may still re-center the form when it widens it.
			frmSelectResult frmX = new frmSelectResult(dtRecords);
			frmX.StartPosition = startpos;
			ClearAndSetCurrentForm(frmX);
			frmX.Show();
		}
		// Call by Value, SelectResult, Position specified
		public static DialogResult ShowSelectDialog(DataTable dtRecords, FormStartPosition startpos)
		{
			// The empty caption makes InitPanel hide the caption box.
			return ShowSelectDialog(dtRecords, startpos, "");
		}
		// Call by Value, SelectResult, Position specified
		public static DialogResult ShowSelectDialog(DataTable dtRecords, FormStartPosition startpos, string sCaption)
		{
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption);
			frmX.StartPosition = startpos;
			ClearAndSetCurrentForm(frmX);
			frmX.ShowDialog();
			return frmX.result;
		}
		// Call by Value, "nicht modale" Boxen
		public static void ShowSelectResult(DataTable dtRecords, int Height, int Width)
		{
			// Top and Left of 0 are never applied by the target overload, because it only sets
			// values greater than zero.
			ShowSelectResult(dtRecords, 0, 0, Height, Width);
		}
		// Call by Value, "nicht modale" Boxen
		public static void ShowSelectResult(DataTable dtRecords, int Height, int Width, IntPtr owner)
		{
			// Forwards with an empty caption and the given owner handle.
			ShowSelectResult(dtRecords, 0, 0, Height, Width, "", owner);
		}
		// Call by Value, "nicht modale" Boxen
		public static void ShowSelectResult(DataTable dtRecords, int Top, int Left, int Height, int Width)
		{
			ShowSelectResult(dtRecords, Top, Left, Height, Width, "");
		}
		// Call by Value, Dialog
		public static DialogResult ShowSelectDialog(DataTable dtRecords, int Top, int Left, int Height, int Width)
		{
			return ShowSelectDialog(dtRecords, Top, Left, Height, Width, "");
		}
		// Call by Value, SelectResult, Position specified, Caption
		public static DialogResult ShowSelectDialog(DataTable dtRecords, int Top, int Left, int Height, int Width, string sCaption)
		{
			// IntPtr.Zero is forwarded as the owner and wrapped like any other handle.
			return ShowSelectDialog(dtRecords, Top, Left, Height, Width, sCaption, IntPtr.Zero);
		}
		// Call by Value, SelectResult, Position specified, Caption
		public static DialogResult ShowSelectDialog(DataTable dtRecords, int Top, int Left, int Height, int Width, string sCaption, IntPtr owner)
		{
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption);
			// Manual start position makes the Top and Left values below take effect instead of the
			// designer's CenterScreen.
			frmX.StartPosition = FormStartPosition.Manual;
			// Each bound is applied only when it is positive, so passing 0 keeps the form's
			// existing value for that bound; for example, Top=0, Left=300, Height=500 and Width=0
			// move only the left edge and the height.
			if (Top > 0) { frmX.Top = Top; }
			if (Left > 0) { frmX.Left = Left; }
			if (Height > 0) { frmX.Height = Height; }
			if (Width > 0) { frmX.Width = Width; }

			// Switching off SetSize keeps the caller's size and position, which would otherwise be
			// widened to fit the grid and re-centered on Load.
			frmX.bSetSize = false;

			ClearAndSetCurrentForm(frmX);
			frmX.ShowDialog(new RoutinesWin32.WindowWrapper(owner));
			return frmX.result;
		}
		// Call by Value, SelectResult, Position specified, Caption
		public static void ShowSelectResult(DataTable dtRecords, int Top, int Left, int Height, int Width, string sCaption)
		{
			// Forwards with IntPtr.Zero as the owner.
			ShowSelectResult(dtRecords, Top, Left, Height, Width, sCaption, IntPtr.Zero);
		}
		public static void ShowSelectResult(DataTable dtRecords, int Top, int Left, int Height, int Width, string sCaption, IntPtr owner)
		{
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption);
			frmX.StartPosition = FormStartPosition.Manual;
			if (Top > 0) { frmX.Top = Top; }
			if (Left > 0) { frmX.Left = Left; }
			if (Height > 0) { frmX.Height = Height; }
			if (Width > 0) { frmX.Width = Width; }

			frmX.bSetSize = false;

			ClearAndSetCurrentForm(frmX);
			// Modeless but owned: the form is shown for the wrapped handle and the call returns
			// immediately.
			frmX.Show(new RoutinesWin32.WindowWrapper(owner));
		}
		/// <summary>
		/// Status-column dialog: it returns a table instead of a DialogResult.
		/// </summary>
		public static DataTable ShowSelectDialog(
			DataTable dtRecords,
			string sCaption,
			IntPtr owner,
			bool bUseStatusColumn)
		{
			// The fourth argument turns on the Status column, which SetupGrid adds to dtRecords
			// itself if it is missing.
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption, bUseStatusColumn);
			ClearAndSetCurrentForm(frmX);
			frmX.ShowDialog(new RoutinesWin32.WindowWrapper(owner));
			// dtReturn is only assigned in btnOK_Click, so any other way of closing returns null;
			// after OK it is the grid's DataSource, the table bound in SetupGrid.
			return frmX.dtReturn;
		}

		/// <summary>
		/// Combines the manual placement of the positioned overloads with the Status column and the
		/// table return value.
		/// </summary>
		public static DataTable ShowSelectDialog(
			DataTable dtRecords,
			int Top,
			int Left,
			int Height,
			int Width,
			string sCaption,
			IntPtr owner,
			bool bUseStatusColumn)
		{
			frmSelectResult frmX = new frmSelectResult(dtRecords, true, sCaption, bUseStatusColumn);
			frmX.StartPosition = FormStartPosition.Manual;
			if (Top > 0) { frmX.Top = Top; }
			if (Left > 0) { frmX.Left = Left; }
			if (Height > 0) { frmX.Height = Height; }
			if (Width > 0) { frmX.Width = Width; }

			frmX.bSetSize = false;

			ClearAndSetCurrentForm(frmX);
			frmX.ShowDialog(new RoutinesWin32.WindowWrapper(owner));
			// Same return rule as the shorter overload: null unless OK was pressed.
			return frmX.dtReturn;
		}


		/// <summary>
		/// Only the most recently shown form is tracked; each new form replaces the previous
		/// reference, so CloseCurrentForm cannot reach older instances.
		/// </summary>
		private static void ClearAndSetCurrentForm(frmSelectResult frmX)
		{
			frmCurrent = null;
			frmCurrent = frmX;
		}

		/// <summary>
		/// Closes the last form passed to ClearAndSetCurrentForm; the reference is not cleared
		/// here, so a second call reaches the same form object again.
		/// </summary>
		public static void CloseCurrentForm()
		{
			if (frmCurrent != null)
			{
				frmCurrent.Close();
			}
		}

		#endregion

		#region Hilfe
		/// <summary>
		/// Bereinigen aller verwendeten Ressourcen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which owns txtCaption because it was created with
			// components.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
		#region Deklarationen
		// Deklarationen
		private ExHandler mclsExHandler = new ExHandler();
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Stays Cancel unless btnOK_Click runs; the dialog overloads return it.
		/// </summary>
		public DialogResult result = DialogResult.Cancel;
		DevExpress.XtraGrid.GridControl gridRecords;
        private AdvBandedGridView gridView1;
		/// <summary>
		/// The caller's table, held unchanged until SetupGrid binds it and possibly adds the Status
		/// column.
		/// </summary>
		private System.Data.DataTable dtResult;
		private System.Windows.Forms.Panel pnlBottom;
		private DevExpress.XtraEditors.SimpleButton btnCancel;
		private DevExpress.XtraEditors.SimpleButton btnOK;

		private bool mbUseStatusColumn;
        private SDMultiLineTextBox txtCaption;
		private bool mbUsePanel;
		/// <summary>
		/// Shared by all instances and set only through ClearAndSetCurrentForm.
		/// </summary>
		private static frmSelectResult frmCurrent = null;
		/// <summary>
		/// True by default, so Load fits the width to the grid; the positioned overloads set it
		/// false before showing.
		/// </summary>
		public bool bSetSize = true;
		/// <summary>
		/// Filled only in btnOK_Click.
		/// </summary>
		public System.Data.DataTable dtReturn;
		private SDGridBand gridBand1;
		/// <summary>
		/// Starts empty, which hides the caption box unless a constructor supplies text.
		/// </summary>
		private string msCaption = "";
		#endregion
		#region Code
        /// <summary>
        /// Every constructor runs InitializeComponent first and only stores its arguments; the grid
        /// is bound later in the Load handler.
        /// </summary>
        public frmSelectResult(System.Data.DataTable dtRecords)
		{
			// Erforderlich für die Windows Form-Designerunterstützung.
			InitializeComponent();

			mbUsePanel = false;
			dtResult = dtRecords;
		}
		public frmSelectResult(System.Data.DataTable dtRecords, bool bUsePanel)
		{
			// Erforderlich für die Windows Form-Designerunterstützung.
			InitializeComponent();

			mbUsePanel = bUsePanel;
			dtResult = dtRecords;
		}
		public frmSelectResult(System.Data.DataTable dtRecords, bool bUsePanel, string sCaption)
		{
			// Erforderlich für die Windows Form-Designerunterstützung.
			InitializeComponent();

			mbUsePanel = bUsePanel;
			msCaption = sCaption;
			dtResult = dtRecords;
		}
		/// <summary>
		/// This is the only constructor that sets mbUseStatusColumn, so the status behaviour is off
		/// for every other overload.
		/// </summary>
		public frmSelectResult(System.Data.DataTable dtRecords, bool bUsePanel, string sCaption, bool bUseStatusColum)
		{
			// Erforderlich für die Windows Form-Designerunterstützung.
			InitializeComponent();

			mbUsePanel = bUsePanel;
			msCaption = sCaption;

			mbUseStatusColumn = bUseStatusColum;

			dtResult = dtRecords;
		}

		/// <summary>
		/// Order matters: SetupGrid must fill gridBand1 with columns before SetSize measures its
		/// width.
		/// </summary>
		private void frmSelectResult_Load(object sender, System.EventArgs e)
		{
			InitSkins();
			SetupGrid();

			InitPanel();

			SetSize();
		}
		/// <summary>
		/// Runs on every Load and registers the skin libraries and the ZenlaVikSkins assembly with
		/// the global skin manager.
		/// </summary>
		private void InitSkins()
		{
			DevExpress.Skins.SkinManager.EnableFormSkins();
			DevExpress.UserSkins.OfficeSkins.Register();
			DevExpress.UserSkins.BonusSkins.Register();
			DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(ZenlaVikSkins).Assembly);
		}
		private void InitPanel()
		{
			try
			{
				// Null and empty captions are treated alike: the read-only box is hidden.
				if (string.IsNullOrEmpty(msCaption))
				{
					txtCaption.Visible = false;
				}
				else
				{
					txtCaption.Text = msCaption;
				}
				// Without the panel there are no OK or Cancel buttons, so result stays Cancel and
				// dtReturn stays null for this form.
				if (!mbUsePanel)
				{
					// The panel is taken off the form, and the grid is set to fill the space it
					// used.
					this.Controls.Remove(pnlBottom);
					gridRecords.Dock = DockStyle.Fill;
				}
			}
			catch(Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
			}
		}

		private void SetSize()
		{
			try
			{
				// The whole adjustment is skipped for manually sized forms.
				if(bSetSize)
				{
					Screen s = Screen.FromControl(this);
					// Resizing is attempted only while the form is narrower than the working area
					// of its screen.
					if(s.WorkingArea.Width > Width)
					{
						// The extra 50 pixels leave room for the border and scrollbar. For
						// example, a band 900 wide on a 1920-wide screen makes the form 950 wide
						// and centers it.
						if (gridBand1.Width + 50 < s.WorkingArea.Width ) 
						{
							Width = gridBand1.Width + 50;
							CenterToScreen();
						}
						else
						{
							// When the band is too wide, only the single widest column is cut to
							// 200 and the check is repeated; if the band still does not fit, the
							// width stays unchanged.
							ShrinkMaxGridColumn(200);
							if (gridBand1.Width + 50 < s.WorkingArea.Width ) 
							{
								Width = gridBand1.Width + 50;
								CenterToScreen();
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
			}
		}

		/// <summary>
		/// Finds the band column whose VisibleWidth beats the running maximum, keeping that
		/// column's Width as the new maximum, and cuts it to iMaxSize. For example, widths 120, 450
		/// and 80 with iMaxSize 200 leave 120, 200 and 80.
		/// </summary>
		private void ShrinkMaxGridColumn(int iMaxSize)
		{
			int iMax = 0;
			BandedGridColumn colMax = null;
			for (int i = 0; i < gridBand1.Columns.Count; i++)
			{
				if (gridBand1.Columns[i].VisibleWidth > iMax)
				{
					iMax = gridBand1.Columns[i].Width;
					colMax = gridBand1.Columns[i];
				}
			}
			// With no columns, iMax stays 0 and colMax stays null, so nothing changes.
			if (iMax > iMaxSize)
			{
				colMax.Width = iMaxSize;
			}
		}


		/// <summary>
		/// Binds dtResult to the grid, creates the grid columns from it and configures them.
		/// BeginUpdate/EndUpdate bracket the changes so the grid redraws once.
		/// </summary>
		private void SetupGrid()
		{
			// GridView und sonstigen Optionen einstellen
			try
			{
				gridRecords.BeginUpdate();
				gridView1.BeginUpdate();

				// Status-Spalte gegebenenfalls ergänzen
				if (mbUseStatusColumn)
				{
					// The column is added only when it is missing, so a table that already has
					// Status keeps its values and position.
					if ( !dtResult.Columns.Contains("Status"))
					{
						dtResult.Columns.Add("Status", System.Type.GetType("System.String"));
						// Ordinal 0 makes Status the first table column, so PopulateColumns
						// creates it first.
						dtResult.Columns["Status"].SetOrdinal(0);
					}
				}
				// PopulateColumns must follow the DataSource assignment, because it builds the
				// grid columns from the bound table's schema.
				gridRecords.DataSource = dtResult;
				gridView1.PopulateColumns();
				
				// Daten holen
				gridRecords.RefreshDataSource();

				// Spaltenbreite anpassen, filter erlauben...
				foreach (BandedGridColumn col in gridView1.Columns)
				{
					// Every column starts read-only; the Status column is the only one made
					// editable again below.
					col.OptionsColumn.AllowEdit = false;

					// Filtern im Kontextmenu
					col.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;

					// Status-Spalte gegebenenfalls anzeigen
					if (mbUseStatusColumn)
					{
						if (col.FieldName == "Status")
						{
							// The check editor's two pictures are taken from the shared 16-pixel
							// image list by index.
							ImageList imageList = ImageLoader.GetImageList16;

							// Toggle-Switch erzeugen
							RepositoryItemCheckEdit chkToggle1 = new RepositoryItemCheckEdit();
							chkToggle1.Name = "rep_Status";
							gridRecords.RepositoryItems.Add(chkToggle1);
							chkToggle1.PictureChecked = ImageLoader.GetImageFromList(imageList, 40);
							chkToggle1.PictureUnchecked = ImageLoader.GetImageFromList(imageList, 15);
							chkToggle1.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.UserDefined;
							// The stored values are the strings "1" and "0", matching the string
							// type of the added column and the values ToggleStatus writes.
							chkToggle1.ValueChecked = "1";
							chkToggle1.ValueUnchecked = "0";

							// The editor's state change routes to ToggleStatus, the same routine a
							// double-click runs.
							col.Width = 30;
							col.OptionsColumn.AllowEdit = true;
							chkToggle1.CheckStateChanged += new System.EventHandler(checkEdit1_CheckedChanged);
							col.ColumnEdit = chkToggle1;
							// VisibleIndex 1 places the column second on screen, even though its
							// table ordinal is 0.
							col.VisibleIndex = 1;
            }
          }
        }

				// BestFitColumns runs after all columns are configured, so column widths follow
				// the loaded data before SetSize reads gridBand1.Width.
				gridView1.BestFitColumns();

				gridView1.EndUpdate();
				gridRecords.EndUpdate();
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
			}

		}

		/// <summary>
		/// Rewrites each group row's text as caption, value and child row count, for example "Typ:
		/// A (Anzahl = 3)". When the column has no caption, its ToString() result is used instead.
		/// </summary>
		private void bandedGridView1_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
		{
			GridView view = sender as GridView;

			// Own drawing code
			GridGroupRowInfo gInfo = e.Info as GridGroupRowInfo;

			string cv = gInfo.Column.Caption;
			if (string.IsNullOrEmpty(gInfo.Column.Caption))
			{
				cv = gInfo.Column.ToString();
			}
			gInfo.GroupText = cv + ": " + DataHandler.CString(gInfo.EditValue) +
				" (Anzahl = " + view.GetChildRowCount(e.RowHandle).ToString() + ")";
		}

		private void bandedGridView1_ShowGridMenu(object sender, GridMenuEventArgs e)
		{
			try
			{
				// The menu appears only for row and column right-clicks; other grid menu types
				// show nothing.
				if (e.MenuType == GridMenuType.Row || e.MenuType == GridMenuType.Column)
				{
					ContextMenue().Show(gridRecords, e.HitInfo.HitPoint);
				}
			}
			catch (Exception ex)
			{
				mclsExHandler.ShowException(ex);
			}
		}

		/// <summary>
		/// Builds a new menu on every call. All menu items share ToolStripMenuItem_Click, which
		/// dispatches on the item Name, so each Name here must match a case in
		/// HandleGridToolStripMenuItem_Click. Returns null if building fails.
		/// </summary>
		public ContextMenuStrip ContextMenue()
		{
			try
			{
				ContextMenuStrip cmX1 = new ContextMenuStrip();
				cmX1.Name = "GridStandard";
				cmX1.Font = GlobalSettings.WinFormsDefaultFont;
				ToolStripMenuItem tsi = new ToolStripMenuItem();

				tsi = new ToolStripMenuItem();
				tsi.Name = "BestSize";
				tsi.Text = "Beste Größe";
				tsi.Font = cmX1.Font;
				tsi.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
				cmX1.Items.Add(tsi);

				// Export
				tsi = new System.Windows.Forms.ToolStripMenuItem();
				tsi.Name = "Export";
				tsi.Text = "exportieren...";
				tsi.Font = cmX1.Font;
				tsi.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
				cmX1.Items.Add(tsi);

				// Druck
				tsi = new ToolStripMenuItem();
				tsi.Name = "Druck";
				tsi.Text = "Liste drucken...";
				tsi.Font = cmX1.Font;
				tsi.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
				cmX1.Items.Add(tsi);


				// Trenner
				System.Windows.Forms.ToolStripSeparator tss = new System.Windows.Forms.ToolStripSeparator();
				tss.Name = "Seperator1";
				cmX1.Items.Add(tss);

				tsi = new ToolStripMenuItem();
				tsi.Name = "FieldList";
				tsi.Text = "Spaltenauswahl";
				tsi.Font = cmX1.Font;
				tsi.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
				cmX1.Items.Add(tsi);

				tsi = new ToolStripMenuItem();
				tsi.Name = "FilterEditor";
				tsi.Text = "Filter bearbeiten";
				tsi.Font = cmX1.Font;
				tsi.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
				cmX1.Items.Add(tsi);

				tsi = new ToolStripMenuItem();
				tsi.Name = "FilterZeile";
				tsi.Text = "Filterzeile ";
				tsi.Font = cmX1.Font;
				tsi.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
				cmX1.Items.Add(tsi);

				SDToolStripTextBox tstX = new SDToolStripTextBox();
				tstX.Name = "FilterValue";
				tstX.Caption = "Suchbegriff:";
				tstX.SetFont(cmX1.Font);
				// The search box applies its text as a grid filter when Enter is pressed, rather
				// than through a click handler.
				tstX.TextField_EnterPressed += new System.EventHandler(tstX_TextField_EnterPressed);
				cmX1.Items.Add(tstX);

				tss = new System.Windows.Forms.ToolStripSeparator();
				tss.Name = "Seperator2";
				cmX1.Items.Add(tss);

				tsi = new ToolStripMenuItem();
				tsi.Name = "GroupPanel";
				tsi.Text = "Gruppierungsfeld anzeigen";
				tsi.Font = cmX1.Font;
				tsi.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
				cmX1.Items.Add(tsi);

				return cmX1;
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// Handler for the Status check editor's state change.
		/// </summary>
		private void checkEdit1_CheckedChanged(object sender, EventArgs e)
		{
			ToggleStatus();
		}

		/// <summary>
		/// Flips Status on the selected rows, using the first selected row to choose the new value.
		/// When the table has a PosType column, it may extend the change to the following rows in
		/// table order. Every exception is swallowed, including the one thrown when there is no
		/// Status column.
		/// </summary>
		private void ToggleStatus()
		{
			try
			{
				// An empty selection leaves every value unchanged.
				int[] selRows = gridView1.GetSelectedRows();
				// Wahlsatzauswahl
				if (selRows.Length > 0)
				{
					// The walk below starts at the index in dtResult.Rows of the row behind this
					// handle.
					int firstHandle = dtResult.Rows.IndexOf(gridView1.GetDataRow(selRows[0]));
					// The new value is the inverse of the first selected row's Status: a value
					// CBoolean reads as true becomes "0", anything else becomes "1".
					string newEntryValue = gridView1.GetRowCellValue(selRows[0], "Status").ToString();
					if (DataHandler.CBoolean(newEntryValue))
					{
						newEntryValue = "0";
					}
					else
					{
						newEntryValue = "1";
					}

					// With PosType present, only the first selected row is used as the anchor;
					// other selected rows are not touched in this branch.
					if ( dtResult.Columns.Contains("PosType"))
					{
            string focusPosType = gridView1.GetRowCellValue(selRows[0], "PosType").ToString();

            // Es können auch zusammengehörige Gruppen new/old Position enthalten ( bei M-Sätzen)
            if (focusPosType == "A" || focusPosType == "M" || focusPosType == "G" || focusPosType == "R" || focusPosType == "S" || focusPosType == "V" || focusPosType == "L" ) 
						{
							// Rows of these types change alone, without touching the rows that
							// follow them.
							gridView1.SetRowCellValue(selRows[0], "Status", newEntryValue);
						}
						else
						{
							// Other types (for example "H" or "T") act as group heads: the walk
							// continues over the rows that follow in dtResult, not in the grid's
							// sorted or filtered order.
							int iCount = dtResult.Rows.Count;
							for (int i = firstHandle; i < iCount; i++)
							{
								if (i == firstHandle)
								{
									// The anchor row is changed through the grid, while the rows
									// after it are written straight into the DataRow.
									gridView1.SetRowCellValue(selRows[0], "Status", newEntryValue);
								}
								else
								{
                  // The walk stops at the next "H" row, so an "H" anchor covers everything up to
                  // the next "H" or the end of the table.
                  string posType = DataHandler.CString(dtResult.Rows[i]["PosType"]);
                  if (posType == "H")
                  {
                    // Ende
                    break;
                  }
                  // A "T" anchor stops at the next "T"; other anchors pass over "T" rows and
                  // change them.
                  if (posType == "T" && focusPosType == "T")
                  {
                    break;
                  }
                  if (posType == "S")
                  {
                    // An "S" row with Indent 0 ends the walk unless the anchor is "H". For
                    // example, with a "T" anchor and rows T, P, S(Indent 1), S(Indent 0), the
                    // first three change and the walk stops at the fourth.
                    int iIndent = DataHandler.CInt(dtResult.Rows[i]["Indent"]);
                    if (iIndent == 0 && focusPosType != "H")
                    {
                      // Fremdposition
                      break;
                    }
                    // gleiche Position ändern ( alt/neu/alt)
                    dtResult.Rows[i]["Status"] = newEntryValue;
                  }
                  else
                  {
                    dtResult.Rows[i]["Status"] = newEntryValue;
                  }
                }
              }
            }
          }
          else
          {
            // Without PosType, every selected row gets the same new value taken from the first
            // one.
            for (int i = 0; i < selRows.Length; i++)
            {
              gridView1.SetRowCellValue(selRows[i], "Status", newEntryValue);
            }
          }
        }
      }
      catch 
			{
				// Hauptsache nicht den Fehler anzeigen, wenn kein Status vorhanden ist !!!
			}
		}


		private void tstX_TextField_EnterPressed(object sender, EventArgs e)
		{
			try
			{
				// The sender is the search box built in ContextMenue; ControlText holds the typed
				// term.
				SDToolStripTextBox sdX = sender as SDToolStripTextBox;
				string mskSuchbegriff = sdX.ControlText;
				// The filter is applied only when the main view is one of these grid view types;
				// the menu is hidden either way.
				if (gridRecords.MainView is AdvBandedGridView || gridRecords.MainView is BandedGridView || gridRecords.MainView is GridView)
				{
					GridViewFilterHelper filterHelper = new GridViewFilterHelper(gridRecords.MainView as GridView);
					filterHelper.ActiveFilter = mskSuchbegriff;
				}
				// Hides the context menu that contains the box once the filter is set.
				sdX.Owner.Hide();
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
		}


		/// <summary>
		/// Shared click handler for every menu item; it hands the item on with this form's grid.
		/// </summary>
		public void ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{

			try
			{
				string sSenderType = sender.GetType().Name;
				ToolStripMenuItem tsItem = sender as ToolStripMenuItem;

				HandleGridToolStripMenuItem_Click(gridRecords, tsItem);
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
		}

		/// <summary>
		/// Dispatches on the menu item Name. Except for printing, every action checks the view's
		/// type name, so it does nothing unless the view type is named AdvBandedGridView or
		/// SDAdvBandedGridView. Exceptions are ignored.
		/// </summary>
		private void HandleGridToolStripMenuItem_Click(DevExpress.XtraGrid.GridControl grd, ToolStripMenuItem tsItem)
		{
			try
			{
				// The type name is compared as a string, so a derived view type with any other
				// name skips the actions guarded by it.
				string gridType = grd.DefaultView.GetType().Name;
				switch (tsItem.Name)
				{
					case "BestSize":
						if (gridType == "AdvBandedGridView" || gridType == "SDAdvBandedGridView")
						{
							AdvBandedGridView bndView = grd.DefaultView as AdvBandedGridView;
							bndView.BestFitColumns();
						}
						break;

					case "OneRow":
						// Moves every column to row 0 of its band.
						if (gridType == "AdvBandedGridView" || gridType == "SDAdvBandedGridView")
						{
							AdvBandedGridView bndView2 = grd.DefaultView as AdvBandedGridView;
							for (int i = 0; i < bndView2.Columns.Count; i++)
							{
								bndView2.Columns[i].RowIndex = 0;
							}
						}
						break;

					case "Export":
						if (gridType == "AdvBandedGridView" || gridType == "SDAdvBandedGridView")
						{
							AdvBandedGridView bndView = grd.DefaultView as AdvBandedGridView;
							string Caption = "Grid exportieren... ";
							string fltr = "";
							string initFileName = "Grid";
							// The dialog's filter list is only a choice for the user. The format
							// is decided from the extension of the chosen file name, so an
							// extension outside the five handled leaves the dialog closed with no
							// file written.
							SaveFileDialog fc = new SaveFileDialog();
							try
							{
								fltr += "Textdatei (TXT)|*.txt";
								fltr += "|" + "PDF " + "|*.pdf";
								fltr += "|" + "Exceldatei (XLS)|*.xls";
								fltr += "|" + "Exceldatei (XLSX)|*.xlsx";
								fltr += "|" + "CSV Datei (CSV)|*.csv";
								fc.Title = Caption;
								fc.Filter = fltr;
								fc.AddExtension = true;
								fc.FileName = initFileName;
								if (fc.ShowDialog() == DialogResult.OK)
								{
									if (Routines.FileExtension(fc.FileName) == "txt")
									{
										TextExportOptions txtExOptions = new TextExportOptions();
										// Text export separates fields with semicolons and quotes
										// strings that contain one.
										txtExOptions.Separator = ";";
										txtExOptions.QuoteStringsWithSeparators = true;
										bndView.ExportToText(fc.FileName, txtExOptions);
									}
									if (Routines.FileExtension(fc.FileName) == "pdf")
									{
										bndView.ExportToPdf(fc.FileName);
									}
									if (Routines.FileExtension(fc.FileName) == "xls")
									{
										XlsExportOptions options = new XlsExportOptions();

										options.Suppress256ColumnsWarning = true;
										options.Suppress65536RowsWarning = true;
										options.TextExportMode = TextExportMode.Text;
										// The sheet is named after the first band's caption when
										// there is a band; otherwise the exporter's default name
										// is used.
										if (bndView.Bands.Count > 0)
										{
											options.SheetName = bndView.Bands[0].Caption;
										}
										bndView.ExportToXls(fc.FileName, options);
									}
									if (Routines.FileExtension(fc.FileName) == "xlsx")
									{
										XlsxExportOptions options = new XlsxExportOptions();
										options.TextExportMode = TextExportMode.Text;
										if (bndView.Bands.Count > 0)
										{
											options.SheetName = bndView.Bands[0].Caption;
										}
										bndView.ExportToXlsx(fc.FileName, options);
									}
									if (Routines.FileExtension(fc.FileName) == "csv")
									{
										// CSV export goes through Routines.ExportToCSV with a
										// table built from the view's data source, which is cast
										// to DataView.
										Routines.ExportToCSV(fc.FileName,((DataView)bndView.DataSource).ToTable());
									}
								}
							}
							finally
							{
								// The dialog is disposed even when an export throws.
								if (fc != null)
								{
									fc.Dispose();
								}
							}
						}
						break;

					// Printing runs for any view type, through the grid control's print preview.
					case "Druck":
						{
							// Liste drucken
							grd.ShowPrintPreview();
						}
						break;

					case "FilterEditor":
						if (gridType == "AdvBandedGridView" || gridType == "SDAdvBandedGridView")
						{
							AdvBandedGridView bndView = grd.DefaultView as AdvBandedGridView;
							// Opens the filter editor for the focused column, using the newer
							// custom filter dialog.
							bndView.OptionsFilter.UseNewCustomFilterDialog = true;
							bndView.ShowFilterEditor(bndView.FocusedColumn);
						}
						break;

					// Each click flips the auto-filter row between shown and hidden.
					case "FilterZeile":
						if (gridType == "AdvBandedGridView" || gridType == "SDAdvBandedGridView")
						{
							AdvBandedGridView bndView = grd.DefaultView as AdvBandedGridView;
							if (bndView.OptionsView.ShowAutoFilterRow)
							{
								bndView.OptionsView.ShowAutoFilterRow = false;
							}
							else
							{
								bndView.OptionsView.ShowAutoFilterRow = true;
							}
						}
						break;

					// Flips the group panel, which the designer hides at start.
					case "GroupPanel":
						if (gridType == "AdvBandedGridView" || gridType == "SDAdvBandedGridView")
						{
							AdvBandedGridView bndView = grd.DefaultView as AdvBandedGridView;
							if (bndView.OptionsView.ShowGroupPanel)
							{
								bndView.OptionsView.ShowGroupPanel = false;
							}
							else
							{
								bndView.OptionsView.ShowGroupPanel = true;
							}
						}
						break;

					// Opens the column chooser, where hidden columns can be restored.
					case "FieldList":
						if (gridType == "AdvBandedGridView" || gridType == "SDAdvBandedGridView")
						{
							AdvBandedGridView bndView = grd.DefaultView as AdvBandedGridView;
							bndView.ColumnsCustomization();
						}
						break;

					default:
						break;
				}
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
			}

		}
		#region FormDesignerGenerated
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager res = new System.ComponentModel.ComponentResourceManager(typeof(frmSelectResult));
            this.gridRecords = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new AdvBandedGridView();
			this.gridBand1 = new SDGridBand();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.txtCaption = new SDMultiLineTextBox(components);
            ((System.ComponentModel.ISupportInitialize)(this.gridRecords)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.pnlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCaption.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // gridRecords
            // 
            this.gridRecords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridRecords.Location = new System.Drawing.Point(0, 0);
            this.gridRecords.MainView = this.gridView1;
            this.gridRecords.Name = "gridRecords";
            this.gridRecords.Size = new System.Drawing.Size(284, 215);
            this.gridRecords.TabIndex = 0;
            this.gridRecords.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridRecords.DoubleClick += new System.EventHandler(this.gridRecords_DoubleClick);
            // 
            // gridView1
            // 
            this.gridView1.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
			this.gridBand1});
            this.gridView1.GridControl = this.gridRecords;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsFilter.UseNewCustomFilterDialog = true;
            this.gridView1.OptionsView.ShowBands = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler(this.bandedGridView1_CustomDrawGroupRow);
            this.gridView1.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.bandedGridView1_ShowGridMenu);
            // 
            // gridBand1
            // 
            this.gridBand1.Name = "gridBand1";
            this.gridBand1.OptionsBand.ShowCaption = false;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.txtCaption);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Controls.Add(this.btnOK);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 215);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(284, 46);
            this.pnlBottom.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Image = ((System.Drawing.Image)(res.GetObject("btnCancel.Image")));
            this.btnCancel.Location = new System.Drawing.Point(188, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(40, 40);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.Image = ((System.Drawing.Image)(res.GetObject("btnOK.Image")));
            this.btnOK.Location = new System.Drawing.Point(234, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(40, 40);
            this.btnOK.TabIndex = 0;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtCaption
            // 
			this.txtCaption.AutoScrollBar = true;
            this.txtCaption.DataField = "";
            this.txtCaption.Location = new System.Drawing.Point(7, 5);
            this.txtCaption.MaxLength = 0;
            this.txtCaption.Name = "txtCaption";
            this.txtCaption.Properties.ReadOnly = true;
            this.txtCaption.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtCaption.Size = new System.Drawing.Size(170, 36);
            this.txtCaption.TabIndex = 2;
            this.txtCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
            this.txtCaption.TypeCode = 0;
            // 
            // frmSelectResult
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.gridRecords);
            this.Controls.Add(this.pnlBottom);
            this.KeyPreview = true;
            this.Name = "frmSelectResult";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Daten";
            this.Load += new System.EventHandler(this.frmSelectResult_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmSelectResult_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.gridRecords)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtCaption.Properties)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region Buttons
		/// <summary>
		/// Sets result back to Cancel, which is also the value when the form is closed by Escape or
		/// the window button.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			result = DialogResult.Cancel;
			this.Close();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			result = DialogResult.OK;
			// Hands back the bound table itself, including any Status values the user changed.
			dtReturn = (DataTable)gridRecords.DataSource;
			this.Close();
		}
		#endregion

		#region Keyhandling
		private void gridRecords_DoubleClick(object sender, EventArgs e)
		{
			// Negative handles belong to group or special rows, and the group-row test excludes
			// grouped rows as well, so only data rows react.
			if (gridView1.FocusedRowHandle >= 0 && !gridView1.IsGroupRow(gridView1.FocusedRowHandle))
			{
				if(!mbUseStatusColumn)
				{
					// The static event is shared by every instance, so handlers attached once stay
					// attached for later forms; its empty default handler lets it be raised with
					// no subscribers.
					DataRow_DoubleClick(sender, new DataGridRowEventArgs(gridView1.GetDataRow(gridView1.FocusedRowHandle)));
				}
				else
				{
					// In status mode the double-click flips Status and raises no event.
					ToggleStatus();
				}
			}
		}

		/// <summary>
		/// KeyPreview is on, so these keys reach the form even while the grid has focus. Exceptions
		/// are swallowed.
		/// </summary>
		private void frmSelectResult_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Escape closes without touching result, which therefore keeps its current value,
				// Cancel unless OK was used.
				if (e.KeyCode == Keys.Escape)
				{
					e.Handled = true;
					this.Close();
				}
				// Ctrl+F opens the helper's search for this grid.
				if (e.Control && e.KeyCode == Keys.F)
				{
					SDGridHelper.FilterSearch(gridRecords);
					e.Handled = true;
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
		#endregion
	}
}
