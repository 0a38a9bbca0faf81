/*
 * Builds dashboard widgets (MS Chart or Infragistics charts, or an UltraWebGrid) as Web Forms
 * controls placed into table cells, driven by widget, report and page-control definitions read
 * from sy_ tables. A page calls GenerateDashboards or GenerateWidgets. RenderWidgetFromMSChart
 * then creates the control, ApplyMSChartSettings styles it, and CreateTable adds the header,
 * parameter panel and icons. CreateTable also calls GetWidgetData, which builds and runs the SQL
 * and reads the X/Y axis columns, and SetWidgetSourceForMSChart, which binds the rows. When the
 * parameter panel's OK button posts back, RefreshDashboards and UpdateWidgets find each rendered
 * control by its wgt_ ID and re-bind fresh data instead of rebuilding it. The instance holds two
 * pieces of state: the chart-type list filled in the constructor, and the bWidgetPage size flag.
 * Most methods log and swallow their exceptions, so a failure shows up as an empty, partial or
 * missing widget rather than an error page.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Data;
using System.Drawing;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using JsonFunctions;
using System.IO;
using System.Xml.Serialization;
using AjaxControlToolkit;
using Infragistics.WebUI.UltraWebChart;
using Infragistics.WebUI.UltraWebGrid;

using MSReportViwer = Microsoft.Reporting.WebForms;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

/// <summary>
/// One instance serves a rendering pass. The constructor fills the chart-type list, and the methods
/// share bWidgetPage and that list while they build and bind controls.
/// </summary>
public class Dashboards
{
    /// <summary>
    /// Chooses the large grid size in objGrid_Load: 100% width by 500 px instead of 400 by 300 px.
    /// GenerateWidgets sets it when the active check is skipped, and GenerateDashboards sets it for
    /// a single-widget list. Nothing in the class sets it back to false, so once set it holds for
    /// the rest of the instance.
    /// </summary>
    private bool bWidgetPage = false;
    /// <summary>
    /// Lower-case chart_type names whose data is bound as one series per Y-axis column.
    /// SeriesBindCharts fills it once from the constructor. Types not in it, such as pie, doughnut,
    /// funnel and pyramid, bind only the first Y column.
    /// </summary>
    System.Collections.ArrayList SeriesBindingCharts = new System.Collections.ArrayList();
    public Dashboards()
	{
        // Has to run before any rendering, because both data-binding methods test the widget's
        // chart_type against this list.
        SeriesBindCharts();
    }

    //To get the query for the Widget.
    private string GetWidgetSQL(string strDBafrowid)
    {
        // Loads the sy_widgets row for the id and passes it to the DataRow overload, which returns
        // only the SQL text that GetWidgetData built. Any exception is logged and gives an empty
        // string. If GetTableRow yields null for an unknown id, GetWidgetData skips the null row
        // and the result is also empty.
        HDDatabase hdd = null;
        string retVal = ""; 
        try
        {
            hdd = new HDDatabase();
            string strSQL = "select * from sy_widgets where af_row_id = '" + strDBafrowid + "'";
            DataRow drWidget = hdd.GetTableRow(strSQL);
            retVal =  GetWidgetSQL(drWidget);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetWidgetSQL :" + ex.Message);
        }
        finally
        {
            hdd = null;
        }
        return retVal;
    }
    /// <summary>
    /// Central data step for one widget. From the widget row it finds the SQL source, writes the
    /// final SQL to strWidgetSQL, runs it into dtWidgetData, and fills arrXAxis and arrYAxis from
    /// sy_widget_ordinates. The ref outputs are written only on the paths that succeed, so callers
    /// keep their initial values when a lookup finds nothing. Any exception, including a failed
    /// query or bind lookup, is logged and ends the method at that point.
    /// </summary>
    private void GetWidgetData(DataRow dr, ref string strWidgetSQL, ref DataTable dtWidgetData, HtmlForm frmObj, ref ArrayList arrXAxis, ref ArrayList arrYAxis)
    {
        HDDatabase hdd = null;

        try
        {
            hdd = new HDDatabase();

            if (dr != null)
            {
                string strSourceType = dr["source_type"].ToString();
                string strSource = dr["source"].ToString();
                string strSQLToBeProcessed = "";
                DataTable dtSQL = new DataTable();
                DataSet dsDB = new DataSet();
                // Axis rows are fetched first for every source type. They become axis lists only
                // after the data query has run, through GetXYOrdinatesInArray.
                DataTable dtOrdinates = GetWidgetOrdinates(dr["af_row_id"].ToString());

                // source_type is matched in lower case. Any value other than query or report
                // leaves every output untouched.
                switch (strSourceType.ToLower())
                {
                    case "query":
                        strSQLToBeProcessed = "select * from sy_report_sql where af_row_id = '" + dr["source"].ToString() + "'";
                        dtSQL = hdd.GetDataTable(strSQLToBeProcessed);
                        if (dtSQL != null && dtSQL.Rows.Count > 0)
                        {
                            strWidgetSQL = dtSQL.Rows[0]["report_base_sql"].ToString();

                            // updateParameters receives the stored SQL, its report_base_param
                            // text, the form and the widget id, and returns the parameter table.
                            // makeSQL then writes those values into the base SQL before it is
                            // executed. When frmObj is null, as from GetWidgetSQL(DataRow), null
                            // is what BuildParameters receives.
                            Hashtable htParameters = new Hashtable();
                            BuildParameters bldp = new BuildParameters();
                            htParameters = bldp.updateParameters(strWidgetSQL, dtSQL.Rows[0]["report_base_param"].ToString(), frmObj, dr["af_row_id"].ToString());

                            strWidgetSQL = bldp.makeSQL(htParameters, strWidgetSQL);
                            // Raw query results keep their SQL column names, so the ordinate rows
                            // for a query widget must name those columns for X and Y.
                            dtWidgetData = hdd.GetDataTable(strWidgetSQL);

                            //Get X and Y Axis parameters.
                            GetXYOrdinatesInArray(ref arrXAxis, ref arrYAxis, dtOrdinates, true, dtWidgetData);
                        }
                        break;
                    case "report":
                        strSQLToBeProcessed = "select * from sy_report where af_row_id = '" + dr["source"].ToString() + "'";
                        dtSQL = hdd.GetDataTable(strSQLToBeProcessed);
                        if (dtSQL != null && dtSQL.Rows.Count > 0)
                        {
                            DataRow drReport = dtSQL.Rows[0];
                            // Both true and sql (any case) mean the report wraps a stored SQL
                            // statement. Both false and object mean the SELECT is assembled here
                            // from the report's attributes.
                            if (drReport["rpt_base_object"].ToString().ToLower() == "true" || drReport["rpt_base_object"].ToString().ToLower() == "sql")
                            {
                                // In this branch the first attribute row, the lowest
                                // attrib_sequence, supplies object_id. That value is then used as
                                // a report_base_id key into sy_report_sql, not as an object id.
                                string strReportAttributes = "select * from sy_report_att where rpt_id = '" + dr["source"].ToString() + "' order by attrib_sequence";
                                DataTable dtReportAttributes = hdd.GetDataTable(strReportAttributes);
                                if (dtReportAttributes != null && dtReportAttributes.Rows.Count > 0)
                                {
                                    String strObjectId = dtReportAttributes.Rows[0]["object_id"].ToString();
                                    if (strObjectId.Trim() != "")
                                    {
                                        string strReportSQL = "select * from sy_report_sql where report_base_id = '" + strObjectId + "'";
                                        DataTable dtquery = hdd.GetDataTable(strReportSQL);
                                        if (dtquery != null && dtquery.Rows.Count > 0)
                                        {
                                            strWidgetSQL = dtquery.Rows[0]["report_base_sql"].ToString();

                                            Hashtable htParameters = new Hashtable();
                                            BuildParameters bldp = new BuildParameters();
                                            htParameters = bldp.updateParameters(strWidgetSQL, dtquery.Rows[0]["report_base_param"].ToString(), frmObj, dr["af_row_id"].ToString());
                                            strWidgetSQL = bldp.makeSQL(htParameters, strWidgetSQL);

                                            dtWidgetData = hdd.GetDataTable(strWidgetSQL);

                                            //To Hide Columns.
                                            Hashtable htColumnNames = new Hashtable();
                                            // Order matters here. Captions replace matching column
                                            // names first, and RemoveColumns then keeps only
                                            // columns whose names equal a caption. Example:
                                            // attributes cust_nm→Customer applied to a result with
                                            // columns cust_nm and id leave a single column named
                                            // Customer.
                                            HashColumnNames(ref htColumnNames, dtReportAttributes);
                                            ReplaceColumnCaptions(htColumnNames, ref dtWidgetData);
                                            RemoveColumns(htColumnNames, ref dtWidgetData);

                                            //Get X and Y Axis parameters.
                                            GetXYOrdinatesInArray(ref arrXAxis, ref arrYAxis, dtOrdinates, false, dtWidgetData);
                                        }
                                    }
                                }
                            }
                            else if (drReport["rpt_base_object"].ToString().ToLower() == "false" || drReport["rpt_base_object"].ToString().ToLower() == "object")
                            {
                                // Object-based reports take object_id from the first attribute
                                // row. That id gives the sy_obj table whose rows are selected, and
                                // the page controls (sy_pg_ctr through sy_pg) that say which
                                // columns are lookup-bound.
                                strSQLToBeProcessed = "select * from sy_report_att where rpt_id = '" + drReport["af_row_id"].ToString() + "' order by attrib_sequence";
                                DataTable dtReportAttributes1 = hdd.GetDataTable(strSQLToBeProcessed);
                                if (dtReportAttributes1 != null && dtReportAttributes1.Rows.Count > 0)
                                {
                                    string Object_id = dtReportAttributes1.Rows[0]["object_id"].ToString();
                                    String tableName = hdd.GetColumnValue("select object_table from sy_obj where object_id = '" + Object_id + "'");
                                    DataTable dtPageCtrls = hdd.GetDataTable("select * from sy_pg_ctr where page_id = (select af_row_id from sy_pg where object_id = '" + Object_id + "')");
                                    // Holds the sy_bnd rows for every bound control on the page,
                                    // loaded in one query so each attribute below only needs an
                                    // in-memory Select.
                                    DataTable dtBindFields = GetBindFields(dtPageCtrls);
                                    if (drReport["rpt_base_object"].ToString().ToLower() == "false")
                                    {
                                        // For false reports, each attrib_id is used directly as a
                                        // column of tableName and aliased with the attribute
                                        // caption in square brackets.
                                        String sImplementation = "select ";
                                        string sCaption = "";
                                        foreach (DataRow dr1 in dtReportAttributes1.Rows)
                                        {
                                            sCaption = sCaption + "'" + dr1["attrib_id"].ToString() + "',";
                                            DataRow drCtrl = null;
                                            // A control with a bind id makes the column a
                                            // correlated subquery that shows the bound text
                                            // instead of the stored key. If sy_bnd has no row for
                                            // that bind id, indexing [0] throws and the catch ends
                                            // the method with the axis lists still empty.
                                            DataRow[] drs = dtPageCtrls.Select("control_attrib_id= '" + dr1["attrib_id"].ToString() + "'");
                                            if (drs.Length > 0 && drs[0]["control_bind_id"].ToString().Trim() != "")
                                            {
                                                drCtrl = dtBindFields.Select("bind_id='" + drs[0]["control_bind_id"].ToString() + "'")[0];
                                            }

                                            if (drCtrl != null)
                                            {
                                                // Example: bind_text name, bind_table customers,
                                                // bind_value id, tableName orders and attrib_id cust
                                                // give (select top 1 name from customers where id=
                                                // [orders].[cust]) as [Customer], with the comma
                                                // left for TrimEnd.
                                                String strQuery = "(select top 1 " + drCtrl["bind_text"].ToString() + " from " + drCtrl["bind_table"].ToString() + " where " + drCtrl["bind_value"].ToString() + "= [" + tableName + "].[" + dr1["attrib_id"].ToString() + "])";
                                                sImplementation = sImplementation + strQuery;
                                                sImplementation = sImplementation + " as [" + dr1["caption"].ToString() + "],";
                                            }
                                            else
                                            {
                                                sImplementation = sImplementation + dr1["attrib_id"].ToString();
                                                sImplementation = sImplementation + " as [" + dr1["caption"].ToString() + "],";
                                            }

                                        }
                                        // Every pass leaves a trailing comma, which is removed
                                        // here. An empty attribute table never gets this far,
                                        // because of the Rows.Count check above.
                                        sImplementation = sImplementation.TrimEnd(',');
                                        sCaption = sCaption.TrimEnd(',');
                                        // The trailing where 1=1 gives the security step a where
                                        // clause to extend. applyafadminsecurity looks for 'where
                                        // ' and, finding it, appends its filter with and instead
                                        // of adding a second where.
                                        sImplementation = sImplementation + " from " + tableName + " where 1=1 ";
                                        strWidgetSQL = sImplementation;
                                        // An empty ignore_owner_security counts as false. Any
                                        // other text must parse as a boolean, or Convert throws
                                        // into the catch. False wraps the SQL with
                                        // SecurityFilter.applysecurity; true routes it through
                                        // applyafadminsecurity.
                                        bool bIgnoreOwnerSecurity = dr["ignore_owner_security"].ToString() != "" ? Convert.ToBoolean(dr["ignore_owner_security"].ToString()) : false;
                                        if (!bIgnoreOwnerSecurity)
                                        {
                                            SecurityFilter objSecurityFilters = new SecurityFilter();
                                            strWidgetSQL = objSecurityFilters.applysecurity(strWidgetSQL);
                                        }
                                        else
                                        {
                                            strWidgetSQL = applyafadminsecurity(strWidgetSQL);
                                        }
                                        dtWidgetData = hdd.GetDataTable(strWidgetSQL);

                                        //Get X and Y Axis parameters.
                                        GetXYOrdinatesInArray(ref arrXAxis, ref arrYAxis, dtOrdinates, false, dtWidgetData);
                                    }
                                    else if (drReport["rpt_base_object"].ToString().ToLower() == "object")
                                    {
                                        // Object reports store in attrib_id the af_row_id of an
                                        // sy_obj_att row. Each one is therefore resolved to that
                                        // row's real column name (its attrib_id) before it is used
                                        // in the SELECT.
                                        string strObject = "select * From sy_obj_att where object_id = (select af_row_id from sy_obj where object_id = '" + Object_id + "')";
                                        DataTable dtAtt = hdd.GetDataTable(strObject);
                                        String sImplementation = "select ";
                                        if (dtReportAttributes1 != null && dtReportAttributes1.Rows.Count > 0)
                                        {
                                            foreach (DataRow dr1 in dtReportAttributes1.Rows)
                                            {
                                                string field = "";
                                                string Fieldcaption = "";
                                                DataRow[] sel = dtAtt.Select("af_row_id = '" + dr1["attrib_id"].ToString() + "'");
                                                if (sel.Length > 0)
                                                {
                                                    field = sel[0]["attrib_id"].ToString();
                                                }
                                                // The caption comes from the report attribute when
                                                // set. Otherwise it falls back to the object
                                                // attribute's attrib_name, or to the field name when
                                                // no object attribute row matched.
                                                if (dr1["caption"].ToString() != "")
                                                {
                                                    Fieldcaption = dr1["caption"].ToString();
                                                }
                                                else
                                                {
                                                    Fieldcaption = field;
                                                    if (sel.Length > 0)
                                                        Fieldcaption = sel[0]["attrib_name"].ToString();
                                                }

                                                DataRow drCtrl = null;
                                                // Bound-control detection uses the resolved field
                                                // name, because page controls are keyed by the real
                                                // column name and not by the attribute row id.
                                                DataRow[] drs = dtPageCtrls.Select("control_attrib_id= '" + field + "'");
                                                if (drs.Length > 0 && drs[0]["control_bind_id"].ToString().Trim() != "")
                                                {
                                                    drCtrl = dtBindFields.Select("bind_id='" + drs[0]["control_bind_id"].ToString() + "'")[0];
                                                }

                                                if (drCtrl != null)
                                                {
                                                    String strQuery = "(select top 1 " + drCtrl["bind_text"].ToString() + " from " + drCtrl["bind_table"].ToString() + " where " + drCtrl["bind_value"].ToString() + "= [" + tableName + "].[" + field + "])";
                                                    sImplementation = sImplementation + strQuery;
                                                    sImplementation = sImplementation + " as [" + Fieldcaption + "],";
                                                }
                                                else
                                                {
                                                    sImplementation = sImplementation + field;
                                                    sImplementation = sImplementation + " as [" + Fieldcaption + "],";
                                                }
                                            }
                                            sImplementation = sImplementation.TrimEnd(',');
                                            // getWhereCondForObj always returns text of the form '
                                            // where (...)', holding the report's source filters or
                                            // 1=1 when there are none. The SQL therefore already
                                            // has a where clause before security filtering.
                                            sImplementation = sImplementation + " from " + tableName + this.getWhereCondForObj(tableName, drReport, dtPageCtrls, hdd);
                                            strWidgetSQL = sImplementation;

                                            // Same ownership rule as the false branch: the
                                            // widget's ignore_owner_security decides which filter
                                            // wraps the SQL.
                                            bool bIgnoreOwnerSecurity = dr["ignore_owner_security"].ToString() != "" ? Convert.ToBoolean(dr["ignore_owner_security"].ToString()) : false;
                                            if (!bIgnoreOwnerSecurity)
                                            {
                                                SecurityFilter objSecurityFilters = new SecurityFilter();
                                                strWidgetSQL = objSecurityFilters.applysecurity(strWidgetSQL);
                                            }
                                            else
                                            {
                                                strWidgetSQL = applyafadminsecurity(strWidgetSQL);
                                            }

                                            // In both report paths the result columns carry
                                            // caption names. The ordinate rows must use those
                                            // captions for the X and Y columns, or binding cannot
                                            // find them.
                                            dtWidgetData = hdd.GetDataTable(strWidgetSQL);

                                            //Get X and Y Axis parameters.
                                            GetXYOrdinatesInArray(ref arrXAxis, ref arrYAxis, dtOrdinates, false, dtWidgetData);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetWidgetSQL : " + ex.Message);
        }
        finally
        {
            hdd = null;
        }
    }

    //Get Widget SQL for the widget with df_row_id.
    private string GetWidgetSQL(DataRow dr)
    {
        // Runs the whole GetWidgetData pipeline, including executing the query, and returns only
        // the SQL text. The data table and axis lists are thrown away. A null form is passed on to
        // parameter building.
        string strWidgetSQL = "";
        HDDatabase hdd = new HDDatabase();
        DataTable dtWidgetData = new DataTable();
        try
        {
            ArrayList arrXAxis = new ArrayList();
            ArrayList arrYAxis = new ArrayList();
            GetWidgetData(dr, ref strWidgetSQL, ref dtWidgetData, null, ref arrXAxis, ref arrYAxis);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetWidgetSQL : " + ex.Message);
        }
        return strWidgetSQL;
    }

    //Render Widget from data Table.
    private void RenderWidgetFromMSChart(DataTable dt, string type, DataRow drWidget, ref HtmlTableCell htc, bool is3D, HtmlForm frmObj)
    {
        // Creates the control for an MS Chart chart_type. Each pair such as pie2d/pie3d maps to
        // one SeriesChartType with one ChartArea and one Series, and table creates an
        // UltraWebGrid. is3D picks the 3D styling; GenerateWidgets derives it from the type
        // containing 3D. An unknown type renders nothing. Rows for the chart are not loaded here;
        // CreateTable fetches and binds them.
        HDDatabase hdd = new HDDatabase();
        Chart oChart = null;
        Series MsSeries = new Series();
        ChartArea MsChartArea = new ChartArea();
        UltraWebGrid oGrid = null;

        try
        {
            if (type.Trim() != "")
            {
                // Types are trimmed and compared in lower case. The single series created in each
                // branch is the one SetWidgetSourceForMSChart binds first and copies for any
                // further Y columns.
                switch (type.Trim().ToLower())
                {
                    case "area2d":
                    case "area3d":

                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Area;

                        //Apply the 3D if requied.
                        if (is3D)
                        {
                            // Rotation and inclination are angles in degrees for the 3D view.
                            // WallWidth 0 removes the thickness of the axis walls.
                            MsChartArea.Area3DStyle.Rotation = 25;
                            MsChartArea.Area3DStyle.Inclination = 30;
                            MsChartArea.Area3DStyle.WallWidth = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                            MsChartArea.Area3DStyle.LightStyle = LightStyle.Realistic;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "bar2d":
                    case "bar3d":

                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Bar;

                        //Apply the 3D if requied.
                        if (is3D)
                        {
                            // Perspective 0 keeps the 3D projection flat, so bar lengths are not
                            // foreshortened by depth.
                            MsChartArea.Area3DStyle.Perspective = 0;
                            MsChartArea.Area3DStyle.Rotation = 20;
                            MsChartArea.Area3DStyle.Inclination = 30;
                            MsChartArea.Area3DStyle.WallWidth = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "column2d":
                    case "column3d":

                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Column;

                        if (is3D)
                        {
                            MsChartArea.Area3DStyle.Perspective = 0;
                            MsChartArea.Area3DStyle.Rotation = 30;
                            MsChartArea.Area3DStyle.Inclination = 30;
                            MsChartArea.Area3DStyle.WallWidth = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                        }
                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "doughnut2d":
                    case "doughnut3d":
                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Doughnut;
                        if (is3D)
                        {
                            // Custom series properties are set through the string indexer. They
                            // are applied only in the 3D branch, so 2D doughnuts keep the chart's
                            // defaults.
                            MsSeries["DoughnutRadius"] = "50";
                            MsSeries["PieLabelStyle"] = "Inside";
                            MsChartArea.Area3DStyle.Perspective = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                            MsChartArea.Area3DStyle.Inclination = 45;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "funnel2d":
                    case "funnel3d":
                        //Create MSChart Object.
                        oChart = new Chart();
                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Funnel;

                        if (is3D)
                        {
                            // Funnel label and spacing properties are also set only for the 3D
                            // variant. YIsHeight makes each segment's height follow its Y value.
                            MsSeries["FunnelStyle"] = "YIsHeight";
                            MsSeries["FunnelLabelStyle"] = "Outside";
                            MsSeries["FunnelOutsideLabelPlacement"] = "Right";
                            MsSeries["FunnelPointGap"] = "0";
                            MsSeries["FunnelMinPointHeight"] = "1";
                            MsChartArea.Area3DStyle.Enable3D = true;
                        }
                           
                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "line2d":
                    case "line3d":
                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Line;

                        if (is3D)
                        {
                            MsChartArea.Area3DStyle.Perspective = 0;
                            MsChartArea.Area3DStyle.Rotation = 20;
                            MsChartArea.Area3DStyle.Inclination = 0;
                            MsChartArea.Area3DStyle.WallWidth = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "pyramid2d":
                    case "pyramid3d":
                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Pyramid;

                        if (is3D)
                        {
                            // As with the funnel, the pyramid's outside labels on the right, zero
                            // gap and minimum point height are applied only when is3D is true.
                            MsSeries["PyramidLabelStyle"] = "Outside";
                            MsSeries["PyramidOutsideLabelPlacement"] = "Right";
                            MsSeries["PyramidPointGap"] = "0";
                            MsSeries["PyramidMinPointHeight"] = "1";
                            MsChartArea.Area3DStyle.Enable3D = true;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "spline2d":
                    case "spline3d":
                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Spline;

                        if (is3D)
                        {
                            MsChartArea.Area3DStyle.Perspective = 0;
                            MsChartArea.Area3DStyle.Rotation = 30;
                            MsChartArea.Area3DStyle.Inclination = 10;
                            MsChartArea.Area3DStyle.WallWidth = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "stepline2d":
                    case "stepline3d":
                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.StepLine;

                        if (is3D)
                        {
                            MsChartArea.Area3DStyle.Perspective = 0;
                            MsChartArea.Area3DStyle.Rotation = 30;
                            MsChartArea.Area3DStyle.Inclination = 20;
                            MsChartArea.Area3DStyle.WallWidth = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    case "pie2d":
                    case "pie3d":
                        //Create MSChart Object.
                        oChart = new Chart();

                        //Set Chart Type.
                        MsSeries.ChartType = SeriesChartType.Pie;

                         if (is3D)
                        {
                            MsSeries["PieLabelStyle"] = "Inside";
                            MsChartArea.Area3DStyle.Perspective = 0;
                            MsChartArea.Area3DStyle.Enable3D = true;
                            MsChartArea.Area3DStyle.Inclination = 45;
                        }

                        //Add Chart Areas to Chart.
                        oChart.ChartAreas.Add(MsChartArea);

                        //Add series
                        oChart.Series.Add(MsSeries);
                        break;
                    // Table widgets skip MS Chart entirely and go through the grid branch below,
                    // with the same frame built by CreateTable.
                    case "table":
                        oGrid = new UltraWebGrid();
                        break;
                }

                // ApplyMSChartSettings gives the chart its wgt_ ID and pixel size before
                // CreateTable places it. UpdateWidgets later finds the chart by that ID to re-bind
                // it.
                if (oChart != null)
                {
                    ApplyMSChartSettings(oChart, drWidget);
                    CreateTable(drWidget, ref htc, oChart, frmObj);
                }
                else if (oGrid != null)
                {
                    ApplyGridSettingsNew(ref oGrid, drWidget);
                    // The light grey border goes on the hosting cell, because the grid itself only
                    // gets its frame from the wrapper label in CreateTable.
                    htc.BorderColor = "LightGray";
                    CreateTable(drWidget, ref htc, oGrid, frmObj);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : RenderWidget :" + ex.Message);
        }
        finally
        {
            dt = null;
            oChart = null;
        }
    }

    //Render Widget from data Table.
    private void RenderWidget(DataTable dt, string type, DataRow drWidget, ref HtmlTableCell htc,bool is3D, HtmlForm frmObj)
    {
        // UltraChart counterpart of RenderWidgetFromMSChart, keyed by plain names without a 2d/3d
        // suffix (area, bar, column, doughnut, funnel, line, pie, table). is3D selects the 3D
        // chart type and its Transform3D rotation. Styling comes from ApplyChartSettings, and
        // CreateTable then builds the frame around the control.
        HDDatabase hdd = new HDDatabase();
        UltraChart oChart = null;
        UltraWebGrid oGrid = null;

        try
        {
            if (type.Trim() != "")
            {                
                switch(type.Trim().ToLower())
                {
                    case "area":
                        oChart = new UltraChart();
                        // The 3D variants use zero-aligned data and a fixed Transform3D view.
                        // Perspective 0 removes depth distortion, and the X and Y rotations are
                        // angles in degrees.
                        if (is3D)
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.AreaChart3D;
                            oChart.Transform3D.Perspective = 0;
                            oChart.Data.ZeroAligned = true;
                            oChart.Transform3D.XRotation = 130;
                            oChart.Transform3D.YRotation = 15;
                            oChart.Transform3D.ZRotation = 0;
                        }
                        else
                        {                            
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.AreaChart;
                        }
                        break;
                    case "bar":
                        oChart = new UltraChart();
                        if (is3D)
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.BarChart3D;
                            oChart.Data.ZeroAligned = true;
                            oChart.Transform3D.Perspective = 0;
                            oChart.Transform3D.XRotation = 130;
                            oChart.Transform3D.YRotation = 20;
                            oChart.Transform3D.ZRotation = 0;
                        }
                        else
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.BarChart;
                        }
                        break;
                    case "column":
                        oChart = new UltraChart();
                        if (is3D)
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.ColumnChart3D;
                            oChart.Effects.Enabled = true ;
                            oChart.Data.ZeroAligned = true;
                            oChart.Transform3D.Perspective = 0;
                            oChart.Transform3D.XRotation = 130;
                            oChart.Transform3D.YRotation = 20;
                            oChart.Transform3D.ZRotation = 0;
                        }
                        else
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.ColumnChart;
                        }
                        break;
                    case "doughnut":
                        oChart = new UltraChart();
                        if (is3D)
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.DoughnutChart3D ;
                            // OthersCategoryPercent 0 keeps every value as its own slice instead
                            // of grouping small values into one other slice.
                            oChart.DoughnutChart3D .OthersCategoryPercent = 0;
                        }
                        else
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.DoughnutChart;
                            oChart.DoughnutChart .OthersCategoryPercent = 0;
                        }
                        oChart.Transform3D.XRotation = 50;

                        break;
                    case "funnel":
                        oChart = new UltraChart();
                        if (is3D)
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.FunnelChart3D;
                            oChart.FunnelChart3D.OthersCategoryPercent = 0;
                            oChart.ColorModel.Skin.ApplyRowWise = true;
                            oChart.FunnelChart3D.Axis = Infragistics.UltraChart.Shared.Styles.HierarchicalChartAxis.Y;
                            oChart.Data.ZeroAligned = true;
                            oChart.Transform3D.Perspective = 0;
                        }
                        else
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.FunnelChart;
                            oChart.FunnelChart.OthersCategoryPercent = 0;
                        }
                        break;
                    case "line":
                        oChart = new UltraChart();
                        if (is3D)
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.LineChart3D;
                            oChart.LineChart.DrawStyle = Infragistics.UltraChart.Shared.Styles.LineDrawStyle.Line;
                            oChart.LineChart.HighLightLines = true;
                            oChart.Data.ZeroAligned = true;
                            oChart.Transform3D.Perspective = 0;
                            oChart.Transform3D.XRotation = 125;
                            oChart.Transform3D.YRotation = 15;
                            oChart.Transform3D.ZRotation = 0;
                        }
                        else
                        {   
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.LineChart;
                        }
                        break;
                    case "pie":
                        oChart = new UltraChart();
                        if (is3D)
                        {
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.PieChart3D;
                            oChart.PieChart3D.OthersCategoryPercent = 0;
                        }
                        else
                        {   
                            oChart.ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.PieChart;
                            oChart.PieChart.OthersCategoryPercent = 0;
                        }
                        oChart.Transform3D.XRotation = 50;
                        oChart.Transform3D.Light = true;
                        break;
                    case "table":
                        oGrid = new UltraWebGrid();
                        break;
                }

                if (oChart != null)
                {
                    // The background stretch and ApplyChartSettings must run before CreateTable,
                    // which adds the finished chart to the cell.
                    oChart.BackgroundImageStyle = Infragistics.UltraChart.Shared.Styles.ImageFitStyle.StretchToFit;
                    ApplyChartSettings(oChart, drWidget);
                    CreateTable(drWidget, ref htc, oChart, frmObj);
                }
                else if (oGrid != null)
                {
                    ApplyGridSettingsNew(ref oGrid, drWidget);
                    htc.BorderColor = "LightGray";
                    CreateTable(drWidget, ref htc, oGrid, frmObj);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : RenderWidget :" + ex.Message);
        }
        finally
        {
            dt = null;
            oChart = null;
        }
    }

    /// <summary>
    /// Runs the given SQL and passes the rows, with the other arguments, to
    /// RenderWidgetFromMSChart, so type must use the MS Chart names with the 2d/3d suffix. A query
    /// error is logged and nothing is rendered.
    /// </summary>
    private void RenderWidget(String sql,string type, DataRow drWidget, ref HtmlTableCell htc, bool is3D, HtmlForm frmObj)
    {
        DataTable dt = new DataTable();
        HDDatabase hdd = new HDDatabase();
        try
        {
            dt = hdd.GetDataTable(sql);
            RenderWidgetFromMSChart(dt, type, drWidget, ref htc, is3D, frmObj);           
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : RenderWidget :" + ex.Message);
        }
        finally
        {
            hdd = null;
        }
    }

    //Set Widget Source with DataTable and widget objects.
    private void SetWidgetSourceForMSChart(DataTable dt, object Chart, ArrayList arrXAxis, ArrayList  arrYAxis, DataRow drWidget)
    {

        // Binds widget rows to an MS Chart or an UltraWebGrid, the control kinds CreateTable and
        // UpdateWidgets pass in. Charts are cleared first. Types in SeriesBindingCharts then get
        // one series per Y column on the first X column, and other charts get one series of points
        // from the first X and Y columns. No Y column or no rows shows a Data not available
        // annotation instead. A null dt, or a null widget row for a chart, changes nothing.
        try
        {
            if (dt != null)
            {
                if (Chart is Chart)
                {
                    Chart MyChart = (Chart)Chart;

                    if (drWidget != null)
                    {
                        MyChart.Annotations.Clear();
                        foreach (Series oSeries in MyChart.Series)
                        {
                            // Clearing the annotations and points matters on refresh, when
                            // UpdateWidgets re-binds a chart that already holds data or an
                            // empty-data annotation.
                            oSeries.Points.Clear();
                        }
                        string ChartType = drWidget["chart_type"].ToString();
                        // Lower-casing the stored chart_type lets a value like Column3D match the
                        // lower-case list entries.
                        if (SeriesBindingCharts.Contains(ChartType.Trim().ToLower()))
                        {
                            if (arrYAxis.Count > 0 && dt.Rows.Count > 0)
                            {
                                // Binding uses a clone whose X column type is changed to String
                                // before the rows are imported, so ImportRow converts each X value
                                // to text and the chart gets them as labels. The X column must
                                // exist in the rows; otherwise the column indexer returns null and
                                // the assignment throws into the catch.
                                DataTable dtClone = dt.Clone();
                                dtClone.Columns[arrXAxis[0].ToString()].DataType  = typeof(String);
                                foreach (DataRow dr in dt.Rows)
                                {
                                    dtClone.ImportRow(dr);
                                }
                                
                                // Each pass binds Series[i] to Y column i and calls DataBind. A
                                // new empty series of the same chart type is appended only when
                                // another Y column follows. Example: Y columns Sales and Cost bind
                                // Series[0] to Sales, add Series[1], then bind it to Cost. A chart
                                // starting with one series ends with one series per Y column.
                                for (int i = 0; i < arrYAxis.Count; i++)
                                {
                                    MyChart.DataSource = dtClone;
                                    MyChart.Series[i].XValueMember = arrXAxis[0].ToString();
                                    MyChart.Series[i].YValueMembers = arrYAxis[i].ToString();
                                    MyChart.Series[i].Name = arrYAxis[i].ToString();
                                    // Point depth and gap depth shape 3D rendering, and PointWidth
                                    // 0.6 narrows bars and columns to 60% of their slot. The #VALY
                                    // keyword makes each point's tooltip show its Y value.
                                    MyChart.Series[i]["PixelPointDepth"] = "15";
                                    MyChart.Series[i]["PixelPointGapDepth"] = "5";
                                    MyChart.Series[i]["PointWidth"] = "0.6";
                                    MyChart.Series[i].ToolTip = "#VALY";
                                    MyChart.Legends[0].Enabled = true;
                                    MyChart.DataBind();

                                    if (i < arrYAxis.Count - 1)
                                    {
                                        Series qs = new Series();
                                        qs.ChartType = MyChart.Series[i].ChartType;
                                        MyChart.Series.Add(qs);
                                    }

                                    // Looks the area up by the name ChartArea1, relying on the
                                    // single area added in RenderWidgetFromMSChart carrying that
                                    // name. The empty-data branch reaches it by index 0 instead.
                                    MyChart.ChartAreas["ChartArea1"].BackColor = Color.GhostWhite;
                                }
                            }
                            else
                            {
                                // Empty case: a rectangle annotation anchored at 50,50 in
                                // chart-relative percent, so it is centred, replaces the plot. The
                                // legend is hidden because no series has points.
                                MyChart.ChartAreas[0].BackColor = Color.Transparent; 
                                MyChart.Legends[0].Enabled = false;
                                MyChart.AlternateText = "Data not available";

                                RectangleAnnotation rectAnnot = new RectangleAnnotation();
                                rectAnnot.AnchorX = 50;
                                rectAnnot.AnchorY = 50;
                                rectAnnot.Text = "Data not available";

                                rectAnnot.ForeColor = Color.Gray;
                                rectAnnot.Font = new Font("Arial", 9);
                                rectAnnot.LineWidth = 1;
                                rectAnnot.LineColor = Color.LightGray;  
                                rectAnnot.BackColor = Color.WhiteSmoke;
                                MyChart.Annotations.Add(rectAnnot);                                
                            }
                        }
                        else
                        {
                            MyChart.ChartAreas[0].BackColor = Color.Transparent; 
                            if (arrYAxis.Count > 0 && dt.Rows.Count > 0)
                            {
                                // Single-series charts such as pie, doughnut, funnel and pyramid
                                // bind points straight from the row enumeration. X values come
                                // from the first X column, Y values from the first Y column, and
                                // each point's Tooltip from that same Y field. Further Y columns
                                // are ignored on this path.
                                MyChart.Series[0].Points.DataBind(dt.AsEnumerable(), arrXAxis[0].ToString(), arrYAxis[0].ToString(),
                                                     "Tooltip=" + arrYAxis[0].ToString());
                                MyChart.Legends[0].Enabled = true;
                            }
                            else
                            {
                                MyChart.Legends[0].Enabled = false;
                                MyChart.AlternateText = "Data not available";

                                RectangleAnnotation rectAnnot = new RectangleAnnotation();
                                rectAnnot.AnchorX = 50;
                                rectAnnot.AnchorY = 50;
                                rectAnnot.Text = "Data not available";

                                rectAnnot.ForeColor = Color.Gray;
                                rectAnnot.Font = new Font("Arial", 9);
                                rectAnnot.LineWidth = 1;
                                rectAnnot.LineColor = Color.LightGray;  
                                rectAnnot.BackColor = Color.WhiteSmoke;
                                MyChart.Annotations.Add(rectAnnot);                                
                            }
                        }
                    }
                }
                else if (Chart is UltraWebGrid)
                {
                    // The grid binds a copy, so CommonFunctions.encodeData works on the copy and
                    // not on the table the caller still holds, such as the one DisplayDataGrid
                    // later shows.
                    UltraWebGrid objGrid = (UltraWebGrid)Chart;
                    dt = dt.Copy();
                    CommonFunctions.encodeData(dt);
                    objGrid.DataSource = dt;
                    objGrid.DataBind();
                    if (dt.Rows.Count < 1)
                    {
                        objGrid.DisplayLayout.NoDataMessage = "Data not available";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // On failure the chart stays on the page with a transparent plot area and no legend,
            // and the error is logged.
            if (Chart is Chart)
            {
                Chart MyChart = (Chart)Chart;
                MyChart.ChartAreas["ChartArea1"].BackColor = Color.Transparent;
                MyChart.Legends[0].Enabled = false;
            }
            LogWriter.WriteLog("Error : SetWidgetSourceForMSChart :" + ex.Message);
        }
    }

    //Set Widget Source with DataTable and widget objects.
    private void SetWidgetSource(DataTable dt, object Chart, ArrayList arrXAxis, ArrayList arrYAxis, DataRow drWidget)
    {

        // UltraChart and UltraWebGrid version of the binding step. If chart_type is in
        // SeriesBindingCharts (compared exactly as stored) and Y columns exist, all existing
        // series are removed and one NumericSeries per Y column is added, labelled by the first X
        // column. Without Y columns, the whole table is bound with rows and columns swapped. Other
        // chart types bind the whole table as it is, and empty data sets the no-data text.
        try
        {
            if (dt != null)
            {
                if (Chart is UltraChart)
                {
                    UltraChart MyChart = (UltraChart)Chart;

                    if (drWidget != null)
                    {
                        string ChartType = drWidget["chart_type"].ToString();
                        if (SeriesBindingCharts.Contains(ChartType))
                        {
                            if (arrYAxis.Count > 0)
                            {
                                if (MyChart.Series.Count > 0)
                                {
                                    // Removing from the highest index down keeps the remaining
                                    // indexes valid while the collection shrinks.
                                    int ct = MyChart.Series.Count - 1;
                                    for(int i = ct;i >= 0;i--)
                                    {
                                        if (i > -1)
                                        {
                                            MyChart.Series.RemoveAt(i);
                                        }
                                    }
                                }
                                for (int i = 0; i < arrYAxis.Count; i++)
                                {
                                    // Example: X column Month and Y columns Sales and Cost produce
                                    // two series. Each is labelled by Month and valued by its own
                                    // column, and the series Label is the Y column name.
                                    Infragistics.UltraChart.Resources.Appearance.NumericSeries Nameseries =
                                                        new Infragistics.UltraChart.Resources.Appearance.NumericSeries(MyChart);
                                    Nameseries.Data.DataSource = dt;
                                    Nameseries.Data.LabelColumn = arrXAxis[0].ToString();
                                    Nameseries.Data.ValueColumn = arrYAxis[i].ToString();
                                    Nameseries.Label = arrYAxis[i].ToString();
                                    Nameseries.DataBind();
                                    MyChart.Series.Add(Nameseries);
                                    MyChart.Data.DataBind();
                                }

                            }
                            else
                            {
                                MyChart.Data.SwapRowsAndColumns = true;
                                MyChart.DataSource = dt;
                                if (dt.Rows.Count < 1)
                                {
                                    MyChart.EmptyChartText = "Data not available";
                                }

                                MyChart.DataBind();
                            }
                        }
                        else
                        {
                            MyChart.DataSource = dt;
                            if (dt.Rows.Count < 1)
                            {
                                MyChart.EmptyChartText = "Data not available";
                            }
                            MyChart.DataBind();
                        }
                    }
                }
                else if (Chart is UltraWebGrid)
                {
                    UltraWebGrid objGrid = (UltraWebGrid)Chart;
                    objGrid.DataSource = dt;
                    objGrid.DataBind();
                    if (dt.Rows.Count < 1)
                    {
                        objGrid.DisplayLayout.NoDataMessage = "Data not available";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : SetWidgetSource :" + ex.Message);
        }
    }

    //Create Table for holding Ultrachart and DataGrid of widgets.
    private void CreateTable(DataRow drWidgets, ref HtmlTableCell htcResult, object Chart,HtmlForm frmObj)
    {
        // Builds the visible frame of one widget and fills it. The first row holds the
        // HTML-encoded title, an optional parameter icon with a hidden parameter panel, and the
        // action icons; the second row holds the chart or grid. Parameters are read only for query
        // widgets and SQL-based reports, so only those can show the icon. Data is loaded and bound
        // after styling, through GetWidgetData and SetWidgetSourceForMSChart. Nothing is added
        // when Chart or drWidgets is null, and exceptions are swallowed without logging.
        HDDatabase hdd = new HDDatabase();

        try
        {
            HtmlTable MyTable = new HtmlTable();
            // Grids sit in a full-width table with fixed table layout, so the table width and not
            // the cell contents sets the column widths. Charts keep their own pixel size.
            if (Chart is UltraWebGrid)
            {
                MyTable.Width = "100%";
                MyTable.Style.Add("table-layout", "fixed");
            }
            MyTable.CellPadding = 0;
            MyTable.CellSpacing = 0;
            MyTable.Border = 0;

            HtmlTableRow row = new HtmlTableRow();
            HtmlTableCell cell = new HtmlTableCell();
            cell.NoWrap = true;

            if (Chart != null && drWidgets != null)
            {
                // The row and cell created above are replaced here, and only these new ones are
                // added to the table.
                row = new HtmlTableRow();
                cell = new HtmlTableCell();
                cell.NoWrap = true;
                cell.ColSpan = 2;
                
                Hashtable htPassedParam = new Hashtable();
                DataRow drSQL = null;

                if (drWidgets["source_type"].ToString().ToLower() == "query")
                {
                    // Parameter names from the stored SQL go into htPassedParam. drSQL keeps the
                    // sy_report_sql row so the icon and the panel build their controls from the
                    // same definition.
                    DataRow dtMainSql = hdd.GetTableRow("select * from sy_report_sql where af_row_id = '" + drWidgets["source"].ToString() + "'");
                    if (dtMainSql != null)
                    {
                        BuildParameters bParam = new BuildParameters();
                        bParam.GetParametersInHashTable(dtMainSql["report_base_sql"].ToString(), dtMainSql["report_base_param"].ToString(), ref htPassedParam);
                        drSQL = dtMainSql;
                    }
                }
                else if (drWidgets["source_type"].ToString().ToLower() == "report")
                {
                    DataRow dtManReport = hdd.GetTableRow("select * from sy_report where af_row_id = '" + drWidgets["source"].ToString() + "'");
                    if (dtManReport != null)
                    {
                        if (dtManReport["rpt_base_object"].ToString().ToLower() == "true" || dtManReport["rpt_base_object"].ToString().ToLower() == "sql")
                        {
                            // For SQL-based reports, the stored SQL is reached through the
                            // object_id of an sy_report_att row of this report, the same link
                            // GetWidgetData follows.
                            DataRow dtMainSql = hdd.GetTableRow("select * from sy_report_sql where report_base_id =(select top 1 object_id from sy_report_att where rpt_id = '" + dtManReport["af_row_id"].ToString() + "')");
                            if (dtMainSql != null)
                            {
                                BuildParameters bParam = new BuildParameters();
                                bParam.GetParametersInHashTable(dtMainSql["report_base_sql"].ToString(), dtMainSql["report_base_param"].ToString(), ref htPassedParam);
                                drSQL = dtMainSql;
                            }
                        }
                    }
                }

                //First Table to hold Widget Name.
                HtmlTable MyTableHeader = new HtmlTable();
                MyTableHeader.CellPadding = 0;
                MyTableHeader.CellSpacing = 0;
                MyTableHeader.Border = 0;

                HtmlTableRow headerRow = new HtmlTableRow();
                HtmlTableCell headerCell = new HtmlTableCell();
                headerCell.NoWrap = true;

                System.Web.UI.WebControls.Label lblColumn = new System.Web.UI.WebControls.Label();
                // HTML-encoding the stored header means markup in it is shown as text rather than
                // rendered.
                lblColumn.Text = HttpUtility.HtmlEncode(drWidgets["header"].ToString());

                headerCell.Controls.Add(new LiteralControl("&nbsp;"));
                headerCell.Controls.Add(lblColumn);
                headerCell.Attributes.Add("class", "Grid_Header");
                
                headerRow.Controls.Add(headerCell);

                headerCell = new HtmlTableCell();
                headerCell.NoWrap = true;
                if (drSQL != null)
                {
                    // AddParameterIcon and AddParameters both check htPassedParam.Count, so a
                    // source without parameters gets neither the icon nor the panel.
                    AddParameterIcon(ref headerCell, drWidgets, drSQL, htPassedParam);
                }
                headerCell.Align = "right";
                headerRow.Controls.Add(headerCell);

                MyTableHeader.Controls.Add(headerRow);

                //Second Table to hold action icons
                HtmlTable MyTable2 = new HtmlTable();
                MyTable2.Width = "100%";
                MyTable2.CellPadding = 0;
                MyTable2.CellSpacing = 0;
                MyTable2.Border = 0;

                HtmlTableRow hRow = new HtmlTableRow();
                HtmlTableCell hCell = new HtmlTableCell();
                hCell.NoWrap = true;
                hCell.Attributes.Add("class", "Grid_Header");
                
                hCell.Controls.Add(MyTableHeader);
                hRow.Controls.Add(hCell);

                hCell = new HtmlTableCell();
                hCell.Attributes.Add("class", "Grid_Header");
                if (drSQL != null)
                {
                    // The panel goes into headerCell, the right-hand cell of the title table that
                    // is already in headerRow, so it sits next to its icon. hCell only carries the
                    // Grid_Header class.
                    AddParameters(ref headerCell, drWidgets, drSQL, htPassedParam, frmObj);
                }
                // getHeaderIcons returns a new cell. The row therefore holds, in order, the title
                // table, the icon cell and hCell.
                hRow.Controls.Add(getHeaderIcons(drSQL, drWidgets));
                hRow.Controls.Add(hCell);

                MyTable2.Controls.Add(hRow);
                
                cell.Controls.Add(MyTable2);
                row.Controls.Add(cell);
                MyTable.Controls.Add(row);

                row = new HtmlTableRow();
                cell = new HtmlTableCell();
                // The chart row's cell gets a predictable ID built from td_WidgetChart_ and the
                // widget id.
                cell.ID = "td_WidgetChart_" + drWidgets["af_row_id"].ToString();
                cell.NoWrap = true;
                cell.ColSpan = 2;

                #region Apply Chart Attributes
                string strWidgetSQL = "";
                DataTable dtWidgetData = new DataTable();
                ArrayList arrxAxis = new ArrayList();
                ArrayList arrYAxis = new ArrayList();
                // frmObj is handed to GetWidgetData, which passes it to
                // BuildParameters.updateParameters while building the SQL. UpdateWidgets repeats
                // these same two calls when the OK button refreshes a widget.
                GetWidgetData(drWidgets, ref strWidgetSQL, ref dtWidgetData, frmObj, ref arrxAxis, ref arrYAxis);
                SetWidgetSourceForMSChart(dtWidgetData, Chart, arrxAxis, arrYAxis, drWidgets);
                
                #endregion

                //Add Widgets Render to Table.
                string strMyURl = HttpContext.Current.Request.Url.AbsoluteUri.ToString();
                // On the WidgetsView page the raw rows also go to that page's GridView through
                // DisplayDataGrid, which removes any af_row_id column from this same table.
                if (strMyURl.Contains("WidgetsView.aspx?"))
                {
                    DisplayDataGrid(dtWidgetData, ref frmObj);
                }
                
                // Only MS Chart and UltraWebGrid objects are placed into the second row. Charts
                // get a light grey border before being added.
                if (Chart is Chart)
                {
                    Chart MyChart = (Chart)Chart;
                    MyChart.BorderlineColor = Color.LightGray;
                    cell.Controls.Add(MyChart);
                    row.Controls.Add(cell);
                    MyTable.Controls.Add(row);
                }
                else if (Chart is UltraWebGrid)
                {
                    UltraWebGrid grd = (UltraWebGrid)Chart;
                    grd.BorderColor = Color.LightGray;
                    // The grid is wrapped in a label with 100% height and a 1 px light grey
                    // border, which gives it a frame inside the cell.
                    Label lLayout = new Label();
                    lLayout.Height = Unit.Percentage(100);
                    lLayout.BorderColor = Color.LightGray;
                    lLayout.BorderWidth = Unit.Pixel(1);
                    lLayout.Controls.Add(grd);
                    cell.Controls.Add(lLayout);
                    row.Controls.Add(cell);
                    MyTable.Controls.Add(row);
                }
            }

            // The outer table is attached only if rows were added, and rows are added only when
            // both Chart and drWidgets were given.
            if (MyTable.Controls.Count > 0)
            {
                htcResult.Controls.Add(MyTable);
            }
        }
        catch
        {
        }
        finally
        {
            hdd = null;
        }
    }

    /// <summary>
    /// Builds the right-hand header cell with two links that open WidgetsView.aspx in a new window
    /// for this widget: Action=data for the result rows and Action=view for a larger chart. On
    /// WidgetsView itself the links are left out, and a spacer is added either way. An exception
    /// leaves whatever was already added and returns the cell.
    /// </summary>
    private HtmlTableCell getHeaderIcons(DataRow drInput, DataRow drWidgets)
    {
        HtmlTableCell cell = new HtmlTableCell();
        try
        {
            cell.NoWrap = true;
            string strMyURl = HttpContext.Current.Request.Url.AbsoluteUri.ToString();
            if (!strMyURl.Contains("WidgetsView.aspx?"))
            {
                // The link base is the current absolute URI cut just after its last slash, so
                // WidgetsView.aspx is addressed in the same folder as the current page.
                string strURL = strMyURl.Substring(0, (HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf('/') + 1));
                HyperLink hylnk = new HyperLink();
                hylnk.ID = "btnPopupData" + drWidgets["af_row_id"].ToString();
                hylnk.ImageUrl = "Images/table-export-icon-16.png";
                hylnk.ToolTip = "Data Result Display";
                hylnk.Target = "_Blank";
                hylnk.NavigateUrl = strURL + "WidgetsView.aspx?pk=" + drWidgets["af_row_id"].ToString() + "&Action=data";
                cell.Controls.Add(hylnk);
                cell.Controls.Add(new LiteralControl("&nbsp;"));

                hylnk = new HyperLink();
                hylnk.ID = "btnPopupWgt" + drWidgets["af_row_id"].ToString();
                hylnk.ImageUrl = "Images/newWindow21.gif";
                hylnk.ToolTip = "Larger Widgets View";
                hylnk.Target = "_Blank";
                hylnk.NavigateUrl = strURL + "WidgetsView.aspx?pk=" + drWidgets["af_row_id"].ToString() + "&Action=view";
                cell.Controls.Add(new LiteralControl("&nbsp;"));
                cell.Controls.Add(hylnk);
            }
                cell.Controls.Add(new LiteralControl("&nbsp;"));
            cell.Attributes.Add("class", "Grid_Header");
            cell.Align = "Right";
        }
        catch (Exception){ }

        return cell;
    }

    /// <summary>
    /// Fixed-size grid styling. It sets the ID to wgt_ plus the widget id, 800 px width, 300 px
    /// frame and grid height, client-side sorting, theme CSS classes for rows, and the objGrid_Load
    /// handler for theme colours. A null drWidget throws on the ID line, and the swallowed
    /// exception skips everything after it. RenderWidgetFromMSChart and RenderWidget use
    /// ApplyGridSettingsNew instead.
    /// </summary>
    private void ApplyGridSettings(ref UltraWebGrid objGrid, DataRow drWidget)
    {
        try
        {
            if (objGrid != null)
            {
                objGrid.ID = "wgt_" + drWidget["af_row_id"].ToString();
                objGrid.Width = Unit.Pixel(800);
                objGrid.GridLines = Infragistics.WebUI.UltraWebGrid.UltraGridLines.Both ;
                objGrid.CellPadding = 0;
                objGrid.CellSpacing = 0;
                string colrBack = getCSSPropertyValue("Grid_Header", "background-color");
                objGrid.DisplayLayout.ScrollBarView = Infragistics.WebUI.UltraWebGrid.ScrollBarView.Both;
                objGrid.DisplayLayout.RowSelectorsDefault = RowSelectors.Yes;
                objGrid.DisplayLayout.AllowColSizingDefault = AllowSizing.Free;
                objGrid.DisplayLayout.AllowDeleteDefault = AllowDelete.Yes;
                objGrid.DisplayLayout.StationaryMarginsOutlookGroupBy = true;
                objGrid.DisplayLayout.ViewType = Infragistics.WebUI.UltraWebGrid.ViewType.OutlookGroupBy;
                objGrid.DisplayLayout.RowSizingDefault = AllowSizing.Free;
                objGrid.DisplayLayout.TableLayout = Infragistics.WebUI.UltraWebGrid.TableLayout.Fixed;
                objGrid.DisplayLayout.NoDataMessage = "No Data Available";
                objGrid.DisplayLayout.RowHeightDefault = Unit.Pixel(23);
                objGrid.DisplayLayout.FrameStyle.BorderColor = Color.LightGray;
                objGrid.DisplayLayout.FrameStyle.BorderWidth = Unit.Pixel(1);
                objGrid.DisplayLayout.FrameStyle.Height = Unit.Pixel(300);
                objGrid.DisplayLayout.Grid.Width = Unit.Percentage(100);
                objGrid.DisplayLayout.Grid.Height = Unit.Pixel(300);
                objGrid.DisplayLayout.Grid.BorderColor = Color.LightGray;
                objGrid.DisplayLayout.Grid.CellPadding = 0;
                objGrid.DisplayLayout.Grid.CellSpacing = 0;
                objGrid.Load += new EventHandler(objGrid_Load);
                objGrid.DisplayLayout.AllowSortingDefault = AllowSorting.OnClient;
                objGrid.DisplayLayout.RowStyleDefault.CssClass="controlfont";
                objGrid.DisplayLayout.RowAlternateStyleDefault.CssClass = "Grid_Row1";
                objGrid.DisplayLayout.Rows.Band.RowStyle.CssClass = "controlfont";
            }
        }
        catch { }
    }

    /// <summary>
    /// Runs when the grid's Load event fires, after the settings methods, so values set here take
    /// precedence. It sets header back and fore colours and the alternate-row colour from the theme
    /// CSS, and forces the font and fixed layout. Size follows bWidgetPage. Exceptions here, such
    /// as a missing session theme in getCSSContent, are not caught in this handler.
    /// </summary>
    private void objGrid_Load(object sender, EventArgs e)
    {
        UltraWebGrid obj = (UltraWebGrid)sender;
        string colrBack = getCSSPropertyValue("Grid_Header", "background-color");
        string colrFore = getCSSPropertyValue("Grid_Header", "COLOR");
        obj.DisplayLayout.HeaderStyleDefault.BackColor = Color.FromName(colrBack);
        obj.DisplayLayout.HeaderStyleDefault.ForeColor = Color.FromName(colrFore);
        string colrRow1 = getCSSPropertyValue("Grid_Row1", "background-color");
        obj.DisplayLayout.RowAlternateStyleDefault.BackColor = Color.FromName(colrRow1);
        obj.DisplayLayout.AllowSortingDefault = AllowSorting.OnClient;
        
        obj.DisplayLayout.TableLayout = Infragistics.WebUI.UltraWebGrid.TableLayout.Fixed;
        obj.DisplayLayout.Grid.DisplayLayout.TableLayout = Infragistics.WebUI.UltraWebGrid.TableLayout.Fixed;
        obj.DisplayLayout.FrameStyle.Font.Size = FontUnit.XXSmall; 
        obj.DisplayLayout.FrameStyle.Font.Name = "Arial";
        // bWidgetPage true, for single-widget pages and previews, gives 100% width by 500 px
        // height. A dashboard cell gets 400 by 300 px.
        if (bWidgetPage)
        {
            obj.Width = Unit.Percentage(100);
            obj.Height = Unit.Pixel(500);
        }
        else
        {
            obj.Width = Unit.Pixel(400);
            obj.Height = Unit.Pixel(300);
        }
        obj.Browser = BrowserLevel.Xml;
    }

    /// <summary>
    /// Gives an MS Chart its identity, size and look. The ID is wgt_ plus the widget id, the key
    /// UpdateWidgets searches for. It also sets image-tag rendering, a light grey legend and
    /// border, and grey axis lines on ChartArea1. WidgetsView gets 910 by 450 px and other pages
    /// 400 by 300 px. It must run after the chart area is added, because the axis settings look the
    /// area up by name.
    /// </summary>
    private void ApplyMSChartSettings(object chart, DataRow drWidget)
    {
        Legend chartLegend = new Legend();
        try
        {
            if (chart is Chart)
            {
                Chart uChart = (Chart)chart;
                uChart.ID = "wgt_" + drWidget["af_row_id"].ToString();
                uChart.RenderType = RenderType.ImageTag;
                // The negative z-index keeps the chart image below positioned elements, such as
                // the absolutely positioned parameter panel with z-index 1.
                uChart.Style.Add(HtmlTextWriterStyle.ZIndex, "-4");
                chartLegend.BorderColor = Color.LightGray;
                // The legend is added here, and SetWidgetSourceForMSChart later turns Legends[0]
                // on or off depending on whether there is data.
                uChart.Legends.Add(chartLegend);

                string strMyURl = HttpContext.Current.Request.Url.AbsoluteUri.ToString();
                if (!strMyURl.Contains("WidgetsView.aspx?"))
                {
                    uChart.Width = Unit.Pixel(400);
                    uChart.Height = Unit.Pixel(300);
                }
                else
                {
                    uChart.Width = Unit.Pixel(910);
                    uChart.Height = Unit.Pixel(450);
                }

                uChart.BackColor = Color.White;
                uChart.BorderlineColor = Color.LightGray;
                uChart.BorderlineDashStyle = ChartDashStyle.Solid;
                uChart.BorderlineWidth = 1;
                // VariableCount lets the chart choose how many Y-axis intervals to show for the
                // plot size, and IntervalType Auto lets it pick the interval unit.
                uChart.ChartAreas["ChartArea1"].AxisY.IntervalAutoMode = IntervalAutoMode.VariableCount;
                uChart.ChartAreas["ChartArea1"].AxisY.IntervalType = DateTimeIntervalType.Auto;
                uChart.ChartAreas["ChartArea1"].AxisY.MajorGrid.Enabled = true;
                uChart.ChartAreas["ChartArea1"].AxisY.MajorGrid.LineColor = Color.LightGray;
                uChart.ChartAreas["ChartArea1"].AxisY.MajorTickMark.LineColor = Color.LightGray;
                uChart.ChartAreas["ChartArea1"].AxisY.LineColor = Color.LightGray;
                uChart.ChartAreas["ChartArea1"].AxisX.MajorGrid.Enabled = true;
                uChart.ChartAreas["ChartArea1"].AxisX.MajorGrid.LineColor = Color.LightGray;
                uChart.ChartAreas["ChartArea1"].AxisX.LineColor = Color.LightGray;
                uChart.ChartAreas["ChartArea1"].AxisX.MajorTickMark.LineColor = Color.LightGray; 
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : ApplyMSChartSettings :" + ex.Message);
        }
    }

    /// <summary>
    /// UltraChart styling. It sets the ID to wgt_ plus the widget id, session image deployment,
    /// handlers for draw and invalid-data events, the 21-colour palette from CustomPaintElements at
    /// alpha 150, and zero-aligned data. Width is 100% outside WidgetsView and 900 by 450 px on it.
    /// An empty show_legend hides the legend. An unknown legend_position falls back to right, and
    /// an empty one keeps the chart default. Exceptions are swallowed.
    /// </summary>
    private void ApplyChartSettings(object chart, DataRow drWidget)
    {
        try
        {
            if (chart is UltraChart)
            {
                UltraChart uChart = (UltraChart)chart;
                uChart.ID = "wgt_" + drWidget["af_row_id"].ToString();
                // Session deployment keeps the rendered chart image in session state instead of
                // writing an image file to disk.
                uChart.DeploymentScenario.Scenario = Infragistics.UltraChart.Shared.Styles.ImageDeploymentScenario.Session;
                uChart.DeploymentScenario.RenderingType = Infragistics.UltraChart.Shared.Styles.RenderingType.AC;
                uChart.Style.Add(HtmlTextWriterStyle.ZIndex, "-4");
                uChart.Legend.BorderColor = Color.LightGray;
				
				string strMyURl = HttpContext.Current.Request.Url.AbsoluteUri.ToString();
				if (!strMyURl.Contains("WidgetsView.aspx?"))
                {
                uChart.Width = Unit.Percentage(100);
                }
                else
                {
                    uChart.Width = Unit.Pixel(900);
                    uChart.Height = Unit.Pixel(450);
                }

                uChart.Tooltips.Display = Infragistics.UltraChart.Shared.Styles.TooltipDisplay.MouseMove;
                uChart.InvalidDataReceived += new Infragistics.UltraChart.Shared.Events.ChartDataInvalidEventHandler(ObjChart_InvalidDataReceived);
                uChart.ChartDrawItem += new Infragistics.UltraChart.Shared.Events.ChartDrawItemEventHandler(ObjChart_ChartDrawItem);
                
	            uChart.ColorModel.ModelStyle = Infragistics.UltraChart.Shared.Styles.ColorModels.Custom;
                uChart.ColorModel.Skin.PaintElement = CustomPaintElements();
                uChart.ColorModel.Scaling = Infragistics.UltraChart.Shared.Styles.ColorScaling.Automatic;
                uChart.ColorModel.AlphaLevel = 150;

                uChart.Data.ZeroAligned = true;

                if (drWidget != null)
                {
                    // An empty show_legend counts as hidden. Other text must parse as a boolean,
                    // or the swallowed exception skips the legend position.
                    uChart.Legend.Visible = drWidget["show_legend"].ToString().Trim() != "" ? Convert.ToBoolean(drWidget["show_legend"].ToString()) : false;
                    if (drWidget["legend_position"].ToString().Trim() != "")
                    {

                        switch (drWidget["legend_position"].ToString().ToLower())
                        {
                            case "left":
                                uChart.Legend.Location = Infragistics.UltraChart.Shared.Styles.LegendLocation.Left;
                                break;
                            case "right":
                                uChart.Legend.Location = Infragistics.UltraChart.Shared.Styles.LegendLocation.Right;
                                break;
                            case "top":
                                uChart.Legend.Location = Infragistics.UltraChart.Shared.Styles.LegendLocation.Top;
                                break;
                            case "bottom":
                                uChart.Legend.Location = Infragistics.UltraChart.Shared.Styles.LegendLocation.Bottom;
                                break;
                            default:
                                uChart.Legend.Location = Infragistics.UltraChart.Shared.Styles.LegendLocation.Right;
                                break;
                        }
                    }
                }
            }
        }
        catch { }
    }

    private void ObjChart_ChartDrawItem(object sender, Infragistics.UltraChart.Shared.Events.ChartDrawItemEventArgs e)
    {
        Infragistics.UltraChart.Shared.Primitives.Primitive item = e.Primitive;
    }

    /// <summary>
    /// Replaces UltraChart's own invalid-data message with centred, wrapped black text reading Data
    /// not Available.
    /// </summary>
    private void ObjChart_InvalidDataReceived(object sender, Infragistics.UltraChart.Shared.Events.ChartDataInvalidEventArgs e)
    {
        e.LabelStyle.FontColor = Color.Black;
        e.LabelStyle.VerticalAlign = StringAlignment.Center;
        e.LabelStyle.WrapText = true;
        e.LabelStyle.HorizontalAlign = StringAlignment.Center;
        e.LabelStyle.Font = new Font("Arial", 1.6f);
        e.Text = "Data not Available";
    }

    /// <summary>
    /// Public entry for one widget. It loads the sy_widgets row and derives is3D from chart_type
    /// containing 3D in any case, renders the widget into htcResult, and sets the cell tooltip to
    /// the description. With bCheckActiveStatus true, an empty or false active flag shows an
    /// inactive placeholder instead. With it false, as in designer previews, the flag is not
    /// checked and bWidgetPage is set for the large grid size. A non-boolean active value throws,
    /// is logged, and renders nothing.
    /// </summary>
    public void GenerateWidgets(string strDBafrowid, ref HtmlTableCell htcResult, bool is3D, HtmlForm frmObj, bool bCheckActiveStatus)
    {
        HDDatabase hdd = new HDDatabase();
        DataTable dtWidgets = new DataTable();
        try
        {
            if (strDBafrowid.Trim() != "")
            {
                // Single quotes in the id are doubled so the value stays inside the SQL string
                // literal.
                string strSql = "select * from sy_widgets where af_row_id = '" + strDBafrowid.Replace("'", "''") + "'";
                dtWidgets = hdd.GetDataTable(strSql);
                if (dtWidgets != null && dtWidgets.Rows.Count > 0)
                {
                    DataRow drWidget = dtWidgets.Rows[0];
                    is3D = (drWidget["chart_type"].ToString().ToUpper().Contains("3D")) ? true : false;
                    if (bCheckActiveStatus)
                    {
                        bool bWidgetPageStatus = (drWidget["active"].ToString() != "") ? Convert.ToBoolean(drWidget["active"].ToString()) : false;
                        if (bWidgetPageStatus)
                        {
                            #region Draw MS Chart
                            DataTable res = new DataTable();
                            // An empty table is passed because the rows are loaded later, inside
                            // CreateTable.
                            RenderWidgetFromMSChart(res, drWidget["chart_type"].ToString(), drWidget, ref htcResult, is3D, frmObj);
                            #endregion
                        }
                        else
                        {
                            RenderNonActiveWidget(ref htcResult, drWidget["name"].ToString(), drWidget["header"].ToString());
                        }
                    }
                    else
                    {
                        bWidgetPage = true;
                        DataTable res = new DataTable();
                        RenderWidgetFromMSChart(res, drWidget["chart_type"].ToString(), drWidget, ref htcResult, is3D, frmObj);
                    }
                  
                    // The description becomes the cell's title attribute, so the browser shows it
                    // as a tooltip over the whole widget.
                    htcResult.Attributes.Add("title", drWidget["description"].ToString());
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GenerateWidgets :" + ex.Message);
        }
        finally
        {
            hdd = null;
            dtWidgets = null;
        }
    }

    /// <summary>
    /// Shows an inactive widget as a two-row table: the HTML-encoded header in a Grid_Header cell,
    /// then a bordered 300 px message naming the widget. No wgt_ control is created, so
    /// UpdateWidgets passes this widget by on refresh.
    /// </summary>
    private void RenderNonActiveWidget(ref HtmlTableCell htc, string Name, string header)
    {
        try
        {
            HtmlTable MyTable = new HtmlTable();
            MyTable.Width = "100%";
            //first Row
            HtmlTableRow r1 = new HtmlTableRow();
            HtmlTableCell c1 = new HtmlTableCell();
            System.Web.UI.WebControls.Label lblColumn = new System.Web.UI.WebControls.Label();
            lblColumn.Text = HttpUtility.HtmlEncode(header);
            c1.Controls.Add(lblColumn);
            c1.Attributes.Add("class", "Grid_Header");
            r1.Controls.Add(c1);
            MyTable.Controls.Add(r1);
            //Second Row
            c1 = new HtmlTableCell();
            r1 = new HtmlTableRow();
            c1.VAlign = "Center";
            c1.Align = "center";
            lblColumn = new System.Web.UI.WebControls.Label();
            lblColumn.Text = "The widget \"" + HttpUtility.HtmlEncode(Name) + "\" is inactive.";
            lblColumn.CssClass = "controllabelfont";
            lblColumn.BorderColor = Color.LightGray;
            lblColumn.BorderWidth = Unit.Pixel(1);
            lblColumn.Height = Unit.Pixel(300);
            lblColumn.Width = Unit.Percentage(100);
            c1.Controls.Add(lblColumn);
            r1.Controls.Add(c1);
            MyTable.Controls.Add(r1);
            htc.BorderColor = "LightGray";
            htc.Controls.Add(MyTable);

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : RenderNonActiveWidget : " + ex.Message);
        }
    }

    #region "Functions to render CSS Class "

    /// <summary>
    /// Reads one property from the theme stylesheet by plain text search rather than CSS parsing.
    /// getCSSClass returns the text after the class name up to the next }, the property name is
    /// located in it, and the value is everything between the following : and the next ;. Example:
    /// '.Grid_Header { background-color: Navy; }' gives ' Navy', leading space included. A missing
    /// file, class or property returns empty. A property with no ; after it makes Substring throw
    /// to the caller.
    /// </summary>
    public string getCSSPropertyValue(string ClassName, string Property)
    {
        string retVal = "";
        string strCSSContent = getCSSContent();
        if (strCSSContent != "")
        {
            string ClassContent = getCSSClass(strCSSContent, ClassName);
            if (ClassContent != "")
            {
                int pos1 = 0;
                int pos2 = 0;
                if (ClassContent.Contains(Property))
                {
                    pos1 = ClassContent.IndexOf(Property);
                    pos1 = ClassContent.IndexOf(":", pos1);
                    pos1 = pos1 + 1;
                    pos2 = ClassContent.IndexOf(";", pos1 + 1);
                    retVal = ClassContent.Substring(pos1, pos2 - pos1);
                }
            }
        }
        return retVal;
    }

    private string getCSSContent()
    {
        // The stylesheet path is the current request's folder plus App_Themes\<theme>\<name>.css,
        // where name is the session theme lower-cased with theme removed. Example: theme BlueTheme
        // reads App_Themes\BlueTheme\blue.css. A missing session theme throws a
        // NullReferenceException to the caller; a missing file gives an empty string.
        string strfile = HttpContext.Current.Server.MapPath(".") + "\\App_Themes\\" + HttpContext.Current.Session["theme"].ToString() + "\\" + HttpContext.Current.Session["theme"].ToString().ToLower().Replace("theme", "") + ".css";
        string strCSSContent = "";
        if (System.IO.File.Exists(strfile))
        {
            System.IO.StreamReader str = System.IO.File.OpenText(strfile);
            strCSSContent = str.ReadToEnd();
            str.Close();
            str.Dispose();
        }
        return strCSSContent;
    }

    /// <summary>
    /// Returns the text between the first occurrence of ClassName and the next }, excluding the
    /// name itself. Example: for 'a.Grid_Header{color:red}' and Grid_Header the result is
    /// '{color:red'. If no } follows, IndexOf returns -1 and Substring throws to the caller.
    /// </summary>
    private string getCSSClass(string CSSContent, string ClassName)
    {
        int pos1 = 0;
        int pos2 = 0;
        string strclsContent = "";
        if (CSSContent.Contains(ClassName))
        {
            pos1 = CSSContent.IndexOf(ClassName);
            pos2 = CSSContent.IndexOf("}", pos1);
            strclsContent = CSSContent.Substring(pos1 + ClassName.Length, (pos2 - pos1) - ClassName.Length);
        }
        return strclsContent;
    }

    #endregion


    //Function to store columnname and caption in a Hashtable
    private void HashColumnNames(ref Hashtable htCaptions, DataTable dtSource)
    {
        // Maps each attribute's attrib_id to its caption. When an attrib_id repeats, the first row
        // keeps its caption; both callers order their rows by attrib_sequence. GetWidgetData uses
        // the map to rename columns, and GetWidgetQuery returns it.
        try
        {
            if (dtSource != null && dtSource.Rows.Count > 0)
            {
                foreach (DataRow dr in dtSource.Rows)
                {
                    if (!htCaptions.Contains(dr["attrib_id"].ToString()))
                    {
                        htCaptions.Add(dr["attrib_id"].ToString(), dr["caption"].ToString());
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : HashColumnNames :" + ex.Message);
        }
    }

    //Function to Replace Column Captions by Hashtable values.
    private DataTable ReplaceColumnCaptions(Hashtable htCaptions, ref DataTable dtSource)
    {
        // Renames each result column whose current name is a key in htCaptions to the mapped
        // caption, and leaves other columns as they are. The key lookup is case-sensitive. A
        // caption equal to another existing column name makes the rename throw out of this method,
        // which has no catch of its own.
        if (htCaptions != null && htCaptions.Count > 0 && dtSource != null)
        {
            foreach (DataColumn dc in dtSource.Columns)
            {
                if (htCaptions.Contains(dc.ColumnName))
                {
                    dtSource.Columns[dc.ColumnName].ColumnName = htCaptions[dc.ColumnName].ToString();
                    dtSource.AcceptChanges();
                }
            }
        }
        return dtSource;
    }

    //Functoin to Remove Columns which are not holded in the passed Hasht=table.
    private DataTable RemoveColumns(Hashtable htCaption, ref DataTable dtSource)
    {
        // Keeps only the columns whose names appear among the caption values, which is why it runs
        // after ReplaceColumnCaptions. The work is done on a copy that is written back through
        // dtSource; GetWidgetData relies on that write-back, not on the return value. With a null
        // or empty map, dtSource is left as it was and an empty new table is returned.
        DataTable dtTargeTable = new DataTable();
        try
        {
            if (htCaption != null && htCaption.Count > 0 && dtSource != null)
            {
                dtTargeTable = dtSource.Copy();
                foreach (DataColumn dc in dtSource.Columns)
                {
                    if (!htCaption.ContainsValue(dc.ColumnName))
                    {
                        dtTargeTable.Columns.Remove(dc.ColumnName);
                        dtTargeTable.AcceptChanges();
                    }
                }
                dtSource = dtTargeTable.Copy();
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : RemoveColumns :" + ex.Message);
        }
        return dtTargeTable;
    }

    //Function to get Control Bind Values.
    private DataTable GetBindFields(DataTable dtPgCtr)
    {
        // Collects every non-blank control_bind_id from the page controls into a quoted,
        // comma-separated list and loads the matching sy_bnd rows in one query. Example: bind ids
        // b1 and b2 give bind_id in ('b1','b2'). Null input, or no bound controls, returns an
        // empty table with no columns; callers only Select from it after finding a control with a
        // bind id.
        DataTable dt = new DataTable();
        HDDatabase hdd = new HDDatabase();
        try
        {
            string bIND_ID = "";
            if (dtPgCtr != null && dtPgCtr.Rows.Count > 0)
            {
                foreach (DataRow dr in dtPgCtr.Rows)
                {
                    if (dr["control_bind_id"].ToString().Trim() != "")
                    {
                        bIND_ID = bIND_ID + "'" + dr["control_bind_id"].ToString() + "',";
                    }
                }
                if (bIND_ID.EndsWith(","))
                {
                    bIND_ID = bIND_ID.TrimEnd(',');
                }
                if (bIND_ID.Trim() != "")
                {
                    string strSql = "select * from sy_bnd where bind_id in (" + bIND_ID + ")";
                    dt = hdd.GetDataTable(strSql);
                }
            }
        }
        catch(Exception ex)
        {
            LogWriter.WriteLog("Error : GetBindFields :" + ex.Message);
        }
        finally
        {
            hdd = null;
        }

        return dt;
    }

    /// <summary>
    /// Returns master_obj, display_att, attrib_id and attrib_name from sy_obj_mas_detail for the
    /// object named by the report row's object_id. An exception is logged and leaves the empty
    /// table created at the start.
    /// </summary>
    private DataTable getMasterDetail(DataRow drReport)
    {
        DataTable dt = new DataTable();
        HDDatabase hdd = new HDDatabase();
        try
        {
            string strQuery = "select master_obj,display_att,attrib_id,attrib_name from sy_obj_mas_detail ";
            strQuery = strQuery + "where object_id=(select af_row_id from sy_obj where object_id='" + drReport["object_id"].ToString() +"')";
            dt = hdd.GetDataTable(strQuery);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getMasterDetail : Error : " + ex.Message);  
        }
        finally
        {
            hdd = null;
        }
        return dt;
    }

    //To add Parameter icon.
    private void AddParameterIcon(ref  HtmlTableCell htc, DataRow drWidget, DataRow drSQL, Hashtable htParam)
    {
        // Adds the clickable parameter icon to the header cell when the source has parameters. Its
        // onclick calls ShowDivForActions with Param_ plus the widget id, the ID AddParameters
        // gives the hidden panel, so both places must build that ID the same way.
        try
        {
            if (htParam.Count > 0)
            {
                HtmlTable tbl = new HtmlTable();
                tbl.Width = "100%";
                tbl.CellPadding = 0;
                tbl.CellSpacing = 0;
                tbl.Border = 0;

                HtmlTableRow tr = new HtmlTableRow();
                HtmlTableCell td = new HtmlTableCell();

                System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
                // The image is written as raw markup in the label text, so the label provides the
                // click handler, tooltip and hand cursor class around it.
                lbl.Text = "<img src=\"Images/action_24.GIF\" alt=\"Show Parameters\"></img>";
                lbl.ToolTip = "Click here for Parameters";
                lbl.ID = "img_Param_" + drWidget["af_row_id"].ToString();
                lbl.Attributes.Add("onclick", "javascript:ShowDivForActions('Param_" + drWidget["af_row_id"].ToString() + "');");
                lbl.CssClass = "controlfont handCursor";
                td.Align = "right";
                td.Controls.Add(lbl);
                tr.Controls.Add(td);
                tbl.Controls.Add(tr);
                htc.Controls.Add(tbl);
                htc.Align = "right";
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddParameterIcon :" + ex.Message );
        }

    }

    //To add Parameter section of the widgets. this section will be seen when click on Parameter Section.
    private void AddParameters(ref HtmlTableCell htc, DataRow drWidget, DataRow drSQL, Hashtable htParam, HtmlForm frmObj)
    {

        // Builds the parameter panel. It is a Panel with ID Param_ plus the widget id, hidden with
        // display:none and absolutely positioned at z-index 1, so once the icon's script shows it,
        // it floats over the chart. CreateParameterControls fills its inner cell and adds the OK
        // button that triggers the refresh.
        try 
        {
            if (htParam.Count > 0)
            {
                HtmlTable tblMain = new HtmlTable();
                HtmlTableRow tr1 = new HtmlTableRow();
                HtmlTableCell td1 = new HtmlTableCell();
                td1.NoWrap = true;
                tblMain.Width = "100%";
                tblMain.BorderColor = "LightGray";
                tblMain.CellSpacing = 0;
                tblMain.CellPadding = 0;
                tblMain.Border = 0;
                tr1.Controls.Add(td1);
                tblMain.Controls.Add(tr1);

                td1 = new HtmlTableCell();
                td1.NoWrap = true;
                tr1 = new HtmlTableRow();

                System.Web.UI.WebControls.Panel pnl = new System.Web.UI.WebControls.Panel();
                pnl.ID = "Param_" + drWidget["af_row_id"].ToString();
                pnl.Style.Add("display", "none");
                pnl.Style.Add(HtmlTextWriterStyle.Position, "absolute");
                pnl.Style.Add(HtmlTextWriterStyle.ZIndex, "1");
                pnl.Style.Add("float", "left");
                pnl.BorderWidth = Unit.Pixel(2);
                pnl.BorderColor = Color.LightGray;
                pnl.EnableViewState = true;

                HtmlTable tbl = new HtmlTable();
                tbl.Width = "100%";
                tbl.Border = 0;
                tbl.CellSpacing = 0;
                tbl.CellPadding = 0;

                HtmlTableRow tr = new HtmlTableRow();
                HtmlTableCell td = new HtmlTableCell();
                td.NoWrap = true;
                CreateParameterControls(htParam, ref td, drSQL, drWidget, frmObj);

                tr.Controls.Add(td);
                tbl.Controls.Add(tr);
                pnl.Controls.Add(tbl);
                td1.Controls.Add(pnl);
                tr1.Controls.Add(td1);
                tblMain.Controls.Add(tr1);
                htc.Controls.Add(tblMain);
                htc.Align = "right";
            }
        }
        catch(Exception ex)
        {
            LogWriter.WriteLog("Error : AddParameters :" + ex.Message);
    }
    }
    ///
    ///Function to Create Parameters
    ///
    private void CreateParameterControls(Hashtable htParam, ref HtmlTableCell htc, DataRow drSQL, DataRow drWidgets, HtmlForm frmObj)
    {
        // Parameter controls are built only when the SQL row has a non-blank report_base_sql. The
        // widget id taken from the widget row goes into every control ID.
        try
        {
            string rpt_base_sql = drSQL["report_base_sql"].ToString();
            if (rpt_base_sql.Trim() != "")
            {
                CreateParameterControls(htParam, ref htc, drWidgets["af_row_id"].ToString(), drSQL, frmObj);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : CreateParameterControls : " + ex.Message);
        }
    }

    ///Function GetParameterInHashTable
    ///To get parameters passed and formed insql variable the func. modifies the hashtable by adding paramete =value
    ///if it couldnt able to extract parameter values from Parameters table it will check in sql variable
    ///parameter and the parameter start with # or $
    ///if sql variable has $ or # parameters it will do work without Parameters table entires, based on parameter name it qill assign
    ///default values such as 0,'',false or getdate()
    ///if no parameters in  sql variable it will return hash table as it is
    private System.Collections.Hashtable GetParametersInHashTable(ref Hashtable htParam, string sql, DataRow drSQL)
    {
        // When explicit parameters exist, the whole text is lower-cased, the word parameters is
        // removed, and the rest is split on commas. Example: 'Parameters
        // [orders.qty]=5,[orders.dt]' yields [orders.qty]→'5' and
        // [orders.dt]→getDefaultValue('[orders.dt]'). A key already in htParam makes Hashtable.Add
        // throw, which is logged and stops the remaining entries.
        try
        {
            string rpt_base_param = drSQL["report_base_param"].ToString();
            if (rpt_base_param.Trim() == "")
            {
                if (sql.Contains("$") || sql.Contains("#"))
                {
                    this.getParameters("$", ref htParam, sql);
                    this.getParameters("#", ref htParam, sql);
                }
            }
            else
            {
                string[] splitParam = rpt_base_param.ToLower().Replace("parameters", "").Split(',');
                foreach (string strkeyValue in splitParam)
                {
                    if (!(strkeyValue.Trim() == ""))
                    {
                        // Entries without = get a default literal from getDefaultValue. Entries
                        // with = split at the first =, so the value part may itself contain =.
                        if (
                             strkeyValue.IndexOf(
                                 "=") == -1)
                        {
                            htParam.Add(strkeyValue.Trim(), this.getDefaultValue(strkeyValue.Trim()));
                        }
                        else
                        {
                            htParam.Add(
                                strkeyValue.Substring(0,
                                strkeyValue.IndexOf(
                                    "=")
                                ).Trim(),
                                strkeyValue.Substring(strkeyValue.IndexOf("=") + 1).Trim());
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error :GetParametersInHashTable :" + ex.Message);
        }
        return htParam;
    }

    /// <summary>
    /// Scans sSql for tokens that start and end with sChar and adds each token, markers included,
    /// as a key with an empty value; keys already present are skipped. Example with $: in "where id
    /// = '$id$' and y = '$y$'" it adds $id$ and $y$. A marker with no partner takes the rest of the
    /// string as its name. The loop ends when the search position reaches the end of the string or
    /// no marker is left.
    /// </summary>
    private System.Collections.Hashtable getParameters(string sChar, ref Hashtable hsParam, string sSql)
    {

        string strParamName;
        int intParamPosition = 0;
        int intParamLen;
        try
        {
            do
            {
                strParamName = "";
                intParamPosition = sSql.IndexOf(sChar, intParamPosition);
                if (intParamPosition != -1)
                {
                    intParamLen = sSql.IndexOf(sChar, intParamPosition + 1);
                    if (intParamLen == -1)
                    {
                        intParamLen = sSql.Length - (intParamPosition);
                    }
                    else
                    {
                        intParamLen = intParamLen - intParamPosition + 1;
                    }
                    strParamName = sSql.Substring(intParamPosition, intParamLen);
                    // Trailing single quotes are trimmed because a token that runs to the end of
                    // the string can pick up the closing quote of a string literal.
                    strParamName = strParamName.TrimEnd('\'');
                    if (!hsParam.Contains(strParamName))
                    {
                        hsParam.Add(strParamName, "");
                    }

                    // Advancing by the token length moves the search just past the closing marker,
                    // so that marker is not read as the start of another token.
                    intParamPosition = intParamPosition + intParamLen;
                }
                
            } while (!(intParamPosition == sSql.Length || intParamPosition == -1));
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getParameters : Error : " + ex.Message);    
        }
        

        return hsParam;
    
    }
            
    /// <summary>
    /// Picks an SQL literal default for a parameter written as [table.field]. The text before the
    /// first . (brackets removed) is the page table, the text after it is the control id, and that
    /// control's control_attrib_type in sy_pg_ctr chooses the value. Example: [orders.qty] looks up
    /// control qty on the page of table orders. TX gives '', DA or DT gives today's short date in
    /// quotes, BO gives 'false', and any other type gives 0.
    /// </summary>
    private string getDefaultValue(string object_field_id)
    {
        string Val = "''";

        try
        {
            String table_name = object_field_id.Replace("[", "").Substring(0, object_field_id.Replace("[", "").IndexOf("."));
            string attrib_id = object_field_id.Substring(object_field_id.IndexOf(".") + 1).Replace("]", "");


            HDDatabase oData = new HDDatabase();

            System.Data.DataTable dt;
            dt = oData.GetDataTable("select control_attrib_type from sy_pg_ctr where control_id='" + attrib_id + "' and page_id=(select af_row_id from sy_pg where page_table_name='" + table_name + "')");
            // With no matching control, or a name without . (which makes Substring throw into the
            // catch), the initial '' literal is returned.
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["control_attrib_type"].ToString().ToUpper() == "TX")
                {
                    Val = "''";
                }
                else if (dt.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DA" || dt.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DT")
                {
                    Val = "'" + System.DateTime.Now.ToShortDateString() + "'";
                }
                else if (dt.Rows[0]["control_attrib_type"].ToString().ToUpper() == "BO")
                {
                    Val = "'false'";
                }
                else
                {
                    Val = "0";
                }
            }

            dt = null;
            oData = null;

        }
        catch(Exception ex)
        {
            LogWriter.WriteLog("getDefaultValue : Error : " + ex.Message);
        }
        return Val;
    }
    ///
    /// Function to Create Parameter
    ///
    private void CreateParameterControls(Hashtable htParam, ref HtmlTableCell htCell, string af_row_id, DataRow drSQL, HtmlForm frmObj)
    {

        // Takes the input table that BuildParameters.createParameters generates from the SQL, its
        // parameter definitions, the form and the widget id, and appends a Grid_Row_actions row
        // with the OK button. The result is wrapped in a full-width table added to htCell. Nothing
        // is added when htParam is empty.
        try
        {

            if (htParam.Count > 0)
            {
                HtmlTable MTable = new HtmlTable();
                MTable.Width = "100%";
                MTable.Border = 0;
                MTable.CellPadding = 0;
                MTable.CellSpacing = 0;
                MTable.BorderColor = "LightGray";
                HtmlTableRow MRow = new HtmlTableRow();
                HtmlTableCell MCell = new HtmlTableCell();
                MCell.NoWrap = true;

                MCell = new HtmlTableCell();
                MRow = new HtmlTableRow();
                MCell.NoWrap = true;

                HtmlTable tblSub = new HtmlTable();
                tblSub.Width = "100%";
                tblSub.CellPadding = 0;
                tblSub.CellSpacing = 0;
                tblSub.Border = 0;

                //Create Dynamic Parameters.
                BuildParameters bp = new BuildParameters();
                tblSub = bp.createParameters(drSQL["report_base_sql"].ToString(), drSQL["report_base_param"].ToString(), frmObj,af_row_id,true);
                HtmlTableCell UpdCell = new HtmlTableCell();
                HtmlTableRow UpdRow = new HtmlTableRow();
                UpdRow.Attributes.Add("class", "Grid_Row_actions");
                System.Web.UI.WebControls.Button btnOk = new System.Web.UI.WebControls.Button();
                // The button ID btn_ plus the widget id is the same on every request, which lets
                // ASP.NET match the posted click to this dynamically created button and raise
                // Click.
                btnOk.ID = "btn_" + af_row_id;
                btnOk.Text = "OK";
                // The button runs the client UpdateEvent() script first. UseSubmitBehavior false
                // makes it post back through script rather than as a submit button, and validation
                // is skipped.
                btnOk.OnClientClick = "javascript:UpdateEvent();";
                btnOk.UseSubmitBehavior = false;
                btnOk.CausesValidation = false;
                btnOk.Click += new EventHandler(btnOK_Click);
                UpdCell = new HtmlTableCell();
                UpdCell.NoWrap = true;
                UpdCell.ColSpan = 2;
                UpdCell.Controls.Add(btnOk);
                UpdRow.Controls.Add(UpdCell);
                tblSub.Controls.Add(UpdRow);

                MCell.Controls.Add(tblSub);
                MCell.ColSpan = 2;
                MRow.Controls.Add(MCell);
                MTable.Controls.Add(MRow);
                htCell.Controls.Add(MTable);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : CreateParameterControls :" + ex.Message);
        }
    }

    /// <summary>
    /// Refreshes widget data in place: RefreshDashboards(form) re-runs GetWidgetData with this form
    /// for the widgets on the page instead of rebuilding their controls. The cast assumes the
    /// sender is the OK button.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
        System.Web.UI.WebControls.Button myBtn = (System.Web.UI.WebControls.Button)sender;
        HtmlForm frmObj = myBtn.Page.Form;
        if (frmObj != null)
        {
            RefreshDashboards(frmObj);
        }
    }

    /// <summary>
    /// Creates one input control for a parameter name, with ID p_ + widget id + _ + name, the
    /// scheme GetValuesofParameters reads back. Names of the form [table.field] take their control
    /// kind from the field's sy_pg_ctr control_html. Other names, and bracketed names with no page
    /// control, get a plain TextBox. Each created control is refilled from the posted form by
    /// SetValue.
    /// </summary>
    private void CreateParameters(string strParam, ref HtmlTableCell htcresult, string af_row_id, Hashtable htParam)
    {
        HDDatabase hdd = new HDDatabase();
        try
        {
            if (strParam.Trim() != "")
            {
                string paramval;
                if (htParam.Contains(strParam))
                {
                   paramval = htParam[strParam].ToString();
                }

                if (strParam.StartsWith("[") && strParam.EndsWith("]"))
                {
                    if (strParam.Contains("."))
                    {
                        string[] strsplit = strParam.Split('.');
                        string[] strArray = new string[2];
                        
                        strArray = strsplit;
                        // Example: [orders.qty] splits into [orders and qty], giving table orders
                        // and field qty. Only the first two pieces are used, and a bracketed name
                        // without . creates no control.
                        string strTableName = strArray[0].ToString().Replace("[", "");
                        string strFieldName = strArray[1].ToString().Replace("]", "");

                        if (strTableName.Trim() != "" && strFieldName.Trim() != "")
                        {
                            DataTable dtPageControl = hdd.GetDataTable("select * from sy_pg_ctr where page_id=(select af_row_id from sy_pg where [page_table_name]=\'" + strTableName + "\') and control_attrib_id='" + strFieldName + "'");
                            if (dtPageControl.Rows.Count > 0)
                            {
                                // AN, EM, PW, TA and TB produce a TextBox (TA multiline, PW
                                // password with a key icon). CB produces a CheckBox, DD and DDE a
                                // DropDownList filled through BindControl, and DT and DA a TextBox
                                // with a calendar. Any other control_html creates nothing.
                                switch (dtPageControl.Rows[0]["control_html"].ToString().ToUpper().Trim())
                                {
                                    case "AN":
                                    case "EM":
                                    case "PW":
                                    case "TA":
                                    case "TB":
                                        //textbox with appropriate data format type.
                                        System.Web.UI.WebControls.TextBox txtBox = new System.Web.UI.WebControls.TextBox();
                                        txtBox.ID = "p_" + af_row_id + "_" + strParam;
                                        txtBox.CssClass = "controlfont";
                                        txtBox.EnableViewState = true;
                                        htcresult.Controls.Add(txtBox);

                                        if (dtPageControl.Rows[0]["control_html"].ToString().ToUpper() == "TA")
                                        {
                                            //If text Area then convert it as multiline.
                                            txtBox.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
                                        }
                                        else if (dtPageControl.Rows[0]["control_html"].ToString().ToUpper() == "PW")
                                        {
                                            //If Password then then convert it as Text Password.
                                            txtBox.TextMode = System.Web.UI.WebControls.TextBoxMode.Password;
                                            System.Web.UI.WebControls.Literal ltrl = new System.Web.UI.WebControls.Literal();
                                            ltrl.Text = "&nbsp;<img src=\"Images/key.gif\" alt=\"Password Field\" border=\"0\" />";
                                            htcresult.Controls.Add(ltrl);
                                        }

                                        if (dtPageControl.Rows[0]["control_bind_id"].ToString().Trim() != "")
                                        {
                                            // A bound text box also gets a hidden field named hf_
                                            // plus the box ID to hold the selected key, and a
                                            // search link from PageCommonFunctions.
                                            // GetValueFromControl later reads the key from that
                                            // hidden field.
                                            System.Web.UI.WebControls.HiddenField hfField = new System.Web.UI.WebControls.HiddenField();
                                            hfField.ID = "hf_p_" + af_row_id + "_" + strParam;
                                            SetValue(hfField, hfField.ID); 
                                            htcresult.Controls.Add(hfField);

                                            //Add Search Link if control bind is true.
                                            PageCommonFunctions pgcomFn = new PageCommonFunctions();
                                            pgcomFn.AddSearchLink(ref htcresult, strFieldName, hfField.ID, txtBox.ID, dtPageControl.Rows[0]["control_bind_id"].ToString());
                                        }

                                        //Apply AjaxCalender if Control Attrib Type is Date Time.
                                        if (dtPageControl.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DA")
                                        {
                                            addAjaxCalendarDate(txtBox.ID, ref htcresult);
                                        }
                                        else if (dtPageControl.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DT")
                                        {
                                            addAjaxCalendarDateTime(txtBox.ID, ref htcresult);
                                        }
                                        SetValue(txtBox, txtBox.ID);
                                        break;
                                    case "CB":
                                        //Render Checkbox
                                        CheckBox CheckBx = new CheckBox();
                                        CheckBx.ID = "p_" + af_row_id + "_" + strParam;
                                        CheckBx.CssClass = "controlfont";
                                        htcresult.Controls.Add(CheckBx);
                                        SetValue(CheckBx, CheckBx.ID); 
                                        break;
                                    case "DD":
                                    case "DDE":
                                        /// Render DropDownlist.
                                            DropDownList ddl = new DropDownList();
                                            ddl.ID = "p_" + af_row_id + "_" + strParam;
                                            ddl.CssClass = "controlfont";
                                            if (dtPageControl.Rows[0]["control_bind_id"].ToString().Trim() != "")
                                            {
                                                DataTable dtChk = new DataTable();
                                                BindControl Bind = new BindControl();
                                                Bind.Bind(dtPageControl.Rows[0]["control_bind_id"].ToString(), ddl, ref dtChk, dtPageControl.Rows[0]);
                                            }
                                            htcresult.Controls.Add(ddl);
                                            SetValue(ddl, ddl.ID);
                                        break;
                                    case "DT":
                                    case "DA":
                                            /// Render Textbox and Apply Ajax Calendar
                                            System.Web.UI.WebControls.TextBox txtBoxDADT = new System.Web.UI.WebControls.TextBox();
                                            txtBoxDADT.ID = "p_" + af_row_id + "_" + strParam;
                                            txtBoxDADT.CssClass = "controlfont";
                                            htcresult.Controls.Add(txtBoxDADT);

                                            // Here the calendar kind follows control_html instead:
                                            // DA gives a date-only format, and DT, the other value
                                            // reaching this case, gives the date-time format.
                                            if (dtPageControl.Rows[0]["control_html"].ToString().ToUpper() == "DA")
                                            {
                                                addAjaxCalendarDate(txtBoxDADT.ID, ref htcresult);
                                            }
                                            else
                                            {
                                                addAjaxCalendarDateTime(txtBoxDADT.ID, ref htcresult);
                                            }
                                            SetValue(txtBoxDADT, txtBoxDADT.ID);
                                            break;
                                }
                            }
                            else
                            {
                                System.Web.UI.WebControls.TextBox txtBox = new System.Web.UI.WebControls.TextBox();
                                txtBox.EnableViewState = true;
                                txtBox.ID = "p_" + af_row_id + "_" + strParam;
                                txtBox.Attributes.Add("class", "controlfont");
                                htcresult.Controls.Add(txtBox); 
                                SetValue(txtBox, txtBox.ID);
                            }
                        }
                    }
                }
                else
                {
                    System.Web.UI.WebControls.TextBox txtBox = new System.Web.UI.WebControls.TextBox();
                    txtBox.ID = "p_" + af_row_id + "_" + strParam;
                    txtBox.EnableViewState = true;
                    txtBox.Attributes.Add("class", "controlfont");
                    htcresult.Controls.Add(txtBox); 
                    SetValue(txtBox, txtBox.ID);
                }
            }

        }
        catch(Exception ex)
        {
            LogWriter.WriteLog("Error : CreateParameters :" + ex.Message);
        }
        finally
        {
            hdd = null;
        }
    }

    //Function to create widget.
    public void GenerateDashboards(ref HtmlTableCell htcresult, ArrayList list, int row, int column, HtmlForm frmObj) 
    {
        // Public entry for a whole dashboard. It lays out row by column cells and fills them in
        // row-major order with the widget ids in list, each through GenerateWidgets with the
        // active check on. Example: five ids in 3 rows of 2 columns fill five cells and leave the
        // last one empty. Ids beyond row times column are not shown. A single-id list sets
        // bWidgetPage so a grid widget gets the large size.
        HDDatabase hdd = new HDDatabase();
        try
        {
            if (list != null && list.Count > 0)
            {
                if (list.Count == 1)
                {
                    bWidgetPage = true;
                }

                int rCount = list.Count;
                // i is 1-based and runs across all rows, so it counts the widgets placed so far
                // and indexes list as i-1.
                int i = 1;
                HtmlTable WidgetsTable = new HtmlTable();
                WidgetsTable.Width  = "100%";
                WidgetsTable.CellPadding  = 0;
                WidgetsTable.CellSpacing  = 5;
                WidgetsTable.Border  = 0;
                HtmlTableRow trMain = new HtmlTableRow();
                HtmlTableCell tdMain = new HtmlTableCell();
                for (int iOuRw = 0; iOuRw < row; iOuRw++ )
                {
                    trMain = new HtmlTableRow();
                    for (int jCells = 0; jCells < column; jCells++ )
                    {
                        tdMain = new HtmlTableCell();
                        if (i <= rCount)
                        {
                            tdMain.VAlign = "top";
                            string strDBAfRowid = list[i-1].ToString();
                            GenerateWidgets(strDBAfRowid, ref tdMain, true, frmObj,true);
                            i = i + 1;
                        }
                        trMain.Controls.Add(tdMain);
                    }
                    WidgetsTable.Controls.Add(trMain);
                }
                htcresult.Controls.Add(WidgetsTable);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GenerateDashboards :" + ex.Message);
        }
        finally
        {
            hdd = null;
        }
    }
    
    /// <summary>
    /// Reads the current value of each parameter key from the controls CreateParameters made, using
    /// the same p_ + widget id + _ + key IDs. Bracketed keys look up their sy_pg_ctr row in the
    /// DataSet table named after the key's table, which GetPageControls builds, so bound text boxes
    /// can be resolved. If the table exists but has no row for the field, or the key has no ., the
    /// exception is logged and htParam is left as it was.
    /// </summary>
    private void GetValuesofParameters(string strwidgetaf_row_id, ref Hashtable htParam, HtmlForm frmObj, DataSet dsPageControls)
    {
        DynamicDisplayI obDisplayControl = new DynamicDisplayI();
        try
        {
            if (frmObj != null)
            {
                Hashtable htParamReset = new Hashtable();
                foreach (string key in htParam.Keys)
                {
                    if (key.StartsWith("[") && key.EndsWith("]"))
                    {
                        string[] strsplit = key.Replace("[", "").Replace("]", "").Split('.');
                        if(strsplit.Length>0)
                        {
                            string strTable = "p_" + strwidgetaf_row_id + "_" + key;
                            string strValue = "";
                            if (dsPageControls.Tables.Count > 0)
                            {
                                // DataSet.Tables[name] returns null for an unknown name, so keys
                                // whose table had no page controls fall back to a lookup without
                                // control details.
                                if (dsPageControls.Tables[strsplit[0]] != null)
                                {
                                    DataRow[] drPgCtrl = dsPageControls.Tables[strsplit[0]].Select("control_attrib_id = '" + strsplit[1] + "'");
                                    if(drPgCtrl[0]["control_bind_id"].ToString().Trim() != "" && drPgCtrl[0]["control_html"].ToString().ToUpper()=="TB")
                                    {
                                        strTable = "p_" + strwidgetaf_row_id + "_" + key;
                                    }
                                    strValue = GetValueFromControl(strTable, frmObj, drPgCtrl[0]);
                                    htParamReset.Add(key, strValue);
                                }                               
                                else
                                {                                    
                                    strValue = GetValueFromControl(strTable, frmObj, null);
                                    htParamReset.Add(key, strValue);
                                }
                            }
                            else
                            {
                                strValue = GetValueFromControl(strTable, frmObj, null);
                                htParamReset.Add(key, strValue);
                            }
                        }
                    }
                    else
                    {
                        string strTable = "p_" + strwidgetaf_row_id + "_" + key;
                        string strValue = GetValueFromControl(strTable, frmObj, null);
                        htParamReset.Add(key, strValue);                       
                    }
                }

                // Every key adds an entry, even an empty string, so htParam is replaced whenever
                // it had keys. The count check only matters for an empty map.
                if (htParamReset.Count > 0)
                {
                    htParam = htParamReset;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetValuesofParameters :" + ex.Message);
        }
    }

    /// <summary>
    /// Returns the value a parameter control holds: the text of a text box, the state of a check
    /// box as True or False, the value of a hidden field, or the selected value of a drop-down. For
    /// a text box whose page control has a bind id, the result is the key in the companion hidden
    /// field hf_ + id, checked against the bind query. If the control is not in the tree, the
    /// posted form value under the content placeholder prefix is used. Nothing found gives an empty
    /// string.
    /// </summary>
    private string GetValueFromControl(string id, HtmlForm frmObj, DataRow drPgCtrl)
    {
        DynamicDisplayI obDisplayControl = new DynamicDisplayI();
        HDDatabase hdd = new HDDatabase();
        string strVal = "";
        try
        {
            Control oControl = obDisplayControl.FindControl(frmObj.Controls, id);
            if (oControl != null)
            {
                string BindId = "";
                string ControlType = "";
                if (drPgCtrl != null)
                {
                    BindId = drPgCtrl["control_bind_id"].ToString();  
                    ControlType = drPgCtrl["control_html"].ToString();  
                }
                if (oControl is System.Web.UI.WebControls.TextBox)
                {
                    System.Web.UI.WebControls.TextBox txtBox = (System.Web.UI.WebControls.TextBox)oControl;
                    strVal = txtBox.Text;

                    if (BindId.Trim() != "")
                    {
                        string qry = "";
                        string strValue1 = "";
                        Control hfPx = obDisplayControl.FindControl(frmObj.Controls, "hf_" + id);

                        if (hfPx != null)
                        {
                            HiddenField hfPxValue = (HiddenField)hfPx;
                            strValue1 = hfPxValue.Value;
                            qry = txtBox.Text;
                            BindControl BDPG = new BindControl();
                            string strPXSQL = BDPG.GetBindSql(BindId);
                            DataTable dt = hdd.GetDataTable(strPXSQL);

                            if (dt != null)
                            {
                                // Matching order: first a row with both the stored key and the
                                // typed text, then any row whose text equals the typed text, else
                                // the hidden key unchanged. Example: hidden 7 and text Smith with
                                // a row (7, Smith) return 7. If only (9, Smith) exists, the box
                                // and the hidden field are updated to that row and 9 is returned.
                                DataRow[] drVal = dt.Select("val='" + strValue1 + "' and fld='" + qry + "'");
                                if (drVal.Length > 0)
                                {
                                    txtBox.Text = drVal[0]["Fld"].ToString();
                                    hfPxValue.Value = drVal[0]["val"].ToString();
                                    strVal = hfPxValue.Value;
                                }
                                else
                                {
                                    drVal = dt.Select("Fld='" + qry + "'");
                                    if (drVal.Length > 0)
                                    {
                                        txtBox.Text = drVal[0]["fld"].ToString();
                                        hfPxValue.Value = drVal[0]["val"].ToString();
                                        strVal = hfPxValue.Value;
                                    }
                                    else
                                    {
                                        strVal = hfPxValue.Value;
                                    }
                                }
                            }
                            else
                            {
                                hfPxValue.Value = strValue1;
                                strVal = hfPxValue.Value;
                            }
                        }
                    }
                }
                else if (oControl is System.Web.UI.WebControls.CheckBox)
                {
                    System.Web.UI.WebControls.CheckBox chk= (System.Web.UI.WebControls.CheckBox)oControl;
                    strVal = chk.Checked.ToString();
                }
                else if (oControl is System.Web.UI.WebControls.HiddenField)
                {
                    System.Web.UI.WebControls.HiddenField hfield = (System.Web.UI.WebControls.HiddenField)oControl;
                    strVal = hfield.Value;
                }
                else if (oControl is System.Web.UI.WebControls.DropDownList)
                {
                    System.Web.UI.WebControls.DropDownList ddlist = (System.Web.UI.WebControls.DropDownList)oControl;
                    strVal = ddlist.SelectedValue;
                }
            }
            else
            {
                // The prefix is the naming-container path of controls in the content placeholder,
                // so this key is the posted field name of a control with this ID on that page.
                if (HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id] != null)
                {
                    strVal = HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id].ToString();
                }    
            }
        }
        catch(Exception ex)
        { 
            LogWriter.WriteLog("Error : GetValueFromControl : " + ex.Message);    
        }
        finally 
        {
            obDisplayControl = null;
            hdd = null;
        }
        return strVal;
    }

    #region "Supporting methods Ajax Calender"


    /// <summary>
    /// Adds the filter from SecurityFilter.QueryForAFAdmin unless the session role id equals the
    /// fixed value compared here; in that case the SQL is returned unchanged. If the SQL contains
    /// 'order by', every occurrence is replaced with 'where &lt;filter&gt; order by'. Otherwise the
    /// filter is appended after ' and ' when 'where ' occurs, or after ' where ' when it does not.
    /// Matching is case-sensitive. A blank filter, or any exception such as a missing session role
    /// id, returns the SQL as given.
    /// </summary>
    private string applyafadminsecurity(string sql)
    {
        try
        {
            if (HttpContext.Current.Session["roleid"].ToString() != "e7029dafbe379f85")
            {
                SecurityFilter sc = new SecurityFilter();
                String fltr = sc.QueryForAFAdmin();
                if (sql.Contains("order by"))
                {
                    if (fltr.Trim() != "")
                    {
                        sql = sql.Replace("order by", "where " + fltr + " order by");
                    }
                }
                else
                {
                    if (fltr.Trim() != "")
                    {
                        if (sql.Contains("where "))
                        {
                            sql = sql + " and " + fltr;
                        }
                        else
                        {
                            sql = sql + " where " + fltr;
                        }
                    }
                }
            }
        }
        catch
        { 
        }
        return sql;
    }

    /// <summary>
    /// Attaches an AjaxControlToolkit CalendarExtender to the text box with the given ID, using the
    /// user's date format from Localization. An empty ID adds nothing. The extender ID, ce_ajax_
    /// plus the box ID, gives each box its own uniquely named extender.
    /// </summary>
    private void addAjaxCalendarDate(string id, ref HtmlTableCell htc)
    {
        if (id.Length < 1)
        {
            return;
        }
        AjaxControlToolkit.CalendarExtender ajax_ext = new AjaxControlToolkit.CalendarExtender();
        ajax_ext.ID = "ce_ajax_" + id;
        ajax_ext.Format = getUserDateFormat();
        ajax_ext.TargetControlID = id;
        htc.Controls.Add(ajax_ext);
    }
    /// <summary>
    /// Same as the date variant, but appends ' hh:mm tt' to the user's date format: 12-hour time
    /// with minutes and an AM/PM designator.
    /// </summary>
    private void addAjaxCalendarDateTime(string id, ref HtmlTableCell htc)
    {
        if (id.Length < 1)
        {
            return;
        }
        AjaxControlToolkit.CalendarExtender ajax_ext = new AjaxControlToolkit.CalendarExtender();
        ajax_ext.ID = "ce_ajax_" + id;
        ajax_ext.Format = getUserDateFormat() + " hh:mm tt";
        ajax_ext.TargetControlID = id;
        htc.Controls.Add(ajax_ext);
    }
    /// <summary>
    /// Reads the date format from a new Localization instance on every call; both calendar helpers
    /// use it.
    /// </summary>
    private String getUserDateFormat()
    {
        Localization c = new Localization();
        string re = c.getDateFormat();
        c = null;
        return re;
    }


    #endregion

    /// <summary>
    /// This fucntion gets widgets on the pages in the hashtable and then redraw it.
    /// There widets will get more latest data. This function can be called from postback, Widget Designer Preview Button,
    /// Widget designer Property Acceptance 
    /// </summary>
    /// <param name="frmObj"></param>
    private void RefreshDashboards(HtmlForm frmObj, bool bReRender)
    {
        // Rebuilds widgets from scratch instead of re-binding data. On widgetdesigner.aspx with a
        // PK query value, tdPreview is cleared and refilled through GenerateWidgets with the
        // active check off. On dashboarddesigner.aspx, the ids in lstSelectedDashboards are laid
        // out into td_dashboard by GenerateDashboards, with ddlLayoutStyle as the column count and
        // GetRowCount for the rows. Pages matching neither URL are left untouched.
        DynamicDisplayI dispctrl = new DynamicDisplayI();
        try
        {
            if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("widgetdesigner.aspx"))
            {
                if (HttpContext.Current.Request.QueryString["PK"] != null)
                {
                    Control obCtr;
                    obCtr = dispctrl.FindControl(frmObj.Controls, "tdPreview");
                    if (obCtr != null)
                    {
                        HtmlTableCell tdPrev = (HtmlTableCell)obCtr;

                        HtmlTable tblMain = new HtmlTable();
                        tblMain.CellPadding = 0;
                        tblMain.CellSpacing = 0;
                        tblMain.Border = 0;
                        tblMain.Width = "100%";
                        HtmlTableRow tblrow = new HtmlTableRow();
                        HtmlTableCell tblcell = new HtmlTableCell();
                        // GenerateWidgets fills a new detached cell first. tdPreview is then
                        // cleared and gets the new table, so no earlier preview remains beside it.
                        GenerateWidgets(HttpContext.Current.Request.QueryString["PK"].ToString(), ref tblcell, true, frmObj, false);
                        tdPrev.Controls.Clear();
                        tblrow.Controls.Add(tblcell);
                        tblMain.Controls.Add(tblrow);
                        tdPrev.Controls.Add(tblMain);
                    }
                }
            }
            else if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("dashboarddesigner.aspx"))
            {
                int iItemCnt = 0;
                int iSelColumn = 0;
                int iTblRow = 0;
                ArrayList afRowIds = new ArrayList();

                Control obCtr1 = dispctrl.FindControl(frmObj.Controls, "lstSelectedDashboards");
                if (obCtr1 != null)
                {
                    ListBox lstSelectedDashboard = (ListBox)obCtr1;
                    iItemCnt = lstSelectedDashboard.Items.Count;
                    foreach (ListItem li in lstSelectedDashboard.Items)
                    {
                        afRowIds.Add(li.Value);
                    }

                    obCtr1 = dispctrl.FindControl(frmObj.Controls, "ddlLayoutStyle");
                    if (obCtr1 != null)
                    {
                        DropDownList ddl = (DropDownList)obCtr1;
                        // A non-numeric SelectedValue throws and ends the refresh through the
                        // catch. A value of 0 makes GetRowCount return 0, so GenerateDashboards
                        // builds a table with no rows.
                        iSelColumn = Convert.ToInt32(ddl.SelectedValue);
                    }

                    iTblRow = GetRowCount(iItemCnt, iSelColumn);

                    obCtr1 = dispctrl.FindControl(frmObj.Controls, "td_dashboard");
                    if (obCtr1 != null)
                    {
                        HtmlTableCell tdPrev = (HtmlTableCell)obCtr1;

                        HtmlTable tblMain = new HtmlTable();
                        HtmlTableRow tblrow = new HtmlTableRow();
                        HtmlTableCell tblcell = new HtmlTableCell();
                        GenerateDashboards(ref tblcell, afRowIds, iTblRow, iSelColumn, frmObj);
                        tdPrev.Controls.Clear();
                        tblrow.Controls.Add(tblcell);
                        tblMain.Controls.Add(tblrow);
                        tdPrev.Controls.Add(tblMain);
                    }
                }
        }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : RefreshDashboards :" + ex.Message);
        }
        finally
        {
            dispctrl = null;
        }
    }

    /// <summary>
    /// Function to get Number of rows in widget table.
    /// </summary>
    /// <param name="ItemCount">Selected Widget Count</param>
    /// <param name="ColCount">Selected Layout style </param>
    /// <returns>Returns Row Count</returns>
    private int GetRowCount(int ItemCount, int ColCount)
    {
        // Returns how many rows hold ItemCount widgets at ColCount per row, which is the quotient
        // rounded up. Example: 5 items in 2 columns give 5/2 = 2, and the remainder of 1 adds a
        // row, making 3. Four items give 2, and 2 items in 3 columns give 1. Zero or negative
        // counts give 0. A ColCount of 0 throws DivideByZeroException, which is logged and also
        // returns 0.
        int RowCount = 0;
        try
        {
            if (ItemCount > 0)
            {
                // ItemCount / ColCount is integer division before the result reaches the double,
                // so the fraction is already dropped and no rounding happens.
                double dvalue = ItemCount / ColCount;
                int val = Convert.ToInt32(dvalue);
                if (val == 0)
                {
                    val = 1;
                }

                int reminder = ItemCount % ColCount;
                if (reminder > 0)
                {
                    RowCount = val + 1;
                }
                else
                {
                    RowCount = val;
                }
                // When every item fits in one row the count is 1, whatever the steps above
                // produced.
                if (ItemCount <= ColCount)
                {
                    RowCount = 1;
                }
            }
        }
        catch(Exception ex)
        {
            LogWriter.WriteLog("Error : GetRowCount :" + ex.Message);
        }
        return RowCount;
    }

    //Function to Set values to tag it to other tag.
    //This function used in CreateParameterControls. Because Create Parameter control is called from addParameters 
    //and AddParameters is called from function which called from Page_load.this will cause error.
    private void SetValue(object obj, string id)
    {
        // Restores a dynamically created parameter control from the posted form, looked up as
        // ctl00$ContentPlaceHolder3$ + id. Text boxes and hidden fields take the posted text, or
        // an empty string when nothing was posted. A drop-down selects the item with the posted
        // value if one exists.
        try
        {
            string value = "";
            if (obj is System.Web.UI.WebControls.TextBox)
            {
                if (HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id] != null)
                {
                    value = HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id].ToString();
                }

                System.Web.UI.WebControls.TextBox objtxt = (System.Web.UI.WebControls.TextBox)obj;
                objtxt.Text = value;
            }
            else if (obj is System.Web.UI.WebControls.CheckBox)
            {
                System.Web.UI.WebControls.CheckBox objChk = (System.Web.UI.WebControls.CheckBox)obj;
                if (HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id] != null)
                {
                    value = HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id].ToString();
                }
                // A ticked check box posts 'on' and an unticked one posts nothing, so 'on' maps to
                // true and everything else to false.
                if (value.Trim().ToLower() == "on")
                {
                    value = "true";
                }
                else
                {
                    value = "false";
                }
                
                // By this point value is always 'true' or 'false', so the conversion cannot meet
                // other text.
                objChk.Checked = (value.Trim() != "") ? Convert.ToBoolean(value) : false;
            }
            else if (obj is System.Web.UI.WebControls.DropDownList)
            {
                System.Web.UI.WebControls.DropDownList objddl = (System.Web.UI.WebControls.DropDownList)obj;
                if (HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id] != null)
                {
                    value = HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id].ToString();
                }
                System.Web.UI.WebControls.ListItem selLI = objddl.Items.FindByValue(value);
                if (selLI != null)
                {
                    objddl.Items[objddl.Items.IndexOf(selLI)].Selected = true;
                }
            }
            else if (obj is System.Web.UI.WebControls.HiddenField)
            {
                System.Web.UI.WebControls.HiddenField objhf = (System.Web.UI.WebControls.HiddenField)obj;
                if (HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id] != null)
                {
                    value = HttpContext.Current.Request.Form["ctl00$ContentPlaceHolder3$" + id].ToString();
                }
                objhf.Value = value;
            }
        }
        catch (Exception ex)
        { 
            LogWriter.WriteLog("Error : SetValue : " + ex.Message);
        }  
    }
    /// <summary>
    /// Loads the sy_pg_ctr rows for parameters written as [table.field] into dsPageControls, one
    /// DataTable per distinct table. Example: keys [orders.qty] and [orders.dt] give one query for
    /// page table orders with control_attrib_id in ('qty','dt'). A bracketed key without . throws
    /// when its field is read, and the exception is logged.
    /// </summary>
    private void GetPageControls(Hashtable htParam, ref DataSet dsPageControls)
    {
        HDDatabase hdd = new HDDatabase();
        try
        {
            if (htParam.Count > 0)
            {
                String strParams = "";
                foreach (string key in htParam.Keys)
                {
                    if (key.StartsWith("[") && key.EndsWith("]"))
                    {
                        string[] strsplit = key.Replace("[", "").Replace("]", "").Split('.');
                        if (!strParams.Contains(strsplit[0]))
                        {
                            strParams = strParams + strsplit[0] + "|";
                        }
                    }
                }

                if (strParams.Trim() != "")
                {
                    // Table names were joined with a trailing |, so the split leaves one empty
                    // last entry, which the blank check skips.
                    string[] strArrParam = strParams.Split('|');   
                    for (int j = 0; j < strArrParam.Length; j++)
                    {
                        string colName = "";
                        if (strArrParam[j].Trim() != "")
                        {
                            foreach (string key in htParam.Keys)
                            {
                                if (key.Contains(strArrParam[j]))
                                {
                                    string[] strsplit = key.Replace("[", "").Replace("]", "").Split('.');
                                    if (!colName.Contains(strsplit[1].ToString()))
                                    {
                                        colName = colName + "'" + strsplit[1].ToString() + "',";
                                    }
                                }
                            }
                        }
                        if (colName.Trim() != "")
                        {
                            if (colName.EndsWith(","))
                            {
                                colName = colName.TrimEnd(',');
                            }

                            // The page table name is passed as the second argument, and
                            // GetValuesofParameters later looks the table up in the DataSet by
                            // that name.
                            DataTable dtPageControls = hdd.GetDataTable("select * From sy_pg_ctr where page_id = (select top 1 af_row_id from sy_pg where page_table_name = '" + strArrParam[j].ToString() + "') and control_attrib_id in (" + colName + ")", strArrParam[j]);
                            if (dtPageControls != null)
                            {
                                // A copy is added because a DataTable can belong to only one
                                // DataSet at a time.
                                dsPageControls.Tables.Add(dtPageControls.Copy());
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetPageControls : " + ex.Message);
        }
        finally
        {
            hdd = null;
        }
    }

    #region Chart Related Functoins

    /// <summary>
    /// Returns a fixed array of 21 System.Drawing colours, indexes 0 to 20.
    /// </summary>
    private Color[] ColorPalette()
    {
        Color[] colrpa;
        Color[] colrpa1 = new Color[21];

        colrpa1[0] = Color.AliceBlue;
        colrpa1[1] = Color.BurlyWood ;
        colrpa1[2] = Color.Cyan ;
        colrpa1[3] = Color.DarkOrange;
        colrpa1[4] = Color.DarkSeaGreen ;
        colrpa1[5] = Color.DeepPink ;
        colrpa1[6] = Color.DodgerBlue ;
        colrpa1[7] = Color.FloralWhite ;
        colrpa1[8] = Color.Gold;
        colrpa1[9] = Color.Honeydew;
        colrpa1[10] = Color.Lavender;
        colrpa1[11] = Color.LemonChiffon;
        colrpa1[12] = Color.LightSalmon ;
        colrpa1[13] = Color.Maroon;
        colrpa1[14] = Color.Olive;
        colrpa1[15] = Color.OrangeRed ;
        colrpa1[16] = Color.SteelBlue;
        colrpa1[17] = Color.Tomato ;
        colrpa1[18] = Color.Wheat;
        colrpa1[19] = Color.YellowGreen ;
        colrpa1[20] = Color.BurlyWood  ;
        colrpa = colrpa1;

        return colrpa;
    }

    /// <summary>
    /// Builds the 21 solid paint elements that ApplyChartSettings installs as the UltraChart custom
    /// skin. The numbered list in the comment gives the same colours in the same order, 1 to 21 for
    /// indexes 0 to 20.
    /// </summary>
    private Infragistics.UltraChart.Resources.Appearance.PaintElement[] CustomPaintElements()
    {
        Infragistics.UltraChart.Resources.Appearance.PaintElement[] pes;
        Infragistics.UltraChart.Resources.Appearance.PaintElement[] pe1 = new Infragistics.UltraChart.Resources.Appearance.PaintElement[21];
        //List
        /*  1)	Red 
         *  2)	Blue, 
         *  3)	BurlyWood,
         *  4)	Lavender, 
         *  5)	DarkSeaGreen,
         *  6)	LightPink, 
         *  7)	Gold,
         *  8)	DarkSalmon, 
         *  9)	LavenderBlush , 
         *  10)	LemonChiffon, 
         *  11)	Honeydew , 
         *  12)	Olive , 
         *  13)	SteelBlue,
         *  14)	LightSalmon,
         *  15)	Maroon,
         *  16)	OrangeRed, 
         *  17)	YellowGreen, 
         *  18)	Tomato, 
         *  19)	Wheat , 
         *  20)	RoyalBlue, 
         *  21)	DarkOrange */



        pe1[0] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Red);

        pe1[1] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Blue);

        pe1[2] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.BurlyWood);

        pe1[3] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Lavender);

        pe1[4] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.DarkSeaGreen);

        pe1[5] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.LightPink);

        pe1[6] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Gold);

        pe1[7] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.DarkSalmon);

        pe1[8] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.LavenderBlush);

        pe1[9] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.LemonChiffon);

        pe1[10] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Honeydew);

        pe1[11] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Olive);

        pe1[12] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.SteelBlue);

        pe1[13] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.LightSalmon);

        pe1[14] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Maroon);

        pe1[15] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.OrangeRed);

        pe1[16] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.YellowGreen);

        pe1[17] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Tomato);

        pe1[18] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.Wheat);

        pe1[19] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.RoyalBlue);

        pe1[20] = new Infragistics.UltraChart.Resources.Appearance.PaintElement(System.Drawing.Color.DarkOrange);

        pes = pe1;
        return pes;
    }

    #endregion 

    /// <summary>
    /// Re-binds an already rendered widget instead of rebuilding it. It finds the control with ID
    /// wgt_ plus the widget id, set by ApplyMSChartSettings or ApplyGridSettingsNew, and reloads
    /// the widget row. GetWidgetData and SetWidgetSourceForMSChart then run against that control
    /// with this form. Widgets without such a control, such as inactive ones, are passed by. On
    /// WidgetsView the rows also refresh the page's GridView.
    /// </summary>
    private void UpdateWidgets(string strWidgetID, HtmlForm frmObj)
    {
        DynamicDisplayI dispctrl = new DynamicDisplayI();
        DataTable dtWidgets = new DataTable();
        HDDatabase hdd = new HDDatabase();
        try
        { 
            string value_to_match = "wgt_" + strWidgetID;
            Control obCtr;
            obCtr = dispctrl.FindControl(frmObj.Controls, value_to_match);
            if (obCtr != null)
            {
                // Single quotes in the id are doubled, as in GenerateWidgets, so the value stays
                // inside the SQL string literal.
                string strSql = "select * from sy_widgets where af_row_id = '" + strWidgetID.Replace("'", "''") + "'";
                dtWidgets = hdd.GetDataTable(strSql);
                if (dtWidgets != null && dtWidgets.Rows.Count > 0)
                {
                    DataRow drWidget = dtWidgets.Rows[0];
                    
                    string strWidgetSQL = "";
                    DataTable dtWidgetData = new DataTable();
                    ArrayList arrXAxis = new ArrayList();
                    ArrayList arrYAxis = new ArrayList();
                    GetWidgetData(drWidget, ref strWidgetSQL, ref dtWidgetData, frmObj, ref arrXAxis, ref arrYAxis);
                    SetWidgetSourceForMSChart(dtWidgetData, obCtr, arrXAxis, arrYAxis, drWidget);

                    string strMyURl = HttpContext.Current.Request.Url.AbsoluteUri.ToString();
                    if (strMyURl.Contains("WidgetsView.aspx?"))
                    {
                        DisplayDataGrid(dtWidgetData, ref frmObj);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : UpdateWidgets :" + ex.Message);  
        }
        finally
        {
            dispctrl = null;
            hdd = null;
        }
    }

    //Function to Create Grid for Export and View Final Data
    private void DisplayDataGrid(DataTable dtInput, ref HtmlForm frmObj)
    {
        // Shows a widget's raw rows on the WidgetsView page: it clears lblNoDataMsg and binds
        // wgt_GridView, or sets the message when there are no rows. The af_row_id column is
        // removed from the passed table itself, not from a copy. If either control is missing, the
        // null result causes an exception that is logged.
        try
        {
            if (dtInput != null && dtInput.Rows.Count > 0)
            {
                if (dtInput.Columns.Contains("af_row_id"))
                {
                    dtInput.Columns.Remove("af_row_id");
                }
                System.Web.UI.WebControls.Label lbl = (System.Web.UI.WebControls.Label)new DynamicDisplayI().FindControl(frmObj.Controls, "lblNoDataMsg");
                lbl.Text = "";

                GridView MyGrid = (GridView)new DynamicDisplayI().FindControl(frmObj.Controls, "wgt_GridView");
                MyGrid.DataSource = dtInput;
                MyGrid.DataBind();
            }
            else
            {
                System.Web.UI.WebControls.Label lbl = (System.Web.UI.WebControls.Label)new DynamicDisplayI().FindControl(frmObj.Controls, "lblNoDataMsg");
                lbl.Text = "Data not available";
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : DisplayDataGrid :" + ex.Message);
        }
    }

    /// <summary>
    /// This fucntion gets widgets on the pages in the hashtable and then redraw it.
    /// There widets will get more latest data. This function can be called from postback, Widget Designer Preview Button,
    /// Widget designer Property Acceptance 
    /// </summary>
    /// <param name="frmObj"></param>
    private void RefreshDashboards(HtmlForm frmObj)
    {
        // Postback refresh used by the OK button. Widget designer and WidgetsView pages re-bind
        // the widget named by the PK query value. The dashboard designer re-binds each id in
        // lstSelectedDashboards when td_dashboard exists. Every path goes through UpdateWidgets,
        // so the existing controls stay and only their data changes.
        DynamicDisplayI dispctrl = new DynamicDisplayI();
        try
        {
            if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("widgetdesigner.aspx") || HttpContext.Current.Request.Url.ToString().ToLower().Contains("widgetsview.aspx"))
            {
                if (HttpContext.Current.Request.QueryString["PK"] != null)
                {
                    UpdateWidgets(HttpContext.Current.Request.QueryString["PK"].ToString(), frmObj);
                }
            }
            else if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("dashboarddesigner.aspx"))
            {
                int iItemCnt = 0;
                int iSelColumn = 0;
                int iTblRow = 0;
                ArrayList afRowIds = new ArrayList();

                Control obCtr1 = dispctrl.FindControl(frmObj.Controls, "lstSelectedDashboards");
                if (obCtr1 != null)
                {
                    ListBox lstSelectedDashboard = (ListBox)obCtr1;
                    iItemCnt = lstSelectedDashboard.Items.Count;
                    foreach (ListItem li in lstSelectedDashboard.Items)
                    {
                        afRowIds.Add(li.Value);
                    }

                    obCtr1 = dispctrl.FindControl(frmObj.Controls, "ddlLayoutStyle");
                    if (obCtr1 != null)
                    {
                        DropDownList ddl = (DropDownList)obCtr1;
                        // A non-numeric layout value throws into the catch before any widget is
                        // updated.
                        iSelColumn = Convert.ToInt32(ddl.SelectedValue);
                    }
                    iTblRow = GetRowCount(iItemCnt, iSelColumn);
                    obCtr1 = dispctrl.FindControl(frmObj.Controls, "td_dashboard");
                    if (obCtr1 != null)
                    {
                        for (int i = 0;i < afRowIds.Count; i++)
                        {
                            UpdateWidgets(afRowIds[i].ToString(), frmObj);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : RefreshDashboards :" + ex.Message);
        }
        finally
        {
            dispctrl = null;
        }
    }

    /// <summary>
    /// Styles a widget grid: ID wgt_ plus the widget id when the row is given, free column and row
    /// sizing, outlook group-by view, extended row selection, no deleting, and detailed styles for
    /// rows, headers, filters, pager, footer and add-new box. The grid's overall width and height
    /// are later set by objGrid_Load, which this method attaches. The header background is read
    /// last from the theme's Grid_Header class. An exception leaves the grid partly styled.
    /// </summary>
    private void ApplyGridSettingsNew(ref UltraWebGrid objGrid, DataRow drWidget)
    {
        try
        {
            if (objGrid != null)
            {
                if (drWidget != null)
                {
                    objGrid.ID = "wgt_" + drWidget["af_row_id"].ToString();
                }

                //Apply Grid Settings.
                objGrid.DisplayLayout.AllowColSizingDefault = AllowSizing.Free;
                objGrid.DisplayLayout.BorderCollapseDefault = BorderCollapse.Separate;
                objGrid.DisplayLayout.RowHeightDefault = Unit.Pixel(20);
                objGrid.DisplayLayout.RowSelectorsDefault = RowSelectors.Yes;
                objGrid.DisplayLayout.SelectTypeRowDefault = SelectType.Extended;
                objGrid.DisplayLayout.StationaryMarginsOutlookGroupBy = true;
                objGrid.DisplayLayout.ViewType = Infragistics.WebUI.UltraWebGrid.ViewType.OutlookGroupBy;
                objGrid.DisplayLayout.RowSizingDefault = AllowSizing.Free;
                objGrid.DisplayLayout.TableLayout = Infragistics.WebUI.UltraWebGrid.TableLayout.Fixed;
                // Deleting is switched off here, unlike ApplyGridSettings, so dashboard grids are
                // read-only for row removal.
                objGrid.DisplayLayout.AllowDeleteDefault = AllowDelete.No;

                //Applying Settings
                objGrid.DisplayLayout.GroupByBox.BoxStyle.BackColor = Color.FromName("ActiveBorder");
                objGrid.DisplayLayout.GroupByBox.BoxStyle.BorderColor = Color.FromName("Window");
                objGrid.DisplayLayout.GroupByRowStyleDefault.BackColor = Color.FromName("Control");
                objGrid.DisplayLayout.GroupByRowStyleDefault.BorderColor = Color.FromName("Window");
                objGrid.DisplayLayout.FooterStyleDefault.BackColor = Color.FromName("LightGray");
                objGrid.DisplayLayout.FooterStyleDefault.BorderStyle = BorderStyle.Solid;
                objGrid.DisplayLayout.FooterStyleDefault.BorderWidth = Unit.Pixel(1);
                objGrid.DisplayLayout.FooterStyleDefault.BorderDetails.ColorLeft = Color.White;
                objGrid.DisplayLayout.FooterStyleDefault.BorderDetails.ColorTop = Color.White;
                objGrid.DisplayLayout.FooterStyleDefault.BorderDetails.WidthLeft = Unit.Pixel(1);
                objGrid.DisplayLayout.FooterStyleDefault.BorderDetails.WidthTop = Unit.Pixel(1);
                objGrid.DisplayLayout.RowStyleDefault.BackColor = Color.FromName("Window");
                objGrid.DisplayLayout.RowStyleDefault.BorderColor = Color.Silver;
                objGrid.DisplayLayout.RowStyleDefault.BorderStyle = BorderStyle.Solid;
                objGrid.DisplayLayout.RowStyleDefault.BorderWidth = Unit.Pixel(1);
                objGrid.DisplayLayout.RowStyleDefault.Font.Names = new string[] { "Microsoft Sans Serif" };
                objGrid.DisplayLayout.RowStyleDefault.Font.Size = FontUnit.Point(8);
                objGrid.DisplayLayout.RowStyleDefault.BorderDetails.ColorLeft = Color.FromName("Window");
                objGrid.DisplayLayout.RowStyleDefault.BorderDetails.ColorTop = Color.FromName("White");
                objGrid.DisplayLayout.RowStyleDefault.Padding.Left = Unit.Pixel(3);

                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.BackColor = Color.White;
                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.BorderColor = Color.Silver;
                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.BorderStyle = BorderStyle.Solid;
                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.BorderWidth = Unit.Pixel(1);
                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.CustomRules = "overflow:auto";
                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.Font.Names = new string[] { "Verdana", "Arial", "Helvetica", "sans-serif" };
                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.Font.Size = FontUnit.Point(11);
                objGrid.DisplayLayout.FilterOptionsDefault.FilterOperandDropDownStyle.Padding.Left = Unit.Pixel(2);
                objGrid.DisplayLayout.FilterOptionsDefault.FilterHighlightRowStyle.BackColor = Color.FromName("#151C55");
                objGrid.DisplayLayout.FilterOptionsDefault.FilterHighlightRowStyle.ForeColor = Color.White;
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.BackColor = Color.White;
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.BorderColor = Color.Silver;
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.BorderStyle = BorderStyle.Solid;
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.BorderWidth = Unit.Pixel(1);
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.CustomRules = "overflow:auto";
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.Font.Names = new string[] { "Verdana", "Arial", "Helvetica", "sans-serif" };
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.Font.Size = FontUnit.Point(11);
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.Height = Unit.Pixel(300);
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.Width = Unit.Pixel(200);
                objGrid.DisplayLayout.FilterOptionsDefault.FilterDropDownStyle.Padding.Left = Unit.Pixel(2);

                objGrid.DisplayLayout.HeaderStyleDefault.BackColor = Color.LightGray;
                objGrid.DisplayLayout.HeaderStyleDefault.BorderStyle = BorderStyle.Solid;
                objGrid.DisplayLayout.HeaderStyleDefault.HorizontalAlign = HorizontalAlign.Left;
                objGrid.DisplayLayout.HeaderStyleDefault.BorderDetails.ColorLeft = Color.White;
                objGrid.DisplayLayout.HeaderStyleDefault.BorderDetails.ColorTop = Color.White;
                objGrid.DisplayLayout.HeaderStyleDefault.BorderDetails.WidthLeft = Unit.Pixel(1);
                objGrid.DisplayLayout.HeaderStyleDefault.BorderDetails.WidthTop = Unit.Pixel(1);

                objGrid.DisplayLayout.EditCellStyleDefault.BorderStyle = BorderStyle.None;
                objGrid.DisplayLayout.EditCellStyleDefault.BorderWidth = Unit.Pixel(0);

                objGrid.DisplayLayout.FrameStyle.BackColor = Color.FromName("Window");
                objGrid.DisplayLayout.FrameStyle.BorderColor = Color.LightGray;
                objGrid.DisplayLayout.FrameStyle.Font.Size = FontUnit.Point(8);
                objGrid.DisplayLayout.FrameStyle.Height = Unit.Pixel(260);
                objGrid.DisplayLayout.FrameStyle.Width = Unit.Pixel(230);

                objGrid.DisplayLayout.Pager.MinimumPagesForDisplay = 2;
                objGrid.DisplayLayout.Pager.PagerStyle.BackColor = Color.LightGray;
                objGrid.DisplayLayout.Pager.PagerStyle.BorderStyle = BorderStyle.Solid;
                objGrid.DisplayLayout.Pager.PagerStyle.BorderWidth = Unit.Pixel(1);
                objGrid.DisplayLayout.Pager.PagerStyle.BorderDetails.ColorTop = Color.White;
                objGrid.DisplayLayout.Pager.PagerStyle.BorderDetails.ColorLeft = Color.White;
                objGrid.DisplayLayout.Pager.PagerStyle.BorderDetails.WidthTop = Unit.Pixel(1);
                objGrid.DisplayLayout.Pager.PagerStyle.BorderDetails.WidthLeft = Unit.Pixel(1);

                objGrid.DisplayLayout.AddNewBox.BoxStyle.BackColor = Color.FromName("Window");
                objGrid.DisplayLayout.AddNewBox.BoxStyle.BorderColor = Color.FromName("InactiveCaption");
                objGrid.DisplayLayout.AddNewBox.BoxStyle.BorderStyle = BorderStyle.Solid;
                objGrid.DisplayLayout.AddNewBox.BoxStyle.BorderWidth = Unit.Pixel(1);
                objGrid.DisplayLayout.AddNewBox.BoxStyle.BorderDetails.ColorLeft = Color.White;
                objGrid.DisplayLayout.AddNewBox.BoxStyle.BorderDetails.ColorTop = Color.White;
                objGrid.DisplayLayout.AddNewBox.BoxStyle.BorderDetails.WidthLeft = Unit.Pixel(1);
                objGrid.DisplayLayout.AddNewBox.BoxStyle.BorderDetails.WidthTop = Unit.Pixel(1);

                //Border Settings.
                objGrid.GridLines = Infragistics.WebUI.UltraWebGrid.UltraGridLines.Both;
                objGrid.CellPadding = 0;
                objGrid.CellSpacing = 0;

                
                objGrid.DisplayLayout.ScrollBarView = Infragistics.WebUI.UltraWebGrid.ScrollBarView.Both;
                objGrid.DisplayLayout.RowSelectorsDefault = RowSelectors.Yes;
                objGrid.DisplayLayout.NoDataMessage = "No Data Available";
                objGrid.DisplayLayout.Grid.Width = Unit.Percentage(100);
                objGrid.DisplayLayout.Grid.Height = Unit.Pixel(300);
                objGrid.DisplayLayout.Grid.BorderColor = Color.LightGray;
                objGrid.DisplayLayout.Grid.CellPadding = 1;
                objGrid.DisplayLayout.Grid.CellSpacing = 1;
                // Every call adds another Load handler, and objGrid_Load then overrides width,
                // height, fonts and header colours when the grid loads.
                objGrid.Load += new EventHandler(objGrid_Load);
                objGrid.DisplayLayout.AllowSortingDefault = AllowSorting.OnClient;
                objGrid.DisplayLayout.RowStyleDefault.CssClass = "controlfont";
                objGrid.DisplayLayout.RowAlternateStyleDefault.CssClass = "Grid_Row1";
                objGrid.DisplayLayout.Rows.Band.RowStyle.CssClass = "controlfont";
                objGrid.DisplayLayout.HeaderStyleDefault.CssClass = "Grid_Header";
                string colrBack = getCSSPropertyValue("Grid_Header", "background-color");
                objGrid.DisplayLayout.HeaderStyleDefault.BackColor = Color.FromName ( colrBack );
            }
        }
        catch 
        { 

        }
    }

    //New Function to get Widget Query for the widget.
    public void GetWidgetQuery(string strSourceType, string strSource, ref string strWidgetSQL, ref DataTable dtWidgetData, HtmlForm frmObj, ref Hashtable htColumns)
    {
        // Public helper that resolves a widget source into its SQL and a column map without axes.
        // htColumns gets column name to caption pairs, with the first entry per column kept.
        // Parameters come only from the stored definitions, through GetParametersInHashTable, not
        // from the form. Only the query source runs its SQL and fills dtWidgetData, mapping each
        // result column to itself. Report sources set strWidgetSQL only for SQL-based reports and
        // take captions from the report attributes, leaving dtWidgetData untouched.
        HDDatabase hdd = new HDDatabase();

        try
        {
            if (strSource.Trim() != "" && strSourceType.Trim() != "")
            {
                string strSQLToBeProcessed = "";
                DataTable dtSQL = new DataTable();
                DataSet dsDB = new DataSet();

                switch(strSourceType.ToLower())
                {
                    case "query" :
                           strSQLToBeProcessed = "select * from sy_report_sql where af_row_id = '" + strSource + "'";
                           dtSQL = hdd.GetDataTable(strSQLToBeProcessed);
                           if (dtSQL != null && dtSQL.Rows.Count > 0)
                           {
                               strWidgetSQL = dtSQL.Rows[0]["report_base_sql"].ToString();
                               Hashtable htParameters = new Hashtable();
                               BuildParameters bldp = new BuildParameters();
                               bldp.GetParametersInHashTable(strWidgetSQL, dtSQL.Rows[0]["report_base_param"].ToString(), ref htParameters);
                               strWidgetSQL = bldp.makeSQL(htParameters, strWidgetSQL);
                               dtWidgetData = hdd.GetDataTable(strWidgetSQL);
                               if (dtWidgetData != null && dtWidgetData.Columns.Count > 0)
                               {
                                   foreach (DataColumn dc in dtWidgetData.Columns)
                                   {
                                       UpdateHashTableWithColumn(ref htColumns, dc.ColumnName, dc.ColumnName);
                                   }
                               }
                           }
                        break;
                    case "report" :
                        strSQLToBeProcessed = "select * from sy_report where af_row_id = '" + strSource + "'";
                        dtSQL = hdd.GetDataTable(strSQLToBeProcessed);
                        if (dtSQL != null && dtSQL.Rows.Count > 0)
                        {
                            DataRow drReport = dtSQL.Rows[0];
                            if (drReport["rpt_base_object"].ToString().ToLower() == "true" || drReport["rpt_base_object"].ToString().ToLower() == "sql")
                            {
                                string strReportAttributes = "select * from sy_report_att where rpt_id = '" + strSource + "' order by attrib_sequence";
                                DataTable dtReportAttributes = hdd.GetDataTable(strReportAttributes);
                                if (dtReportAttributes != null && dtReportAttributes.Rows.Count > 0)
                                {
                                    String strObjectId = dtReportAttributes.Rows[0]["object_id"].ToString();
                                    if (strObjectId.Trim() != "")
                                    {
                                        string strReportSQL = "select * from sy_report_sql where report_base_id = '" + strObjectId + "'";
                                        DataTable dtquery = hdd.GetDataTable(strReportSQL);
                                        if (dtquery != null && dtquery.Rows.Count > 0)
                                        {
                                            strWidgetSQL = dtquery.Rows[0]["report_base_sql"].ToString();
                                            Hashtable htParameters = new Hashtable();
                                            BuildParameters bldp = new BuildParameters();
                                            bldp.GetParametersInHashTable(strWidgetSQL, dtquery.Rows[0]["report_base_param"].ToString(), ref htParameters);
                                            strWidgetSQL = bldp.makeSQL(htParameters, strWidgetSQL);

                                            // For SQL-based reports the map is attrib_id to
                                            // caption, the same renaming GetWidgetData applies to
                                            // the result columns.
                                            HashColumnNames(ref htColumns, dtReportAttributes);
                                        }
                                    }
                                }
                            }
                            else if (drReport["rpt_base_object"].ToString().ToLower() == "false" || drReport["rpt_base_object"].ToString().ToLower() == "object")
                            {
                                strSQLToBeProcessed = "select * from sy_report_att where rpt_id = '" + drReport["af_row_id"].ToString() + "' order by attrib_sequence";
                                DataTable dtReportAttributes1 = hdd.GetDataTable(strSQLToBeProcessed);
                                if (dtReportAttributes1 != null && dtReportAttributes1.Rows.Count > 0)
                                {
                                    string Object_id = dtReportAttributes1.Rows[0]["object_id"].ToString();
                                    String tableName = hdd.GetColumnValue("select object_table from sy_obj where object_id = '" + Object_id + "'");
                                    DataTable dtPageCtrls = hdd.GetDataTable("select * from sy_pg_ctr where page_id = (select af_row_id from sy_pg where object_id = '" + Object_id + "')");
                                    DataTable dtBindFields = GetBindFields(dtPageCtrls);
                                    if (drReport["rpt_base_object"].ToString().ToLower() == "false")
                                    {
                                        // For false reports the map is attrib_id to caption,
                                        // matching the column and alias pairs in the SELECT that
                                        // GetWidgetData builds.
                                        foreach (DataRow dr1 in dtReportAttributes1.Rows)
                                        {
                                            UpdateHashTableWithColumn(ref htColumns, dr1["attrib_id"].ToString(), dr1["caption"].ToString());
                                        }
                                    }
                                    else if (drReport["rpt_base_object"].ToString().ToLower() == "object")
                                    {
                                        // The resolution here mirrors the object branch of
                                        // GetWidgetData. Keys are the real column names taken from
                                        // sy_obj_att, and values are the captions used as SELECT
                                        // aliases.
                                        string strObject = "select * From sy_obj_att where object_id = (select af_row_id from sy_obj where object_id = '" + Object_id + "')";
                                        DataTable dtAtt = hdd.GetDataTable(strObject);
                                        if (dtReportAttributes1 != null && dtReportAttributes1.Rows.Count > 0)
                                        {
                                            foreach (DataRow dr1 in dtReportAttributes1.Rows)
                                            {
                                                string field = "";
                                                string Fieldcaption = "";
                                                DataRow[] sel = dtAtt.Select("af_row_id = '" + dr1["attrib_id"].ToString() + "'");
                                                if (sel.Length > 0)
                                                {
                                                    field = sel[0]["attrib_id"].ToString();
                                                }
                                                if (dr1["caption"].ToString() != "")
                                                {
                                                    Fieldcaption = dr1["caption"].ToString();
                                                }
                                                else
                                                {
                                                    Fieldcaption = field;
                                                    if (sel.Length > 0)
                                                        Fieldcaption = sel[0]["attrib_name"].ToString();
                                                }
                                                UpdateHashTableWithColumn(ref htColumns, field, Fieldcaption);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetWidgetSQL : " + ex.Message);
        }
        finally
        {
            hdd = null;
        }
    }

    /// <summary>
    /// Adds the pair only when the column is new, so the first caption recorded for a column wins.
    /// A null column name throws, and the exception is ignored.
    /// </summary>
    private void UpdateHashTableWithColumn(ref Hashtable htColumns, string columnname, string caption)
    {
        try
        {
            if (!htColumns.ContainsKey(columnname))
            {
                htColumns.Add(columnname, caption);
            }
        }
        catch { }
    }

    /// <summary>
    /// Loads the sy_widget_ordinates rows for a widget, and GetXYOrdinatesInArray reads their
    /// axis_type and axis_column values. On error the empty table created at the start is returned.
    /// </summary>
    private DataTable GetWidgetOrdinates(string strWidgetRowID)
    {
        DataTable dt = new DataTable();
        HDDatabase hdd = new HDDatabase();

        try
        {
            string strSQL = "select * from sy_widget_ordinates where widget = '" + strWidgetRowID + "'";
            dt = hdd.GetDataTable(strSQL);
        }
        catch (Exception ex)
        { 
            LogWriter.WriteLog("Dashboards : GetWidgetOrdinates : " + ex.Message);
        }
        finally
        { 
            hdd = null;
        }

        return dt;
    }

    /// <summary>
    /// Appends the axis_column of every ordinate row with axis_type X to arrXAxis, and of every Y
    /// row to arrYAxis, in table order. Y rows are read only when at least one X row exists, so a
    /// widget without an X column ends with both lists empty and binding shows Data not available.
    /// The lists are appended to, not cleared, and the binding methods use only the first X entry.
    /// </summary>
    private void GetXYOrdinatesInArray(ref ArrayList arrXAxis, ref ArrayList arrYAxis, DataTable dtOrdinates, bool bFieldAndCaptionSame, DataTable dtWidgetData)
    {
        try
        {
            if (dtOrdinates != null && dtOrdinates.Rows.Count > 0)
            {
                DataRow[] drOrdinates = dtOrdinates.Select("axis_type = 'X'");
                if (drOrdinates.Length > 0)
                {
                    for (int i = 0; i < drOrdinates.Length;i++)
                    {
                        arrXAxis.Add(drOrdinates[i]["axis_column"].ToString());
                    }

                    drOrdinates = dtOrdinates.Select("axis_type = 'Y'");
                    if (drOrdinates.Length > 0)
                    {
                        for (int j = 0; j < drOrdinates.Length; j++)
                        {
                            arrYAxis.Add(drOrdinates[j]["axis_column"].ToString());
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Dashboards : GetXYOrdinatesInArray :" + ex.Message);
        }		
    }

    /// <summary>
    /// Registers the twelve chart types that take one series per Y column: area, bar, column, line,
    /// spline and stepline, each as 2d and 3d. It is called once from the constructor.
    /// </summary>
    private void SeriesBindCharts()
    {
        try
        {
            SeriesBindingCharts.Add("area2d");
            SeriesBindingCharts.Add("bar2d");
            SeriesBindingCharts.Add("column2d");
            SeriesBindingCharts.Add("line2d");
            SeriesBindingCharts.Add("spline2d");
            SeriesBindingCharts.Add("stepline2d");
            SeriesBindingCharts.Add("area3d");
            SeriesBindingCharts.Add("bar3d");
            SeriesBindingCharts.Add("column3d");
            SeriesBindingCharts.Add("line3d");
            SeriesBindingCharts.Add("spline3d");
            SeriesBindingCharts.Add("stepline3d");
        }
        catch { }
    }
    
    
    /// <summary>
    /// Builds the where clause for an object-based report from its sy_report_source_filter rows,
    /// and always returns it as ' where (...)'. dsData holds the page controls as table 0 and the
    /// sy_acr_mem rows of a fixed acr_id as table 1, where the operator members live.
    /// getSourceFilterInputData turns the filter rows into JSON, read back as rows with cndid,
    /// fldid and val. One filter gives its condition alone; several are combined through the
    /// report's source_filter_grouping. No filters gives ' where (1=1)'.
    /// </summary>
    private string getWhereCondForObj(string sTableName,DataRow drReport, DataTable dtPgCtr, HDDatabase HDD)
    {
        string retVal = "1=1";
        string sCond;
        //source filter variables
        DataSet dsData = new DataSet();
        DataTable dt = new DataTable();
        DataTable dtRptSrcFil = new DataTable();
        try
        {
            dsData.Tables.Add(dtPgCtr.Copy());
            // Copies are added because each source table may already belong to another DataSet,
            // and a DataTable can belong to only one.
            dsData.Tables.Add(HDD.GetDataTable("select * from sy_acr_mem where acr_id='3123fa00e7b08e2B';", "Expression").Copy());
            dtRptSrcFil = HDD.GetDataTable("select * from sy_report_source_filter where rpt_id = '" + drReport["af_row_id"] + "';");

            if (dtRptSrcFil != null && dtRptSrcFil.Rows.Count > 0)
            {
                // The JSON objects are wrapped in an object holding one array, a, before
                // JsonToDataTable turns them into the rows read below.
                dt = JsonFunctions.JsonFunctions.JsonToDataTable("{\"a\":[ " + this.getSourceFilterInputData(dtRptSrcFil, dsData, HDD) + " ]}");
                if (dt != null && dt.Rows.Count > 0)
                {
                    //concatenates query conditions
                    if (dt.Rows.Count > 1)
                    {
                        retVal = drReport["source_filter_grouping"].ToString();
                        // The numbers in the grouping become $n placeholders. Example: '1 AND 2'
                        // is lower-cased and padded to '1  and  2'. Pass 1 turns '1 ' into '$1'
                        // and pass 2 turns ' 2' into '$2', giving '$1 and $2'.
                        retVal = retVal.ToLower().Replace("and", " and ").Replace("or", " or ");
                        for (int cnt = 1; cnt <= dt.Rows.Count; cnt++)
                        {
                            retVal = retVal.Replace(Convert.ToString(cnt) + " ", "$" + Convert.ToString(cnt)).Replace(" " + Convert.ToString(cnt), "$" + Convert.ToString(cnt));

                        }
                        // Placeholders are filled from the highest number down, so $1 is not
                        // replaced inside $10 or $11 before those get their own conditions.
                        for (int iCount = dt.Rows.Count; iCount >= 1; iCount--)
                        {
                            DataRow drCond = dt.Rows[iCount - 1];
                            // Each condition uses the row's operator id, field id and raw stored
                            // value (val), not the display text.
                            sCond = getCondition(drCond["cndid"].ToString(), drCond["fldid"].ToString(), drCond["val"].ToString(), sTableName, dsData);
                            retVal = retVal.Replace("$" + Convert.ToString(iCount), sCond);
                        }
                    }
                    //only one parameter so no query conditions
                    else
                    {
                        // A single filter needs no grouping expression; its condition becomes the
                        // whole clause.
                        retVal = getCondition(dt.Rows[0]["cndid"].ToString(), dt.Rows[0]["fldid"].ToString(), dt.Rows[0]["val"].ToString(), sTableName, dsData);
                    }
                }
            }
            else
            {
                retVal = "1=1";
            }
        }
        catch (Exception exc)
        {
            LogWriter.WriteLog("Error : getWhereCondForObj : " + exc.Message);
        }
        finally
        {
            sCond = String.Empty;
            dt.Dispose();
        }
        return " where (" + retVal + ")";
    }

    /// <summary>
    /// Turns filter rows, ordered by sequence, into comma-separated JSON objects with fld (control
    /// name), fldid, cnd (operator name), cndid, txt (display text) and val (raw field_value). For
    /// bound controls, values are translated to display text with the bind query for values, and
    /// date or date-time controls go through manageDateTimeValues. If any filter names a field
    /// missing from the page controls, the result is an empty string.
    /// </summary>
    private string getSourceFilterInputData(DataTable dt, DataSet dsRptSrcFlt, HDDatabase hdd)
    {
        BindControl objBindCtrl = new BindControl();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        GenerateGrid gg = new GenerateGrid();
        String sSql;
        string sVal;
        string sFinalVal = string.Empty;
        ArrayList alPassedVal = new ArrayList();
        try
        {
            // Select with an empty filter and the sort sequence returns every row ordered by
            // sequence.
            foreach (DataRow dr in dt.Select("", "sequence"))
            {
                alPassedVal.Clear();
                sVal = dr["field_value"].ToString();

                //to split multiple ids to a single list
                if (sVal.Contains("|") && sVal.EndsWith("|"))
                {
                    // A value ending in | is a multi-value list: '3|7|' becomes the items 3 and 7.
                    // A single value without a trailing | stays one value.
                    sVal = sVal.TrimEnd('|');
                    alPassedVal.AddRange(sVal.Split('|'));
                }
                DataRow[] drCtrl = dsRptSrcFlt.Tables[0].Select("af_row_id='" + dr["field"].ToString() + "'");
                if (drCtrl.Length > 0)
                {
                    if (sVal != "" && drCtrl[0]["control_bind_id"].ToString() != "")
                    {
                        sSql = objBindCtrl.GetBindSql_forValue(drCtrl[0]["control_bind_id"].ToString());

                        if (alPassedVal.Count > 0)
                        {
                            sVal = "";
                            foreach (String s in alPassedVal)
                            {
                                // Each list item runs its own lookup, the bind SQL followed by the
                                // quoted item. Trim removes only the trailing space, so the text
                                // ends with a comma, for example 'North, South,'.
                                sVal = sVal + hdd.GetColumnValue(sSql + "'" + s + "'") + ", ";
                            }
                            sVal = sVal.Trim();
                        }
                        else
                        {
                            sVal = hdd.GetColumnValue(sSql + "'" + sVal + "'");
                        }
                    }

                    if (drCtrl[0]["control_attrib_type"].ToString() == "DA" || drCtrl[0]["control_attrib_type"].ToString() == "DT")
                    {
                       sVal = gg.manageDateTimeValues(drCtrl[0]["control_attrib_type"].ToString().ToLower(),sVal);
                    }
                    
                    // Unbound multi-values are joined as given with ', ', and again end with a
                    // comma after Trim.
                    if (alPassedVal.Count > 0 && drCtrl[0]["control_bind_id"].ToString() == "")
                    {
                        sVal = "";
                        foreach (String s in alPassedVal)
                        {
                            sVal = sVal + s + ", ";
                        }
                        sVal = sVal.Trim();
                    }
                    // The operator member must exist in table 1, or indexing [0] throws. The catch
                    // then ends the loop, and the objects built so far are returned.
                    DataRow dr2 = dsRptSrcFlt.Tables[1].Select("mem_id='" + dr["condition"].ToString() + "'")[0];
                    sb.Append("{\"fld\":\"" + drCtrl[0]["control_name"].ToString() + "\",\"fldid\":\"" + dr["field"].ToString() + "\",\"cnd\":\"" + dr2["mem_name"].ToString() + "\",\"cndid\":\"" + dr["condition"].ToString() + "\",\"txt\":\"" + sVal + "\",\"val\":\"" + dr["field_value"].ToString() + "\"},");
                }
                else
                {
                    // One filter whose field has no page control discards all objects built so far
                    // and returns an empty string.
                    return String.Empty;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : getSourceFilterInputData : " + ex.Message);
        }
        finally
        {
            objBindCtrl = null;
            gg = null;
            sFinalVal = string.Empty;
            sVal = string.Empty;
            alPassedVal = null;
        }
        return sb.ToString().TrimEnd(',');
    }

    /// <summary>
    /// Builds one SQL condition on [table].[control_id] for a filter. The operator text is
    /// mem_value1 of the operator member, and single quotes in names and values are doubled. NULL
    /// and NNULL append the operator with no value. NEQ joins one comparison per value with and and
    /// also lets NULL through. IN and NIN use a parenthesised list. Any other operator ORs one
    /// comparison per value. A missing operator or field row throws and returns an empty string.
    /// </summary>
    private string getCondition(string sCondId, string sFldId, string sVal, string sTableName, DataSet dsRptSrcFlt)
    {
        string sCond = "";
        ArrayList alPassedVal = new ArrayList();
        try
        {
            if (sVal.Contains("|") && sVal.EndsWith("|"))
            {
                sVal = sVal.TrimEnd('|');
                alPassedVal.AddRange(sVal.Split('|'));
            }
      
            // dr1 is the operator member from table 1 and dr2 the page control from table 0 of the
            // DataSet built in getWhereCondForObj.
            DataRow dr1 = dsRptSrcFlt.Tables[1].Select("mem_id='" + sCondId + "'")[0];
            DataRow dr2 = dsRptSrcFlt.Tables[0].Select("af_row_id='" + sFldId + "'")[0];
            //assign condition string based on controls
            switch (sCondId)
                {
                    //null and not null
                    case "NULL":
                    case "NNULL":
                        sCond = "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString();
                        break;
                    //not equal
                    case "NEQ":
                        if (alPassedVal.Count > 0)
                        {
                            foreach (String s in alPassedVal)
                            {
                                sCond = sCond + "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() + " '" + s.Replace("'", "''") + "' and ";
                            }
                            sCond = sCond.Substring(0, sCond.Length - 4);
                            // Example with values a and b and operator text op: the loop builds
                            // "[t].[c] op 'a' and [t].[c] op 'b' and ", and removing the last four
                            // characters drops 'and '. The result is "([t].[c] op 'a' and [t].[c]
                            // op 'b' or [t].[c] is null)".
                            sCond = "(" + sCond + "or [" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] is null)";
                        }
                        else
                        {
                            sCond = "([" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() + " '" + sVal.Replace("'", "''") + "' or [" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] is null)";
                        }
                        break;
                    //in
                    case "IN":
                        if (alPassedVal.Count > 0)
                        {
                            foreach (String s in alPassedVal)
                            {
                                sCond = sCond + "'" + s.Replace("'", "''") + "',";
                            }
                            sCond = sCond.TrimEnd(',');
                            // Values a and b give "[t].[c] op ('a','b')". A single value gives a
                            // plain comparison with that one quoted value.
                            sCond = "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() + " (" + sCond + ")";
                        }
                        else
                        {
                            sCond = "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() + " '" + sVal.Replace("'", "''") + "'";
                        }
                        break;
                    //not in
                    case "NIN":
                        if (alPassedVal.Count > 0)
                        {
                            foreach (String s in alPassedVal)
                            {
                                sCond = sCond + "'" + s.Replace("'", "''") + "',";
                            }
                            sCond = sCond.TrimEnd(',');
                            sCond = "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() +" (" + sCond + ")";
                        }
                        else
                        {
                            sCond = "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() + " '" + sVal.Replace("'", "''") + "'";
                        }
                        break;
                    default:
                        if (alPassedVal.Count > 0)
                        {
                            foreach (String s in alPassedVal)
                            {
                                sCond = sCond + "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() + " '" + s.Replace("'", "''") + "' or ";
                            }
                            // Values a and b give "([t].[c] op 'a' or [t].[c] op 'b')". The four
                            // characters removed are the last ' or '.
                            sCond = "(" + sCond.Substring(0, sCond.Length - 4) + ")";
                        }
                        else
                        {
                            sCond = "[" + sTableName + "].[" + dr2["control_id"].ToString().Replace("'", "''") + "] " + dr1["mem_value1"].ToString() + " '" + sVal.Replace("'", "''") + "'";
                        }
                        break;
                }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : getCondition : " + ex.Message);
        }
        finally
        {
            alPassedVal = null;
        }
        return sCond;
    }
}
