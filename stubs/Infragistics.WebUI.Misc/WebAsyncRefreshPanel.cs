// Stand-in for Infragistics.WebUI.Misc.WebAsyncRefreshPanel: a container (the members TreeViewI.cs
// calls) that renders its child controls in a div; the client-side refresh settings are kept only.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Infragistics.WebUI.Misc
{
    public class RefreshPanelClientSideEvents
    {
        public string InitializePanel { get; set; }
    }

    public class WebAsyncRefreshPanel : WebControl
    {
        private readonly RefreshPanelClientSideEvents clientSideEvents = new RefreshPanelClientSideEvents();

        public RefreshPanelClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
        public string LinkedRefreshControlID { get; set; }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }
    }
}
