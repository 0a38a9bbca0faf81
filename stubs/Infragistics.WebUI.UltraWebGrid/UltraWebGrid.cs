// Stand-in for Infragistics.WebUI.UltraWebGrid: the grid members Dashboards.cs calls. The grid
// renders the rows of its DataSource as an HTML table (cells as given: the caller encodes them),
// or the layout's NoDataMessage when there are none. The layout settings are kept, not applied.
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Style = Infragistics.WebUI.Shared.Style;

namespace Infragistics.WebUI.UltraWebGrid
{
    public enum UltraGridLines { None, Horizontal, Vertical, Both }
    public enum ScrollBarView { None, Horizontal, Vertical, Both }
    public enum RowSelectors { NotSet, No, Yes }
    public enum AllowSizing { NotSet, Fixed, Free }
    public enum AllowDelete { NotSet, No, Yes }
    public enum ViewType { Flat, Hierarchical, OutlookGroupBy }
    public enum TableLayout { Auto, Fixed }
    public enum AllowSorting { NotSet, No, Yes, OnClient }
    public enum BrowserLevel { Auto, UpLevel, DownLevel, Xml }
    public enum BorderCollapse { NotSet, Collapse, Separate }
    public enum SelectType { NotSet, None, Single, Extended }

    public class GridBox
    {
        private readonly Style boxStyle = new Style();

        public Style BoxStyle { get { return boxStyle; } }
    }

    public class GridPager
    {
        private readonly Style pagerStyle = new Style();

        public int MinimumPagesForDisplay { get; set; }
        public Style PagerStyle { get { return pagerStyle; } }
    }

    public class GridFilterOptions
    {
        private readonly Style filterOperandDropDownStyle = new Style();
        private readonly Style filterHighlightRowStyle = new Style();
        private readonly Style filterDropDownStyle = new Style();

        public Style FilterOperandDropDownStyle { get { return filterOperandDropDownStyle; } }
        public Style FilterHighlightRowStyle { get { return filterHighlightRowStyle; } }
        public Style FilterDropDownStyle { get { return filterDropDownStyle; } }
    }

    public class GridBand
    {
        private readonly Style rowStyle = new Style();

        public Style RowStyle { get { return rowStyle; } }
    }

    public class GridRows
    {
        private readonly GridBand band = new GridBand();

        public GridBand Band { get { return band; } }
    }

    public class UltraGridLayout
    {
        private readonly UltraWebGrid grid;
        private readonly GridRows rows = new GridRows();
        private readonly GridBox groupByBox = new GridBox();
        private readonly GridBox addNewBox = new GridBox();
        private readonly GridPager pager = new GridPager();
        private readonly GridFilterOptions filterOptionsDefault = new GridFilterOptions();
        private readonly Style frameStyle = new Style();
        private readonly Style rowStyleDefault = new Style();
        private readonly Style rowAlternateStyleDefault = new Style();
        private readonly Style headerStyleDefault = new Style();
        private readonly Style groupByRowStyleDefault = new Style();
        private readonly Style footerStyleDefault = new Style();
        private readonly Style editCellStyleDefault = new Style();

        internal UltraGridLayout(UltraWebGrid grid)
        {
            this.grid = grid;
        }

        public string NoDataMessage { get; set; }
        public ScrollBarView ScrollBarView { get; set; }
        public RowSelectors RowSelectorsDefault { get; set; }
        public AllowSizing AllowColSizingDefault { get; set; }
        public AllowSizing RowSizingDefault { get; set; }
        public AllowDelete AllowDeleteDefault { get; set; }
        public bool StationaryMarginsOutlookGroupBy { get; set; }
        public ViewType ViewType { get; set; }
        public TableLayout TableLayout { get; set; }
        public Unit RowHeightDefault { get; set; }
        public BorderCollapse BorderCollapseDefault { get; set; }
        public SelectType SelectTypeRowDefault { get; set; }
        public AllowSorting AllowSortingDefault { get; set; }
        public UltraWebGrid Grid { get { return grid; } }
        public GridRows Rows { get { return rows; } }
        public GridBox GroupByBox { get { return groupByBox; } }
        public GridBox AddNewBox { get { return addNewBox; } }
        public GridPager Pager { get { return pager; } }
        public GridFilterOptions FilterOptionsDefault { get { return filterOptionsDefault; } }
        public Style FrameStyle { get { return frameStyle; } }
        public Style RowStyleDefault { get { return rowStyleDefault; } }
        public Style RowAlternateStyleDefault { get { return rowAlternateStyleDefault; } }
        public Style HeaderStyleDefault { get { return headerStyleDefault; } }
        public Style GroupByRowStyleDefault { get { return groupByRowStyleDefault; } }
        public Style FooterStyleDefault { get { return footerStyleDefault; } }
        public Style EditCellStyleDefault { get { return editCellStyleDefault; } }
    }

    public class UltraWebGrid : WebControl
    {
        private readonly UltraGridLayout displayLayout;

        public UltraWebGrid()
        {
            displayLayout = new UltraGridLayout(this);
        }

        public object DataSource { get; set; }
        public UltraGridLines GridLines { get; set; }
        public int CellPadding { get; set; }
        public int CellSpacing { get; set; }
        public BrowserLevel Browser { get; set; }
        public UltraGridLayout DisplayLayout { get { return displayLayout; } }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Rows are read from DataSource at render time whether or not DataBind ran, and only a
            // DataTable or DataView is read, so a DataSet or list source shows NoDataMessage; the
            // real grid binds on DataBind and accepts such sources.
            DataTable table = DataSource as DataTable;
            if (table == null && DataSource is DataView)
            {
                table = ((DataView)DataSource).ToTable();
            }
            if (table == null || table.Rows.Count == 0)
            {
                writer.WriteEncodedText(displayLayout.NoDataMessage ?? "");
                return;
            }
            // Of the styles only the CssClass of the header, row and alternate row styles reaches
            // the HTML; GridLines and Browser are ignored.
            writer.Write("<table cellpadding=\"" + CellPadding + "\" cellspacing=\"" + CellSpacing + "\"><tr class=\"" + HttpUtility.HtmlAttributeEncode(displayLayout.HeaderStyleDefault.CssClass) + "\">");
            foreach (DataColumn col in table.Columns)
            {
                writer.Write("<th>");
                writer.WriteEncodedText(col.ColumnName);
                writer.Write("</th>");
            }
            writer.Write("</tr>");
            for (int i = 0; i < table.Rows.Count; i++)
            {
                Style rowStyle = i % 2 == 1 ? displayLayout.RowAlternateStyleDefault : displayLayout.RowStyleDefault;
                writer.Write("<tr class=\"" + HttpUtility.HtmlAttributeEncode(rowStyle.CssClass) + "\">");
                foreach (object cell in table.Rows[i].ItemArray)
                {
                    writer.Write("<td>" + System.Convert.ToString(cell) + "</td>");
                }
                writer.Write("</tr>");
            }
            writer.Write("</table>");
        }
    }
}
