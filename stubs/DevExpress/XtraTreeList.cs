// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraTreeList,
// .XtraTreeList.Nodes and .XtraTreeList.Columns: a tree of nodes with column values, shown in a
// TreeView by the first column; filter conditions hide the nodes they exclude.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public TreeListColumn(string fieldName)
        {
            FieldName = fieldName;
            Caption = fieldName;
            Visible = true;
        }

        public string FieldName { get; private set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
    }

    public class TreeListColumnCollection : IEnumerable
    {
        private readonly List<TreeListColumn> mColumns = new List<TreeListColumn>();

        public int Count { get { return mColumns.Count; } }
        public TreeListColumn this[int index] { get { return mColumns[index]; } }

        /// <summary>The column of that field, or null.</summary>
        public TreeListColumn this[string fieldName] { get { return mColumns.Find(c => c.FieldName == fieldName); } }

        public TreeListColumn Add(string fieldName)
        {
            TreeListColumn column = new TreeListColumn(fieldName);
            mColumns.Add(column);
            return column;
        }

        public IEnumerator GetEnumerator()
        {
            return mColumns.GetEnumerator();
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node: one value per column of its tree, and child nodes.</summary>
    public class TreeListNode
    {
        private readonly TreeList mTreeList;
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        private readonly TreeListNodes mNodes = new TreeListNodes();

        internal TreeListNode(TreeList treeList, TreeListNode parent)
        {
            mTreeList = treeList;
            ParentNode = parent;
        }

        public TreeList TreeList { get { return mTreeList; } }
        public TreeListNode ParentNode { get; private set; }
        public TreeListNodes Nodes { get { return mNodes; } }

        /// <summary>The value in a column, by field name (null where unset).</summary>
        public object this[string fieldName]
        {
            get
            {
                object value;
                return fieldName != null && mValues.TryGetValue(fieldName, out value) ? value : null;
            }
            set { mValues[fieldName] = value; }
        }

        public object this[TreeListColumn column]
        {
            get { return this[column.FieldName]; }
            set { this[column.FieldName] = value; }
        }

    }

    public class TreeListNodes : IEnumerable
    {
        private readonly List<TreeListNode> mNodes = new List<TreeListNode>();

        public int Count { get { return mNodes.Count; } }
        public TreeListNode this[int index] { get { return mNodes[index]; } }

        /// <summary>
        /// This is internal here, so outside code cannot append nodes, unlike DevExpress, whose
        /// TreeList offers AppendNode.
        /// </summary>
        internal void Add(TreeListNode node)
        {
            mNodes.Add(node);
        }

        public IEnumerator GetEnumerator()
        {
            return mNodes.GetEnumerator();
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum FilterConditionEnum { NotContains }

    /// <summary>A test on one column; a node that fails a condition is hidden.</summary>
    public class FilterCondition
    {
        public FilterCondition(FilterConditionEnum condition)
        {
            Condition = condition;
        }

        public FilterConditionEnum Condition { get; set; }
        public TreeListColumn Column { get; set; }
        public object Value1 { get; set; }

        internal bool Accepts(TreeListNode node)
        {
            if (Column == null) return true;
            string value = Convert.ToString(node[Column]);
            string test = Convert.ToString(Value1);
            switch (Condition)
            {
                case FilterConditionEnum.NotContains: return !value.Contains(test);
                default: return true;
            }
        }
    }

    public class FilterConditionCollection : IEnumerable
    {
        private readonly List<FilterCondition> mConditions = new List<FilterCondition>();

        internal event EventHandler Changed;

        public int Count { get { return mConditions.Count; } }
        public FilterCondition this[int index] { get { return mConditions[index]; } }

        public void Add(FilterCondition condition)
        {
            mConditions.Add(condition);
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        public void Clear()
        {
            mConditions.Clear();
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        internal bool Accepts(TreeListNode node)
        {
            return mConditions.TrueForAll(c => c.Accepts(node));
        }

        public IEnumerator GetEnumerator()
        {
            return mConditions.GetEnumerator();
        }
    }

    public class TreeListAppearanceCollection
    {
        private readonly AppearanceObject mRow = new AppearanceObject();
        private readonly AppearanceObject mHeaderPanel = new AppearanceObject();
        private readonly AppearanceObject mGroupFooter = new AppearanceObject();

        public AppearanceObject Row { get { return mRow; } }
        public AppearanceObject HeaderPanel { get { return mHeaderPanel; } }
        public AppearanceObject GroupFooter { get { return mGroupFooter; } }
    }

    /// <summary>A tree of nodes with column values; the first column's value is the text shown.</summary>
    public class TreeList : UserControl
    {
        private readonly TreeView mView = new TreeView();
        private readonly TreeListColumnCollection mColumns = new TreeListColumnCollection();
        private readonly TreeListNodes mNodes = new TreeListNodes();
        private readonly FilterConditionCollection mFilterConditions = new FilterConditionCollection();
        private readonly TreeListAppearanceCollection mAppearance = new TreeListAppearanceCollection();
        private TreeListNode mFocusedNode;

        public TreeList()
        {
            mView.Dock = DockStyle.Fill;
            mView.HideSelection = false;
            mView.AfterSelect += (s, e) => mFocusedNode = e.Node == null ? null : (TreeListNode)e.Node.Tag;
            Controls.Add(mView);
            mFilterConditions.Changed += (s, e) => RefreshView();
        }

        public TreeListColumnCollection Columns { get { return mColumns; } }
        public TreeListNodes Nodes { get { return mNodes; } }
        public FilterConditionCollection FilterConditions { get { return mFilterConditions; } }
        public TreeListAppearanceCollection Appearance { get { return mAppearance; } }

        public TreeListNode FocusedNode
        {
            get { return mFocusedNode; }
            set { SetFocusedNode(value); }
        }

        /// <summary>The first node, depth first, that the test accepts; null if none.</summary>
        public TreeListNode FindNode(Predicate<TreeListNode> match)
        {
            return Find(mNodes, match);
        }

        public void SetFocusedNode(TreeListNode node)
        {
            mFocusedNode = node;
            mView.SelectedNode = FindView(mView.Nodes, node);
        }

        private static TreeListNode Find(TreeListNodes nodes, Predicate<TreeListNode> match)
        {
            foreach (TreeListNode node in nodes)
            {
                if (match(node)) return node;
                TreeListNode found = Find(node.Nodes, match);
                if (found != null) return found;
            }
            return null;
        }

        private static TreeNode FindView(TreeNodeCollection nodes, TreeListNode node)
        {
            foreach (TreeNode viewNode in nodes)
            {
                if (viewNode.Tag == node) return viewNode;
                TreeNode found = FindView(viewNode.Nodes, node);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// This runs only on a filter change, so nodes or values added later stay undrawn until the
        /// next change. The selection is restored only if the focused node is still shown.
        /// </summary>
        private void RefreshView()
        {
            mView.BeginUpdate();
            mView.Nodes.Clear();
            AddView(mView.Nodes, mNodes);
            mView.EndUpdate();
            if (mFocusedNode != null) mView.SelectedNode = FindView(mView.Nodes, mFocusedNode);
        }

        private void AddView(TreeNodeCollection target, TreeListNodes nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                if (!mFilterConditions.Accepts(node)) continue;
                TreeNode viewNode = new TreeNode(mColumns.Count == 0 ? "" : Convert.ToString(node[mColumns[0]]));
                viewNode.Tag = node;
                target.Add(viewNode);
                AddView(viewNode.Nodes, node.Nodes);
            }
        }
    }
}
