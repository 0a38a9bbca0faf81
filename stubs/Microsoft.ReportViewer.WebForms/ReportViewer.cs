// Stand-in for Microsoft.Reporting.WebForms (Microsoft.ReportViewer.WebForms.dll): the report
// viewer and the LocalReport.Render that ReportPrintHelper.cs calls. Render returns the rows of
// the report's data sources as tab-separated text, whatever the format asked for.
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web.UI.WebControls;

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

        public List<ReportDataSource> DataSources { get { return dataSources; } }

        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
                             out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ReportDataSource source in dataSources)
            {
                DataTable table = source.Value;
                if (table == null)
                {
                    continue;
                }
                foreach (DataColumn col in table.Columns)
                {
                    sb.Append(col.ColumnName).Append('\t');
                }
                sb.AppendLine();
                foreach (DataRow row in table.Rows)
                {
                    sb.AppendLine(string.Join("\t", row.ItemArray));
                }
            }
            mimeType = "text/plain";
            encoding = "utf-8";
            fileNameExtension = "txt";
            streams = new string[0];
            warnings = new Warning[0];
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
    }

    public class ReportViewer : WebControl
    {
        private readonly LocalReport localReport = new LocalReport();

        public LocalReport LocalReport { get { return localReport; } }
    }
}
