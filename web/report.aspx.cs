/*
 * Shows a stored report in a ReportViewer and exports it to PDF or Excel. OnInit loads the report
 * definition rows into dsReport and, for a SQL report, builds the parameter inputs; Page_Load
 * checks record access and shows a report without parameters at once. showReport builds the SQL,
 * adds its rows to dsReport as Table, generates the RDLC with MyRDLC and gives both to the viewer;
 * the View, PDF and Excel buttons each call it first.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Reporting.WebForms;

/// <summary>
/// Report page (report.aspx?pgs_id=ps_report&amp;PK=&lt;sy_report.af_row_id&gt;&amp;mn=, the edit page of the
/// report list): loads the report definition into the p_* tables, the data through
/// getDataFromSQLandFormat, the RDLC definition through MyRDLC, shows it in the viewer and exports
/// it through ReportPrintHelper. A SQL report's $x$/#x# parameters are asked by BuildParameters.
/// </summary>
public class report : Page
{
    protected PlaceHolder phParameters;
    protected Label lblMessage;
    protected ReportViewer rptViewer;

    /// <summary>
    /// Holds the p_* definition tables from loadTable, plus the query rows named Table that
    /// showReport adds.
    /// </summary>
    private DataSet dsReport = new DataSet();
    /// <summary>
    /// Both stay empty unless OnInit found a sy_report_sql row.
    /// </summary>
    private string strReportSql = "";
    private string strReportParam = "";
    /// <summary>
    /// An empty table until OnInit builds parameters, so its row count tells Page_Load whether to
    /// wait for input.
    /// </summary>
    private HtmlTable htcParameters = new HtmlTable();

    /// <summary>
    /// Runs on every request, postbacks too: the parameter controls must exist again before posted
    /// values are loaded, so that showReport can read them.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (Session["userid"] == null)
        {
            return;
        }

        string strReportId = Convert.ToString(Request.QueryString["PK"]);
        // Subquery for this report's groups; the outer @value takes the same report id.
        string strGroups = "(select af_row_id from report_grouping where rpt_id=@value)";
        loadTable("p_sy_report", "select * from sy_report where af_row_id=@value", strReportId);
        loadTable("p_sy_report_att", "select * from sy_report_att where rpt_id=@value order by attrib_sequence", strReportId);
        loadTable("p_sy_report_obj", "select * from sy_report_obj where rpt_id=@value", strReportId);
        loadTable("p_report_header_footer", "select * from report_header_footer where rpt_id=@value", strReportId);
        loadTable("p_report_grouping", "select * from report_grouping where rpt_id=@value order by af_row_id", strReportId);
        loadTable("p_report_grouping_header", "select * from report_grouping_header where rpt_group_id in " + strGroups, strReportId);
        loadTable("p_report_grouping_subtotal", "select * from report_grouping_subtotal where rpt_group_id in " + strGroups, strReportId);
        loadTable("p_report_grouping_grand_total", "select * from report_grouping_grand_total where rpt_id=@value", strReportId);

        // Without a report row or an object row, no SQL report parameters are prepared; showReport
        // then reports "not found" only when the report row is absent.
        if (dsReport.Tables["p_sy_report"].Rows.Count == 0 || dsReport.Tables["p_sy_report_obj"].Rows.Count == 0)
        {
            return;
        }
        if (new MyRDLC().isSqlReport(dsReport))
        {
            // The name has no p_ prefix, so the row is only returned and kept out of dsReport.
            DataTable dtSql = loadTable("sy_report_sql", "select * from sy_report_sql where report_base_id=@value", dsReport.Tables["p_sy_report_obj"].Rows[0]["object_id"].ToString());
            if (dtSql.Rows.Count > 0)
            {
                strReportSql = dtSql.Rows[0]["report_base_sql"].ToString();
                strReportParam = dtSql.Rows[0]["report_base_param"].ToString();
                htcParameters = new BuildParameters().createParameters(strReportSql, strReportParam, phParameters, "", false);
                phParameters.Controls.Add(htcParameters);
            }
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
        {
            return;
        }
        // Checked on postbacks too, so the buttons cannot reach a record the user may not open.
        if (!new security().checkRecordAccess(Request.QueryString["PK"], "ps_report"))
        {
            Response.Redirect("NoAccess.aspx?pgs_id=ps_report&mn=" + Server.UrlEncode(Request.QueryString["mn"]));
            return;
        }
        //a report with parameters waits for them; the others are shown at once
        if (!IsPostBack && htcParameters.Rows.Count == 0)
        {
            showReport();
        }
    }

    protected void btnView_Click(object sender, EventArgs e)
    {
        showReport();
    }

    protected void btnPDF_Click(object sender, EventArgs e)
    {
        // When showReport fails, lblMessage already holds the error and nothing is exported.
        if (showReport())
        {
            new ReportPrintHelper().ExportReport(ref rptViewer, EXPORT_TYPE.TYPE_PDF, Context, true, Convert.ToString(Session["ReportWidth"]));
            //the abort of Response.End in ExportReport is caught there and, under Mono, not always raised again
            Response.End();
        }
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        if (showReport())
        {
            new ReportPrintHelper().ExportReport(ref rptViewer, EXPORT_TYPE.TYPE_XLS, Context, true, Convert.ToString(Session["ReportWidth"]));
            //the abort of Response.End in ExportReport is caught there and, under Mono, not always raised again
            Response.End();
        }
    }

    private bool showReport()
    {
        try
        {
            if (dsReport.Tables["p_sy_report"].Rows.Count == 0)
            {
                lblMessage.Text = "Report not found.";
                return false;
            }

            string strSql;
            if (new MyRDLC().isSqlReport(dsReport))
            {
                BuildParameters objParams = new BuildParameters();
                // The parameter values read from phParameters are passed to makeSQL together with
                // the stored SQL.
                Hashtable htParameters = objParams.updateParameters(strReportSql, strReportParam, phParameters, "");
                strSql = objParams.makeSQL(htParameters, strReportSql);
            }
            else
            {
                strSql = new getDataFromSQLandFormat().getSql(ref dsReport);
            }

            // A DataSet refuses a second table of the same name, so an earlier Table is dropped
            // first.
            if (dsReport.Tables.Contains("Table"))
            {
                dsReport.Tables.Remove("Table");
            }
            DataTable dtData = new getDataFromSQLandFormat(strSql).getData(ref dsReport);
            dtData.TableName = "Table";
            dsReport.Tables.Add(dtData);

            MemoryStream msReport = null;
            float fltWidth = 0;
            new MyRDLC().GenerateReportFromDataset(dsReport, ref msReport, ref fltWidth);

            rptViewer.LocalReport.LoadReportDefinition(msReport);
            rptViewer.LocalReport.DataSources.Clear();
            // DataSet1 is the data source name that the generated definition must use for its
            // rows.
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DataSet1", dtData));
            return true;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("report : showReport : Error : " + ex.Message);
            lblMessage.Text = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Tables whose name starts with p_ join dsReport; every table is also returned.
    /// </summary>
    private DataTable loadTable(string strTableName, string strSql, string strId)
    {
        DataTable dtTable = PageData.getTable(strTableName, strSql, strId);
        if (strTableName.StartsWith("p_"))
        {
            dsReport.Tables.Add(dtTable);
        }
        return dtTable;
    }
}
