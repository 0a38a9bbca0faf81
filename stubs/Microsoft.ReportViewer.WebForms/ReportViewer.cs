// Stand-in for Microsoft.Reporting.WebForms (Microsoft.ReportViewer.WebForms.dll): the report
// viewer, its LocalReport taking the report definition and data sources, and the Render that
// ReportPrintHelper.cs calls. Not a renderer: whatever the format asked for, Render returns text,
// the report's title (the plain text boxes of the page header), the table's captions, its group
// and total expressions as written, and the bound rows (each detail field's value per data row).
// The viewer shows the same text.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace Microsoft.Reporting.WebForms
{
    public class Warning
    {
        public string Message { get; set; }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public DataTable Value { get; set; }
    }

    public class LocalReport
    {
        private readonly List<ReportDataSource> dataSources = new List<ReportDataSource>();
        private XmlDocument definition;

        public List<ReportDataSource> DataSources { get { return dataSources; } }

        internal bool HasDefinition { get { return definition != null; } }

        public void LoadReportDefinition(Stream report)
        {
            definition = new XmlDocument();
            definition.Load(report);
        }

        /// <summary>
        /// Unlike the library, whose Render returns the bytes and the matching MIME type and
        /// extension of the requested format (application/pdf and pdf for "PDF", for example), this
        /// one ignores format and deviceInfo. It always reports text/plain, utf-8 and txt, and
        /// never returns streams or warnings.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
                             out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            mimeType = "text/plain";
            encoding = "utf-8";
            fileNameExtension = "txt";
            streams = new string[0];
            warnings = new Warning[0];
            return Encoding.UTF8.GetBytes(RenderText());
        }

        internal string RenderText()
        {
            StringBuilder sb = new StringBuilder();
            XmlNode table = definition == null ? null : definition.SelectSingleNode("//*[local-name()='Table']");
            if (table != null)
            {
                foreach (string title in Values(definition.SelectSingleNode("//*[local-name()='PageHeader']")))
                {
                    if (!title.StartsWith("="))
                    {
                        sb.AppendLine(title);
                    }
                }
                sb.AppendLine(string.Join("\t", Values(Child(table, "Header"))));
                foreach (XmlNode group in table.SelectNodes("*[local-name()='TableGroups']/*[local-name()='TableGroup']"))
                {
                    sb.AppendLine("Group: " + group.SelectSingleNode(".//*[local-name()='GroupExpression']").InnerText);
                    foreach (string total in Values(Child(group, "Footer")))
                    {
                        sb.AppendLine("Group total: " + total);
                    }
                }
            }

            foreach (ReportDataSource source in dataSources)
            {
                if (source.Value == null)
                {
                    continue;
                }
                List<string> fields = new List<string>();
                foreach (string value in Values(table == null ? null : Child(table, "Details")))
                {
                    Match field = Regex.Match(value, @"^=Fields!(\w+)\.Value$");
                    if (field.Success && source.Value.Columns.Contains(field.Groups[1].Value))
                    {
                        fields.Add(field.Groups[1].Value);
                    }
                }
                if (fields.Count == 0)
                {
                    foreach (DataColumn col in source.Value.Columns)
                    {
                        fields.Add(col.ColumnName);
                    }
                    sb.AppendLine(string.Join("\t", fields));
                }
                foreach (DataRow row in source.Value.Rows)
                {
                    List<string> cells = new List<string>();
                    foreach (string field in fields)
                    {
                        cells.Add(row[field].ToString());
                    }
                    sb.AppendLine(string.Join("\t", cells));
                }
            }

            if (table != null)
            {
                foreach (string total in Values(Child(table, "Footer")))
                {
                    sb.AppendLine("Total: " + total);
                }
            }
            return sb.ToString();
        }

        private static XmlNode Child(XmlNode node, string name)
        {
            return node.SelectSingleNode("*[local-name()='" + name + "']");
        }

        // The non-blank values of the text boxes under node, in document order.
        private static List<string> Values(XmlNode node)
        {
            List<string> values = new List<string>();
            if (node != null)
            {
                foreach (XmlNode value in node.SelectNodes(".//*[local-name()='Textbox']/*[local-name()='Value']"))
                {
                    if (value.InnerText.Trim() != "")
                    {
                        values.Add(value.InnerText.Trim());
                    }
                }
            }
            return values;
        }
    }

    public class ReportViewer : WebControl
    {
        private readonly LocalReport localReport = new LocalReport();

        public LocalReport LocalReport { get { return localReport; } }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (localReport.HasDefinition)
            {
                writer.Write("<pre>" + HttpUtility.HtmlEncode(localReport.RenderText()) + "</pre>");
            }
        }
    }
}
