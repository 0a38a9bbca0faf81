// Stand-in for System.Web.UI.DataVisualization.Charting (System.Web.DataVisualization.dll, the
// ASP.NET chart control, which Mono lacks): the members Dashboards.cs calls. The chart binds its
// series to the data source and renders their points as a table instead of an image.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    /// <summary>
    /// Chart types, styles and element classes only hold what is set on them, and the named
    /// collections give an unnamed element the next free prefix-and-number name. Chart.DataBind
    /// fills the points of each series that names Y members, from a DataTable's rows or from any
    /// other enumerable DataSource. RenderContents writes the annotations' text, then one table per
    /// series that has points: X in the first cell, then each Y value.
    /// </summary>
    public enum SeriesChartType { Area, Bar, Column, Doughnut, Funnel, Line, Pie, Pyramid, Spline, StepLine }
    public enum LightStyle { None, Simplistic, Realistic }
    public enum RenderType { ImageTag, BinaryStreaming, ImageMap }
    public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }
    public enum IntervalAutoMode { FixedCount, VariableCount }
    public enum DateTimeIntervalType { Auto, Number, Years, Months, Weeks, Days, Hours, Minutes, Seconds, Milliseconds, NotSet }

    public abstract class ChartNamedElement
    {
        public string Name { get; set; }
    }

    /// <summary>Elements reachable by name; an unnamed element gets the next free "prefixN" name, as "ChartArea1".</summary>
    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        private readonly string prefix;

        internal ChartNamedElementCollection(string prefix)
        {
            this.prefix = prefix;
        }

        public T this[string name]
        {
            get
            {
                T item = Find(name);
                if (item == null)
                {
                    throw new ArgumentException("No chart element named '" + name + "'.");
                }
                return item;
            }
        }

        private T Find(string name)
        {
            foreach (T item in this)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        protected override void InsertItem(int index, T item)
        {
            if (string.IsNullOrEmpty(item.Name))
            {
                int n = Count + 1;
                while (Find(prefix + n) != null)
                {
                    n++;
                }
                item.Name = prefix + n;
            }
            base.InsertItem(index, item);
        }
    }

    public class ChartArea3DStyle
    {
        public int Rotation { get; set; }
        public int Inclination { get; set; }
        public int WallWidth { get; set; }
        public int Perspective { get; set; }
        public bool Enable3D { get; set; }
        public LightStyle LightStyle { get; set; }
    }

    public class Grid
    {
        public bool Enabled { get; set; }
        public Color LineColor { get; set; }
    }

    public class TickMark : Grid
    {
    }

    public class Axis
    {
        private readonly Grid majorGrid = new Grid();
        private readonly TickMark majorTickMark = new TickMark();

        public IntervalAutoMode IntervalAutoMode { get; set; }
        public DateTimeIntervalType IntervalType { get; set; }
        public Color LineColor { get; set; }
        public Grid MajorGrid { get { return majorGrid; } }
        public TickMark MajorTickMark { get { return majorTickMark; } }
    }

    public class ChartArea : ChartNamedElement
    {
        private readonly ChartArea3DStyle area3DStyle = new ChartArea3DStyle();
        private readonly Axis axisX = new Axis();
        private readonly Axis axisY = new Axis();

        public Color BackColor { get; set; }
        public ChartArea3DStyle Area3DStyle { get { return area3DStyle; } }
        public Axis AxisX { get { return axisX; } }
        public Axis AxisY { get { return axisY; } }
    }

    public class Legend : ChartNamedElement
    {
        public Legend()
        {
            Enabled = true;
        }

        public Color BorderColor { get; set; }
        public bool Enabled { get; set; }
    }

    public class Annotation : ChartNamedElement
    {
        public double AnchorX { get; set; }
        public double AnchorY { get; set; }
        public string Text { get; set; }
        public Color ForeColor { get; set; }
        public Color LineColor { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        public int LineWidth { get; set; }
    }

    public class RectangleAnnotation : Annotation
    {
    }

    public class DataPoint
    {
        public object XValue { get; set; }
        public double[] YValues { get; set; }
        public string ToolTip { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>Replaces the points: one per item, X from xField, Y from the comma-separated yFields, "Tooltip=field" from otherFields.</summary>
        public void DataBind(IEnumerable dataSource, string xField, string yFields, string otherFields)
        {
            Clear();
            string[] ys = yFields.Split(',');
            string tipField = null;
            // Only a Tooltip=field pair is read here; the library's DataBind also maps other point
            // properties named in otherFields, such as Label, which this stub ignores.
            foreach (string pair in (otherFields ?? "").Split(','))
            {
                string[] kv = pair.Split('=');
                if (kv.Length == 2 && kv[0].Trim().Equals("Tooltip", StringComparison.OrdinalIgnoreCase))
                {
                    tipField = kv[1].Trim();
                }
            }
            foreach (object item in dataSource)
            {
                DataPoint point = new DataPoint();
                point.XValue = Field(item, xField);
                point.YValues = new double[ys.Length];
                for (int i = 0; i < ys.Length; i++)
                {
                    object y = Field(item, ys[i].Trim());
                    point.YValues[i] = y == null || y is DBNull ? 0 : Convert.ToDouble(y);
                }
                if (tipField != null)
                {
                    point.ToolTip = Convert.ToString(Field(item, tipField));
                }
                Add(point);
            }
        }

        private static object Field(object item, string name)
        {
            DataRow row = item as DataRow;
            return row != null ? row[name] : DataBinder.Eval(item, name);
        }
    }

    public class Series : ChartNamedElement
    {
        private readonly Dictionary<string, string> customProperties = new Dictionary<string, string>();
        private readonly DataPointCollection points = new DataPointCollection();

        public SeriesChartType ChartType { get; set; }
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }
        public string ToolTip { get; set; }
        public DataPointCollection Points { get { return points; } }

        public string this[string name]
        {
            get { string value; return customProperties.TryGetValue(name, out value) ? value : null; }
            set { customProperties[name] = value; }
        }
    }

    public class Chart : WebControl
    {
        private readonly ChartNamedElementCollection<ChartArea> chartAreas = new ChartNamedElementCollection<ChartArea>("ChartArea");
        private readonly ChartNamedElementCollection<Series> series = new ChartNamedElementCollection<Series>("Series");
        private readonly ChartNamedElementCollection<Legend> legends = new ChartNamedElementCollection<Legend>("Legend");
        private readonly ChartNamedElementCollection<Annotation> annotations = new ChartNamedElementCollection<Annotation>("Annotation");

        public RenderType RenderType { get; set; }
        public Color BorderlineColor { get; set; }
        public ChartDashStyle BorderlineDashStyle { get; set; }
        public int BorderlineWidth { get; set; }
        public string AlternateText { get; set; }
        public object DataSource { get; set; }
        public ChartNamedElementCollection<ChartArea> ChartAreas { get { return chartAreas; } }
        public ChartNamedElementCollection<Series> Series { get { return series; } }
        public ChartNamedElementCollection<Legend> Legends { get { return legends; } }
        public ChartNamedElementCollection<Annotation> Annotations { get { return annotations; } }

        /// <summary>Binds every series that names its Y members to the rows of DataSource.</summary>
        public override void DataBind()
        {
            DataTable table = DataSource as DataTable;
            IEnumerable rows = table != null ? table.Rows : DataSource as IEnumerable;
            if (rows != null)
            {
                foreach (Series s in series)
                {
                    if (!string.IsNullOrEmpty(s.YValueMembers))
                    {
                        s.Points.DataBind(rows, s.XValueMember, s.YValueMembers, null);
                    }
                }
            }
            base.DataBind();
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Writes text and tables inside a div, whereas the library's Chart renders an image (or
        /// image map, per RenderType) with series and annotations drawn on it; RenderType and every
        /// color, style, grid and 3D setting are ignored here.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Annotation a in annotations)
            {
                writer.WriteEncodedText(a.Text ?? "");
            }
            foreach (Series s in series)
            {
                if (s.Points.Count == 0)
                {
                    continue;
                }
                writer.Write("<table class=\"chartSeries\"><caption>");
                writer.WriteEncodedText(s.Name ?? "");
                writer.Write("</caption>");
                foreach (DataPoint p in s.Points)
                {
                    writer.Write("<tr><td>");
                    writer.WriteEncodedText(Convert.ToString(p.XValue));
                    foreach (double y in p.YValues)
                    {
                        writer.Write("</td><td>");
                        writer.WriteEncodedText(y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    writer.Write("</td></tr>");
                }
                writer.Write("</table>");
            }
        }
    }
}
