// Stand-in for Infragistics.WebUI.Shared.Style: the WebControls style with the extra settings
// (alignment, custom CSS rules, padding, per-side borders) that Dashboards.cs sets on the grid.
using System.Drawing;
using System.Web.UI.WebControls;

namespace Infragistics.WebUI.Shared
{
    public class Style : System.Web.UI.WebControls.Style
    {
        private readonly PaddingInfo padding = new PaddingInfo();
        private readonly BorderDetails borderDetails = new BorderDetails();

        public HorizontalAlign HorizontalAlign { get; set; }
        public string CustomRules { get; set; }
        public PaddingInfo Padding { get { return padding; } }
        public BorderDetails BorderDetails { get { return borderDetails; } }
    }

    public class PaddingInfo
    {
        public Unit Left { get; set; }
    }

    public class BorderDetails
    {
        public Color ColorLeft { get; set; }
        public Color ColorTop { get; set; }
        public Unit WidthLeft { get; set; }
        public Unit WidthTop { get; set; }
    }
}
