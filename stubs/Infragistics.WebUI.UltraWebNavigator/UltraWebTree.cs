// Stand-in for Infragistics.WebUI.UltraWebNavigator: the tree members TreeViewI.cs calls. The tree
// renders its nodes as nested lists, each node's Text as given (it holds the caller's HTML). A node
// marked LoadOnDemand that has no children gets an expand link that posts back with the node's
// path; the tree keeps its nodes (Text, Tag, ...) in control state (kept also where view state is
// off) and on that postback takes them back and raises DemandLoad for the node.
using System.Collections.Generic;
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

        internal void Render(HtmlTextWriter writer, UltraWebTree tree, string path)
        {
            writer.Write("<ul>");
            for (int i = 0; i < Count; i++)
            {
                Node node = this[i];
                string nodePath = path + i;
                writer.Write("<li class=\"" + HttpUtility.HtmlAttributeEncode(node.CssClass) + "\">");
                if (node.LoadOnDemand && node.Nodes.Count == 0)
                {
                    writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(tree.Page.ClientScript.GetPostBackClientHyperlink(tree, nodePath)) + "\" title=\"Expand\">+</a> ");
                }
                writer.Write(node.Text);
                if (node.Nodes.Count > 0)
                {
                    node.Nodes.Render(writer, tree, nodePath + "_");
                }
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }

        /// <summary>The nodes as control state: per node Text, Tag, CssClass, LoadOnDemand, ShowExpand, children.</summary>
        internal object[] Save()
        {
            List<object> state = new List<object>();
            foreach (Node node in this)
            {
                state.Add(new object[] { node.Text, node.Tag, node.CssClass, node.LoadOnDemand, node.ShowExpand, node.Nodes.Save() });
            }
            return state.ToArray();
        }

        internal void Load(object[] state)
        {
            Clear();
            foreach (object[] item in state)
            {
                Node node = new Node();
                node.Text = (string)item[0];
                node.Tag = item[1];
                node.CssClass = (string)item[2];
                node.LoadOnDemand = (bool)item[3];
                node.ShowExpand = (bool)item[4];
                Add(node);
                node.Nodes.Load((object[])item[5]);
            }
        }
    }

    public class UltraWebTree : WebControl, IPostBackEventHandler
    {
        private readonly Nodes nodes = new Nodes(null);
        private readonly Style selectedNodeStyle = new Style();
        private object[] postedNodes;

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
            nodes.Render(writer, this, "");
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            return new Pair(base.SaveControlState(), nodes.Save());
        }

        protected override void LoadControlState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadControlState(state.First);
            postedNodes = (object[])state.Second;
        }

        /// <summary>An expand link was clicked (argument: the node's path of indexes joined by '_'): the
        /// nodes as last rendered replace those built for this request and DemandLoad gets the node.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (postedNodes == null)
            {
                return;
            }
            nodes.Load(postedNodes);
            Nodes level = nodes;
            Node node = null;
            foreach (string part in (eventArgument ?? "").Split('_'))
            {
                int index;
                if (!int.TryParse(part, out index) || index < 0 || index >= level.Count)
                {
                    return;
                }
                node = level[index];
                level = node.Nodes;
            }
            if (node.LoadOnDemand && DemandLoad != null)
            {
                DemandLoad(this, new WebTreeNodeEventArgs(node));
            }
        }
    }
}
