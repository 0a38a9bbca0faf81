// Stand-in for Infragistics.WebUI.UltraWebNavigator: the tree members TreeViewI.cs calls. The tree
// renders its nodes as nested lists, each node's Text as given (it holds the caller's HTML).
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Infragistics.WebUI.UltraWebNavigator
{
    public enum WebTreeTarget { ClassicTree, HierarchicalTree }
    public enum LoadOnDemand { NotSet, Manual, Automatic, ManualSmartCallbacks, AutomaticSmartCallbacks }

    public delegate void DemandLoadEventHandler(object sender, WebTreeNodeEventArgs e);

    public class WebTreeNodeEventArgs : System.EventArgs
    {
        public WebTreeNodeEventArgs(Node node)
        {
            Node = node;
        }

        public Node Node { get; private set; }
    }

    public class Leaf
    {
        public string Text { get; set; }
    }

    public class Node : Leaf
    {
        private readonly Nodes nodes;

        public Node()
        {
            nodes = new Nodes(this);
        }

        public string CssClass { get; set; }
        public bool LoadOnDemand { get; set; }
        public object Tag { get; set; }
        public bool ShowExpand { get; set; }
        public Node Parent { get; internal set; }
        public Nodes Nodes { get { return nodes; } }
    }

    /// <summary>Child nodes of a node (or of the tree, owner null); adding sets the node's Parent, removing leaves it.</summary>
    public class Nodes : Collection<Node>
    {
        private readonly Node owner;

        internal Nodes(Node owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Node item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        internal void Render(HtmlTextWriter writer)
        {
            writer.Write("<ul>");
            foreach (Node node in this)
            {
                writer.Write("<li class=\"" + HttpUtility.HtmlAttributeEncode(node.CssClass) + "\">" + node.Text);
                if (node.Nodes.Count > 0)
                {
                    node.Nodes.Render(writer);
                }
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }
    }

    public class UltraWebTree : WebControl
    {
        private readonly Nodes nodes = new Nodes(null);
        private readonly Style selectedNodeStyle = new Style();

        public event DemandLoadEventHandler DemandLoad;

        public Nodes Nodes { get { return nodes; } }
        public Style SelectedNodeStyle { get { return selectedNodeStyle; } }
        public WebTreeTarget WebTreeTarget { get; set; }
        public LoadOnDemand LoadOnDemand { get; set; }

        /// <summary>Every node is rendered expanded.</summary>
        public void ExpandAll()
        {
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            nodes.Render(writer);
        }
    }
}
