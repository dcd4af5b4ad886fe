using System.ComponentModel;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// A tree whose nodes are searched and filtered by one column, DisplayColumnFieldName
    /// (ScreenHandler.SearchList, FilterList).
    /// </summary>
    public class SDTreeList : TreeList
    {
        private string msDisplayColumnFieldName = "";

        public SDTreeList()
        {
        }

        [Description("get/set Feld der angezeigten Spalte")]
        public string DisplayColumnFieldName
        {
            get { return msDisplayColumnFieldName; }
            set { msDisplayColumnFieldName = value; }
        }

        /// <summary>The node selected in the tree.</summary>
        [Browsable(false)]
        public TreeListNode SelectedNode
        {
            get { return FocusedNode; }
            set { FocusedNode = value; }
        }
    }
}
