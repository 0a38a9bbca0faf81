/*
 * Loads report rows for a query, then reshapes them for display and sizes each column. getData
 * fetches the rows and hands them to ProcessDataTable, which first fills the shared dsTables field
 * with lookup tables, then for object-based reports swaps row ids for display values through
 * master-detail and bound lookups, and then formats date and user columns. Along the way it writes
 * a width into each p_sy_report_att row's mb_field_length and a DataType extended property onto
 * formatted columns. getSql builds the select list from those same rows, first renaming attrib_id
 * for object reports. Errors are logged rather than thrown.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Data.SqlClient;
using System.Web.UI.WebControls;


public class getDataFromSQLandFormat
{

    /// <summary>
    /// Lookup tables shared by the formatting methods: ProcessDataTable replaces it with the result
    /// of getAttribDataType, and parseForDataType, parseForMasterDetail and getBindTable read it,
    /// so they only find tables once that step has run.
    /// </summary>
    private DataSet dsTables = new DataSet();
    /// <summary>
    /// Query run by getData; only the one-argument constructor sets it.
    /// </summary>
    private string sSQL="" ;
    /// <summary>
    /// Filled only by loadCurrencySettings, with the user's currency setting followed by the
    /// corporate currency.
    /// </summary>
    private ArrayList currencyCode_Rate = new ArrayList();

		public getDataFromSQLandFormat(string SQL)
		{sSQL=SQL;}
        public getDataFromSQLandFormat() { }

        /// <summary>
        /// To retrieve data from db and setup it for report 
        /// </summary>
        /// <param name="dsInputInfo">"Out - report data"</param>
        /// <returns></returns>
        public DataTable getData(ref DataSet dsInputInfo)
        {
            // Starts as an empty table, so an exception from the query still leaves a table to
            // return rather than null.
            DataTable dtReturnTable = new DataTable();

            try
            {
                HDDatabase sobj = new HDDatabase();
                dtReturnTable = sobj.GetDataTable(sSQL , false);

                // dtReturnTable is passed by ref and is changed in place by the bind-field
                // substitution before it is replaced with the formatted copy at the end; the false
                // result is ignored, so after a logged failure the caller gets the data as it
                // stood at that point.
                ProcessDataTable(ref dtReturnTable, ref dsInputInfo);

            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("getData : Error : " + ex.Message);
            }

            return dtReturnTable;
        }

        /// <summary>
        /// To add facility to display length of a column along with column name
        /// </summary>
        /// <param name="dsReportInfo">"In - data set for report"</param>
        private void addFieldLengthColumn(ref DataSet dsReportInfo)
        {

            try
            {
                //checking whether the column "mb_field_length" is already there , if not add the c olumn to the table

                if (dsReportInfo.Tables["p_sy_report_att"].Columns.Contains("mb_field_length"))
                {
                    // Returning early keeps the column from being added twice, since Columns.Add
                    // throws on a duplicate name.
                    return;
                }

                // A column created with only a name is typed string, so the widths written later
                // are held as text.
                DataColumn dcNew = new DataColumn("mb_field_length");

                dsReportInfo.Tables["p_sy_report_att"].Columns.Add(dcNew);

            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("addFieldLengthColumn : Error : " + ex.Message);
            }
        }

        /// <summary>
        /// Set to extended property of the column of a datatable
        /// </summary>
        /// <param name="dc">"out datacolumn"</param>
        /// <param name="strDataType">"in value"</param>
        private void SetDataTypeofColumn(ref DataColumn dc, string strDataType)
        {
            try
            {
                // Blank types are skipped, and others are stored trimmed and upper-cased, e.g. "
                // tx " becomes "TX". Adding a second DataType key to the same column throws inside
                // ExtendedProperties.Add, and that is only logged here.
                if (strDataType.Trim() != "")
                {

                    dc.ExtendedProperties.Add("DataType", strDataType.Trim().ToUpper());
                }
            }
            catch(Exception ex)
            {
                 LogWriter.WriteLog("Error : SetDataTypeofColumn :" + ex.Message);
            }
        }

        /// <summary>
        /// Process retrieved data and return as return param as well as out param
        /// </summary>
        /// <param name="dtData">"out retrieved data "</param>
        /// <param name="dsPageInfo">"out report info "</param>
        /// <returns></returns>
        private bool ProcessDataTable(ref DataTable dtData , ref DataSet dsPageInfo)
        {


            try
            {
                //get attribute datatype from sy_obj_att (attribute table) and other tables ,create new dataset
                dsTables = getAttribDataType(ref dtData, ref dsPageInfo);
                // The width column has to exist before any branch below writes mb_field_length.
                addFieldLengthColumn(ref dsPageInfo);
                // dtTemp starts as a plain copy, so a report whose rpt_base_object matches neither
                // branch below comes back with its data unchanged.
                DataTable dtTemp = dtData.Copy();

                DynamicDisplayI dynamicDisplayI = new DynamicDisplayI();
                // One UTC offset lookup serves every date-time column formatted below.
                string UTC_Offset = dynamicDisplayI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
                dynamicDisplayI = null;

                //Report based on objects
                if ((dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString() == "") ||
                    (dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "false") ||
                    (dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "object"))
                {

                    //do Master detail process
                    parseForMasterDetail(ref dtData, ref dsPageInfo, ref dsTables);

                    //do Bind Field process 
                    parseForBindFields(ref dtData, ref dsPageInfo, ref dsTables);

                    // Recopied after the two substitutions above, which replace dtData, so
                    // formatting starts from substituted values; each parseForDataType call then
                    // returns a fresh copy that replaces dtTemp, so changes made for earlier
                    // columns carry forward.
                    dtTemp = dtData.Copy();

                    // Iterates dtData's columns rather than dtTemp's because dtTemp is replaced on
                    // every call and its date columns are swapped during the loop.
                    foreach (DataColumn dc in dtData.Columns)
                    {
                        // Columns with no matching p_sy_report_att row are left unformatted and
                        // get no width.
                        DataRow[] drReportAttributes = dsPageInfo.Tables["p_sy_report_att"].Select("attrib_id='" + dc.ColumnName.Replace("'", "''") + "'");
                      
                        if (drReportAttributes.Length > 0)
                        {
                            DataRow[] drObjAttributes = null;
                            // For object reports getSql moved the sy_obj_att row id into
                            // temp_attrib_id, so the attribute row is matched on af_row_id; other
                            // reports match on attrib_id directly.
                            if (dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "object")
                            {
                                drObjAttributes = dsTables.Tables[drReportAttributes[0]["object_id"].ToString() + "_att"].Select("af_row_id='" + drReportAttributes[0]["temp_attrib_id"].ToString().Replace("'", "''") + "'");
                            }
                            else { 
                                drObjAttributes = dsTables.Tables[drReportAttributes[0]["object_id"].ToString() + "_att"].Select("attrib_id='" + drReportAttributes[0]["attrib_id"].ToString().Replace("'", "''") + "'");
                            }
                              

                            // join with attribute name s
                            // find the datatype from table , parse datatype wise
                            //default is string
                            if (drObjAttributes.Length > 0)
                            {
                                dtTemp = parseForDataType(dc, ref dtTemp, ref drObjAttributes[0], ref drReportAttributes[0], UTC_Offset);

                                string strDataType = drObjAttributes[0]["attrib_data_type"].ToString();
                                // The column is read back from the returned table because date
                                // formatting replaces the original column object with a new one.
                                DataColumn column1 = dtTemp.Columns[dc.ColumnName];
                                SetDataTypeofColumn(ref column1, strDataType);
                            }
                            else
                            {
                                // Without an sy_obj_att row, the width comes from the longest
                                // non-null value or the caption, whichever is longer: a longest
                                // value of 20 characters gives 20 × 0.08 = 1.6, while values of 3
                                // characters with a 4-character caption are raised to 5 and give
                                // 0.5.
                                int row_field_Length = 0;

                                foreach (DataRow dr in dtTemp.Rows)
                                {
                                    if (dr[dc.ColumnName] != DBNull.Value && row_field_Length < dr[dc.ColumnName].ToString().Length)
                                    {
                                        row_field_Length = dr[dc.ColumnName].ToString().Length;
                                    }
                                }

                                if (row_field_Length < drReportAttributes[0]["caption"].ToString().Length)
                                {
                                    row_field_Length = drReportAttributes[0]["caption"].ToString().Length;
                                }

                                // Lengths from 6 to 15 use 0.1 per character, so 15 characters
                                // give 1.5 while 16 give 1.28.
                                if (row_field_Length > 15)
                                {
                                    drReportAttributes[0]["mb_field_length"] = ((row_field_Length) * 0.08);
                                }
                                else
                                {
                                    if (row_field_Length < 6)
                                    {
                                        row_field_Length = 5;
                                    }
                                    drReportAttributes[0]["mb_field_length"] = ((row_field_Length) * 0.1);
                                }
                            }

                        }
                    }
                }


                //Report based on a query
                if ((dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "true") ||
                     (dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "sql"))
                {
                    // Query reports are formatted by each column's CLR type rather than by
                    // sy_obj_att metadata, and no master-detail or bind substitution is done.
                    foreach (DataColumn dc in dtData.Columns)
                    {
                        DataRow[] drReportAttributes = dsPageInfo.Tables["p_sy_report_att"].Select("attrib_id='" + dc.ColumnName.Replace("'","''") + "'");
                        if (drReportAttributes.Length > 0)
                        {
                            dtTemp = parseForDataType(dc, ref dtTemp, UTC_Offset, drReportAttributes[0]);
                            DataColumn column1 = dtTemp.Columns[dc.ColumnName];

                            // The type comes from the unformatted dtData column, so a DateTime
                            // column is tagged DA even though its values in dtTemp are now
                            // strings.
                            string strDataType = dc.DataType.Name;

                            string strDataType1 = GetDataTypeForQueries(strDataType);

                            SetDataTypeofColumn(ref column1, strDataType1);
                        }
                    }
                }
                // Reached only when no step above threw; the formatted copy then becomes the
                // caller's table.
                dtData = dtTemp;
            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("ProcessDataTable : Error : " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// TO convert datatype values to query datatype abbreviation
        /// </summary>
        /// <param name="datatype">"In - datatype abbreviation"</param>
        /// <returns></returns>
        private string GetDataTypeForQueries(string datatype)
        {
            string sAbbr = "TX";
            try
            {
                //Datatypes - TX, NU, DC, DA, BO
                switch (datatype.Trim().ToLower())
                { 
                    case "string":
                        sAbbr = "TX";
                        break;
                    case "int32":
                        sAbbr = "NU";
                        break;
                    case "decimal":
                        sAbbr = "DC";
                        break;
                    case "datetime":
                        sAbbr = "DA";
                        break;
                    case "boolean":
                        sAbbr = "BO";
                        break;

                    default:
                        sAbbr = "TX";
                        break;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error : GetDataTypeForQueries :" + ex.Message);
            }
            return sAbbr;
        }

        /// <summary>
        /// To check whether this col expression has any time element - if not then  its only date
        /// </summary>
        /// <param name="dtdata">"Output - dt"</param>
        /// <param name="dc">"In - col value"</param>
        /// <returns></returns>
        private bool IsDateField(DataTable dtdata,DataColumn dc)
        {
            // A column counts as date-only when every row whose text form is non-empty contains
            // 12:00:00 AM.
            bool result = false;
            try
            {
                if (dtdata != null)
                {
                    // Works on a copy so that the helper expression column never reaches the
                    // caller's table.
                    DataTable dtloctable = dtdata.Copy();
                    DataColumn dcnew = new DataColumn("temp_" + dc.ColumnName);
                    // The expression turns each value into text, so the test depends on midnight
                    // values printing with 12:00:00 AM.
                    dcnew.Expression = "Convert(" + dc.ColumnName + ",'System.String')";
                    dtloctable.Columns.Add(dcnew);

                    DataRow[] dRows = dtloctable.Select(dcnew.ColumnName + " like '%12:00:00 AM%'");
                    DataRow[] dr3 = dtloctable.Select(dcnew.ColumnName + " <> ''");

                    int count1 = dr3.Length;
                    int count2 = dRows.Length;
                    // Equal counts mean no non-empty value lacks the midnight text. An empty or
                    // all-null column also gives 0 = 0 and counts as date-only, while any
                    // exception leaves the result false.
                    if (count1 == count2)
                       result= true ;
                }
            }
            catch
            {
               

            }
            return result;
        }


        /// <summary>
        /// This function would convert data as per its datatype which are related to other tables
        /// </summary>
        /// <param name="dtData">"out -  data value"</param>
        /// <param name="drAttrib">"In - datarow of object attribute"</param>
        /// <param name="drReportAttrib">"In - datarow of report attribute"</param>
        private DataTable parseForDataType(DataColumn dc , ref DataTable dtData , ref DataRow drAttrib , ref DataRow drReportAttrib , string UTC_Offset)
        {
            // Every change is made on a copy, which is returned even after a logged exception, so
            // the caller sees whatever work was done up to the failure.
            DataTable dtReturnData = dtData.Copy();
            // Longest display length in characters, measured while values are rewritten and later
            // turned into a width on the report attribute row.
            int row_field_Length = 0;

            try
            {
                //Get the user's TIMEZONE SETTING

                DynamicDisplayI dynamicDisplayI = new DynamicDisplayI();

                string dtype = drAttrib["attrib_data_type"].ToString();

                // Only da and dt are reformatted; any other type falls through to the user-name
                // and length steps with its values untouched.
                switch (dtype.ToLower())
                {
                    case "da":
                        // The collection gives the unnamed column the default name Column1, which
                        // the loop below writes to, so the table must not already have a column of
                        // that name.
                        dtReturnData.Columns.Add(new DataColumn("", Type.GetType("System.String")));
                        Localization localization = new Localization();

                        foreach (DataRow dr in dtReturnData.Rows)
                        {
                            if (dr[dc.ColumnName] != DBNull.Value)
                            {
                                // Each non-null value is parsed from its text and rewritten with
                                // Localization's date format; null values leave Column1 null.
                                DateTime dtdatetime = System.DateTime.Parse(dr[dc.ColumnName].ToString());
                                dr["Column1"] = dtdatetime.ToString(localization.getDateFormat());

                                if (row_field_Length < dr["Column1"].ToString().Length)
                                {
                                    row_field_Length = dr["Column1"].ToString().Length;
                                }
                            }
                        }
                        localization = null;
                        // Swapping columns this way moves the formatted column to the last
                        // position in the table.
                        dtReturnData.Columns.Remove(dc.ColumnName);
                        dtReturnData.Columns["Column1"].ColumnName = dc.ColumnName;
                        break;
                    case "dt":
                        dtReturnData.Columns.Add(new DataColumn("", Type.GetType("System.String")));
                        Localization localization1 = new Localization();

                        foreach (DataRow dr in dtReturnData.Rows)
                        {
                            if (dr[dc.ColumnName] != DBNull.Value)
                            {

                                // Each non-null value is converted through getDateTime4TimeZone
                                // with the user's UTC offset and stored as text.
                                dr["Column1"] = localization1.getDateTime4TimeZone(dr[dc.ColumnName].ToString(), UTC_Offset, false, false);

                                if (row_field_Length < dr["Column1"].ToString().Length)
                                {
                                    row_field_Length = dr["Column1"].ToString().Length;
                                }
                            }
                        }
                        dtReturnData.Columns.Remove(dc.ColumnName);
                        dtReturnData.Columns["Column1"].ColumnName = dc.ColumnName;
                        break;
                }

                //for size of full attributes those which are related to other tables
                // insert multiple rows and dc columns
                if ((dc.ColumnName.ToLower() == "created_by") ||
                    (dc.ColumnName.ToLower() == "modified_by") || 
                    (dc.ColumnName.ToLower() == "owner_id"))
                {

                    // find max length
                    
                    foreach (DataRow dr in dtReturnData.Rows)
                    {
                        // Names are compared case-insensitively; a row id found in
                        // sy_usr_temp.af_row_id is replaced by that user's display_name, and ids
                        // with no match keep their value and are not measured here.
                        if (dr[dc.ColumnName] != DBNull.Value && dsTables.Tables["sy_usr_temp"].Select("af_row_id='" + dr[dc.ColumnName].ToString().Replace("'", "''") + "'").Length > 0)
                        {
                            dr[dc.ColumnName] = dsTables.Tables["sy_usr_temp"].Select("af_row_id='" + dr[dc.ColumnName].ToString().Replace("'", "''") + "'")[0]["display_name"].ToString();

                            if (row_field_Length < dr[dc.ColumnName].ToString().Length)
                            {
                                row_field_Length = dr[dc.ColumnName].ToString().Length;
                            }

                        }
                    }
                }

                // Zero here means nothing was rewritten above, for example a text column or a user
                // column with no matches, so the length is taken from the current values.
                if (row_field_Length == 0)
                {
                    foreach (DataRow dr in dtReturnData.Rows)
                    {
                        if (dr[dc.ColumnName] != DBNull.Value && row_field_Length < dr[dc.ColumnName].ToString().Length)
                        {
                            row_field_Length = dr[dc.ColumnName].ToString().Length;
                        }
                    }
                }

                if (row_field_Length < drReportAttrib["caption"].ToString().Length)
                {
                    row_field_Length = drReportAttrib["caption"].ToString().Length;
                }

                // For example, 100 characters give 100 × 0.08 = 8, 250 give 250 × 0.005 = 1.25,
                // and 12 give 12 × 0.1 = 1.2.
                if (row_field_Length > 15 && row_field_Length <= 200)
                {
                    drReportAttrib["mb_field_length"] = ((row_field_Length) * 0.08);
                }
                else if (row_field_Length > 200)
                {
                    drReportAttrib["mb_field_length"] = ((row_field_Length) * 0.005);
                    
                }

                    else{

                    if (row_field_Length < 6)
                    {
                        row_field_Length = 5;
                    }

                    drReportAttrib["mb_field_length"] = ((row_field_Length) * 0.1);
                    }

            }

            catch (Exception ex)
            {
                 LogWriter.WriteLog("ParseData : Error : " + ex.Message);
            }

            return dtReturnData;

        }

        /// <summary>
        /// This function would convert data as per its datatype , when data is from sql
        /// </summary>
        /// <param name="dtData">"out -  datatable Object , Datacolumn Object,Datarow object"</param>
        /// <param name="dc">"In - datarow of report attribute"</param>
        private DataTable parseForDataType(DataColumn dc, ref DataTable dtData, string UTC_Offset, DataRow drReportAttrib)
        {
            DataTable dtReturnData = dtData.Copy();
            int row_field_Length = 0;
            try
            {
                //Get the user's TIMEZONE SETTING

                DynamicDisplayI dynamicDisplayI = new DynamicDisplayI();


                // The full CLR type name, such as System.DateTime, chooses the case below.
                string dtype = dtData.Columns[dc.ColumnName].DataType.ToString();
                row_field_Length = 0;

                // dc belongs to the table the caller iterates, not to dtData or the copy returned,
                // so this tag stays on that column.
                SetDataTypeofColumn(ref dc, dtype);

                switch (dtype.ToLower())
                {
                    case "system.datetime":
                        dtReturnData.Columns.Add(new DataColumn("", Type.GetType("System.String")));
                        Localization localization1 = new Localization();
                        // Decided once per column, before any value is rewritten; date-only
                        // columns get the extra true argument in the call below.
                        bool flag = IsDateField(dtReturnData, dc);

                        foreach (DataRow dr in dtReturnData.Rows)
                        {
                            if (dr[dc.ColumnName] != DBNull.Value)
                            {
                                if (!flag)
                                {
                                    dr["Column1"] = localization1.getDateTime4TimeZone(dr[dc.ColumnName].ToString(), UTC_Offset, false, false);
                                }
                                else
                                {
                                    dr["Column1"] = localization1.getDateTime4TimeZone(dr[dc.ColumnName].ToString(), UTC_Offset, false, false,true);
                                }
                                if (row_field_Length < dr["Column1"].ToString().Length)
                                {
                                    row_field_Length = dr["Column1"].ToString().Length;
                                }
                            }
                        }
                        // As in the other overload, the formatted column ends up last in the
                        // table.
                        dtReturnData.Columns.Remove(dc.ColumnName);
                        dtReturnData.Columns["Column1"].ColumnName = dc.ColumnName;
                        break;
                    default:
                        // Non-date columns are measured here, so the zero check below only scans
                        // them again when every value is null or empty.
                        foreach (DataRow dr in dtReturnData.Rows)
                        {
                            if (dr[dc.ColumnName] != DBNull.Value && row_field_Length < dr[dc.ColumnName].ToString().Length)
                            {
                                row_field_Length = dr[dc.ColumnName].ToString().Length;
                            }
                        }
                        break;
                }

                //for size of full attributes those which are related to other tables
                if ((dc.ColumnName == "created_by") ||
                    (dc.ColumnName == "modified_by") || 
                    (dc.ColumnName == "owner_id"))
                {

                    // find max length
                    foreach (DataRow dr in dtReturnData.Rows)
                    {
                        if (dr[dc.ColumnName] != DBNull.Value && dsTables.Tables["sy_usr_temp"].Select("af_row_id='" + dr[dc.ColumnName].ToString().Replace("'", "''") + "'").Length > 0)
                        {
                            dr[dc.ColumnName] = dsTables.Tables["sy_usr_temp"].Select("af_row_id='" + dr[dc.ColumnName].ToString().Replace("'", "''") + "'")[0]["display_name"].ToString();

                            if (row_field_Length < dr[dc.ColumnName].ToString().Length)
                            {
                                row_field_Length = dr[dc.ColumnName].ToString().Length;
                            }

                        }
                    }
                }

                if (row_field_Length == 0)
                {

                    foreach (DataRow dr in dtReturnData.Rows)
                    {
                        if (dr[dc.ColumnName] != DBNull.Value && row_field_Length < dr[dc.ColumnName].ToString().Length)
                        {
                            row_field_Length = dr[dc.ColumnName].ToString().Length;
                        }
                    }
                }

                if (row_field_Length < drReportAttrib["caption"].ToString().Length)
                {
                    row_field_Length = drReportAttrib["caption"].ToString().Length;
                }

                 // There is no separate tier above 200 characters here, so 250 characters give 250
                 // × 0.08 = 20.
                 if (row_field_Length > 15)
                {
                    drReportAttrib["mb_field_length"] = ((row_field_Length) * 0.08);
                }
                else
                {

                    if (row_field_Length < 6)
                    {
                        row_field_Length = 5;
                    }

                    drReportAttrib["mb_field_length"] = ((row_field_Length) * 0.1);
                }
            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("ParseData : Error : " + ex.Message);
            }

            return dtReturnData;

        }

        /// <summary>
        /// To get currency code and rate from settings and load into member variable
        /// </summary>
        private void loadCurrencySettings()
        {
            // get user currency
            DynamicDisplayI dyndispobj = new DynamicDisplayI();
            ArrayList alParam = new ArrayList();
            alParam.Add("c_rate");
            alParam.Add("c_code");
            // The list returned by getUserSetting replaces any earlier content, and the corporate
            // currency is appended after it.
            currencyCode_Rate = dyndispobj.getUserSetting("sy_usr", "currency_id", "sy_currency", alParam, "c_code");

            // add corporate currency
            currencyCode_Rate.Add(dyndispobj.getCorporateCurrency());

            dyndispobj = null;
        }

        /// <summary>
        /// function to collect sql queries for Attribute Data type
        /// </summary>
        /// <param name="dtData">"In - data Table"</param>
        /// <param name="dsPageInfo">"In-  Report and page data set"</param>
        /// <returns></returns>
        private DataSet getAttribDataType(ref DataTable dtData,ref DataSet dsPageInfo)
        {
            // Tables are added one at a time, so after a logged exception the caller gets only
            // those loaded before the failure.
            DataSet dsAttributeTables = new DataSet();
            try
            {
                string sSql;
                // check on base object and on object masterdetail bidn and page
                HDDatabase sobj = new HDDatabase();

                // Uses the same test as ProcessDataTable, so the object-report lookup tables are
                // loaded for exactly the reports that take that branch.
                if ((dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString() == "") ||
                    (dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "false") ||
                    (dsPageInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "object"))
                {
                    sSql = "Select * from sy_obj";
                    DataTable dtTemp = sobj.GetDataTable(sSql, "sy_obj_temp");
                    // Copy yields a table outside any DataSet, which Tables.Add requires.
                    dsAttributeTables.Tables.Add(dtTemp.Copy());

                    foreach (DataRow dr in dsPageInfo.Tables["p_sy_report_att"].Rows)
                    {
                        // Each object's attribute rows are loaded once, under the name object_id
                        // plus _att, however many report attributes share that object.
                        if (!dsAttributeTables.Tables.Contains(dr["object_id"].ToString() + "_att"))
                        {
                            // sy_obj_att is keyed by the object's af_row_id found in sy_obj_temp;
                            // an object_id with no sy_obj row makes the [0] index throw, which
                            // ends all later loading.
                            sSql = "select * from sy_obj_att where object_id='" + dsAttributeTables.Tables["sy_obj_temp"].Select("object_id='" + dr["object_id"].ToString().Replace("'","''") + "'")[0]["af_row_id"].ToString().Replace("'", "''") + "'";
                            DataTable dtTemp1 = sobj.GetDataTable(sSql);
                            dtTemp1.TableName = dr["object_id"].ToString() + "_att";
                            dsAttributeTables.Tables.Add(dtTemp1.Copy());
                            dtTemp1.Dispose();
                            dtTemp1 = null;
                        }
                    }
                    //Add master detail and bind and page to dataset
                    sSql = "select * from sy_obj_mas_detail";
                    dsAttributeTables.Tables.Add(sobj.GetDataTable(sSql, "sy_obj_mas_detail_temp").Copy());
                    sSql = "select * from sy_bnd";
                    dsAttributeTables.Tables.Add(sobj.GetDataTable(sSql, "sy_bnd_temp").Copy());
                    sSql = "select * from sy_pg";
                    dsAttributeTables.Tables.Add(sobj.GetDataTable(sSql, "sy_pg_temp").Copy());
                    sSql = "select * from sy_pg_ctr";
                    dsAttributeTables.Tables.Add(sobj.GetDataTable(sSql, "sy_pg_ctr_temp").Copy());
                }

                //Add user details and user display names
                string sDisplayName = getUserDisplayName();
                sSql = "select *, " + sDisplayName + " as display_name from sy_usr";
                dsAttributeTables.Tables.Add(sobj.GetDataTable(sSql, "sy_usr_temp").Copy());
                sobj = null;
            }

            catch (Exception ex)
            {
                LogWriter.WriteLog("getAttribDataType : Error : " + ex.Message);
            }
            return dsAttributeTables;

        }

        /// <summary>
        /// To retrieve user display name setting from sy_acr_mem
        /// </summary>
        /// <returns></returns>
        private string getUserDisplayName()
        {
            HDDatabase sobj = new HDDatabase();
            string returnColumn = "";
            // Reads mem_id from one fixed sy_acr_mem row and uses it as a column expression in the
            // sy_usr query, falling back to user_id when it is blank.
            returnColumn = sobj.GetColumnValue("sy_acr_mem", "mem_id", "af_row_id='" + "30583eb791cb7d5b" + "'");
            if (returnColumn.Trim().Length == 0)
            {
                returnColumn = "user_id";
            }
            sobj = null;
            return returnColumn;
        }

        /// <summary>
        /// function to handle object master detail
        /// </summary>
        /// <param name="dtData">"Out value "</param>
        /// <param name="dsReportInfo">"In - reporting information "</param>
        /// <param name="dsTables">"In - tables "</param>
        private void parseForMasterDetail(ref DataTable dtData, ref DataSet dsReportInfo, ref DataSet dsTables)
        {
            try
            {
                HDDatabase sobj = new HDDatabase();
                // Report attributes from any object other than the report's main object, taken
                // from the first p_sy_report_obj row, are candidates for master-detail
                // substitution.
                DataRow[] drObjectsInEntities = dsReportInfo.Tables["p_sy_report_att"].Select("object_id<>'" + dsReportInfo.Tables["p_sy_report_obj"].Rows[0]["object_id"].ToString().Replace("'", "''") + "'");
                if(drObjectsInEntities.Length>0)
                {
                    DataRow[] drChildObject;
                    string strObjectId;

                    foreach (DataRow drRows in drObjectsInEntities)
                    {

                        drChildObject = dsTables.Tables["sy_obj_temp"].Select("object_id='" + drRows["object_id"].ToString().Replace("'", "''") + "'");


                        if (drChildObject.Length > 0)
                        {
                            //parse for masterdetail only if the object id is master and parent object id is selected object_id
                            strObjectId = drRows["object_id"].ToString();

                            // sy_obj_mas_detail stores the main object's af_row_id in its
                            // object_id column, so that id is looked up here.
                            string sSelectedObject = dsTables.Tables["sy_obj_temp"].Select("object_id='" + dsReportInfo.Tables["p_sy_report_obj"].Rows[0]["object_id"].ToString().Replace("'","''") + "'")[0]["af_row_id"].ToString();
                            string strAttribId="";
                            string strAttribDisplay="";

                            // On a match, strAttribId names the data column holding child row ids
                            // and strAttribDisplay the child column whose values are shown
                            // instead.
                            if (getMasterDetailInfo(ref dsTables, ref strObjectId, ref strAttribId, ref strAttribDisplay, sSelectedObject))
                            {
                                string strObjectValue = "select * from " + quoteName(drChildObject[0]["object_table"].ToString());
                                // The child object's whole table is fetched once and kept in
                                // dsTables under its table name; since dsTables is the shared
                                // field, later attributes of the same object reuse it.
                                if (!dsTables.Tables.Contains(drChildObject[0]["object_table"].ToString()))
                                    dsTables.Tables.Add(sobj.GetDataTable(strObjectValue, drChildObject[0]["object_table"].ToString()).Copy());

                                // A value in the strAttribId column equal to a child row's
                                // af_row_id is replaced by that row's display column value.
                                substituteData(ref dtData, dsTables.Tables[drChildObject[0]["object_table"].ToString()], "af_row_id", strAttribId, strAttribDisplay);

                            }
                        }
                    }
                }
                sobj = null;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("parseForMasterDetail : Error : " + ex.Message);
            }

        }

        /// <summary>
        /// get master details set from sy_obj_mas_detail table
        /// </summary>
        /// <param name="dsTables">"In -Tables collection "</param>
        /// <param name="Object_id">"In - object id "</param>
        /// <param name="Attrib_id">"Out -Attribute Id "</param>
        /// <param name="Display_Attrib">"Out - display Attribute "</param>
        /// <returns></returns>
        private bool getMasterDetailInfo(ref DataSet dsTables, ref string Object_id, ref string Attrib_id, ref string Display_Attrib, string SelectedObjectRowId)
        { 
                DataRow[] drMasterDetails ;
            try
            {
                // Matches rows whose master_obj is the child object's id and whose object_id is
                // the main object's row id; the first match fills the three ref outputs, and no
                // match leaves them as they were and returns false.
                drMasterDetails = dsTables.Tables["sy_obj_mas_detail_temp"].Select("master_obj='" + Object_id.Replace("'","''") + "' and object_id='" + SelectedObjectRowId.Replace("'","''") + "'");


                if (drMasterDetails.Length > 0)
                {
                    Object_id = drMasterDetails[0]["object_id"].ToString();
                    Attrib_id = drMasterDetails[0]["attrib_id"].ToString();
                    Display_Attrib = drMasterDetails[0]["display_att"].ToString();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {

                 LogWriter.WriteLog("getMasterDetailInfo : Error : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// replace rows&columns with new values from sourcetable
        /// </summary>
        /// <param name="dtData">"Out-main dataset "</param>
        /// <param name="dtSource">"In - source datatable"</param>
        /// <param name="DataColumnName">"In -Column name of datatable "</param>
        /// <param name="SourceDataColumn">"In - column name of sourcetable "</param>
        /// <param name="SourceLookupColumn">"In - value column from sourcetable"</param>
        private void substituteData(ref DataTable dtData, DataTable dtSource, string DataColumnName, string SourceDataColumn, string SourceLookupColumn)
        {
            try
            {
                DataRow[] currentRow;

                // Changes are made in place, so rows handled before a logged exception stay
                // changed. Empty values and values with no source match are kept; otherwise the
                // first matching source row supplies the replacement, e.g. a value 7 with a source
                // row whose bind_value is 7 and bind_text is Open becomes Open.
                foreach (DataRow dr in dtData.Rows)
                {
                    if (dr[SourceDataColumn].ToString() != "")
                    {
                        currentRow = dtSource.Select(DataColumnName + "='" + dr[SourceDataColumn].ToString().Replace("'","''") + "'");
                        if (currentRow.Length > 0)
                        {
                            // The target column must accept the lookup value's type, which is why
                            // parseForBindFields turns the column into text first.
                            dr[SourceDataColumn] = currentRow[0][SourceLookupColumn];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("substituteData : Error : " + ex.Message);
            }

        }

        /// <summary>
        /// This function would parse object that has a lookup table
        /// </summary>
        /// <param name="dtData">"out data table "</param>
        /// <param name="dsReportInfo">"In - Report information "</param>
        /// <param name="dsTables">"In - tables"</param>
        private void parseForBindFields(ref DataTable dtData, ref DataSet dsReportInfo, ref DataSet dsTables)
        {
            try
            {
                //get page id
                string pageId = "";
                // Changes go to a copy while the loop walks dtData's columns, because
                // changeColumnDataType replaces the copy and reorders its columns.
                DataTable dtTempData = dtData.Copy();

                //get page_id for those select objects
                DataRow[] drPages = dsTables.Tables["sy_pg_temp"].Select("object_id='" + dsReportInfo.Tables["p_sy_report_obj"].Rows[0]["object_id"].ToString().Replace("'","''") + "'");
                // Only the first page of the main object is used; with no page the data comes back
                // as an unchanged copy.
                if (drPages.Length > 0)
                {
                    pageId = drPages[0]["af_row_id"].ToString();
                    DataRow[] drControl;
                    //check for bind id in these rows only
                    foreach (DataColumn dc in dtData.Columns)
                    {
                        //bind id would be only at page contolls
                        //sy_pg_ctr
                        drControl = dsTables.Tables["sy_pg_ctr_temp"].Select("page_id='" + pageId.Replace("'","''") + "' and control_attrib_id='" + dc.ColumnName.Replace("'","''") + "'");
                        if (drControl.Length > 0)
                        {
                            if (drControl[0]["control_bind_id"].ToString() != "")
                            {
                                //get bind value and bind text from sy_bnd
                                string strBindText = "";
                                string strBindValue = "";

                                DataTable dtSourceTable = getBindTable(drControl[0]["control_bind_id"].ToString(), ref strBindText, ref strBindValue);

                                //change the data type of the parsing columns as string
                                dtTempData = changeColumnDataType(ref dtTempData, dc.ColumnName);

                                substituteData(ref dtTempData,dtSourceTable, "bind_value", dc.ColumnName, "bind_text");
                            }
                        }
                    }
                }
                // Reached only without an exception, so a failure leaves the caller's table as it
                // was.
                dtData = dtTempData.Copy();
            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("parseForBindFields : Error : " + ex.Message);
            }
        }

        /// <summary>
        /// To get lookup values for a column ,pass value of bindid and return populated value table
        /// </summary>
        /// <param name="Bind_Id">"In -bind id "</param>
        /// <param name="Bind_Text">"out - bind Text field of lookup table "</param>
        /// <param name="Bind_Value">"out - Value field of lookup table "</param>
        /// <returns></returns>
        private DataTable getBindTable(string Bind_Id, ref string Bind_Text, ref string Bind_Value)
        {
            DataTable dtReturnTable = new DataTable();
            try
            {
                // Reads the shared dsTables field, so getAttribDataType must have loaded
                // sy_bnd_temp first; no matching bind returns an empty table.
                DataRow[] drBind = dsTables.Tables["sy_bnd_temp"].Select("bind_id = '" + Bind_Id.Replace("'", "''") + "'");
                if (drBind.Length > 0)
                {
                    Bind_Text = drBind[0]["bind_text"].ToString();
                    Bind_Value = drBind[0]["bind_value"].ToString();

                    string strBindParams = drBind[0]["bind_parameter"].ToString();
                    // A blank bind_parameter becomes an always-true condition so that the where
                    // clause stays valid.
                    if (strBindParams.Trim() == "") { strBindParams = " 1 = 1 "; }
                    // The aliases give every lookup table the columns bind_text and bind_value,
                    // the names substituteData is called with.
                    string strGetBondQuery = "select " + Bind_Text + " as bind_text, " + Bind_Value + " as bind_value from " + drBind[0]["bind_table"].ToString() + " where " + strBindParams;
                    HDDatabase sobj = new HDDatabase();
                    dtReturnTable = sobj.GetDataTable(strGetBondQuery);
                    sobj = null;
                }
            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("getBindTable : Error : " + ex.Message);
            }
            return dtReturnTable;
        }

        /// <summary>
        /// To change the data type of a selected column as string
        /// </summary>
        /// <param name="dtData">"Out - Table"</param>
        /// <param name="ColumnName">"In - Column name of table"</param>
        /// <returns></returns>
        private DataTable changeColumnDataType(ref DataTable dtData, string ColumnName)
        {
            // Returns an unchanged copy when the column is already a string column.
            DataTable drReturnTable = dtData.Copy();
            try
            {
                // A second copy is read from because the returned copy loses the original column
                // when it is removed.
                DataTable drTempTable = dtData.Copy();

                if (dtData.Columns[ColumnName].DataType != Type.GetType("System.String"))
                {
                    drReturnTable.Columns.Remove(ColumnName);

                    // A column created with only a name is typed string and is appended last, so
                    // the column changes position in the table.
                    DataColumn dc = new DataColumn(ColumnName);
                    drReturnTable.Columns.Add(dc);

                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        // Rows are matched by index, relying on both copies keeping dtData's row
                        // order; null values become empty strings because DBNull prints as empty.
                        drReturnTable.Rows[i][ColumnName] = drTempTable.Rows[i][ColumnName].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                 LogWriter.WriteLog("changeColumnDataType : Error : " + ex.Message);
            }
            return drReturnTable;
        }

        public string getObjectName(string ObjectId)
        {
           // Needs a dbcon entry in the session; returns the object_table of the given object_id,
           // and a null id is queried as empty.
           HDDatabase HdDataClass = new HDDatabase(System.Web.HttpContext.Current.Session["dbcon"].ToString());

            string selectQuery = HdDataClass.GetColumnValue("Select object_table from sy_obj where object_id = '" + (ObjectId ?? "").Replace("'", "''") + "'");
            HdDataClass = null;
            return selectQuery;

        }

        public string getSql(ref DataSet dsInputInfo)
        {
            string sqlStat = "";
            string objectName = getObjectName(dsInputInfo.Tables["p_sy_report_obj"].Rows[0]["object_id"].ToString());

            //an object report names its attributes by their sy_obj_att row id: the row id is kept as temp_attrib_id,
            //where MyRDLC reads it, and attrib_id takes the column name that the query, the formatting and MyRDLC read
            if (dsInputInfo.Tables["p_sy_report"].Rows[0]["rpt_base_object"].ToString().ToLower() == "object")
            {
                // Adding temp_attrib_id throws when the column already exists, so getSql can run
                // only once per report dataset.
                dsInputInfo.Tables["p_sy_report_att"].Columns.Add("temp_attrib_id");
                foreach (DataRow dr in dsInputInfo.Tables["p_sy_report_att"].Rows)
                {
                    dr["temp_attrib_id"] = dr["attrib_id"];
                    dr["attrib_id"] = new MyRDLC().getColumnName(dr["temp_attrib_id"].ToString());
                }
            }
        
        string attribNames = getFieldNames(dsInputInfo.Tables["p_sy_report_att"],objectName);

            // With no attributes the select part stays empty and the result is just " where 1=1".
            if (attribNames != "")
            {
             sqlStat = "Select " + attribNames + " from " + quoteName(objectName);
            }

        // The always-true condition lets further conditions be appended, each starting with and.
        sqlStat = sqlStat + " where 1=1";
        return sqlStat;

        }

        //function to generate table attribute coma separated  strings
        private string getFieldNames(DataTable dtAttribute, string sObjectName)
        {
            // For object acct with attributes name and id the result is "[acct].[name],
            // [acct].[id]"; an empty table gives an empty string.
            string returnStr = "";
            string strEntityName;
            foreach (DataRow dr in dtAttribute.Rows)
            {
                strEntityName = dr["attrib_id"].ToString();
                    returnStr = returnStr + " " + quoteName(sObjectName) + "." + quoteName(strEntityName) + ",";
            }
            // Trimming spaces first puts the trailing comma at the end, where Trim(',') removes
            // it.
            returnStr = returnStr.Trim();
            if (returnStr.EndsWith(","))
            {
                returnStr = returnStr.Trim(',');
            }
            return returnStr;

        }

        //function to write a name as a bracketed sql identifier
        private static string quoteName(string name)
        {
            // Closing brackets are doubled so the name stays one identifier, e.g. a]b becomes
            // [a]]b], and null becomes [].
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
    
   }
