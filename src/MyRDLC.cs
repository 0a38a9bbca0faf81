/*
 * Builds an RDLC report definition, which is XML, for a tabular report from a DataSet of report
 * settings and returns it as a MemoryStream. GenerateReportFromDataset drives the flow. It
 * collects field names and widths into parallel lists and opens a temporary .rdlc file through a
 * shared XmlTextWriter. It then appends the data source, report properties, dataset fields, the
 * table body with group, detail, header and footer rows, and the page header and footer. Finally
 * it reads the file back, deletes it and hands the XML bytes to the caller. The write methods
 * append to the one open writer, so they must run between writeInitRDLC and writeEndRDLC in the
 * element order the schema expects. Styling comes from a style file and the session theme's CSS
 * file, data types from sy_obj_att queries, and user, theme and form values from the current HTTP
 * request and session.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

/// <summary>
/// Holds one report build at a time. The field lists, running width, open writer and stream, and
/// style object are instance state that the write methods share, so two builds on one instance
/// would share them too.
/// </summary>
public class MyRDLC
{
    /// <summary>
    /// Created and opened by OpenConnection from m_connectionString; no method here closes it, so
    /// whoever calls OpenConnection owns its disposal.
    /// </summary>
    public SqlConnection m_connection;
    protected string m_commandText;
    /// <summary>
    /// Attribute ids of the report columns in p_sy_report_att row order, filled by
    /// GenerateFieldsList. Index i lines up with m_FieldLength[i], and the column, header, detail
    /// and footer loops all walk this list.
    /// </summary>
    protected ArrayList m_fields;
    /// <summary>
    /// Column widths as strings with an "in" suffix, such as "1.5in", parallel to m_fields. Header
    /// and footer code strip the suffix and parse the number back with the invariant culture.
    /// </summary>
    protected ArrayList m_FieldLength;
    protected ArrayList m_DateTime;
    /// <summary>
    /// Running sum of the field widths in inches, capped at 30 by GenerateFieldsList. The page
    /// headers also use it as the width of the description box.
    /// </summary>
    public double dReportWidth;
    /// <summary>
    /// The XML writer that the write methods append to; it exists only between writeInitRDLC and
    /// writeEndRDLC.
    /// </summary>
    public XmlTextWriter writer;
    /// <summary>
    /// File stream under writer, opened with FileShare.None and closed by writeEndRDLC.
    /// </summary>
    public FileStream stream;
    /// <summary>
    /// Style source built by init from the style file. The page header code switches it between its
    /// Title, Description and RowGrouping sections before writing boxes.
    /// </summary>
    protected RDLCStyle styl;
    /// <summary>
    /// Application folder. GenerateReportFromDataset overwrites it from MapPath before calling
    /// init, which builds the style file path from it.
    /// </summary>
    public string serverPath;
    /// <summary>
    /// Backing field for connectionString; OpenConnection reads it.
    /// </summary>
    protected string m_connectionString;
    protected ArrayList arrCol;
    protected ArrayList arrRow;
    protected string aggField;
    /// <summary>
    /// When true, three things change together: the leading zero-width column becomes visible, the
    /// first detail cell gets a hyperlink action, and writeDataset declares the link field. All
    /// three read this one flag, so the link expression names a declared field.
    /// </summary>
    private bool m_EnableHyperLink;

    /// <summary>
    /// Written verbatim as rd:DataSourceID by writeDataSource.
    /// </summary>
    public string m_datasourceid = "5ea82cd9-bc77-45d7-b0ab-6da09978eeb2";
    /// <summary>
    /// Written verbatim as rd:ReportID by writeReportParameter.
    /// </summary>
    public string m_reportid = "6f446dcd-7527-4b4f-8b22-2f46b1e86179";
    /// <summary>
    /// Folder name under Style that init uses to locate mystyle.txt.
    /// </summary>
    public string styleName = "Default";
    /// <summary>
    /// This and the next field are the row and column grouping fields of the matrix layout, read by
    /// writeRowGroupings and writeCoumnGroupings.
    /// </summary>
    protected string rowGroupingField = "attrib_id";
    protected string columnGroupingField = "object_id";

    public MyRDLC()
    {
    }

    /// <summary>
    /// SQL reports are stored with rpt_base_object 'sql' or 'true'.
    /// </summary>
    public bool isSqlReport(DataSet dsReportInput)
    {
        // ToLower makes the match case-insensitive. Rows[0] requires p_sy_report to hold at least
        // one row, or this throws.
        string strBase = dsReportInput.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower();
        return strBase == "sql" || strBase == "true";
    }

    public bool EnableHyperLink
    {
        get { return m_EnableHyperLink; }
        set { m_EnableHyperLink = value; }
    }

    public string connectionString
    {
        get { return m_connectionString; }
        set { m_connectionString = value; }
    }

    /// <summary>
    /// Must run after serverPath is set. It builds the style file path as
    /// serverPath\Style\&lt;styleName&gt;\mystyle.txt, sets the heading to RowGrouping and calls
    /// styl.init(), so later calls on styl work on a prepared object.
    /// </summary>
    public void init()
    {
        styl = new RDLCStyle();
        styl.heading = "RowGrouping";
        styl.absfilepath = serverPath + "\\Style\\" + styleName + "\\mystyle.txt";
        styl.init();
    }

    public string commandText
    {
        get { return m_commandText; }
        set { m_commandText = value; }
    }

    /// <summary>
    /// Produces the finished RDLC in msReport and the column width total in ReportWidth. The calls
    /// below depend on their order: GenerateFieldsList fills m_fields before any writer loops over
    /// it, serverPath must be set before init, and writeInitRDLC must open the file before anything
    /// is written.
    /// </summary>
    public void GenerateReportFromDataset(DataSet dsReportInput, ref MemoryStream msReport, ref float ReportWidth)
    {
        // The title falls back from rpt_title in the header/footer settings, to rpt_name, to
        // rpt_id in p_sy_report. Each step applies only while the title is still empty.
        string reportTitle = "";
        if (dsReportInput.Tables["p_report_header_footer"] != null && dsReportInput.Tables["p_report_header_footer"].Rows.Count > 0)
        {
            reportTitle = dsReportInput.Tables["p_report_header_footer"].Rows[0]["rpt_title"].ToString().Trim();
        }
        if (reportTitle == "")
        {
            reportTitle = getReportProperties("rpt_name", dsReportInput);
        }
        if (reportTitle == "")
        {
            reportTitle = getReportProperties("rpt_id", dsReportInput);
        }
        // Fills m_fields, m_FieldLength and dReportWidth, sets ReportWidth, and stores the capped
        // width in the session.
        GenerateFieldsList(dsReportInput, "", ref ReportWidth);

        DateTime now = DateTime.Now;
        // The name joins the title, the session user id and the current time's year, month, day,
        // hour, minute, second and millisecond as unpadded numbers, so requests at different
        // moments get different files. A missing Session["userid"] makes ToString throw before any
        // file is created.
        string fileName = reportTitle + "_" + HttpContext.Current.Session["userid"].ToString() + "_"
            + now.Year.ToString() + now.Month.ToString() + now.Day.ToString()
            + now.Hour.ToString() + now.Minute.ToString() + now.Second.ToString() + now.Millisecond.ToString();

        // The report folder sits under the current request's directory and is created on first
        // use.
        serverPath = HttpContext.Current.Server.MapPath(".");
        if (!Directory.Exists(serverPath + "\\report"))
        {
            Directory.CreateDirectory(serverPath + "\\report");
        }
        // UrlEncode turns characters of the title into URL-safe text for the file name; for
        // example, a title "Sales Q1" becomes "Sales+Q1" in the path.
        string filePath = serverPath + "\\report\\" + HttpUtility.UrlEncode(fileName) + ".rdlc";
        init();
        // The sequence mirrors the RDLC element order: root Report, DataSources, report
        // properties, DataSets, Body, then page header and footer. After that the root is closed,
        // and the file is read back into msReport and deleted.
        writeInitRDLC(filePath);
        // The name DataSource1 must match the DataSourceName that writeDataset puts in its query.
        writeDataSource("DataSource1");
        writeReportParameter();
        writeDataset(dsReportInput);
        GenerateRdl(filePath, reportTitle, getReportProperties("rpt_desc", dsReportInput), dsReportInput);
        writeEndRDLC(ref msReport, filePath);
    }

    public void GenerateReportFromReportId(string ReportId)
    {
    }

    /// <summary>
    /// Returns the query behind the report. When rpt_base_object is "true", the object_id of the
    /// first p_sy_report_obj row is a predefined-SQL id. Any other value, including "sql", treats
    /// it as an object whose table and selected attributes form a plain SELECT. Returns "" when the
    /// object has no table name or no fields.
    /// </summary>
    private string getSql(DataSet dsReportInput)
    {
        string sql = "";
        if (dsReportInput.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "true")
        {
            string sqlId = dsReportInput.Tables["p_sy_report_obj"].Rows[0]["object_id"].ToString();
            sql = getPredefinedSQL(sqlId);
        }
        else
        {
            string objectName = getObjectName(dsReportInput.Tables["p_sy_report_obj"].Rows[0]["object_id"].ToString());
            if (objectName != "")
            {
                string fieldNames = getFieldNames(dsReportInput.Tables["p_sy_report_att"], objectName);
                if (fieldNames != "")
                {
                    // Example: table cust with attributes name and a DT field created_on, and a
                    // user with an empty offset. This gives "Select [name], dateadd(hh,
                    // +0,dateadd(mi, +0,[created_on])) as created_on from cust".
                    sql = "Select " + fieldNames + " from " + objectName;
                }
            }
        }
        return sql;
    }

    /// <summary>
    /// Looks up the table name for an object id in sy_obj through the session's connection string;
    /// single quotes are doubled inside the literal.
    /// </summary>
    private string getObjectName(string ObjectId)
    {
        HDDatabase database = new HDDatabase(HttpContext.Current.Session["dbcon"].ToString());
        string objectName = database.GetColumnValue("Select object_table from sy_obj where object_id = '" + ObjectId.Replace("'", "''") + "'");
        return objectName;
    }

    /// <summary>
    /// Fetches the stored query text for a predefined report. Placeholders are expanded only when
    /// the text contains $ or #.
    /// </summary>
    private string getPredefinedSQL(string SQL_id)
    {
        HDDatabase database = new HDDatabase(HttpContext.Current.Session["dbcon"].ToString());
        string sql = database.GetColumnValue("Select report_base_sql from sy_report_sql where report_base_id='" + SQL_id.Replace("'", "''") + "'");
        if (sql.Contains("$") || sql.Contains("#"))
        {
            sql = ReplaceParameters(sql);
        }
        return sql;
    }

    /// <summary>
    /// Substitutes posted form values for $name$ and #name# placeholders. The form field name is
    /// the control prefix plus the whole placeholder, delimiters included; for example, $cust$ is
    /// read from txt_$cust$ when the referring page is report.aspx. #...# placeholders are treated
    /// as dates and go through GetLocalizedDateTime.
    /// </summary>
    private string ReplaceParameters(string SQL)
    {
        string controlPrefix = "txt_";
        // The referrer decides the prefix. A referrer ending in neither page keeps the default
        // txt_, and the wizard page's boxes post under the longer container-qualified name.
        if (HttpContext.Current.Request.UrlReferrer.AbsolutePath.ToLower().EndsWith("report.aspx"))
        {
            controlPrefix = "txt_";
        }
        else if (HttpContext.Current.Request.UrlReferrer.AbsolutePath.ToLower().EndsWith("reportwizard.aspx"))
        {
            controlPrefix = "ctl00$ContentPlaceHolder3$wz_Report$txt_";
        }
        // One Hashtable collects both kinds of placeholder, keyed by placeholder text. Each
        // distinct placeholder is handled once, and String.Replace covers all its occurrences.
        Hashtable parameters = new Hashtable();
        parameters = getParameters(SQL, "$", ref parameters);
        parameters = getParameters(SQL, "#", ref parameters);
        foreach (string parameter in parameters.Keys)
        {
            if (parameter.StartsWith("#") && parameter.EndsWith("#"))
            {
                // Date placeholders are replaced with the reformatted date text from
                // GetLocalizedDateTime.
                SQL = SQL.Replace(parameter, GetLocalizedDateTime(controlPrefix, parameter));
            }
            else
            {
                // Other placeholders take the raw posted value with single quotes doubled, so
                // it''s-style text stays inside a quoted SQL literal.
                string value = HttpContext.Current.Request.Form[controlPrefix + parameter];
                if (value != null)
                {
                    value = value.Replace("'", "''");
                }
                SQL = SQL.Replace(parameter, value);
            }
        }
        return SQL;
    }

    /// <summary>
    /// Reads the posted value, parses it with the user's culture and returns DateTime.ToString() in
    /// the thread's current culture. If parsing throws, the error is logged and the raw posted text
    /// comes back with single quotes doubled.
    /// </summary>
    private string GetLocalizedDateTime(string sTemp, string sParam)
    {
        string value = "";
        try
        {
            value = HttpContext.Current.Request.Form[sTemp + sParam];
            Localization localization = new Localization();
            value = DateTime.Parse(value, (IFormatProvider)localization.getUserCulture()).ToString();
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("ReplaceDateTime : Error : " + ex.Message);
            if (value != null)
            {
                value = value.Replace("'", "''");
            }
        }
        return value;
    }

    /// <summary>
    /// Scans sSql for segments that start with sChar and run through the next sChar, adding each
    /// distinct segment to hsParam, which is also returned. Trace for "id=$id$" with "$": the first
    /// $ is at p and the closing $ at q, so length becomes q-p+1, "$id$" is taken, and scanning
    /// resumes just after it.
    /// </summary>
    private Hashtable getParameters(string sSql, string sChar, ref Hashtable hsParam)
    {
        try
        {
            int position = 0;
            // The loop ends when IndexOf finds no further start character (position -1) or the
            // position passes the end.
            while (position < sSql.Length && position != -1)
            {
                string parameter = "";
                position = sSql.IndexOf(sChar, position);
                if (position != -1)
                {
                    int length = sSql.IndexOf(sChar, position + 1);
                    // A start character with no closing one takes the rest of the string as the
                    // placeholder.
                    if (length == -1)
                    {
                        length = sSql.Length - position;
                    }
                    else
                    {
                        length -= position - 1;
                    }
                    parameter = sSql.Substring(position, length);
                    // Strips trailing single quotes that a run to the end of the string can pick
                    // up; for example, "$x'" becomes "$x".
                    parameter = parameter.TrimEnd('\'');
                    if (!hsParam.Contains(parameter))
                    {
                        hsParam.Add(parameter, "");
                    }
                    position += length;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged, and the placeholders found so far are still returned.
            LogWriter.WriteLog("getParameters : Error : " + ex.Message);
        }
        return hsParam;
    }

    /// <summary>
    /// Turns an offset such as "5.30" or "-5.30" into a signed hour string for dateadd: it takes
    /// the text before the dot and applies the sign once, giving "+5" or "-5". An empty offset
    /// gives "+0".
    /// </summary>
    private string getUTCHours(string sUTC_Offset)
    {
        string hours = "+0";
        try
        {
            if (sUTC_Offset != "")
            {
                if (sUTC_Offset.IndexOf(".") != -1)
                {
                    hours = sUTC_Offset.Substring(0, sUTC_Offset.IndexOf('.'));
                }
                else
                {
                    hours = sUTC_Offset.Trim();
                }
                // The sign is read from the original text and the existing sign is trimmed first,
                // so "+5" stays "+5" rather than "++5".
                if (sUTC_Offset.StartsWith("-"))
                {
                    hours = "-" + hours.TrimStart('-');
                }
                else
                {
                    hours = "+" + hours.TrimStart('+');
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getUTCHours : Error : " + ex.Message);
            return "+0";
        }
        return hours;
    }

    /// <summary>
    /// Takes the text after the dot and prefixes the offset's sign, so "-5.30" gives "-30" and
    /// "5.30" gives "+30". Offsets that are empty or have no dot give "+0".
    /// </summary>
    private string getUTCMinutes(string sUTC_Offset)
    {
        string minutes = "+0";
        try
        {
            if (sUTC_Offset != "" && sUTC_Offset.IndexOf('.') != -1)
            {
                minutes = sUTC_Offset.Substring(sUTC_Offset.IndexOf('.') + 1, sUTC_Offset.Length - sUTC_Offset.IndexOf('.') - 1);
                if (sUTC_Offset.StartsWith("-"))
                {
                    minutes = "-" + minutes;
                }
                else
                {
                    minutes = "+" + minutes;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getUTCMinutes : Error : " + ex.Message);
            return "+0";
        }
        return minutes;
    }

    /// <summary>
    /// Wraps a column in dateadd calls that shift it by the user's offset, with minutes inside and
    /// hours outside. With "+5" and "+30", field d becomes dateadd(hh, +5,dateadd(mi, +30,[d])). An
    /// empty part is left out, and two empty parts yield "".
    /// </summary>
    private string getDTSQL(string FieldName, string sHours, string sMinutes)
    {
        string sql = "";
        try
        {
            // Minutes are applied first so that the hours wrapper below can enclose them.
            if (sMinutes != "")
            {
                sql = "dateadd(mi, " + sMinutes + ",[" + FieldName + "])";
            }
            if (sHours != "")
            {
                if (sql == "")
                {
                    sql = "dateadd(hh, " + sHours + ",[" + FieldName + "])";
                }
                else
                {
                    sql = "dateadd(hh, " + sHours + "," + sql + ")";
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getDTSQL : Error : " + ex.Message);
            return FieldName;
        }
        return sql;
    }

    /// <summary>
    /// Replaces a user-reference column with a subquery that returns the matching sy_usr user_id,
    /// aliased back to the same name so the report field name is unchanged. The fragment ends in "
    /// ," so it can be concatenated like the other column fragments.
    /// </summary>
    private string getUserIdSQL(string FieldName, string ObjectName)
    {
        string sql = "";
        try
        {
            sql = "(SELECT user_id AS " + FieldName + " from sy_usr as usr where (usr.af_row_id=" + ObjectName + "." + FieldName + ")) as " + FieldName + " ,";
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getUserIdSQL : Error : " + ex.Message);
            sql = FieldName;
        }
        return sql;
    }

    /// <summary>
    /// Builds the SELECT column list for an object report. created_by, modified_by and owner_id
    /// become user_id subqueries. Attributes whose sy_obj_att type is DT are shifted to the user's
    /// time zone and aliased back, and all others are bracketed. Each fragment ends in a comma, and
    /// the final one is trimmed off at the end.
    /// </summary>
    private string getFieldNames(DataTable dtAttribute, string sObjectName)
    {
        string fieldNames = "";
        DynamicDisplayI display = new DynamicDisplayI();
        // The user's utc_offset is read once and split into hour and minute parts that every DT
        // column shares.
        string utcOffset = display.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
        string hours = getUTCHours(utcOffset);
        string minutes = getUTCMinutes(utcOffset);
        HDDatabase database = new HDDatabase(HttpContext.Current.Session["dbcon"].ToString());
        string attribId, dataType, dateSql;
        foreach (DataRow row in dtAttribute.Rows)
        {
            attribId = row["attrib_id"].ToString();
            // The comparison ignores case. These columns are joined to sy_usr by af_row_id and
            // shown as user_id.
            if (attribId.ToLower() == "created_by" || attribId.ToLower() == "modified_by" || attribId.ToLower() == "owner_id")
            {
                fieldNames += getUserIdSQL(attribId, sObjectName);
            }
            else
            {
                // Runs one query per attribute for its data type, filtered by both object_id and
                // attrib_id.
                dataType = database.GetColumnValue("select attrib_data_type from sy_obj_att where object_id='" + row["object_id"].ToString().Replace("'", "''") + "' and attrib_id = '" + attribId.Replace("'", "''") + "'");
                if (dataType == "DT")
                {
                    dateSql = getDTSQL(attribId, hours, minutes);
                    fieldNames = fieldNames + dateSql + " as " + attribId + ", ";
                }
                else
                {
                    fieldNames = fieldNames + "[" + attribId + "], ";
                }
            }
        }
        // Trim removes the trailing space so the last comma can be found and dropped; "[a], [b], "
        // becomes "[a], [b]". With no attribute rows the result stays empty, and getSql then
        // builds no query.
        fieldNames = fieldNames.Trim();
        if (fieldNames.EndsWith(","))
        {
            fieldNames = fieldNames.Remove(fieldNames.Length - 1, 1);
        }
        return fieldNames;
    }

    /// <summary>
    /// Reads a column from the first p_sy_report row. Returns "" if the table is absent, but throws
    /// if the table has no rows or lacks the column.
    /// </summary>
    private string getReportProperties(string FieldName, DataSet dsReportInput)
    {
        string value = "";
        if (dsReportInput.Tables["p_sy_report"] != null)
        {
            value = dsReportInput.Tables["p_sy_report"].Rows[0][FieldName].ToString();
        }
        return value;
    }

    public void OpenConnection()
    {
        m_connection = new SqlConnection();
        m_connection.ConnectionString = m_connectionString;
        m_connection.Open();
    }

    /// <summary>
    /// Fills m_fields and m_FieldLength in p_sy_report_att row order and adds each width to
    /// dReportWidth. Widths of "0" or empty become 0.5 inch. Example: mb_field_length values 2, 0
    /// and 1.5 give "2in", "0.5in" and "1.5in" and a total of 4. Returns true in every case; on an
    /// error it logs and redirects.
    /// </summary>
    public bool GenerateFieldsList(DataSet dsInput, string sql, ref float ReportWidth)
    {
        bool result = true;
        try
        {
            m_FieldLength = new ArrayList();
            m_fields = new ArrayList();
            string fieldLength;
            foreach (DataRow row in dsInput.Tables["p_sy_report_att"].Rows)
            {
                m_fields.Add(row["attrib_id"].ToString());
                fieldLength = row["mb_field_length"].ToString();
                if (fieldLength == "0")
                {
                    fieldLength = "0.5";
                }
                if (fieldLength == "")
                {
                    fieldLength = "0.5";
                }
                m_FieldLength.Add(fieldLength + "in");
                // dReportWidth is not reset in this method, so the sum continues from whatever the
                // instance holds. The invariant culture makes "1.5" parse the same under any
                // server culture.
                dReportWidth += double.Parse(fieldLength, CultureInfo.InvariantCulture);
            }
            // ReportWidth first gets the uncapped total and is overwritten with 30 when the cap
            // applies.
            ReportWidth = (float)dReportWidth;
            if (dReportWidth > 30d)
            {
                dReportWidth = 30d;
                ReportWidth = 30f;
            }
            // The session copy keeps the capped total; writePageFooter() without arguments can
            // overwrite it later.
            HttpContext.Current.Session["ReportWidth"] = dReportWidth;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("GenerateFieldsList : Error : " + ex.Message);
            // Redirect with false lets the method finish and return true; the exception message
            // goes into the query string.
            HttpContext.Current.Response.Redirect("Error.aspx?msg=" + ex.Message, false);
        }
        return result;
    }

    /// <summary>
    /// Returns the longest text length in a column, counting the column name itself, capped at 40.
    /// As soon as the maximum passes 40 it is set to 40 and the scan stops. Example: name "city"
    /// (4) with values "Oslo" and "Amsterdam" gives 9. Errors are logged, and the length found so
    /// far is returned.
    /// </summary>
    private int getColumnDataLength(DataTable dt, string sColumnName)
    {
        int maxLength = 0;
        int length;
        try
        {
            maxLength = sColumnName.Length;
            length = sColumnName.Length;
            foreach (DataRow row in dt.Rows)
            {
                length = row[sColumnName].ToString().Length;
                if (length > maxLength)
                {
                    maxLength = length;
                }
                if (maxLength > 40)
                {
                    maxLength = 40;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getColumnDataLength : Error : " + ex.Message);
            return maxLength;
        }
        return maxLength;
    }

    /// <summary>
    /// Closes the root Report element, flushes and closes the file, and leaves the file on disk.
    /// </summary>
    public void writeEndRDLC()
    {
        writer.WriteEndElement();
        writer.Flush();
        stream.Close();
    }

    /// <summary>
    /// Runs the same close sequence, then reloads the file as an XmlDocument, deletes it and
    /// returns its OuterXml as UTF-8 bytes in a new MemoryStream. If the file is missing, msReport
    /// keeps what the caller passed in.
    /// </summary>
    public void writeEndRDLC(ref MemoryStream msReport, string FilePath)
    {
        writer.WriteEndElement();
        writer.Flush();
        stream.Close();
        if (File.Exists(FilePath))
        {
            XmlDocument document = new XmlDocument();
            // Load throws on malformed XML, and that happens before the delete, so the file then
            // remains.
            document.Load(FilePath);
            string xml = document.OuterXml;
            document = null;
            File.Delete(FilePath);
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            msReport = new MemoryStream(bytes);
        }
    }

    /// <summary>
    /// Must be the first write call. FileMode.Create replaces any existing file, and the root
    /// Report element opened here stays open until writeEndRDLC. The XML declaration is written as
    /// a processing instruction, and the two namespace attributes set the default report definition
    /// namespace and the rd prefix used by later rd: elements.
    /// </summary>
    public void writeInitRDLC(string absFilePath)
    {
        // FileShare.None keeps other opens out of the file until the stream is closed.
        stream = new FileStream(absFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
        writer = new XmlTextWriter(stream, Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
        writer.WriteStartElement("Report");
        writer.WriteAttributeString("xmlns", null, "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");
        writer.WriteAttributeString("xmlns:rd", null, "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
    }

    /// <summary>
    /// Writes a fixed-position box at 1in left that is bound to field fieldName. writeLabel writes
    /// its caption at 0in on the same top, so the two sit side by side.
    /// </summary>
    public void writeTextBox(string name, string fieldName)
    {
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", null, name);
        writer.WriteElementString("Left", "1in");
        writer.WriteElementString("Top", "0.42708in");
        writer.WriteElementString("rd:DefaultName", name);
        writer.WriteElementString("ZIndex", "20");
        writer.WriteElementString("Width", "2.125in");
        writer.WriteElementString("CanGrow", "true");
        writer.WriteElementString("Height", "0.19444in");
        writer.WriteElementString("Value", "=Fields!" + fieldName + ".Value");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Same box as writeTextBox, but at 0in and with fieldName written as literal text instead of a
    /// field expression.
    /// </summary>
    public void writeLabel(string name, string fieldName)
    {
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", null, name);
        writer.WriteElementString("Left", "0in");
        writer.WriteElementString("Top", "0.42708in");
        writer.WriteElementString("rd:DefaultName", name);
        writer.WriteElementString("ZIndex", "20");
        writer.WriteElementString("Width", "2.125in");
        writer.WriteElementString("CanGrow", "true");
        writer.WriteElementString("Height", "0.19444in");
        writer.WriteElementString("Value", fieldName);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Declares one data source with an empty ConnectString. writeDataset also writes an empty
    /// CommandText, so the definition itself contains no query.
    /// </summary>
    public void writeDataSource(string name)
    {
        writer.WriteStartElement("DataSources");
        writer.WriteStartElement("DataSource");
        writer.WriteAttributeString("Name", null, name);
        writer.WriteStartElement("ConnectionProperties");
        writer.WriteElementString("DataProvider", "SQL");
        writer.WriteElementString("ConnectString", "");
        writer.WriteElementString("IntegratedSecurity", "true");
        writer.WriteEndElement();
        writer.WriteElementString("rd:DataSourceID", m_datasourceid);
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes 2n TableColumn entries for n fields: a leading zero-width column, then each field's
    /// width from m_FieldLength, with a 0.15in spacer after every field but the last. Widths 2in
    /// and 0.5in give 0.0in, 2in, .15in, 0.5in. The row writers emit cells in this same pattern,
    /// and the group header's ColSpan of twice the attribute count relies on it.
    /// </summary>
    public void writeColumns()
    {
        writer.WriteStartElement("TableColumns");
        writer.WriteStartElement("TableColumn");
        writer.WriteElementString("Width", "0.0in");
        writer.WriteEndElement();
        for (int index = 0; index < m_fields.Count; index++)
        {
            writer.WriteStartElement("TableColumn");
            writer.WriteElementString("Width", m_FieldLength[index].ToString());
            writer.WriteEndElement();
            // No spacer follows the last field, which keeps the count at 2n.
            if (index != m_fields.Count - 1)
            {
                writer.WriteStartElement("TableColumn");
                writer.WriteElementString("Width", ".15in");
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes each Hashtable entry as a child element of Style, with the key as the element name.
    /// Hashtable enumeration order is not defined, so element order can vary. It uses the writer
    /// passed in rather than the field.
    /// </summary>
    public void writeStyle(XmlTextWriter writer, Hashtable hsStyle)
    {
        writer.WriteStartElement("Style");
        foreach (string key in hsStyle.Keys)
        {
            // Values go through ToString, so numeric entries such as FontWeight 800 become "800".
            writer.WriteElementString(key, null, hsStyle[key].ToString());
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Simpler detail row used by GenerateRdl(string) and GenerateMasterDetailRdl. It writes a
    /// zero-width leading cell, then each field bound to its value, with a blank spacer cell after
    /// all but the last, matching writeColumns.
    /// </summary>
    public void writeDetails()
    {
        writer.WriteStartElement("Details");
        writer.WriteStartElement("TableRows");
        writer.WriteStartElement("TableRow");
        writer.WriteStartElement("TableCells");
        string fieldName = "";
        // The stripe colour is the theme's .Grid_Row1 background-color. The expression leaves odd
        // rows transparent (RowNumber Mod 2 is 1) and paints even rows, so rows 1, 3 and 5 are
        // clear and rows 2 and 4 are coloured.
        string alternateRowColor = getCSSPropertyValue(".Grid_Row1", "background-color");
        string backgroundColor = "=Iif(RowNumber(Nothing) Mod 2, \"Transparent\", \"" + alternateRowColor + "\")";

        writer.WriteStartElement("TableCell");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", null, "temp_empty_column");
        writer.WriteElementString("Value", "");
        // The leading cell is hidden unless hyperlinks are on.
        if (!EnableHyperLink)
        {
            writer.WriteStartElement("Visibility");
            writer.WriteElementString("Hidden", "true");
            writer.WriteEndElement();
        }
        writer.WriteElementString("Width", "0in");
        writer.WriteElementString("CanGrow", "false");
        writer.WriteElementString("CanShrink", "true");
        writer.WriteStartElement("Style");
        writer.WriteElementString("VerticalAlign", "Middle");
        writer.WriteElementString("BackgroundColor", backgroundColor);
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();

        for (int index = 0; index < m_fields.Count; index++)
        {
            fieldName = m_fields[index].ToString();
            writer.WriteStartElement("TableCell");
            writer.WriteStartElement("ReportItems");
            writer.WriteStartElement("Textbox");
            writer.WriteAttributeString("Name", null, fieldName);
            writer.WriteElementString("ZIndex", "2");
            writer.WriteElementString("CanGrow", "true");
            writer.WriteElementString("CanShrink", "true");
            writer.WriteElementString("Value", "=Fields!" + fieldName + ".Value");
            writer.WriteStartElement("Style");
            writer.WriteElementString("VerticalAlign", "Middle");
            writer.WriteElementString("BackgroundColor", backgroundColor);
            // getCSSPropertyValue rereads the theme CSS file on each call, so the file is read
            // once per field here.
            string fontSize = getCSSPropertyValue(".controlFont", "font-size");
            writer.WriteElementString("FontSize", fontSize);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (index < m_fields.Count - 1)
            {
                writer.WriteStartElement("TableCell");
                writer.WriteStartElement("ReportItems");
                writer.WriteStartElement("Textbox");
                writer.WriteAttributeString("Name", null, "txt" + fieldName);
                // Spacer cells hold three spaces and are named txt<field>, after the field they
                // follow.
                writer.WriteElementString("Value", "   ");
                writer.WriteStartElement("Visibility");
                writer.WriteElementString("Hidden", "false");
                writer.WriteEndElement();
                writer.WriteStartElement("Style");
                writer.WriteElementString("VerticalAlign", "Middle");
                writer.WriteElementString("BackgroundColor", backgroundColor);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.25in");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Detail row for GenerateRdl with per-field formatting: currency (CU) and decimal (DC)
    /// formats, alignment from getFieldAlignment, bold from is_bold, and an underlined hyperlink on
    /// the first field when enabled. The cell pattern matches writeColumns: a leading cell, then
    /// field and spacer pairs.
    /// </summary>
    public void writeDetails(DataSet dsReportInput)
    {
        writer.WriteStartElement("Details");
        writer.WriteStartElement("TableRows");
        writer.WriteStartElement("TableRow");
        writer.WriteStartElement("TableCells");
        string fieldName = "";
        string alternateRowColor = getCSSPropertyValue(".Grid_Row1", "background-color");
        string backgroundColor = "=Iif(RowNumber(Nothing) Mod 2, \"Transparent\", \"" + alternateRowColor + "\")";

        writer.WriteStartElement("TableCell");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", null, "temp_empty_column");
        writer.WriteElementString("Value", "");
        if (!EnableHyperLink)
        {
            writer.WriteStartElement("Visibility");
            writer.WriteElementString("Hidden", "true");
            writer.WriteEndElement();
        }
        writer.WriteElementString("Width", "0in");
        writer.WriteElementString("CanGrow", "false");
        writer.WriteElementString("CanShrink", "true");
        writer.WriteStartElement("Style");
        writer.WriteElementString("PaddingRight", "2pt");
        writer.WriteElementString("VerticalAlign", "Middle");
        writer.WriteElementString("BackgroundColor", backgroundColor);
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();

        for (int index = 0; index < m_fields.Count; index++)
        {
            Localization localization = new Localization();
            fieldName = m_fields[index].ToString();
            writer.WriteStartElement("TableCell");
            writer.WriteStartElement("ReportItems");
            writer.WriteStartElement("Textbox");
            writer.WriteAttributeString("Name", null, fieldName);
            writer.WriteElementString("ZIndex", "2");
            writer.WriteElementString("CanGrow", "true");
            writer.WriteElementString("CanShrink", "true");
            // Each getFieldType call runs a sy_obj_att query.
            string fieldType = getFieldType(dsReportInput, fieldName);
            writer.WriteElementString("Value", "=Fields!" + fieldName + ".Value");
            if (index == 0 && EnableHyperLink)
            {
                // The link column is the attribute row with attrib_sequence '0', named
                // attrib_id_af_row_id. Select(...)[0] throws if no such row exists, and
                // writeDataset declares the same name as a dataset field.
                DataRow linkRow = dsReportInput.Tables["p_sy_report_att"].Select("attrib_sequence='0'")[0];
                string linkField = linkRow["attrib_id"].ToString() + "_" + linkRow["af_row_id"].ToString();
                writer.WriteStartElement("Action");
                writer.WriteElementString("Hyperlink", "=Fields!" + linkField + ".Value");
                writer.WriteEndElement();
            }
            writer.WriteStartElement("Style");
            if (index == 0 && EnableHyperLink)
            {
                writer.WriteElementString("TextDecoration", "Underline");
            }
            // CU fields get the user's culture as Language and a format of the currency code
            // followed by #,#.00, so a code of USD gives "USD #,#.00". DC fields get #,##0.00, and
            // other types get no Format.
            if (fieldType.ToUpper() == "CU")
            {
                writer.WriteElementString("Language", localization.getUserCulture().ToString());
                writer.WriteElementString("Format", localization.getUserCurrencyCode() + " #,#.00");
            }
            else if (fieldType.ToUpper() == "DC")
            {
                writer.WriteElementString("Format", "#,##0.00");
            }
            writer.WriteElementString("PaddingRight", "2pt");
            writer.WriteElementString("VerticalAlign", "Middle");
            writer.WriteElementString("BackgroundColor", backgroundColor);
            writer.WriteElementString("TextAlign", getFieldAlignment(dsReportInput, fieldName));
            string fontSize = getCSSPropertyValue(".controlFont", "font-size");
            writer.WriteElementString("FontSize", fontSize);
            // is_bold is compared with "true" ignoring case; a missing attribute row leaves normal
            // weight.
            DataRow[] attributeRows = dsReportInput.Tables["p_sy_report_att"].Select("attrib_id='" + fieldName + "'");
            if (attributeRows.Length > 0 && attributeRows[0]["is_bold"].ToString().ToLower().Equals("true"))
            {
                writer.WriteElementString("FontWeight", "Bold");
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (index < m_fields.Count - 1)
            {
                writer.WriteStartElement("TableCell");
                writer.WriteStartElement("ReportItems");
                writer.WriteStartElement("Textbox");
                writer.WriteAttributeString("Name", null, "txt" + fieldName);
                writer.WriteElementString("Value", "   ");
                writer.WriteStartElement("Visibility");
                writer.WriteElementString("Hidden", "false");
                writer.WriteEndElement();
                writer.WriteStartElement("Style");
                writer.WriteElementString("PaddingRight", "2pt");
                writer.WriteElementString("VerticalAlign", "Middle");
                writer.WriteElementString("BackgroundColor", backgroundColor);
                // The spacer takes the alignment of the field it follows.
                writer.WriteElementString("TextAlign", getFieldAlignment(dsReportInput, fieldName));
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.25in");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Chooses Left or Right for a column. If the dataset has a table named Table, that column's
    /// DataType extended property decides: DA, DT, TX, BO and unknown codes give Left, while DC,
    /// NU, AN, FL and CU give Right. Without Table, object and sql reports defer to
    /// getAttribAlignment, and other bases keep Left. Exceptions, such as a column missing from
    /// Table, are logged and Left is returned.
    /// </summary>
    private string getFieldAlignment(DataSet dsReportInput, string columnname)
    {
        string alignment = "Left";
        try
        {
            if (dsReportInput != null && dsReportInput.Tables.Count > 0)
            {
                if (dsReportInput.Tables["Table"] != null)
                {
                    if (dsReportInput.Tables["Table"].Columns.Count > 0)
                    {
                        DataColumn column = dsReportInput.Tables["Table"].Columns[columnname];
                        if (column.ExtendedProperties["DataType"] != null && column.ExtendedProperties["DataType"].ToString().Trim() != "")
                        {
                            string dataType = column.ExtendedProperties["DataType"].ToString().Trim().ToUpper();
                            switch (dataType)
                            {
                                case "DA":
                                case "DT":
                                case "TX":
                                case "BO":
                                    alignment = "Left";
                                    break;
                                case "DC":
                                case "NU":
                                case "AN":
                                case "FL":
                                case "CU":
                                    alignment = "Right";
                                    break;
                                default:
                                    alignment = "Left";
                                    break;
                            }
                        }
                    }
                }
                else if (dsReportInput.Tables.Contains("p_sy_report") && dsReportInput.Tables["p_sy_report"].Rows.Count > 0)
                {
                    if (dsReportInput.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "object")
                    {
                        alignment = getAttribAlignment("object", dsReportInput, columnname);
                    }
                    else if (dsReportInput.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "sql")
                    {
                        alignment = getAttribAlignment("sql", dsReportInput, columnname);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : getFieldAlignment :" + ex.Message);
        }
        return alignment;
    }

    /// <summary>
    /// For object reports, the attribute's sy_obj_att type, found by temp_attrib_id, decides: a
    /// missing type or BO, DT and DA count as text and align Left, and other types align Right. SQL
    /// reports align Left. A missing p_sy_report_att table or attribute row also gives Left.
    /// </summary>
    private string getAttribAlignment(string rptSrc, DataSet dsReportInput, string columnName)
    {
        string alignment = "Left";
        try
        {
            if (!dsReportInput.Tables.Contains("p_sy_report_att"))
            {
                return alignment;
            }
            DataRow[] attributeRows = dsReportInput.Tables["p_sy_report_att"].Select("attrib_id='" + columnName + "'");
            if (attributeRows.Length > 0)
            {
                HDDatabase database = new HDDatabase();
                string dataType = "";
                if (rptSrc.ToLower() == "object")
                {
                    // temp_attrib_id is matched against sy_obj_att.af_row_id.
                    string sql = "select attrib_data_type from sy_obj_att where af_row_id='" + attributeRows[0]["temp_attrib_id"].ToString().Replace("'", "''") + "'";
                    DataTable dataTypes = database.GetDataTable(sql);
                    if (dataTypes == null)
                    {
                        dataType = "TX";
                    }
                    else if (dataTypes.Rows.Count == 0)
                    {
                        dataType = "TX";
                    }
                    else
                    {
                        dataType = dataTypes.Rows[0]["attrib_data_type"].ToString();
                    }
                    if (dataType.ToUpper() == "BO" || dataType.ToUpper() == "DT" || dataType.ToUpper() == "DA")
                    {
                        dataType = "TX";
                    }
                }
                else if (rptSrc.ToLower() == "sql")
                {
                    dataType = "TX";
                }
                if (dataType == "TX")
                {
                    alignment = "Left";
                }
                else
                {
                    alignment = "Right";
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getAttribAlignment : Error : " + ex.Message);
        }
        return alignment;
    }

    /// <summary>
    /// Returns the sy_obj_att data type code for a report column, defaulting to TX. When the
    /// attribute row exists, the type is looked up by temp_attrib_id if that column is present,
    /// otherwise by attrib_id with no object filter. With no attribute row, columnName itself is
    /// tried as an af_row_id. No result, or an exception, leaves TX.
    /// </summary>
    private string getFieldType(DataSet dsReportInput, string columnName)
    {
        string fieldType = "TX";
        try
        {
            if (!dsReportInput.Tables.Contains("p_sy_report_att"))
            {
                return fieldType;
            }
            HDDatabase database = new HDDatabase();
            DataRow[] attributeRows = dsReportInput.Tables["p_sy_report_att"].Select("attrib_id='" + columnName + "'");
            if (attributeRows.Length > 0)
            {
                string sql = "";
                if (attributeRows[0].Table.Columns.Contains("temp_attrib_id"))
                {
                    sql = "select attrib_data_type from sy_obj_att where af_row_id='" + attributeRows[0]["temp_attrib_id"].ToString().Replace("'", "''") + "'";
                }
                else
                {
                    sql = "select attrib_data_type from sy_obj_att where attrib_id='" + attributeRows[0]["attrib_id"].ToString().Replace("'", "''") + "'";
                }
                DataTable dataTypes = database.GetDataTable(sql);
                if (dataTypes == null)
                {
                    fieldType = "TX";
                }
                else if (dataTypes.Rows.Count == 0)
                {
                    fieldType = "TX";
                }
                else
                {
                    fieldType = dataTypes.Rows[0]["attrib_data_type"].ToString();
                }
            }
            else
            {
                string sql = "select attrib_data_type from sy_obj_att where af_row_id='" + columnName.Replace("'", "''") + "'";
                DataTable dataTypes = database.GetDataTable(sql);
                if (dataTypes == null)
                {
                    fieldType = "TX";
                }
                else if (dataTypes.Rows.Count == 0)
                {
                    fieldType = "TX";
                }
                else
                {
                    fieldType = dataTypes.Rows[0]["attrib_data_type"].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getFieldType : Error : " + ex.Message);
        }
        return fieldType;
    }

    /// <summary>
    /// Reads the whole CSS file of the session theme from
    /// App_Themes\&lt;theme&gt;\&lt;name&gt;.css, where name is the theme lowercased with "theme"
    /// removed; theme BlueTheme gives App_Themes\BlueTheme\blue.css. A missing file gives "".
    /// Session["theme"] must be set.
    /// </summary>
    public string getCSSContent()
    {
        string cssPath = HttpContext.Current.Server.MapPath(".") + "\\App_Themes\\"
            + HttpContext.Current.Session["theme"].ToString() + "\\"
            + HttpContext.Current.Session["theme"].ToString().ToLower().Replace("theme", "") + ".css";
        string content = "";
        if (File.Exists(cssPath))
        {
            StreamReader reader = File.OpenText(cssPath);
            content = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
        }
        return content;
    }

    /// <summary>
    /// Returns the raw text between the first occurrence of ClassName and the next closing brace.
    /// ".Grid_Row1 { background-color:#eee; }" yields " { background-color:#eee; ". The search is a
    /// plain substring match on the class name.
    /// </summary>
    private string getCSSClass(string CSSContent, string ClassName)
    {
        int start = 0;
        int end = 0;
        string cssClass = "";
        if (CSSContent.Contains(ClassName))
        {
            start = CSSContent.IndexOf(ClassName);
            end = CSSContent.IndexOf("}", start);
            // The length is the distance to the brace minus the class name, so the name itself is
            // excluded.
            cssClass = CSSContent.Substring(start + ClassName.Length, end - start - ClassName.Length);
        }
        return cssClass;
    }

    /// <summary>
    /// Finds Property in the class body and returns the text between the following colon and the
    /// next semicolon, untrimmed. "background-color: #eee;" returns " #eee" with the leading space.
    /// Matching is case-sensitive, and the CSS file is reread on each call. Returns "" if the file,
    /// class or property is absent.
    /// </summary>
    public string getCSSPropertyValue(string ClassName, string Property)
    {
        string value = "";
        string content = getCSSContent();
        if (content != "")
        {
            string cssClass = getCSSClass(content, ClassName);
            if (cssClass != "")
            {
                int start = 0;
                int end = 0;
                if (cssClass.Contains(Property))
                {
                    start = cssClass.IndexOf(Property);
                    start = cssClass.IndexOf(":", start);
                    start++;
                    end = cssClass.IndexOf(";", start + 1);
                    value = cssClass.Substring(start, end - start);
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Maps a CSS class to RDLC style entries. BackgroundColor and Color are set only when present,
    /// FontWeight is 800 for bold and 400 otherwise, and FontSize has px relabelled as pt with a
    /// default of 8pt. TextAlign has its first letter capitalised, with a default of Center. On any
    /// exception it logs and returns null.
    /// </summary>
    private Hashtable getCSSProperies(string ClassName)
    {
        Hashtable properties = new Hashtable();
        try
        {
            string value = getCSSPropertyValue(ClassName, "background-color");
            if (value != "")
            {
                properties.Add("BackgroundColor", value);
            }
            // These property names are upper case, so with the case-sensitive lookup they match
            // only CSS written in the same case.
            if (getCSSPropertyValue(ClassName, "FONT-WEIGHT").Trim().ToLower() == "bold")
            {
                properties.Add("FontWeight", 800);
            }
            else
            {
                properties.Add("FontWeight", 400);
            }
            // Only the unit text changes: "12px" becomes "12pt", and the number is not converted.
            string fontSize = getCSSPropertyValue(ClassName, "FONT-SIZE").Trim().ToLower().Replace("px", "pt");
            if (fontSize == "")
            {
                fontSize = "8pt";
            }
            properties.Add("FontSize", fontSize);
            value = getCSSPropertyValue(ClassName, "COLOR").Trim();
            if (value != "")
            {
                properties.Add("Color", value);
            }
            value = getCSSPropertyValue(ClassName, "text-align").Trim();
            if (value == "")
            {
                value = "Center";
            }
            else
            {
                // "right" becomes "Right", matching the Left and Right values used elsewhere.
                value = value.Substring(0, 1).ToUpper() + value.Substring(1, value.Length - 1);
            }
            properties.Add("TextAlign", value);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getProperties : " + ex.Message);
            properties = null;
        }
        return properties;
    }

    /// <summary>
    /// Writes the table's column header row, repeated on every page. Cells follow writeColumns: a
    /// zero-width leading cell with the header background, then a caption box per field sized from
    /// m_FieldLength, with a 0.15in spacer after all but the last. The caption is the attribute
    /// caption (box f_&lt;field&gt;) or, when there is none, the field id (box th_&lt;field&gt;).
    /// </summary>
    public void writeHeader(DataSet dsReportInput)
    {
        double left = 0.5;
        double top = 0d;
        writer.WriteStartElement("Header");
        writer.WriteStartElement("TableRows");
        writer.WriteStartElement("TableRow");
        writer.WriteStartElement("TableCells");
        // The theme header style Hashtable is shared by every box in this row. It is updated with
        // each field's alignment before that field's box is written.
        Hashtable headerStyle = getCSSProperies(".Grid_Report_Header");
        headerStyle.Add("VerticalAlign", "Middle");

        writer.WriteStartElement("TableCell");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", null, "f_empty_temp_empty_column");
        writer.WriteElementString("Value", "");
        if (!EnableHyperLink)
        {
            writer.WriteStartElement("Visibility");
            writer.WriteElementString("Hidden", "true");
            writer.WriteEndElement();
        }
        writer.WriteElementString("Width", "0in");
        writer.WriteElementString("CanGrow", "false");
        writer.WriteElementString("CanShrink", "true");
        writer.WriteStartElement("Style");
        writer.WriteElementString("PaddingRight", "0pt");
        writer.WriteElementString("VerticalAlign", "Middle");
        if (headerStyle["BackgroundColor"] != null)
            writer.WriteElementString("BackgroundColor", headerStyle["BackgroundColor"].ToString());
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();

        string fieldName = "";
        for (int index = 0; index < m_fields.Count; index++)
        {
            fieldName = m_fields[index].ToString();
            writer.WriteStartElement("TableCell");
            writer.WriteStartElement("ReportItems");
            RDLCTextBox headerBox = new RDLCTextBox();
            string alignment = getFieldAlignment(dsReportInput, fieldName);
            // PaddingRight 2pt is set on the shared table together with the field's alignment.
            if (headerStyle != null && headerStyle.Contains("TextAlign"))
            {
                headerStyle["TextAlign"] = alignment;
                headerStyle["PaddingRight"] = "2pt";
            }
            headerBox.CanGrow = true;
            headerBox.CanShrink = false;
            headerBox.Top = top;
            headerBox.Left = left;
            headerBox.Height = 0.2;
            headerBox.Style = headerStyle;
            string caption = getFieldName(dsReportInput, fieldName);
            if (caption != "")
            {
                headerBox.Name = "f_" + fieldName;
                headerBox.Value = caption;
                // Strips "in" and parses with the invariant culture; "1.5in" gives 1.5.
                headerBox.Width = Convert.ToDouble(m_FieldLength[index].ToString().Replace("in", ""), CultureInfo.InvariantCulture);
                // left accumulates box widths from 0.5. With widths 2 and 0.5, the first caption
                // is at 0.5, its spacer at 2.5, and the second caption at 2.65.
                left += headerBox.Width;
            }
            else
            {
                headerBox.Name = "th_" + fieldName;
                headerBox.Value = fieldName;
                headerBox.Width = Convert.ToDouble(m_FieldLength[index].ToString().Replace("in", ""), CultureInfo.InvariantCulture);
                left += headerBox.Width;
            }
            headerBox.writeElement(writer, styl);
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (index != m_fields.Count - 1)
            {
                writer.WriteStartElement("TableCell");
                writer.WriteStartElement("ReportItems");
                RDLCTextBox spacerBox = new RDLCTextBox();
                spacerBox.CanGrow = true;
                spacerBox.CanShrink = true;
                spacerBox.Top = top;
                spacerBox.Left = left;
                spacerBox.Height = 0.2;
                spacerBox.Width = 0.15;
                // The spacer shares the header style, so it carries the header background between
                // captions.
                spacerBox.Style = headerStyle;
                left += spacerBox.Width;
                spacerBox.Name = "f_empty_" + fieldName;
                spacerBox.writeElement(writer, styl);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.25in");
        writer.WriteEndElement();
        writer.WriteEndElement();
        // RepeatOnNewPage makes the header row reappear on every page.
        writer.WriteElementString("RepeatOnNewPage", "true");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes a page header of caption boxes at 0.1in per character, so "Customer" is 0.8in wide.
    /// Each is followed by a spacer box whose Width is not set here. Captions come from the report
    /// input DataSet kept in Session["ReportInput"], which must hold p_sy_report and
    /// p_sy_report_att.
    /// </summary>
    private void writePageHeader()
    {
        DataSet reportInput = (DataSet)HttpContext.Current.Session["ReportInput"];
        double left = 0.5;
        writer.WriteStartElement("PageHeader");
        writer.WriteStartElement("ReportItems");
        styl.init("RowGrouping");
        foreach (string field in m_fields)
        {
            RDLCTextBox captionBox = new RDLCTextBox();
            captionBox.CanGrow = true;
            captionBox.CanShrink = true;
            captionBox.Top = 0.5;
            captionBox.Left = left;
            captionBox.Height = 0.2;
            string caption = getFieldName(reportInput, field);
            if (caption != "")
            {
                captionBox.Name = "ph_" + field;
                captionBox.Value = caption;
                captionBox.Width = caption.Length * 0.1;
                left += captionBox.Width;
            }
            else
            {
                captionBox.Name = "ph_" + field;
                captionBox.Value = field;
                captionBox.Width = field.Length * 0.1;
                left += captionBox.Width;
            }
            captionBox.writeElement(writer, styl);
            RDLCTextBox spacerBox = new RDLCTextBox();
            spacerBox.CanGrow = true;
            spacerBox.CanShrink = true;
            spacerBox.Top = 0.5;
            spacerBox.Left = left;
            spacerBox.Height = 0.2;
            left += spacerBox.Width;
            spacerBox.Name = "ph_emp" + field;
            spacerBox.Value = "   ";
            spacerBox.writeElement(writer, styl);
        }
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.2in");
        writer.WriteElementString("PrintOnLastPage", "true");
        writer.WriteElementString("PrintOnFirstPage", "true");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Page header used when the input has a p_report_header_footer table. A logo is drawn only if
    /// rpt_logo is true, and the title then starts at the logo width plus 1in; without a logo the
    /// title starts at 2.2in. The description, when present, sits 0.42in below the title top.
    /// </summary>
    private void writePageHeader(string ReportTitle, string ReportDesc, DataTable dtHeaderSettings)
    {
        writer.WriteStartElement("PageHeader");
        double left = 2.2;
        double top = 0d;
        styl.init("Title");
        // The base is the current request URL with the last slash and the page name cut off, so
        // image paths resolve beside the page.
        string logoUrl = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
        writer.WriteStartElement("ReportItems");
        // Drawn only if the first settings row has rpt_logo equal to "true", ignoring case.
        if (dtHeaderSettings.Rows.Count > 0 && dtHeaderSettings.Rows[0]["rpt_logo"].ToString().ToLower().Equals("true"))
        {
            string logo = getLogo();
            if (logo.Trim() != "")
            {
                logoUrl = logoUrl + "/" + logo;
            }
            else
            {
                // The theme folder name is the theme lowercased with "theme" removed, the same
                // naming getCSSContent uses.
                logoUrl = logoUrl + "/images/" + HttpContext.Current.Session["theme"].ToString().ToLower().Replace("theme", "");
                logoUrl += "/logo.gif";
            }
            RDLCImage logoImage = new RDLCImage();
            logoImage.Left = 0d;
            logoImage.Height = 0.79167;
            logoImage.Value = logoUrl;
            logoImage.writeElement(writer);
            top += 0.1;
            left = logoImage.Width + 1d;
        }
        RDLCTextBox titleBox = new RDLCTextBox();
        titleBox.CanGrow = false;
        titleBox.CanShrink = false;
        // Without a description the title moves 0.2in down within the 1in header.
        if (ReportDesc == "")
        {
            top += 0.2;
        }
        titleBox.Top = top;
        titleBox.Left = left;
        titleBox.Height = 0.3;
        // The title is 0.15in per character, so a 20-character title is 3in wide.
        titleBox.Width = ReportTitle.Length * 0.15;
        titleBox.Name = "f_RH";
        titleBox.Value = ReportTitle;
        titleBox.writeElement(writer, styl);
        top += 0.4;
        top += 0.02;
        if (ReportDesc != "")
        {
            styl.init("Description");
            RDLCTextBox descriptionBox = new RDLCTextBox();
            descriptionBox.CanGrow = true;
            descriptionBox.CanShrink = true;
            descriptionBox.Top = top;
            descriptionBox.Left = left;
            descriptionBox.Height = 0.3;
            // The description box spans the report width plus 0.2in.
            descriptionBox.Width = dReportWidth + 0.2;
            descriptionBox.Name = "f_RD";
            descriptionBox.Value = ReportDesc;
            descriptionBox.writeElement(writer, styl);
            top += descriptionBox.Height;
            top += 0.02;
        }
        // Restores the RowGrouping section so later boxes written through styl do not keep the
        // Description or Title style.
        styl.init("RowGrouping");
        writer.WriteEndElement();
        writer.WriteElementString("Height", "1in");
        writer.WriteElementString("PrintOnLastPage", "true");
        writer.WriteElementString("PrintOnFirstPage", "true");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the page footer with an optional page number, date and footer text, each controlled
    /// by the first settings row. hasItems is computed first so that ReportItems is opened only
    /// when at least one item will be written. The same flag closes it, which keeps the nesting
    /// balanced.
    /// </summary>
    private void writePageFooter(DataTable dtHeaderSettings)
    {
        writer.WriteStartElement("PageFooter");
        writer.WriteElementString("PrintOnFirstPage", "true");
        bool hasItems = false;
        if (dtHeaderSettings.Rows.Count > 0)
        {
            if (dtHeaderSettings.Rows[0]["rpt_page_no"].ToString().ToLower().Equals("true") || dtHeaderSettings.Rows[0]["rpt_Date"].ToString().ToLower().Equals("true") || dtHeaderSettings.Rows[0]["rpt_foot_text"].ToString().ToLower().Trim() != "")
            {
                hasItems = true;
            }
        }
        if (hasItems)
        {
            writer.WriteStartElement("ReportItems");
        }
        if (dtHeaderSettings.Rows.Count > 0 && dtHeaderSettings.Rows[0]["rpt_page_no"].ToString().ToLower().Equals("true"))
        {
            RDLCTextBox pageNumberBox = new RDLCTextBox();
            pageNumberBox.Name = "F_pg_no";
            // RDLC expression that renders as, for example, "Page 2 of 5".
            pageNumberBox.Value = "=\"Page \" & Globals!PageNumber & \" of \" & Globals!TotalPages";
            Hashtable pageNumberStyle = new Hashtable();
            pageNumberStyle.Add("FontSize", "8pt");
            pageNumberStyle.Add("TextAlign", "Right");
            pageNumberBox.Style = pageNumberStyle;
            pageNumberBox.CanGrow = true;
            pageNumberBox.Width = 0.9;
            pageNumberBox.Height = 0.1;
            pageNumberBox.writeElement(writer);
        }
        if (dtHeaderSettings.Rows.Count > 0 && dtHeaderSettings.Rows[0]["rpt_Date"].ToString().ToLower().Equals("true"))
        {
            RDLCTextBox dateBox = new RDLCTextBox();
            dateBox.Name = "F_Date";
            Hashtable dateStyle = new Hashtable();
            dateStyle.Add("FontSize", "8pt");
            dateStyle.Add("TextAlign", "Right");
            dateBox.Style = dateStyle;
            Localization localization = new Localization();
            DynamicDisplayI display = new DynamicDisplayI();
            string timeZone = display.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
            display = null;
            // The current UTC time and the user's time zone setting go to getDateTime4TimeZone,
            // and the result is shown after "Date : ".
            string localDate = localization.getDateTime4TimeZone(DateTime.Now.ToUniversalTime().ToString(), timeZone, false, true);
            dateBox.Value = "Date : " + localDate;
            // The position scales with field count: 5 fields place it at 5*0.8/2 = 2in. The width
            // is 0.25in per character of the date text.
            dateBox.Left = m_fields.Count * 0.8 / 2d;
            dateBox.CanGrow = true;
            dateBox.Width = localDate.Length * 0.25;
            dateBox.Height = 0.1;
            dateBox.writeElement(writer);
        }
        if (dtHeaderSettings.Rows.Count > 0 && dtHeaderSettings.Rows[0]["rpt_foot_text"].ToString().Trim() != "")
        {
            RDLCTextBox footerTextBox = new RDLCTextBox();
            footerTextBox.Name = "F_Text";
            Hashtable footerTextStyle = new Hashtable();
            footerTextStyle.Add("FontSize", "8pt");
            footerTextStyle.Add("TextAlign", "Right");
            footerTextBox.Style = footerTextStyle;
            string footerText = dtHeaderSettings.Rows[0]["rpt_foot_text"].ToString();
            footerTextBox.Value = footerText;
            // Integer division gives a whole number of inches; 5 fields give 2.
            footerTextBox.Left = m_fields.Count / 2;
            footerTextBox.Width = 0.9;
            footerTextBox.Height = 0.1;
            footerTextBox.writeElement(writer);
        }
        if (hasItems)
        {
            writer.WriteEndElement();
        }
        writer.WriteElementString("Height", "0.125in");
        writer.WriteElementString("PrintOnLastPage", "true");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Returns the caption of an attribute in this report: the p_sy_report_att row whose rpt_id
    /// equals the report's af_row_id and whose attrib_id equals FieldId, with quotes doubled for
    /// the filter. Returns "" when none matches, and callers then show the field id.
    /// </summary>
    private string getFieldName(DataSet dsReportInput, string FieldId)
    {
        string caption = "";
        string reportRowId = dsReportInput.Tables["p_sy_report"].Rows[0]["af_row_id"].ToString();
        DataTable attributes = dsReportInput.Tables["p_sy_report_att"];
        DataRow[] rows = attributes.Select("rpt_id = '" + reportRowId.Replace("'", "''") + "' and attrib_id = '" + FieldId.Replace("'", "''") + "'");
        if (rows.Length > 0)
        {
            caption = rows[0]["caption"].ToString();
        }
        return caption;
    }

    /// <summary>
    /// Declares DataSet1 over DataSource1, with one field per m_fields entry bound to the
    /// same-named data column, plus the hyperlink column when EnableHyperLink is on. Each Fields!x
    /// expression written elsewhere must name one of these fields, and the tables refer to the
    /// dataset as DataSet1.
    /// </summary>
    public void writeDataset(DataSet dsReport)
    {
        writer.WriteStartElement("DataSets");
        writer.WriteStartElement("DataSet");
        writer.WriteAttributeString("Name", null, "DataSet1");
        writer.WriteStartElement("Query");
        writer.WriteElementString("DataSourceName", "DataSource1");
        writer.WriteElementString("CommandText", "");
        writer.WriteEndElement();
        writer.WriteStartElement("Fields");
        foreach (string field in m_fields)
        {
            writer.WriteStartElement("Field");
            writer.WriteAttributeString("Name", null, field);
            writer.WriteElementString("DataField", null, field);
            writer.WriteEndElement();
        }
        if (EnableHyperLink)
        {
            // Uses the same attrib_sequence '0' row and naming as the hyperlink in
            // writeDetails(DataSet), so the two agree.
            DataRow linkRow = dsReport.Tables["p_sy_report_att"].Select("attrib_sequence='0'")[0];
            string linkField = linkRow["attrib_id"].ToString() + "_" + linkRow["af_row_id"].ToString();
            writer.WriteStartElement("Field");
            writer.WriteAttributeString("Name", null, linkField);
            writer.WriteElementString("DataField", null, linkField);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes a Grouping on one field; PageBreakAtEnd starts a new page after each group instance.
    /// Called by writeRowGroupings and GenerateMasterDetailRdl.
    /// </summary>
    public void writeGrouping(string name, string fieldName)
    {
        writer.WriteStartElement("Grouping");
        writer.WriteAttributeString("Name", name);
        writer.WriteElementString("PageBreakAtEnd", "true");
        writer.WriteStartElement("GroupExpressions");
        writer.WriteElementString("GroupExpression", "=Fields!" + fieldName + ".Value");
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Report-level properties written directly under the root: design-grid flags, a 6in body width
    /// and an interactive page of 11in by 8.5in.
    /// </summary>
    public void writeReportParameter()
    {
        writer.WriteElementString("rd:DrawGrid", "true");
        writer.WriteElementString("InteractiveWidth", "11in");
        writer.WriteElementString("rd:SnapToGrid", "true");
        writer.WriteElementString("Width", "6in");
        writer.WriteElementString("InteractiveHeight", "8.5in");
        writer.WriteElementString("rd:ReportID", m_reportid);
    }

    /// <summary>
    /// Writes a page footer that holds a table footer row with a fixed no-records message. Nine
    /// elements are opened and nine closed, with Height written inside the TableRow.
    /// </summary>
    public void writeNoRecordsFooter()
    {
        writer.WriteStartElement("PageFooter");
        writer.WriteStartElement("Table");
        writer.WriteStartElement("Footer");
        writer.WriteAttributeString("Name", null, "tblFooter");
        writer.WriteStartElement("TableRows");
        writer.WriteStartElement("TableRow");
        writer.WriteStartElement("TableCells");
        writer.WriteStartElement("TableCell");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", null, "txtNoRecords");
        writer.WriteElementString("Value", "The report you requested returns no records to be displayed");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.25in");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes a Body holding a single matrix. Rows are grouped by rowGroupingField and columns by
    /// columnGroupingField, the corner box has empty text, and one data cell shows attrib_id. Sizes
    /// are fixed. init must have run, because the row, column, corner and cell writers call styl.
    /// </summary>
    public void GenerateMatrixRdl(string absFilePath)
    {
        writer.WriteStartElement("Body");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Matrix");
        writer.WriteAttributeString("Name", null, "matrix1");
        writer.WriteStartElement("MatrixColumns");
        writer.WriteStartElement("MatrixColumn");
        writer.WriteElementString("Width", "2.1875in");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteElementString("NoRows", "50");
        writer.WriteElementString("Left", "0.5in");
        // Row groupings are written before column groupings inside the Matrix element.
        writeRowGroupings();
        writeCoumnGroupings();
        writer.WriteElementString("Top", "0.375in");
        writer.WriteElementString("Width", "4.375in");
        writeCorner("textbox1", "", 3);
        writer.WriteElementString("Height", "1in");
        writeMatrixRow("textbox4", "=Fields!attrib_id.Value");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteElementString("Height", "1in");
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes a Body with a list grouped on Cust_ID. Each list instance shows a label and the
    /// Cust_ID value, then a table of the report fields. writeDetails runs before writeColumns, the
    /// order in which they appear in the table.
    /// </summary>
    public void GenerateMasterDetailRdl(string absFilePath)
    {
        writer.WriteStartElement("Body");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("List");
        writer.WriteAttributeString("Name", "list1");
        writer.WriteElementString("Left", "0.125in");
        writer.WriteStartElement("ReportItems");
        writeTextBox("Cust_1", "Cust_ID");
        writeLabel("Customer_1", "Customer ID");
        writer.WriteStartElement("Table");
        writer.WriteAttributeString("Name", null, "Table1");
        writer.WriteElementString("Left", "0.5in");
        writer.WriteElementString("DataSetName", "DataSet1");
        writer.WriteElementString("Top", "0.5in");
        // The table is 1.5in per field, formatted with the invariant culture so the decimal point
        // is '.'; 3 fields give "4.5in".
        writer.WriteElementString("Width", (m_fields.Count * 1.5).ToString(CultureInfo.InvariantCulture) + "in");
        writeDetails();
        writeColumns();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writeGrouping("list1_Details_Group", "Cust_ID");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteElementString("Height", "5in");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Minimal body: a header text box with fixed text and a table of the fields using the simple
    /// detail row.
    /// </summary>
    public void GenerateRdl(string absFilePath)
    {
        writer.WriteStartElement("Body");
        writer.WriteStartElement("ReportItems");
        RDLCTextBox headerBox = new RDLCTextBox();
        headerBox.Name = "ReportHeader";
        headerBox.Width = 10d;
        headerBox.Value = "This is My Report Header";
        headerBox.writeElement(writer);
        writer.WriteStartElement("Table");
        writer.WriteAttributeString("Name", null, "Table1");
        writer.WriteElementString("Left", "0.5in");
        writer.WriteElementString("DataSetName", "DataSet1");
        writer.WriteElementString("Top", "0in");
        writer.WriteElementString("Width", (m_fields.Count * 1.5).ToString(CultureInfo.InvariantCulture) + "in");
        writeDetails();
        writeColumns();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Gives the table a solid border coloured with the theme's .Grid_Header background-color. If
    /// the CSS lacks it, an empty colour is written.
    /// </summary>
    private void writeTableStyle()
    {
        string borderColor = getCSSPropertyValue(".Grid_Header", "background-color");
        writer.WriteStartElement("Style");
        writer.WriteStartElement("BorderStyle");
        writer.WriteElementString("Default", null, "Solid");
        writer.WriteEndElement();
        writer.WriteStartElement("BorderColor");
        writer.WriteElementString("Default", null, borderColor);
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the main report body: a white Body holding Table1 bound to DataSet1. Inside the table
    /// the order is group rows, detail row, column header, grand-total footer, column widths, then
    /// border style. One page header and one page footer then follow the Body, from the
    /// header/footer settings table when present and the fixed-layout variants otherwise.
    /// </summary>
    public void GenerateRdl(string absFilePath, string ReportName, string ReportDesc, DataSet dsReportInput)
    {
        writer.WriteStartElement("Body");
        writer.WriteStartElement("Style");
        writer.WriteElementString("BackgroundColor", "#FFFFFF");
        writer.WriteEndElement();
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Table");
        writer.WriteAttributeString("Name", null, "Table1");
        writer.WriteElementString("Left", "0.0in");
        writer.WriteElementString("DataSetName", "DataSet1");
        writer.WriteElementString("Top", "0in");
        writer.WriteElementString("Width", (m_fields.Count * 1.5).ToString(CultureInfo.InvariantCulture) + "in");
        // writeGrouping writes nothing when no groups are defined.
        writeGrouping(dsReportInput);
        writeDetails(dsReportInput);
        writeHeader(dsReportInput);
        writeFooter(dsReportInput);
        writeColumns();
        writeTableStyle();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteElementString("Height", "5in");
        writer.WriteEndElement();
        if (dsReportInput.Tables["p_report_header_footer"] != null)
        {
            writePageHeader(ReportName, ReportDesc, dsReportInput.Tables["p_report_header_footer"]);
            writePageFooter(dsReportInput.Tables["p_report_header_footer"]);
            // Returning here keeps the fallback header and footer below from being written a
            // second time.
            return;
        }
        writePageHeader(ReportName, ReportDesc);
        writePageFooter();
    }

    /// <summary>
    /// Fallback page header. It draws a logo unconditionally, puts the title 0.75in past the logo
    /// width at 0.2in per character, places a date box near the right edge of the columns, and adds
    /// the optional description.
    /// </summary>
    private void writePageHeader(string ReportTitle, string ReportDesc)
    {
        writer.WriteStartElement("PageHeader");
        writer.WriteStartElement("ReportItems");
        double left = 2.2;
        double top = 0d;
        styl.init("Title");
        string logoUrl = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
        string logo = getLogo();
        if (logo.Trim() != "")
        {
            logoUrl = logoUrl + "/" + logo;
        }
        else
        {
            logoUrl = logoUrl + "/images/" + HttpContext.Current.Session["theme"].ToString().ToLower().Replace("theme", "");
            logoUrl += "/logo.gif";
        }
        RDLCImage logoImage = new RDLCImage();
        logoImage.Left = 0d;
        logoImage.Height = 0.79167;
        logoImage.Value = logoUrl;
        logoImage.writeElement(writer);
        top += 0.1;
        left = logoImage.Width + 0.75;

        RDLCTextBox titleBox = new RDLCTextBox();
        titleBox.CanGrow = true;
        titleBox.CanShrink = true;
        if (ReportDesc == "")
        {
            top += 0.2;
        }
        titleBox.Top = top;
        titleBox.Left = left;
        titleBox.Height = 0.3;
        titleBox.Width = ReportTitle.Length * 0.2;
        titleBox.Name = "f_RH";
        titleBox.Value = ReportTitle;
        titleBox.writeElement(writer, styl);

        RDLCTextBox dateBox = new RDLCTextBox();
        dateBox.Name = "PN";
        dateBox.CanGrow = true;
        dateBox.CanShrink = true;
        dateBox.Top = top;
        double totalWidth = 0d;
        // The date box's left edge is the summed column width minus 1in; widths 2in, 0.5in and
        // 1.5in put it at 3in. For a total of 1in or less, Left is not set.
        for (int index = 0; index < m_FieldLength.Count; index++)
        {
            totalWidth += double.Parse(m_FieldLength[index].ToString().Replace("in", ""), CultureInfo.InvariantCulture);
        }
        if (totalWidth > 1d)
        {
            dateBox.Left = totalWidth - 1d;
        }
        dateBox.Height = 0.21;
        dateBox.Width = 2d;
        Localization localization = new Localization();
        DynamicDisplayI display = new DynamicDisplayI();
        string timeZone = display.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
        display = null;
        string localDate = localization.getDateTime4TimeZone(DateTime.Now.ToUniversalTime().ToString(), timeZone, false, true);
        dateBox.Value = "Date : " + localDate;
        dateBox.writeElement(writer);
        top += 0.4;
        top += 0.02;
        if (ReportDesc != "")
        {
            styl.init("Description");
            RDLCTextBox descriptionBox = new RDLCTextBox();
            descriptionBox.CanGrow = true;
            descriptionBox.CanShrink = true;
            descriptionBox.Top = top;
            descriptionBox.Left = left;
            descriptionBox.Height = 0.3;
            descriptionBox.Width = dReportWidth + 0.2;
            descriptionBox.Name = "f_RD";
            descriptionBox.Value = ReportDesc;
            descriptionBox.writeElement(writer, styl);
            top += descriptionBox.Height;
            top += 0.02;
        }
        styl.init("RowGrouping");
        writer.WriteEndElement();
        writer.WriteElementString("Height", "1in");
        writer.WriteElementString("PrintOnLastPage", "true");
        writer.WriteElementString("PrintOnFirstPage", "true");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Fallback footer with only a page number. It recomputes Session["ReportWidth"], replacing the
    /// value from GenerateFieldsList: 3in per field, cut to 30 when above 50, and divided by 1.5
    /// when strictly between 10 and 30. 5 fields give 15 and store 10, 3 fields store 9, and 20
    /// fields give 60, which becomes 30 and is stored as 30.
    /// </summary>
    private void writePageFooter()
    {
        writer.WriteStartElement("PageFooter");
        writer.WriteElementString("PrintOnFirstPage", "true");
        writer.WriteStartElement("ReportItems");
        RDLCTextBox pageNumberBox = new RDLCTextBox();
        pageNumberBox.Value = "=\"Page \" & Globals!PageNumber & \" of \" & Globals!TotalPages";
        Hashtable pageNumberStyle = new Hashtable();
        pageNumberStyle.Add("FontSize", "8pt");
        pageNumberStyle.Add("TextAlign", "Right");
        pageNumberBox.Style = pageNumberStyle;
        // The page number sits at half the 1.5in-per-field table width, so 4 fields place it at
        // 3in.
        pageNumberBox.Left = m_fields.Count * 1.5 / 2d;
        pageNumberBox.CanGrow = false;
        // 0.9 is replaced by the computed width a few lines below.
        pageNumberBox.Width = 0.9;
        double width = m_fields.Count * 1.5 * 2d;
        if (width > 50d)
        {
            width = 30d;
        }
        pageNumberBox.Width = width;
        double reportWidth = width;
        if (width < 30d && width > 10d)
        {
            reportWidth = width / 1.5;
        }
        HttpContext.Current.Session["ReportWidth"] = reportWidth;
        pageNumberBox.writeElement(writer);
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.125in");
        writer.WriteElementString("PrintOnLastPage", "true");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the table footer row of grand totals, or nothing when p_report_grouping_grand_total
    /// is missing or empty. Total fields are names for SQL reports and attribute row ids otherwise,
    /// resolved to attrib_id through getColumnName. Cells follow writeColumns: a zero-width leading
    /// cell, then per field a bold box holding =Sum(Fields!x.Value) for total fields or empty text,
    /// with 0.15in spacers between.
    /// </summary>
    private void writeFooter(DataSet dsReportInput)
    {
        Localization localization = new Localization();
        if (dsReportInput.Tables["p_report_grouping_grand_total"] == null || dsReportInput.Tables["p_report_grouping_grand_total"].Rows.Count == 0)
        {
            return;
        }
        ArrayList totalFields = new ArrayList();
        foreach (DataRow row in dsReportInput.Tables["p_report_grouping_grand_total"].Rows)
        {
            if (isSqlReport(dsReportInput))
            {
                totalFields.Add(row["grand_total_field"].ToString());
            }
            else
            {
                totalFields.Add(getColumnName(row["grand_total_field"].ToString()));
            }
        }

        double left = 0.5;
        double top = 0d;
        writer.WriteStartElement("Footer");
        writer.WriteStartElement("TableRows");
        writer.WriteStartElement("TableRow");
        writer.WriteStartElement("TableCells");
        // Uses the header's theme style so the totals row looks like the column header row;
        // FontWeight is set to 800 for each box below.
        Hashtable footerStyle = getCSSProperies(".Grid_Report_Header");
        footerStyle.Add("VerticalAlign", "Middle");

        writer.WriteStartElement("TableCell");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", null, "f_empty_temp_empty_column_Footer");
        writer.WriteElementString("Value", "");
        if (!EnableHyperLink)
        {
            writer.WriteStartElement("Visibility");
            writer.WriteElementString("Hidden", "true");
            writer.WriteEndElement();
        }
        writer.WriteElementString("Width", "0in");
        writer.WriteElementString("CanGrow", "false");
        writer.WriteElementString("CanShrink", "true");
        writer.WriteStartElement("Style");
        writer.WriteElementString("PaddingRight", "0pt");
        writer.WriteElementString("VerticalAlign", "Middle");
        if (footerStyle["BackgroundColor"] != null)
            writer.WriteElementString("BackgroundColor", footerStyle["BackgroundColor"].ToString());
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();

        string fieldName = "";
        for (int index = 0; index < m_fields.Count; index++)
        {
            fieldName = m_fields[index].ToString();
            writer.WriteStartElement("TableCell");
            writer.WriteStartElement("ReportItems");
            RDLCTextBox totalBox = new RDLCTextBox();
            string alignment = getFieldAlignment(dsReportInput, fieldName);
            if (footerStyle != null)
            {
                if (footerStyle.Contains("TextAlign"))
                {
                    footerStyle["TextAlign"] = alignment;
                }
                if (footerStyle.Contains("FontWeight"))
                {
                    footerStyle["FontWeight"] = "800";
                }
                else
                {
                    footerStyle.Add("FontWeight", "800");
                }
            }
            totalBox.CanGrow = true;
            totalBox.CanShrink = false;
            totalBox.Top = top;
            totalBox.Left = left;
            totalBox.Height = 0.2;
            string fieldType = "";
            // An empty field id takes the th_ branch, which writes the same sum without the CU or
            // DC formats.
            if (fieldName != "")
            {
                totalBox.Name = "f_" + fieldName + "_Footer";
                // Membership is an exact, case-sensitive match against the resolved total field
                // names.
                if (totalFields.Contains(fieldName))
                {
                    fieldType = getFieldType(dsReportInput, fieldName);
                    if (fieldType.ToUpper() == "CU")
                    {
                        if (footerStyle.Contains("Language"))
                        {
                            footerStyle["Language"] = localization.getUserCulture().ToString();
                        }
                        else
                        {
                            footerStyle.Add("Language", localization.getUserCulture().ToString());
                        }
                        if (footerStyle.Contains("Format"))
                        {
                            footerStyle["Format"] = localization.getUserCurrencyCode() + " #,#.00";
                        }
                        else
                        {
                            footerStyle.Add("Format", localization.getUserCurrencyCode() + " #,#.00");
                        }
                    }
                    else if (fieldType.ToUpper() == "DC")
                    {
                        if (footerStyle.Contains("Format"))
                        {
                            footerStyle["Format"] = "#,##0.00";
                        }
                        else
                        {
                            footerStyle.Add("Format", "#,##0.00");
                        }
                    }
                    totalBox.Value = "=Sum(Fields!" + fieldName + ".Value)";
                }
                else
                {
                    totalBox.Value = "";
                }
                totalBox.Width = Convert.ToDouble(m_FieldLength[index].ToString().Replace("in", ""), CultureInfo.InvariantCulture);
                left += totalBox.Width;
            }
            else
            {
                totalBox.Name = "th_" + fieldName + "_Footer";
                if (totalFields.Contains(fieldName))
                {
                    totalBox.Value = "=Sum(Fields!" + fieldName + ".Value)";
                }
                else
                {
                    totalBox.Value = "";
                }
                totalBox.Width = Convert.ToDouble(m_FieldLength[index].ToString().Replace("in", ""), CultureInfo.InvariantCulture);
                left += totalBox.Width;
            }
            totalBox.Style = footerStyle;
            totalBox.writeElement(writer, styl);
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (index != m_fields.Count - 1)
            {
                writer.WriteStartElement("TableCell");
                writer.WriteStartElement("ReportItems");
                RDLCTextBox spacerBox = new RDLCTextBox();
                spacerBox.CanGrow = true;
                spacerBox.CanShrink = true;
                spacerBox.Top = top;
                spacerBox.Left = left;
                spacerBox.Height = 0.2;
                spacerBox.Width = 0.15;
                spacerBox.Style = footerStyle;
                left += spacerBox.Width;
                spacerBox.Name = "f_empty_" + fieldName + "_Footer";
                spacerBox.writeElement(writer, styl);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.25in");
        writer.WriteEndElement();
        writer.WriteEndElement();
        // RepeatOnNewPage repeats the totals row on each page, like the header.
        writer.WriteElementString("RepeatOnNewPage", "true");
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes TableGroups with one TableGroup per p_report_grouping row, named table1_Group1,
    /// table1_Group2 and so on. Each group has a header row and a footer row of 2n cells. The
    /// header is either one cell spanning all columns that lists the chosen fields with their
    /// values, or 2n empty cells. The footer holds subtotals under the matching field columns.
    /// Writes nothing when the grouping table is missing or empty.
    /// </summary>
    private void writeGrouping(DataSet dsReportInput)
    {
        if (dsReportInput.Tables["p_report_grouping"] == null)
        {
            return;
        }
        if (dsReportInput.Tables["p_report_grouping"].Rows.Count == 0)
        {
            return;
        }
        writer.WriteStartElement("TableGroups");
        int groupNumber = 1;
        string groupField = "";
        ArrayList subtotalFields = new ArrayList();
        ArrayList headerFields = new ArrayList();
        foreach (DataRow groupRow in dsReportInput.Tables["p_report_grouping"].Rows)
        {
            headerFields = new ArrayList();
            subtotalFields = new ArrayList();
            // SQL reports store field names directly; other reports store attribute row ids, which
            // are mapped to attrib_id through getColumnName.
            if (isSqlReport(dsReportInput))
            {
                groupField = groupRow["grouping_field"].ToString();
                // Header fields for this group are the p_report_grouping_header rows whose
                // rpt_group_id equals the group's af_row_id.
                DataRow[] headerRows = dsReportInput.Tables["p_report_grouping_header"].Select("rpt_group_id='" + groupRow["af_row_id"].ToString() + "'");
                if (headerRows.Length > 0)
                {
                    foreach (DataRow headerRow in headerRows)
                    {
                        headerFields.Add(headerRow["header_field"].ToString());
                    }
                }
                else
                {
                    headerFields = new ArrayList();
                }
            }
            else
            {
                groupField = getColumnName(groupRow["grouping_field"].ToString());
                DataRow[] headerRows = dsReportInput.Tables["p_report_grouping_header"].Select("rpt_group_id='" + groupRow["af_row_id"].ToString() + "'");
                if (headerRows.Length > 0)
                {
                    foreach (DataRow headerRow in headerRows)
                    {
                        headerFields.Add(getColumnName(headerRow["header_field"].ToString()));
                    }
                }
                else
                {
                    headerFields = new ArrayList();
                }
            }
            writer.WriteStartElement("TableGroup");
            writer.WriteStartElement("Grouping");
            writer.WriteAttributeString("Name", null, "table1_Group" + groupNumber.ToString());
            writer.WriteStartElement("GroupExpressions");
            writer.WriteElementString("GroupExpression", "=Fields!" + groupField + ".Value");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Header");
            writer.WriteStartElement("TableRows");
            writer.WriteStartElement("TableRow");
            writer.WriteStartElement("TableCells");
            if (headerFields.Count > 0)
            {
                writer.WriteStartElement("TableCell");
                // ColSpan is twice the attribute count, the full width from writeColumns; 3
                // attributes span 6 columns.
                writer.WriteElementString("ColSpan", (dsReportInput.Tables["p_sy_report_att"].Rows.Count * 2).ToString());
                writer.WriteStartElement("ReportItems");
                writer.WriteStartElement("Textbox");
                writer.WriteAttributeString("Name", null, "textboxg" + groupNumber.ToString() + "c1");
                writer.WriteElementString("rd:DefaultName", "textboxg" + groupNumber.ToString() + "c1");
                writer.WriteStartElement("Style");
                writer.WriteElementString("PaddingLeft", "2pt");
                writer.WriteElementString("PaddingRight", "2pt");
                writer.WriteElementString("PaddingTop", "2pt");
                writer.WriteElementString("PaddingBottom", "2pt");
                writer.WriteElementString("VerticalAlign", "Middle");
                writer.WriteElementString("FontSize", "8.5pt");
                writer.WriteElementString("FontWeight", "Bold");
                writer.WriteEndElement();
                writer.WriteElementString("ZIndex", "23");
                writer.WriteElementString("CanGrow", "true");
                writer.WriteElementString("CanShrink", "false");
                string headerValue = "";
                // Builds one VB expression by concatenation. Each field adds "name : " & Space(20)
                // & value & Space(50) &, with currency and decimal values wrapped in
                // FormatCurrency or FormatNumber of CDEC. A text field city adds "city : "&
                // Space(20) & Fields!city.Value & Space(50) &.
                foreach (object headerField in headerFields)
                {
                    string fieldType = getFieldType(dsReportInput, headerField.ToString());
                    if (fieldType.ToUpper() == "CU")
                    {
                        headerValue = headerValue + "\"" + headerField.ToString() + " : \"& Space(20) & FormatCurrency(CDEC(Fields!" + headerField.ToString() + ".Value)) & Space(50) &";
                    }
                    else if (fieldType.ToUpper() == "DC")
                    {
                        headerValue = headerValue + "\"" + headerField.ToString() + " : \"& Space(20) & FormatNumber(CDEC(Fields!" + headerField.ToString() + ".Value)) & Space(50) &";
                    }
                    else
                    {
                        headerValue = headerValue + "\"" + headerField.ToString() + " : \"& Space(20) & Fields!" + headerField.ToString() + ".Value & Space(50) &";
                    }
                }
                // Cuts the dangling final & and prefixes = so that the text becomes an expression.
                headerValue = "=" + headerValue.Remove(headerValue.LastIndexOf('&'));
                writer.WriteElementString("Value", headerValue);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            else
            {
                // Without header fields the row still needs a cell for each of the 2n columns; 3
                // attributes give textboxg1c1 to textboxg1c6.
                for (int cell = 1; cell <= dsReportInput.Tables["p_sy_report_att"].Rows.Count * 2; cell++)
                {
                    writer.WriteStartElement("TableCell");
                    writer.WriteStartElement("ReportItems");
                    writer.WriteStartElement("Textbox");
                    writer.WriteAttributeString("Name", null, "textboxg" + groupNumber.ToString() + "c" + cell.ToString());
                    writer.WriteElementString("rd:DefaultName", "textboxg" + groupNumber.ToString() + "c" + cell.ToString());
                    writer.WriteStartElement("Style");
                    writer.WriteElementString("PaddingLeft", "2pt");
                    writer.WriteElementString("PaddingRight", "2pt");
                    writer.WriteElementString("PaddingTop", "2pt");
                    writer.WriteElementString("PaddingBottom", "2pt");
                    writer.WriteEndElement();
                    writer.WriteElementString("ZIndex", "23");
                    writer.WriteElementString("CanGrow", "true");
                    writer.WriteElementString("CanShrink", "false");
                    writer.WriteElementString("Value", "");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            // Group header and footer rows are 0.10in, shorter than the 0.25in detail rows.
            writer.WriteElementString("Height", "0.10in");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteElementString("RepeatOnNewPage", "true");
            writer.WriteEndElement();

            writer.WriteStartElement("Footer");
            writer.WriteStartElement("TableRows");
            writer.WriteStartElement("TableRow");
            writer.WriteStartElement("TableCells");
            Hashtable subtotalPositions = new Hashtable();
            // For object reports, subtotal_field holds a temp_attrib_id that is mapped to
            // attrib_id through p_sy_report_att. Otherwise it is a name for SQL reports or an
            // af_row_id resolved by getColumnName.
            if (dsReportInput.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "object")
            {
                DataRow[] subtotalRows = dsReportInput.Tables["p_report_grouping_subtotal"].Select("rpt_group_id='" + groupRow["af_row_id"].ToString() + "'");
                if (subtotalRows.Length > 0)
                {
                    foreach (DataRow subtotalRow in subtotalRows)
                    {
                        DataRow[] attributeRows = dsReportInput.Tables["p_sy_report_att"].Select("temp_attrib_id = '" + subtotalRow["subtotal_field"].ToString() + "'");
                        if (attributeRows.Length > 0)
                        {
                            subtotalFields.Add(attributeRows[0]["attrib_id"].ToString());
                        }
                    }
                }
            }
            else
            {
                DataRow[] subtotalRows = dsReportInput.Tables["p_report_grouping_subtotal"].Select("rpt_group_id='" + groupRow["af_row_id"].ToString() + "'");
                if (subtotalRows.Length > 0)
                {
                    foreach (DataRow subtotalRow in subtotalRows)
                    {
                        subtotalFields.Add(isSqlReport(dsReportInput) ? subtotalRow["subtotal_field"].ToString() : getColumnName(subtotalRow["subtotal_field"].ToString()));
                    }
                }
            }
            // Maps each subtotal field to its column: attribute index i lands in cell (i+1)*2, the
            // field's own column after the leading and spacer columns. Attributes a, b and c with
            // a subtotal on b give cell 4 (leading, a, spacer, b).
            for (int attributeIndex = 0; attributeIndex < dsReportInput.Tables["p_sy_report_att"].Rows.Count; attributeIndex++)
            {
                DataRow attributeRow = dsReportInput.Tables["p_sy_report_att"].Rows[attributeIndex];
                if (subtotalFields.Contains(attributeRow["attrib_id"]))
                {
                    subtotalPositions.Add(attributeRow["attrib_id"], (attributeIndex + 1) * 2);
                }
            }
            // Footer cells are named textboxgf<group>c<cell>, so their names stay distinct from
            // the header cells.
            for (int cell = 1; cell <= dsReportInput.Tables["p_sy_report_att"].Rows.Count * 2; cell++)
            {
                writer.WriteStartElement("TableCell");
                writer.WriteStartElement("ReportItems");
                writer.WriteStartElement("Textbox");
                writer.WriteAttributeString("Name", null, "textboxgf" + groupNumber.ToString() + "c" + cell.ToString());
                writer.WriteElementString("rd:DefaultName", "textboxgf" + groupNumber.ToString() + "c" + cell.ToString());
                writer.WriteStartElement("Style");
                writer.WriteElementString("TextAlign", "Right");
                writer.WriteElementString("FontSize", "8pt");
                writer.WriteElementString("FontWeight", "800");
                writer.WriteElementString("VerticalAlign", "Middle");
                writer.WriteEndElement();
                writer.WriteElementString("ZIndex", "11");
                writer.WriteElementString("CanGrow", "true");
                if (subtotalFields.Count > 0)
                {
                    string subtotalField = "";
                    foreach (object field in subtotalFields)
                    {
                        // Finds which subtotal field belongs to this cell; a cell without one gets
                        // empty text.
                        if (Convert.ToInt32(subtotalPositions[field].ToString()) == cell)
                        {
                            subtotalField = field.ToString();
                            break;
                        }
                    }
                    if (subtotalField != "")
                    {
                        string fieldType = getFieldType(dsReportInput, subtotalField);
                        // CU sums use FormatCurrency, DC sums use FormatNumber with 2 decimals,
                        // and other types get a plain Sum.
                        if (fieldType.ToUpper() == "CU")
                        {
                            writer.WriteElementString("Value", "=FormatCurrency(Sum(Fields!" + subtotalField + ".Value))");
                        }
                        else if (fieldType.ToUpper() == "DC")
                        {
                            writer.WriteElementString("Value", "=FormatNumber(Sum(Fields!" + subtotalField + ".Value),2)");
                        }
                        else
                        {
                            writer.WriteElementString("Value", "=Sum(Fields!" + subtotalField + ".Value)");
                        }
                    }
                    else
                    {
                        writer.WriteElementString("Value", "");
                    }
                }
                else
                {
                    writer.WriteElementString("Value", "");
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteElementString("Height", "0.10in");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            // Advancing the number keeps group and textbox names unique across groups.
            groupNumber++;
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Maps an sy_obj_att af_row_id to its attrib_id, with quotes doubled in the literal.
    /// </summary>
    public string getColumnName(string afRowID)
    {
        string sql = "select attrib_id from sy_obj_att where af_row_id='" + afRowID.Replace("'", "''") + "'";
        HDDatabase database = new HDDatabase();
        return Convert.ToString(database.GetColumnValue(sql));
    }

    /// <summary>
    /// Writes the matrix's single data row, with one cell showing value in the RowGrouping style
    /// section.
    /// </summary>
    public void writeMatrixRow(string name, string value)
    {
        writer.WriteStartElement("MatrixRows");
        writer.WriteStartElement("MatrixRow");
        writer.WriteElementString("Height", "0.5in");
        writer.WriteStartElement("MatrixCells");
        writer.WriteStartElement("MatrixCell");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", name);
        writer.WriteElementString("rd:DefaultName", name);
        styl.init("RowGrouping");
        styl.writeRDLCStyle(writer);
        writer.WriteElementString("CanGrow", "true");
        writer.WriteElementString("Value", value);
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Corner cell of the matrix, styled with styl's current section.
    /// </summary>
    public void writeCorner(string name, string value, int zindex)
    {
        writer.WriteStartElement("Corner");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", name);
        writer.WriteElementString("rd:DefaultName", name);
        writer.WriteElementString("ZIndex", zindex.ToString());
        styl.writeRDLCStyle(writer);
        writer.WriteElementString("CanGrow", "true");
        writer.WriteElementString("Value", value);
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// One dynamic column group, keyed and labelled by columnGroupingField; unlike the row group it
    /// has no page break.
    /// </summary>
    public void writeCoumnGroupings()
    {
        writer.WriteStartElement("ColumnGroupings");
        writer.WriteStartElement("ColumnGrouping");
        writer.WriteStartElement("DynamicColumns");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", "textbox2");
        writer.WriteElementString("rd:DefaultName", "textbox2");
        writer.WriteElementString("ZIndex", "2");
        styl.writeRDLCStyle(writer);
        writer.WriteElementString("CanGrow", "true");
        writer.WriteElementString("Value", "=Fields!" + columnGroupingField + ".Value");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteStartElement("Grouping");
        writer.WriteAttributeString("Name", "matrix1_ColumnGroup1");
        writer.WriteStartElement("GroupExpressions");
        writer.WriteElementString("GroupExpression", "=Fields!" + columnGroupingField + ".Value");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteElementString("Height", "0.5in");
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// One dynamic row group, 2.1875in wide, labelled and keyed by rowGroupingField; writeGrouping
    /// adds a page break after each group.
    /// </summary>
    public void writeRowGroupings()
    {
        writer.WriteStartElement("RowGroupings");
        writer.WriteStartElement("RowGrouping");
        writer.WriteElementString("Width", "2.1875in");
        writer.WriteStartElement("DynamicRows");
        writer.WriteStartElement("ReportItems");
        writer.WriteStartElement("Textbox");
        writer.WriteAttributeString("Name", "textbox3");
        writer.WriteElementString("rd:DefaultName", "textbox3");
        writer.WriteElementString("ZIndex", "1");
        styl.writeRDLCStyle(writer);
        writer.WriteElementString("CanGrow", "true");
        writer.WriteElementString("Value", "=Fields!" + rowGroupingField + ".Value");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writeGrouping("matrix1_RowGroup1", rowGroupingField);
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Returns a relative logo path or "". With a company id in session, the first file in
    /// Images\CustomLogo whose name starts with that id is used. Failing that, if hasCustomLogo is
    /// "1", createCustomLogo is called and the path is the company id plus the extension it
    /// returns. Errors are logged and give "".
    /// </summary>
    private string getLogo()
    {
        string logo = "";
        try
        {
            // Without a company id in session the result stays "", and callers fall back to the
            // theme logo.
            if (HttpContext.Current.Session["company_afrowid"] != null)
            {
                DirectoryInfo logoDirectory = new DirectoryInfo(HttpContext.Current.Server.MapPath(".") + "\\Images\\CustomLogo");
                // The pattern is the company id followed by *, which matches any file name
                // starting with that id, whatever its extension.
                FileInfo[] logoFiles = logoDirectory.GetFiles(HttpContext.Current.Session["company_afrowid"].ToString() + "*");
                if (logoFiles.Length > 0)
                {
                    logo = "images/CustomLogo/" + logoFiles[0].Name;
                }
                else if (HttpContext.Current.Session["hasCustomLogo"] != null && HttpContext.Current.Session["hasCustomLogo"].ToString() == "1")
                {
                    string logoPath = "";
                    string extension = "";
                    security logoSecurity = new security();
                    logoSecurity.createCustomLogo(ref logoPath, ref extension);
                    logo = "images/CustomLogo/" + HttpContext.Current.Session["company_afrowid"] + extension;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getLogo: Error: " + ex.Message);
        }
        return logo;
    }
}
