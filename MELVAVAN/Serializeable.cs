/*
 * Snapshots a WinForms TreeView into plain arrays and rebuilds it from them. TreeViewData holds
 * one TreeNodeData per root node. Each TreeNodeData copies a node's text and tag and recurses into
 * its children. ToTreeNode and PopulateTree walk the same structure back into fresh TreeNode
 * objects.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace MELVAVAN
{
    //-----------------------------------------------------------------------
	#region Treeview serialization (REQUIRED for drag-drop of nodes)
    // after drag-drop, tree has to be serialized, since with deep copies neither drag/drop operation
	//nor subsequent adjustments to the copy would show up properly
	public class TreeNodeData
	{
		public string text;
		public object tag;
		public TreeNodeData[] nodes;

		public TreeNodeData() { }
		public TreeNodeData( TreeNode node )
		{
			this.text = node.Text;
			// The tag object itself is shared, not duplicated, so the rebuilt node refers to the
			// same object.
			this.tag = node.Tag;

			// Leaves keep nodes null; ToTreeNode treats null and empty alike.
			if( node.Nodes.Count == 0 )
				return;

			this.nodes = new TreeNodeData[node.Nodes.Count];
			for( int i = 0 ; i < node.Nodes.Count ; i++ )
				this.nodes[i] = new TreeNodeData(node.Nodes[i]);
		}

		public TreeNode ToTreeNode()
		{
			TreeNode node = new TreeNode( text );
			node.Tag = tag;

			if( (nodes == null) || (nodes.Length == 0) )
				return node;

			for( int i = 0 ; i < nodes.Length ; i++ )
				node.Nodes.Add( nodes[i].ToTreeNode() );

			return node;
		}
	}

	public class TreeViewData
	{
		public TreeNodeData[] nodes;

		public TreeViewData() { }
		public TreeViewData( TreeView treeview )
		{
			if( treeview.Nodes.Count == 0 )
				return;

			this.nodes = new TreeNodeData[treeview.Nodes.Count];
			for( int i = 0 ; i < treeview.Nodes.Count ; i++ )
				this.nodes[i] = new TreeNodeData(treeview.Nodes[i]);
		}

		public void PopulateTree( TreeView treeview )
		{
			// An empty snapshot returns before Clear, so the tree keeps whatever nodes it already
			// had.
			if( (nodes == null) || (nodes.Length == 0) )
				return;

			treeview.Nodes.Clear();
			for( int i = 0 ; i < nodes.Length ; i++ )
				treeview.Nodes.Add( nodes[i].ToTreeNode() );
		}
	}
	#endregion
    //-----------------------------------------------------------------------
}
