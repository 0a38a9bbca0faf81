// Stand-in for Infragistics.WebUI.UltraWebChart.UltraChart and the Infragistics.UltraChart.* types
// that Dashboards.cs names. Only Dashboards' uncalled UltraChart methods use them, so they hold
// the settings and the bound data and render nothing but EmptyChartText.
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Events;

namespace Infragistics.WebUI.UltraWebChart
{
    public class UltraChart : WebControl
    {
        private readonly ChartDataAppearance data = new ChartDataAppearance();
        private readonly Transform3DAppearance transform3D = new Transform3DAppearance();
        private readonly EffectsAppearance effects = new EffectsAppearance();
        private readonly OthersCategoryAppearance doughnutChart = new OthersCategoryAppearance();
        private readonly OthersCategoryAppearance doughnutChart3D = new OthersCategoryAppearance();
        private readonly FunnelChart3DAppearance funnelChart3D = new FunnelChart3DAppearance();
        private readonly OthersCategoryAppearance funnelChart = new OthersCategoryAppearance();
        private readonly OthersCategoryAppearance pieChart = new OthersCategoryAppearance();
        private readonly OthersCategoryAppearance pieChart3D = new OthersCategoryAppearance();
        private readonly LineChartAppearance lineChart = new LineChartAppearance();
        private readonly DeploymentScenarioAppearance deploymentScenario = new DeploymentScenarioAppearance();
        private readonly LegendAppearance legend = new LegendAppearance();
        private readonly TooltipsAppearance tooltips = new TooltipsAppearance();
        private readonly ColorAppearance colorModel = new ColorAppearance();
        private readonly List<NumericSeries> series = new List<NumericSeries>();

        /// <summary>
        /// Neither event is ever raised in this stub; the real chart raises ChartDrawItem for each
        /// drawn primitive and InvalidDataReceived when the bound data can't be charted.
        /// </summary>
        public event ChartDataInvalidEventHandler InvalidDataReceived;
        public event ChartDrawItemEventHandler ChartDrawItem;

        public Infragistics.UltraChart.Shared.Styles.ChartType ChartType { get; set; }
        public Infragistics.UltraChart.Shared.Styles.ImageFitStyle BackgroundImageStyle { get; set; }
        public object DataSource { get; set; }
        public string EmptyChartText { get; set; }
        public ChartDataAppearance Data { get { return data; } }
        public Transform3DAppearance Transform3D { get { return transform3D; } }
        public EffectsAppearance Effects { get { return effects; } }
        public OthersCategoryAppearance DoughnutChart { get { return doughnutChart; } }
        public OthersCategoryAppearance DoughnutChart3D { get { return doughnutChart3D; } }
        public OthersCategoryAppearance FunnelChart { get { return funnelChart; } }
        public FunnelChart3DAppearance FunnelChart3D { get { return funnelChart3D; } }
        public OthersCategoryAppearance PieChart { get { return pieChart; } }
        public OthersCategoryAppearance PieChart3D { get { return pieChart3D; } }
        public LineChartAppearance LineChart { get { return lineChart; } }
        public DeploymentScenarioAppearance DeploymentScenario { get { return deploymentScenario; } }
        public LegendAppearance Legend { get { return legend; } }
        public TooltipsAppearance Tooltips { get { return tooltips; } }
        public ColorAppearance ColorModel { get { return colorModel; } }
        public List<NumericSeries> Series { get { return series; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(EmptyChartText ?? "");
        }
    }
}

namespace Infragistics.UltraChart.Shared.Styles
{
    public enum ChartType { AreaChart, AreaChart3D, BarChart, BarChart3D, ColumnChart, ColumnChart3D, DoughnutChart, DoughnutChart3D, FunnelChart, FunnelChart3D, LineChart, LineChart3D, PieChart, PieChart3D }
    public enum HierarchicalChartAxis { X, Y, Z }
    public enum LineDrawStyle { Line, Dash, Dot, DashDot }
    public enum ImageFitStyle { Centered, StretchToFit }
    public enum ImageDeploymentScenario { FileSystem, Session }
    public enum RenderingType { Image, AC }
    public enum LegendLocation { Left, Right, Top, Bottom }
    public enum TooltipDisplay { Never, MouseMove, MouseClick }
    public enum ColorModels { Custom, LinearRange, Office2007Style }
    public enum ColorScaling { None, Automatic, Increasing, Decreasing }
}

namespace Infragistics.UltraChart.Shared.Primitives
{
    public class Primitive
    {
    }
}

namespace Infragistics.UltraChart.Shared.Events
{
    public delegate void ChartDataInvalidEventHandler(object sender, ChartDataInvalidEventArgs e);
    public delegate void ChartDrawItemEventHandler(object sender, ChartDrawItemEventArgs e);

