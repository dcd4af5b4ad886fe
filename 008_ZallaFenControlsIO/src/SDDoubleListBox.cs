/*
 * Lets the user build a chosen subset of rows from a source DataTable. The left list is bound to
 * the source table and the right list to a second table that has the same column names and types.
 * The add buttons copy selected or all source rows into the second table, skipping rows whose
 * first two column values are already present. The remove buttons delete rows from it. The
 * dataTable setter must run before any add, because adding reads both tables. The splitter and
 * resize handlers re-lay out the button column and both lists.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace ZallaFen.Controls.IO
{
	public class SDDoubleListBox : System.Windows.Forms.UserControl
	{
        public SDDoubleListBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
         
        }

         /// <summary>
         /// Clean up any resources being used.
         /// </summary>
         protected override void Dispose( bool disposing )
         {
             if( disposing && (components != null) )
             {
                 components.Dispose();
             }
             base.Dispose( disposing );
        }


        public DevExpress.XtraEditors.ListBoxControl ListBox1
        {
            get
            {
                return listBox1;
            }
        }

        public DevExpress.XtraEditors.ListBoxControl ListBox2
        {
            get
            {
                return listBox2;
            }
        }

        public bool ListBox1Focused
        {
            get
            {
                return listBox1.Focused;
            }
        }

        public bool ListBox2Focused
        {
            get
            {
                return listBox2.Focused;
            }
        }


        /// <summary>
        /// True when any of the six interactive child controls (both lists and the four buttons)
        /// holds focus, so a host can treat the whole control as one focus target.
        /// </summary>
        public bool ControlFocused
        {
            get
            {
                if (listBox1.Focused || ListBox2.Focused || btnAddAll.Focused || btnAddItem.Focused ||
                    btnRemoveAll.Focused || btnRemoveItem.Focused)
                {
                    return true;
                }

                return false;
            }
        }


        public DataTable dataTable
        {
            set
            {
                // A null assignment is ignored, leaving the previous source and bindings in place.
                if (value != null)
                {
                    mtblItems = value;
                    listBox1.DataSource = mtblItems;

                    // The selected-items table is built only on the first assignment, so a later
                    // source table with different columns keeps the first schema.
                    if (mtblSelectedItems == null)
                    {
                        mtblSelectedItems = new DataTable("SelectedItems");

                        // Each copied column keeps only the source column's name and data type,
                        // which lets AddItems assign values by column name.
                        foreach (DataColumn dataColumn in mtblItems.Columns)
                        {
                            DataColumn dataColumnSelText = new DataColumn();
                            dataColumnSelText.DataType = dataColumn.DataType;
                            dataColumnSelText.ColumnName = dataColumn.ColumnName;
                            mtblSelectedItems.Columns.Add(dataColumnSelText);
                        }

                        listBox2.DataSource = mtblSelectedItems;
                    }
                }
            }
        }


        public DataTable dataTableSelectedItems
        {
            get
            {
                return mtblSelectedItems;
            }
            set
            {
                // Null is ignored; a non-null table replaces the current selection wholesale, and
                // clearing SelectedItem leaves no row highlighted after rebinding.
                if (value != null)
                {
                    mtblSelectedItems = value;
                    listBox2.DataSource = mtblSelectedItems;
                    listBox2.SelectedItem = null;
                }
            }
        }


        public string displayMember
        {
            set
            {
                // Both lists show the same column, so a row looks identical on either side.
                listBox1.DisplayMember = value;
                listBox2.DisplayMember = value;
            }
        }


        public string valueMember
        {
            set
            {
                listBox1.ValueMember = value;
                listBox2.ValueMember = value;
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new SDListBox();
            this.listBox2 = new SDListBox();
            this.btnAddItem = new DevExpress.XtraEditors.SimpleButton();
            this.btnAddAll = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemoveItem = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemoveAll = new DevExpress.XtraEditors.SimpleButton();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.splitter1 = new DevExpress.XtraEditors.SplitterControl();
            ((System.ComponentModel.ISupportInitialize)(this.listBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.AutoItemSize = false;
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.listBox1.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Skinned;
            this.listBox1.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnClick;
            this.listBox1.IncrementalSearch = true;
            this.listBox1.Location = new System.Drawing.Point(2, 2);
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBox1.Size = new System.Drawing.Size(80, 251);
            this.listBox1.TabIndex = 0;
            // 
            // listBox2
            // 
            this.listBox2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.listBox2.AutoItemSize = false;
            this.listBox2.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Skinned;
            this.listBox2.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnClick;
            this.listBox2.IncrementalSearch = true;
            this.listBox2.Location = new System.Drawing.Point(151, 2);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(101, 251);
            this.listBox2.TabIndex = 1;
            // 
            // btnAddItem
            // 
            this.btnAddItem.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnAddItem.Location = new System.Drawing.Point(104, 40);
            this.btnAddItem.Name = "btnAddItem";
            this.btnAddItem.Size = new System.Drawing.Size(32, 24);
            this.btnAddItem.TabIndex = 2;
            this.btnAddItem.Text = ">";
            this.btnAddItem.Click += new System.EventHandler(this.btnAddItem_Click);
            // 
            // btnAddAll
            // 
            this.btnAddAll.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnAddAll.Location = new System.Drawing.Point(104, 72);
            this.btnAddAll.Name = "btnAddAll";
            this.btnAddAll.Size = new System.Drawing.Size(32, 24);
            this.btnAddAll.TabIndex = 4;
            this.btnAddAll.Text = ">>";
            this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
            // 
            // btnRemoveItem
            // 
            this.btnRemoveItem.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnRemoveItem.Location = new System.Drawing.Point(104, 112);
            this.btnRemoveItem.Name = "btnRemoveItem";
            this.btnRemoveItem.Size = new System.Drawing.Size(32, 24);
            this.btnRemoveItem.TabIndex = 5;
            this.btnRemoveItem.Text = "<";
            this.btnRemoveItem.Click += new System.EventHandler(this.btnRemoveItem_Click);
            // 
            // btnRemoveAll
            // 
            this.btnRemoveAll.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnRemoveAll.Location = new System.Drawing.Point(104, 144);
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.Size = new System.Drawing.Size(32, 24);
            this.btnRemoveAll.TabIndex = 6;
            this.btnRemoveAll.Text = "<<";
            this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.splitter1);
            this.panelControl1.Controls.Add(this.listBox1);
            this.panelControl1.Controls.Add(this.btnAddItem);
            this.panelControl1.Controls.Add(this.listBox2);
            this.panelControl1.Controls.Add(this.btnRemoveAll);
            this.panelControl1.Controls.Add(this.btnAddAll);
            this.panelControl1.Controls.Add(this.btnRemoveItem);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(255, 255);
            this.panelControl1.TabIndex = 8;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(82, 2);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(6, 251);
            this.splitter1.TabIndex = 7;
            this.splitter1.TabStop = false;
            this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);
            // 
            // SDDoubleListBox
            // 
            this.Controls.Add(this.panelControl1);
            this.Name = "SDDoubleListBox";
            this.Size = new System.Drawing.Size(255, 255);
            this.Resize += new System.EventHandler(this.SDDoubleListBox_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.listBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public void SetFont(Font font)
        {
            listBox1.Font = font;
            // The font is set on both the control and its Appearance for each DevExpress list box.
            listBox1.Appearance.Font = font;

            listBox2.Font = font;
            listBox2.Appearance.Font = font;

            btnAddAll.Font = font;
            btnAddItem.Font = font;
            btnRemoveAll.Font = font;
            btnRemoveItem.Font = font;
        }



        /// <summary>
        /// Walks the left list by index and uses that index as the row index into mtblItems, so
        /// list order must match table row order. Any exception, such as a table with fewer than
        /// two columns, stops the loop silently and keeps the rows added so far.
        /// </summary>
        private void AddItems(bool bAll)
        {
            try
            {
                for(int i=0; i<listBox1.ItemCount; i++)
                {
                    if(bAll == true || GetSelected(i, true))
                    {
                        bool bFound = false;

                        // Duplicates are judged only on the string values of the first two
                        // columns. For example, a source row ("A","1") is skipped if a selected
                        // row already holds "A" and "1", even if later columns differ.
                        string col1 = mtblItems.Columns[0].ColumnName;
                        string val1 = mtblItems.Rows[i][col1].ToString();

                        string col2 = mtblItems.Columns[1].ColumnName;
                        string val2 = mtblItems.Rows[i][col2].ToString();

                        // Eliminate duplicates
                        foreach(DataRow row in mtblSelectedItems.Rows)
                        {
                            if(row[col1].ToString() == val1 && row[col2].ToString() == val2)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if(!bFound)
                        {
                            DataRow newRow = mtblSelectedItems.NewRow();

                            foreach(DataColumn dataColumn in mtblItems.Columns)
                            {
                                // These two columns are not copied, so in the new row they keep
                                // the column default.
                                if(dataColumn.ColumnName != "ColumnType" && dataColumn.ColumnName != "IsPrimaryKey")
                                {
                                    newRow[dataColumn.ColumnName] = mtblItems.Rows[i][dataColumn.ColumnName];
                                }
                            }
                            mtblSelectedItems.Rows.Add(newRow);
                        }
                    }
                }
                // Clears any selection in the right list after adding.
                for(int i=0; i<listBox2.Items.Count; i++)
                {
                    listBox2.SetSelected(i, false);
                }
            }
            catch{}
        }



        private void RemoveItems(bool bAll)
        {
            try
            {
                listBox2.BeginUpdate();
                // The list index doubles as the row index into mtblSelectedItems.
                for(int i=0; i<listBox2.ItemCount; i++)
                {
                    if(bAll == true || GetSelected(i, false))
                    {
                        // In single mode only the first selected row found is removed, then the
                        // loop stops.
                        mtblSelectedItems.Rows.RemoveAt(i);
                        if(!bAll)
                            break;
                        // After RemoveAt the following rows shift down by one, so stepping back
                        // re-examines the same position. For example, with three rows, each pass
                        // removes index 0.
                        i--;
                    }
                }
                listBox2.EndUpdate();
            }
            catch{}
        }

        private void AdjustListBoxes()
        {
            try
            {
                // Derives the list widths from the button column. With the button at Left 104 and
                // Width 32 in a 255-wide control, listBox1 gets width 89, and listBox2 starts at
                // 146 with width 109.
                listBox1.Width = btnAddItem.Left - 15;
                listBox2.Top = listBox1.Top;
                listBox2.Left = btnAddItem.Left + btnAddItem.Width + 10;
                listBox2.Width = Width - listBox2.Left;
                listBox2.Height = listBox1.Height;
            }
            catch{}
        }

        /// <summary>
        /// Reports whether an index is selected in the chosen list by copying SelectedIndices to an
        /// array and scanning it. This costs one scan per call, and false is returned if reading
        /// the selection throws.
        /// </summary>
        private bool GetSelected(int iSelectedIndex, bool boListBox1)
        {
            bool boSelected = false;

            try
            {
                if(boListBox1)
                {
                    int[] Index = new int[listBox1.SelectedIndices.Count];
                    listBox1.SelectedIndices.CopyTo(Index, 0);

                    for(int i=0; i<Index.Length; i++)
                    {
                        if(iSelectedIndex == Index[i])
                            boSelected = true;
                    }
                }
                else
                {
                    int[] Index = new int[listBox2.SelectedIndices.Count];
                    listBox2.SelectedIndices.CopyTo(Index, 0);

                    for(int i=0; i<Index.Length; i++)
                    {
                        if(iSelectedIndex == Index[i])
                            boSelected = true;
                    }
                }
                return boSelected;
            }
            catch
            {
                return boSelected;
            }

        }

        private void btnAddItem_Click(object sender, System.EventArgs e)
        {
            AddItems(false);
        }

        private void btnAddAll_Click(object sender, System.EventArgs e)
        {
            AddItems(true);
        }

        private void btnRemoveItem_Click(object sender, System.EventArgs e)
        {
            RemoveItems(false);
        }

        private void btnRemoveAll_Click(object sender, System.EventArgs e)
        {
            RemoveItems(true);
        }

        private void SDDoubleListBox_Resize(object sender, System.EventArgs e)
        {
            try
            {
                AdjustListBoxes();
            }
            catch{}
        }

        private void splitter1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {
            try
            {
                // Moves the whole button column to the splitter's right edge. For example, a
                // splitter at Left 82 with Width 6 puts the buttons at 88 before the lists are
                // refitted around them.
                btnAddItem.Left = splitter1.Left + splitter1.Width;
                btnAddAll.Left = btnAddItem.Left;
                btnRemoveItem.Left = btnAddItem.Left;
                btnRemoveAll.Left = btnAddItem.Left;
                AdjustListBoxes();
            }
            catch{}
        }

        #region Private Environment Variables
        /// <summary>
        /// The source table bound to listBox1. It is null until the dataTable setter runs.
        /// </summary>
        private DataTable mtblItems = null;
        /// <summary>
        /// The selected rows bound to listBox2. It is either created from the source schema or
        /// supplied through dataTableSelectedItems.
        /// </summary>
        private DataTable mtblSelectedItems = null;

        private SDListBox listBox1;
        private SDListBox listBox2;
        private DevExpress.XtraEditors.SimpleButton btnAddItem;
        private DevExpress.XtraEditors.SimpleButton btnAddAll;
        private DevExpress.XtraEditors.SimpleButton btnRemoveItem;
        private DevExpress.XtraEditors.SimpleButton btnRemoveAll;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.SplitterControl splitter1;
        private System.ComponentModel.Container components = null;
        #endregion

    }

}