    public class LabelStyle
    {
        public Color FontColor { get; set; }
        public StringAlignment VerticalAlign { get; set; }
        public StringAlignment HorizontalAlign { get; set; }
        public bool WrapText { get; set; }
        public Font Font { get; set; }
    }

    public class ChartDataInvalidEventArgs : System.EventArgs
    {
        private readonly LabelStyle labelStyle = new LabelStyle();

        public LabelStyle LabelStyle { get { return labelStyle; } }
        public string Text { get; set; }
    }

    public class ChartDrawItemEventArgs : System.EventArgs
    {
        public Infragistics.UltraChart.Shared.Primitives.Primitive Primitive { get; set; }
    }
}

namespace Infragistics.UltraChart.Resources.Appearance
{
    using Infragistics.UltraChart.Shared.Styles;

    public class PaintElement
    {
        public PaintElement(Color fill)
        {
            Fill = fill;
        }

        public Color Fill { get; set; }
    }

    public class ChartDataAppearance
    {
        public bool ZeroAligned { get; set; }
        public bool SwapRowsAndColumns { get; set; }
        public object DataSource { get; set; }
        public string LabelColumn { get; set; }
        public string ValueColumn { get; set; }

        /// <summary>
        /// Binds nothing: DataSource, LabelColumn and ValueColumn are never read, unlike the real
        /// chart, which loads its data from them.
        /// </summary>
        public void DataBind()
        {
        }
    }

    public class NumericSeries
    {
        private readonly ChartDataAppearance data = new ChartDataAppearance();

        public NumericSeries(Infragistics.WebUI.UltraWebChart.UltraChart chart)
        {
        }

        public ChartDataAppearance Data { get { return data; } }
        public string Label { get; set; }

        /// <summary>
        /// Loads no points, unlike the real series, which reads its Data source into points.
        /// </summary>
        public void DataBind()
        {
        }
    }

    public class Transform3DAppearance
    {
        public int Perspective { get; set; }
        public int XRotation { get; set; }
        public int YRotation { get; set; }
        public int ZRotation { get; set; }
        public bool Light { get; set; }
    }

    public class EffectsAppearance
    {
        public bool Enabled { get; set; }
    }

    public class OthersCategoryAppearance
    {
        public int OthersCategoryPercent { get; set; }
    }

    public class FunnelChart3DAppearance : OthersCategoryAppearance
    {
        public HierarchicalChartAxis Axis { get; set; }
    }

    public class LineChartAppearance
    {
        public LineDrawStyle DrawStyle { get; set; }
        public bool HighLightLines { get; set; }
    }

    public class DeploymentScenarioAppearance
    {
        public ImageDeploymentScenario Scenario { get; set; }
        public RenderingType RenderingType { get; set; }
    }

    public class LegendAppearance
    {
        public Color BorderColor { get; set; }
        public bool Visible { get; set; }
        public LegendLocation Location { get; set; }
    }

    public class TooltipsAppearance
    {
        public TooltipDisplay Display { get; set; }
    }

    public class SkinAppearance
    {
        public bool ApplyRowWise { get; set; }
        public PaintElement[] PaintElement { get; set; }
    }

    public class ColorAppearance
    {
        private readonly SkinAppearance skin = new SkinAppearance();

        public ColorModels ModelStyle { get; set; }
        public ColorScaling Scaling { get; set; }
        public byte AlphaLevel { get; set; }
        public SkinAppearance Skin { get { return skin; } }
    }
}
