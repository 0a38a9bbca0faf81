/*
 * Builds SQL for lookup lists from rows of the sy_bnd table and uses it to fill DropDownLists or
 * DataSets. Bind calls GetBindSql, which reads a bind row's text, value, table, parameter and
 * extra-field settings and assembles a select aliased to Fld and Val. It then adds a where clause,
 * drops the record named by the PK query string, adds the row-level security clause from security,
 * may add an owner filter, and appends an order by. getBindData takes a similar path through
 * GetSearchSQLBySearchValue, which also adds page-control columns and a text filter, and may then
 * strip one fixed row from the result. Instance fields carry state between calls: isDDE set in
 * Bind shapes the query GetBindSql builds, bInclude_Empty_Value set by each builder decides
 * whether Bind inserts a blank item, and SearchValue is read by the owner filter later in the same
 * search call.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Web.Configuration;
using Infragistics.WebUI.UltraWebGrid;

/// <summary>
/// Summary description for BindControl
/// </summary>
public class BindControl
{
    /// <summary>
    /// Set only by Bind, from the page-control row, and read by both GetBindSql overloads to pick a
    /// Top limit and a modified_at sort. It keeps its last value between calls on one instance.
    /// </summary>
    private bool isDDE = false;
	public BindControl()
	{
	}

    /// <summary>
    /// Database helper used for every query in this class except getBindData, which declares its
    /// own local one.
    /// </summary>
    HDDatabase HDD = new HDDatabase();
    security objSec = new security();
    /// <summary>
    /// strValCol receives the bind_value column from GetBindSql_forValue; SearchValue holds the
    /// text passed to GetSearchSQLBySearchValue so that GetCustodianFilterForOwner can test it
    /// against the session user id.
    /// </summary>
    string strValCol = ""; string SearchValue = "";
    /// <summary>
    /// 1 means Bind inserts an empty first item. Every SQL builder overwrites it once a sy_bnd row
    /// is found: a missing column or a DBNull gives 1, and otherwise the stored value converted to
    /// a byte.
    /// </summary>
    byte bInclude_Empty_Value = 1;
    string strDisFieldDataType = "";

    #region[ Filling Bind Data ]
    /// <summary>
    /// to bind lookup in general filling functions.
    /// Called : Usually at form_load
    /// Used : to bind values to dropdown based on bind parameters specified in database
    /// </summary>
    /// <param name="strBindId"></param>
    /// <param name="ddlObj"></param>
    /// <param name="dtBind"></param>
    /// <param name="drpgctr"></param>
    /// <returns>bool returns true if binding successful else false</returns>
    public bool Bind(string strBindId, DropDownList ddlObj, ref DataTable dtBind, DataRow drpgctr) {
        // Binds the list named by strBindId to ddlObj and hands the same table back through
        // dtBind. Any exception in the lookup, query or binding is swallowed and only turns this
        // flag false.
        bool bBind = true;
        try
        {
            // Reset before GetBindSql runs, because GetBindSql reads isDDE; without the reset a
            // previous DDE call would still shape this query.
            isDDE = false;
            // drpgctr is optional; null means a plain dropdown without the extra action items or
            // DDE query form.
            if (drpgctr != null && drpgctr["control_html"].ToString().ToUpper() == "DDE") {
                isDDE = true;
            }
           
            // Besides returning SQL, this call sets bInclude_Empty_Value from the bind row, so
            // both empty-item checks below must run after it.
            string strBindSQL = GetBindSql(strBindId);
            
            DataTable dtable = HDD.GetDataTable(strBindSQL);
            ddlObj.DataSource = dtable;
            // GetBindSql aliases the display expression to Fld and the key expression to Val,
            // which is why these names are fixed.
            ddlObj.DataTextField = "Fld";
            ddlObj.DataValueField = "Val";
            ddlObj.DataBind(); 
            dtBind = dtable;
            if (bInclude_Empty_Value == 1)
            {
                // Marks the returned table so code holding dtBind can tell that the list shows a
                // leading blank entry that is not one of its rows.
                dtBind.ExtendedProperties.Add("IncludeEmpty", true);
            }
            if (bInclude_Empty_Value == 1)
            {
                // Inserted after DataBind, because DataBind rebuilds the item list; at index 0 the
                // blank item has empty text and empty value.
                ddlObj.Items.Insert(0, "");
            }
            

            // extra item for transaction document
            if (isDDE) {
                // Added after the data rows, so the action items always come last in the list.
                AddDropDownExtendedItems(ref ddlObj, strBindId);
            }
            
        }
        catch (Exception ex)
        {
            ex.ToString();
            bBind = false;
        }
        return bBind;
    }
    /// <summary>
    ///  to get direct view sql of perticular view
    /// </summary>
    /// <param name="strBindId"></param>
    /// <returns></returns>
    public string GetBindSql(string strBindId)
    {
        // Stays empty when no sy_bnd row matches, and that empty string is then what is returned.
        string strSQL = "";
        // Single quotes in the id are doubled so the id stays inside the SQL literal.
        string strBindSQL = "select * from sy_bnd where bind_id='" + strBindId.Replace("'", "''") + "'";
        string strBindField = ""; string strBindValue = "";
        string strBindTable = "";
        string strBindParameter = "", strAdditionalFields = "";
        string sSecondarytable = "";
        string strUserid = "", strBindAFrowid = "";
        bool isSecApplied = false;
        // Only the first matching bind row is used.
        DataTable dtBind = HDD.GetDataTable(strBindSQL);
        if (dtBind.Rows.Count > 0)
        {
            strBindAFrowid = dtBind.Rows[0]["af_row_id"].ToString();
            // Convert2Boolean gives false for empty text or any text it cannot parse, so a blank
            // setting means no owner filter.
            isSecApplied = Convert2Boolean(dtBind.Rows[0]["is_security_applied"].ToString());
            strBindField = dtBind.Rows[0]["bind_text"].ToString();
            strBindValue = dtBind.Rows[0]["bind_value"].ToString();
            strBindTable = dtBind.Rows[0]["bind_table"].ToString();
            strBindParameter = dtBind.Rows[0]["bind_parameter"].ToString();
            if (dtBind.Columns.Contains("additional_fields"))
                strAdditionalFields = dtBind.Rows[0]["additional_fields"].ToString().Trim();
            if (dtBind.Columns.Contains("include_empty_value"))
            {
                if (dtBind.Rows[0]["include_empty_value"] != DBNull.Value)
                {
                    bInclude_Empty_Value = Convert.ToByte(dtBind.Rows[0]["include_empty_value"]);
                }
                else
                {
                    bInclude_Empty_Value = 1;
                }
            }
            else
            {
                bInclude_Empty_Value = 1;
            }

            // With no display column the key column serves as both; bind_text "" and bind_value
            // "code" give "select code as Fld, code as Val".
            if (strBindField == "")  strBindField = strBindValue;

            // The unbracketed text is kept for the security lookup and the PK check, which need
            // the plain name or the comma list.
            sSecondarytable = strBindTable;
            // A single table is bracketed (customer becomes [customer]); a comma list such as
            // "orders,customers" is left as written, because brackets would turn it into one name.
            if (strBindTable.IndexOf(",") < 0)
            {
                strBindTable = "[" + strBindTable + "]";
            }
            
            // The leading comma lets the extra columns follow the Val alias directly; "city, zip"
            // becomes ",city, zip".
            if (strAdditionalFields.Trim().Length > 0)
            {
                strAdditionalFields = "," + strAdditionalFields;
            }

            if (isDDE) {
                // Reads a configured row count from a fixed sy_acr_mem row; if it is blank no Top
                // query is built and the plain select below is used. The value is inserted after
                // Top as written.
                string iSelectTopRecords = HDD.GetColumnValue("select mem_value2 from sy_acr_mem where af_row_id = 'b57e98c8f2ebcb49'");
                if (iSelectTopRecords.Trim() != "") {
                    strSQL = "select Top " + iSelectTopRecords + " " + strBindField + " as Fld, " + strBindValue + " as Val " + strAdditionalFields + " from " + strBindTable.Replace("'", "''");
                }
            }
            // Reached when the list is not DDE or when no row count is configured.
            if (strSQL == "")
            strSQL = "select " + strBindField + " as Fld, " + strBindValue + " as Val " + strAdditionalFields + " from " + strBindTable.Replace("'", "''");
            // The row-level clause is fetched here but added only after the where and PK
            // conditions, so it always joins with " and ".
            strUserid = objSec.getRowLevelSecurityData(sSecondarytable, sSecondarytable);
            // bind_parameter is raw SQL text used as the first condition; when it is empty, "where
            // 1=1" takes its place so every later clause can start with " and ".
            if (strBindParameter != "")
            {
                strSQL = strSQL + " where " + strBindParameter;
            }else
            strSQL = strSQL + " where 1=1";
            // removing current record from the bind
            if (HttpContext.Current.Request.QueryString["PK"] != null)
            {
                // When the query string carries PK, the row whose af_row_id equals it is left out
                // of the list. For a table list the column is qualified with the first table,
                // since a bare af_row_id could match several tables; "orders,customers" gives
                // "orders.af_row_id".
                if (sSecondarytable.ToLower().Contains(","))
                {
                    string strtablename = GetTableName(sSecondarytable);
                    strSQL = strSQL + " and " + strtablename + ".af_row_id != '" + HttpContext.Current.Request.QueryString["PK"].Replace("'", "''") + "'";
                }
                else
                {
                    strSQL = strSQL + " and af_row_id != '" + HttpContext.Current.Request.QueryString["PK"].Replace("'", "''") + "'";
                }
            }
            if (strUserid != "")
            {
                strSQL = strSQL + " and " + strUserid;
            }
            if (isSecApplied)
            {
                // The owner filter receives the bracketed table name and returns the SQL with its
                // conditions appended.
                strSQL = getCustodianfilter(strSQL, strBindAFrowid, strBindTable);
            }
            // DDE lists show the most recently modified rows first; other lists are sorted by the
            // Fld alias.
            if (isDDE) {
                strSQL = strSQL + " order by modified_at desc;";
            } else {
                strSQL = strSQL + " order by fld;";
            }
        }
        return strSQL;
    }
    // overloaded function
    public string GetBindSql(string strBindId, bool isSecApplied)
    {
        // Builds the same statement as GetBindSql, except that the caller decides whether the
        // owner filter applies and the final order by has no trailing semicolon.
        string strSQL = "";
        string strBindSQL = "select * from sy_bnd where bind_id='" + strBindId.Replace("'", "''") + "'";
        string strBindField = ""; string strBindValue = "";
        string strBindTable = "";
        string strBindParameter = "", strAdditionalFields = "";
        string sSecondarytable = "";
        string strUserid = "", strBindAFrowid = "";
        DataTable dtBind = HDD.GetDataTable(strBindSQL);
        if (dtBind.Rows.Count > 0)
        {
            strBindAFrowid = dtBind.Rows[0]["af_row_id"].ToString();
            Convert2Boolean(dtBind.Rows[0]["is_security_applied"].ToString());
            strBindField = dtBind.Rows[0]["bind_text"].ToString();
            strBindValue = dtBind.Rows[0]["bind_value"].ToString();
            strBindTable = dtBind.Rows[0]["bind_table"].ToString();
            strBindParameter = dtBind.Rows[0]["bind_parameter"].ToString();
            if (dtBind.Columns.Contains("additional_fields"))
                strAdditionalFields = dtBind.Rows[0]["additional_fields"].ToString().Trim();
            if (dtBind.Columns.Contains("include_empty_value"))
            {
                if (dtBind.Rows[0]["include_empty_value"] != DBNull.Value)
                {
                    bInclude_Empty_Value = Convert.ToByte(dtBind.Rows[0]["include_empty_value"]);
                }
                else
                {
                    bInclude_Empty_Value = 1;
                }
            }
            else
            {
                bInclude_Empty_Value = 1;
            }

            // Same fallback as in GetBindSql: an empty display column makes the key column serve
            // as both.
            if (strBindField == "") strBindField = strBindValue;

            sSecondarytable = strBindTable;
            if (strBindTable.IndexOf(",") < 0)
            {
                strBindTable = "[" + strBindTable + "]";
            }

            if (strAdditionalFields.Trim().Length > 0)
            {
                strAdditionalFields = "," + strAdditionalFields;
            }

            if (isDDE) {
                string iSelectTopRecords = HDD.GetColumnValue("select mem_value2 from sy_acr_mem where af_row_id = 'b57e98c8f2ebcb49'");
                if (iSelectTopRecords.Trim() != "") {
                    strSQL = "select Top " + iSelectTopRecords + " " + strBindField + " as Fld, " + strBindValue + " as Val " + strAdditionalFields + " from " + strBindTable.Replace("'", "''");
                }
            }
            if (strSQL == "")
            strSQL = "select " + strBindField + " as Fld, " + strBindValue + " as Val " + strAdditionalFields + " from " + strBindTable.Replace("'", "''");
            strUserid = objSec.getRowLevelSecurityData(sSecondarytable, sSecondarytable);
            if (strBindParameter != "")
            {
                strSQL = strSQL + " where " + strBindParameter;
            }
            else
                strSQL = strSQL + " where 1=1";
            // removing current record from the bind
            if (HttpContext.Current.Request.QueryString["PK"] != null)
            {
                // Same PK exclusion as in GetBindSql, qualified with the first table when the bind
                // table is a comma list.
                if (sSecondarytable.ToLower().Contains(","))
                {
                    string strtablename = GetTableName(sSecondarytable);
                    strSQL = strSQL + " and " + strtablename + ".af_row_id != '" + HttpContext.Current.Request.QueryString["PK"].Replace("'", "''") + "'";
                }
                else
                {
                    strSQL = strSQL + " and af_row_id != '" + HttpContext.Current.Request.QueryString["PK"].Replace("'", "''") + "'";
                }
                
            }
            if (strUserid != "")
            {
                strSQL = strSQL + " and " + strUserid;
            }
            if (isSecApplied)
            {
                // Applied only when the caller passed true.
                strSQL = getCustodianfilter(strSQL, strBindAFrowid, strBindTable);
            }
            if (isDDE) {
                strSQL = strSQL + " order by modified_at desc";
            } else {
                strSQL = strSQL + " order by fld";
            }
        }
        return strSQL;
    }
    /// <summary>
    /// to get bind sql based on condition of value field
    /// </summary>
    /// <param name="strBindId"></param>
    /// <returns></returns>
    public string GetBindSql_forValue(string strBindId)
    {
        // Returns an unfinished statement that ends with "= ", so the caller must append a quoted
        // value. It has no Fld or Val aliases and no security, PK or owner filters, and the table
        // is always bracketed. bind_text name, bind_value id, table cust and parameter "active=1"
        // give "select name  from [cust] where active=1 and  [id] = ". If no bind row matches, the
        // result is "".
        string strSQL = "";
        string strBindSQL = "select * from sy_bnd where bind_id='" + strBindId.Replace("'", "''") + "'";
        string strBindField = ""; string strBindValue = "";
        string strBindTable = "";
        string strBindParameter = "";
        DataTable dtBind = HDD.GetDataTable(strBindSQL);
        if (dtBind.Rows.Count > 0)
        {
            strBindField = dtBind.Rows[0]["bind_text"].ToString();
            strBindValue = dtBind.Rows[0]["bind_value"].ToString();
            // Keeps the key column so that other code in this instance can read it after the call.
            strValCol = strBindValue;
            strBindTable = dtBind.Rows[0]["bind_table"].ToString();
            strBindParameter = dtBind.Rows[0]["bind_parameter"].ToString();

            // The trailing " and " lets the key-column condition follow the stored parameter.
            if (strBindParameter != "") strBindParameter = strBindParameter + " and ";
            if (strBindField == "") strBindField = strBindValue;
            strSQL = "select " + strBindField + "  from [" + strBindTable.Replace("'", "''") + "] where " + strBindParameter + " [" + strBindValue + "] = ";
        }
        return strSQL;
    }
    #endregion

    #region[ Load values ]

    /// <summary>
    /// loads values to dropdown
    /// </summary>
    /// <param name="dtaObj"></param>
    /// <param name="ddlObj"></param>
    /// <returns></returns>
    private bool LoadValues(DataTable dtaObj, DropDownList ddlObj)
    {
        bool bLoad = true;
        ddlObj.Items.Clear();
        ddlObj.Items.Add(new ListItem("Select", "")); string strText = "", strVal="";
        for (int i = 0; i < dtaObj.Rows.Count; i++)
        {
            strVal = dtaObj.Rows[i]["Val"].ToString();
            strText = dtaObj.Rows[i]["Fld"].ToString();
            ddlObj.Items.Add(new ListItem(strVal, strText));
        }
        return bLoad;
    }
    #endregion

    #region[ Searching from Bind ]

    /// <summary>
    /// to get bind sql based on textsearch in forms
    /// </summary>
    /// <param name="strBindId"></param>
    /// <param name="searchvalue"></param>
    /// <returns></returns>
    public string GetSearchSQLBySearchValue(string strBindId,string searchvalue, bool basedonvalue, bool bUseLike, string limitQry) {
        // Builds the SQL behind getBindData: key aliased as [Val], the display column, extra
        // columns from matching page controls, the same where, PK and row-level clauses as
        // GetBindSql, an optional text filter, an optional owner filter and an order by. limitQry
        // is placed right after select. On any exception the error is logged and "" is returned.
        string strSearchSQL = ""; string strSQL = "";
        
        try 
        {
            // Stored in the field because getCustodianfilter reads it later in this same call when
            // it hands over to GetCustodianFilterForOwner.
            SearchValue = searchvalue;
            strSQL = "select * from sy_bnd where bind_id='" + strBindId.Replace("'", "''") + "'";
            string strBindField = "";
            string strBindValue = "";
            string strBindTable = "";
            string strBindParameter = "", strAdditionalFields = "";
            string sSecondarytable = "";
            string strUserID = "",  strBindAFrowid = "";
            bool isSecApplied = false;
            DataTable dtBind = HDD.GetDataTable(strSQL);
            if (dtBind.Rows.Count > 0)
            {
                isSecApplied = Convert2Boolean(dtBind.Rows[0]["is_security_applied"].ToString());
                strBindAFrowid = dtBind.Rows[0]["af_row_id"].ToString();
                strBindField = dtBind.Rows[0]["bind_text"].ToString();
                strBindValue = dtBind.Rows[0]["bind_value"].ToString();
                strBindTable = dtBind.Rows[0]["bind_table"].ToString();
                strBindParameter = dtBind.Rows[0]["bind_parameter"].ToString();
                if (dtBind.Columns.Contains("additional_fields"))
                    strAdditionalFields = dtBind.Rows[0]["additional_fields"].ToString().Trim();
                if (dtBind.Columns.Contains("include_empty_value"))
                {
                    if (dtBind.Rows[0]["include_empty_value"] != DBNull.Value)
                    {
                        bInclude_Empty_Value = Convert.ToByte(dtBind.Rows[0]["include_empty_value"]);
                    }
                    else
                    {
                        bInclude_Empty_Value = 1;
                    }
                }
                else
                {
                    bInclude_Empty_Value = 1;
                }
                if (strBindField == "") strBindField = strBindValue;
                sSecondarytable = strBindTable;
                if (strBindTable.IndexOf(",") < 0)
                {
                    strBindTable = "[" + strBindTable + "]";
                }

                if (strAdditionalFields.Trim().Length > 0)
                {
                    strAdditionalFields = "," + strAdditionalFields;
                }
                // Splitting the comma-prefixed list yields an empty first element, which is
                // skipped. ",city,zip" becomes "'city','zip'" for the IN list below.
                string[] strAddFields = strAdditionalFields.Split(',');
                string strAddField="";
                for(int i=0; i<strAddFields.Length; i++)
                {
                    if(strAddFields[i] != "")
                    {
                        strAddField = strAddField + "'" + strAddFields[i].Replace("'", "''") + "',";
                    }
                }
                // Drops the trailing comma left by the loop.
                if(strAddField.Length > 0)
                {
                    strAddField = strAddField.Substring(0, strAddField.Length - 1);                    
                }
                // Finds controls on pages whose page_table_name is the bind table and whose
                // control_id is one of the extra fields. Each control supplies a column expression
                // (control_attrib_id) and a caption (control_name).
                string strsql = "select A.af_row_id,A.page_id,B.control_id,B.control_attrib_id,B.control_name from sy_pg A,sy_pg_ctr B where A.af_row_id = B.page_id and A.page_table_name = '" + sSecondarytable + "' and control_id in(" + strAddField + ")";
                DataSet ds = HDD.GetDataset(strsql);
                // limitQry goes in as written, for example "top 20". The trailing comma after the
                // display column is removed below if no control columns follow.
                strSearchSQL = "select " + limitQry.Trim() + " " + strBindValue + " as [Val]," + strBindField + ",";
                if(ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach(DataRow dr in ds.Tables[0].Rows)
                    {
                        // Each control adds "expression as [caption]," to the column list.
                        strSearchSQL = strSearchSQL + dr["control_attrib_id"].ToString() + " as [" + dr["control_name"].ToString() + "],";
                    }
                }
                // Removes the last comma, whether it follows the display column or the last
                // control column.
                strSearchSQL = strSearchSQL.Substring(0, strSearchSQL.Length - 1);
                strSearchSQL = strSearchSQL + " from " + strBindTable.Replace("'", "''");

                strUserID = objSec.getRowLevelSecurityData(sSecondarytable, sSecondarytable);
                
                if (strBindParameter != "")
                {
                    strSearchSQL = strSearchSQL + " where " + strBindParameter;
                }
                else
                    strSearchSQL = strSearchSQL + " where 1=1";
                // removing current record from the bind
                if (HttpContext.Current.Request.QueryString["PK"] != null)
                {
                    // Same PK exclusion as in GetBindSql, qualified with the first table when the
                    // bind table is a comma list.
                    if (sSecondarytable.ToLower().Contains(","))
                    {
                        string strtablename = GetTableName(sSecondarytable);
                        strSearchSQL = strSearchSQL + " and " + strtablename + ".af_row_id != '" + HttpContext.Current.Request.QueryString["PK"].Replace("'", "''") + "'";
                    }
                    else
                    {
                        strSearchSQL = strSearchSQL + " and af_row_id != '" + HttpContext.Current.Request.QueryString["PK"].Replace("'", "''") + "'";
                    }
                }
                if (strUserID != "")
                {
                    strSearchSQL = strSearchSQL + " and " + strUserID;
                }
                // A filter is added only when searching by value with non-blank text, and the text
                // is trimmed first.
                if (basedonvalue && searchvalue.Trim() != "")
                {
                    searchvalue = searchvalue.Trim();
                    if (bUseLike)
                    {
                        // A user's * becomes the SQL wildcard %, so "ab*c" matches like 'ab%c...'.
                        if(searchvalue.Contains("*"))
                        {
                            searchvalue = searchvalue.Replace("*","%");
                        }
                        searchvalue = searchvalue.Replace("'", "''");
                        // With limitQry set the match is a prefix match ("ab" gives like 'ab%');
                        // without it, a contains match (like '%ab%').
                        strSearchSQL = strSearchSQL + " and " + strBindField + " like '" + (limitQry.Trim().Length > 0 ? "" : "%") + searchvalue + "%'";
                    }
                    else
                    {
                        searchvalue = searchvalue.Replace("'", "''");
                        // Exact match on the display column, with quotes doubled.
                        strSearchSQL = strSearchSQL + " and " + strBindField + "='" + searchvalue + "'";
                    }

                }
                // The owner filter is appended after the text filter, so ReplaceOwnerQuery, if
                // reached, copies everything before the first "where" into its union branch.
                if (isSecApplied)
                {
                     strSearchSQL = getCustodianfilter(strSearchSQL, strBindAFrowid, strBindTable);
                }
                // An expression containing + or a table list cannot be qualified by one table, so
                // it is sorted as written; otherwise the sort is qualified, for example
                // [customer].name.
                if (strBindField.Contains("+") || strBindTable.Contains(","))
                    strSearchSQL = strSearchSQL + " order by " + strBindField;
                else
                    strSearchSQL = strSearchSQL + " order by " + strBindTable + "." + strBindField;

            }
        }
        catch (Exception ex) 
        {
            LogWriter.WriteLog("Error : GetSearchSQLBySearchValue :" + ex.Message);
            strSearchSQL = "";
        }
        return strSearchSQL;
    }
    #endregion

    #region[ Owner Filter ]
    // set filter to default custodian of user
    private string getCustodianfilter(string sqlBindSQl, string bindaf_row_id, string strTableName)
    {
        // Appends owner_id conditions based on session values. For one fixed bind row id it hands
        // over to GetCustodianFilterForOwner together with the stored search text. For any other
        // bind, a non-empty custodian and a user other than one fixed id: a custodian other than
        // "ar" (case-insensitive) limits rows to those the user owns or that have no owner, while
        // "ar" also admits rows whose owner is not that fixed id.
        string sUserss = "", sCustodian="";
        if (HttpContext.Current.Session["user_afrowid"] != null)
        {
            sUserss = HttpContext.Current.Session["user_afrowid"].ToString();
        }
        try
        {
            // The SQL always ends inside a where clause at this point, which is why each branch
            // starts its condition with " and ".
            if (bindaf_row_id != "f496930dfe0b690f") // check for Custodian binding query
            {
                if (HttpContext.Current.Session["user_afrowid"] != null && HttpContext.Current.Session["custodian"] != null)
                {
                    sCustodian = HttpContext.Current.Session["custodian"].ToString();
                    if (sCustodian != "" && sUserss != "e51e0327224a2eb9")
                    {
                        if (sCustodian.ToLower() != "ar")
                        {
                            
                            sqlBindSQl = sqlBindSQl + " and (owner_id = '" + sUserss + "' or owner_id is null) ";
                        }
                        else
                        {
                            
                          sqlBindSQl = sqlBindSQl + " and (owner_id not in ('e51e0327224a2eb9') or (owner_id = '" + sUserss + "' or owner_id is null))";
                        }

                    }
                }
            }
            else
            {
                sqlBindSQl = GetCustodianFilterForOwner(sqlBindSQl, strTableName, SearchValue);
            }
        }
        catch(Exception ex) 
        {
            LogWriter.WriteLog("Error : getCustodianfilter :" + ex.Message);
            // On failure the query is made to return no rows instead of being left without the
            // owner condition.
            sqlBindSQl = sqlBindSQl + " and 1=0";
        }
        return sqlBindSQl;
    }
    /// <summary>
    /// Returns true only for text that Convert.ToBoolean reads as true, such as "True" or "true".
    /// Empty text gives false, and text like "1" throws, which is caught and also gives false.
    /// </summary>
    private bool Convert2Boolean(string value) {
        bool isSecurity = false;
        try {
            if (value != "") {
                isSecurity = Convert.ToBoolean(value);
            }
        } catch {
        }
        return isSecurity;
    }
    /// <summary>
    /// Adds a union branch that also returns the session user's own row. The text before the first
    /// lowercase "where" is reused with "where af_row_id = &lt;user&gt; and owner_id is not null".
    /// If "where" is missing, the Substring call throws, the error is swallowed and the SQL comes
    /// back unchanged; the same happens when the session user is absent.
    /// </summary>
    private string ReplaceOwnerQuery(string sql) 
    {
        try {
            if (sql != "") {
                string str = sql.Substring(0, sql.IndexOf("where"));
                str = str + " where af_row_id = '" + HttpContext.Current.Session["user_afrowid"].ToString() + "' and owner_id is not null";
                sql = "(" +  sql + ") union all (" + str + ")";
            }
        } catch { }
        return sql;
    }
    #endregion

    #region[ Owner ]
    /// <summary>
    /// Runs only when a role is in the session and the user holds the change_owner right for the
    /// object named by the pgs_id query string. Otherwise the SQL comes back unchanged, and empty
    /// SQL is never altered.
    /// </summary>
    private string GetCustodianFilterForOwner(string strBindSQL, string strTableName, string sSearchValue)
    {
        if (strBindSQL != "")
        {
            if (HttpContext.Current.Session["roleid"] != null)
            {
                security objSec = new security();
                string strPObjectId = Convert.ToString(HttpContext.Current.Request.QueryString["pgs_id"]);
                bool bShowForm = objSec.getRightsForMRUObjects(strPObjectId, "change_owner");
                objSec = null;
                if (bShowForm)
                {
                    // Two fixed role ids get their own branches below. Any other role with a
                    // custodian other than "ar" (case-sensitive here) gets the owned-or-unowned
                    // filter and then the union with its own row.
                    if (HttpContext.Current.Session["roleid"].ToString() != "377e55cec8d53d7d" && HttpContext.Current.Session["roleid"].ToString() != "e7029dafbe379f85") // check for role as custodian and admin
                    {
                         if (HttpContext.Current.Session["custodian"] != null)
                         {
                            if (HttpContext.Current.Session["custodian"].ToString() != "ar")
                            {
                                strBindSQL = strBindSQL + " and (owner_id ='" + HttpContext.Current.Session["user_afrowid"].ToString() + "' or owner_id is null)";
                                if (sSearchValue.Trim() != "")
                                {
                                 // The union is added when the search is blank or when the session
                                 // userid contains the search text, ignoring case: userid "jsmith"
                                 // with search "smi" adds it, "abc" does not.
                                 if (HttpContext.Current.Session["userid"].ToString().ToLower().Contains(sSearchValue.Trim().ToLower()))
                                    {
                                        strBindSQL = ReplaceOwnerQuery(strBindSQL);
                                    }
                                }
                                else
                                {
                                    strBindSQL = ReplaceOwnerQuery(strBindSQL);
                                }
                            }
                         }
                    }
                    else if (HttpContext.Current.Session["roleid"].ToString() == "377e55cec8d53d7d")
                    {
                        if (HttpContext.Current.Session["custodian"] != null)
                        {
                            if (HttpContext.Current.Session["custodian"].ToString() != "ar")
                            {
                                if (HttpContext.Current.Session["custodian"].ToString().Trim() != "")
                                {
                                    strBindSQL = strBindSQL + " and (owner_id ='" + HttpContext.Current.Session["user_afrowid"].ToString() + "' or owner_id is null)";

                                    if (sSearchValue.Trim() != "")
                                    {
                                        if (HttpContext.Current.Session["userid"].ToString().ToLower().Contains(sSearchValue.ToLower()))
                                        {
                                            strBindSQL = ReplaceOwnerQuery(strBindSQL);
                                        }
                                    }
                                    else
                                    {
                                        strBindSQL = ReplaceOwnerQuery(strBindSQL);
                                    }
                                }
                            }
                            else //custodian as AR
                            {
                                // With custodian "ar" the only change is the union with the user's
                                // own row, and only when the PK query string equals the session
                                // user's row id.
                                if (HttpContext.Current.Request.QueryString["PK"] != null && HttpContext.Current.Request.QueryString["PK"].ToString() == HttpContext.Current.Session["user_afrowid"].ToString())
                                {
                                    if (sSearchValue.Trim() != "")
                                    {
                                        if (HttpContext.Current.Session["userid"].ToString().ToLower().Contains(sSearchValue.ToLower()))
                                        {
                                            strBindSQL = ReplaceOwnerQuery(strBindSQL);
                                        }
                                    }
                                    else
                                    {
                                        strBindSQL = ReplaceOwnerQuery(strBindSQL);
                                    }

                                }
                            }
                        }
                    }
                    else if (HttpContext.Current.Session["roleid"].ToString() == "e7029dafbe379f85") // check for admin user
                    {
                        if (HttpContext.Current.Request.QueryString["PK"] != null && HttpContext.Current.Request.QueryString["PK"].ToString() == HttpContext.Current.Session["user_afrowid"].ToString())
                        {
                            if (sSearchValue.Trim() != "")
                            {
                                if (HttpContext.Current.Session["userid"].ToString().ToLower().Contains(sSearchValue.ToLower()))
                                {
                                    strBindSQL = ReplaceOwnerQuery(strBindSQL);
                                }
                            }
                            else
                            {
                                strBindSQL = ReplaceOwnerQuery(strBindSQL);
                            }

                        }

                    }
                }
            }
        }
        return strBindSQL;
    }
    #endregion
    
    # region[ Owner Filter ]
    /// <summary>
    /// Returns the text before the first comma, so "orders,customers" gives "orders"; text without
    /// a comma comes back unchanged. Spaces are not trimmed, so "orders ,x" gives "orders ".
    /// </summary>
    private string GetTableName(string strtablename)
    {
        if (strtablename.Contains(",")) // if query with two tables
        {
            string[] sTabelArr = strtablename.Split(',');
            if (sTabelArr.Length > 0)
            {
                strtablename = sTabelArr[0].ToString();
            }
        }
        return strtablename;
    }
    #endregion
    
    #region [ Dri Down Data Binding ]
    /// <summary>
    ///  extended items in the dropdown
    /// </summary>
    /// <param name="DDL"></param>
    /// <param name="Bindid"></param>
    private void AddDropDownExtendedItems(ref DropDownList DDL, string Bindid)
    {
        // Reads rows of one fixed sy_acr_mem group in mem_seq order and, for each row whose
        // mem_value1 is "true" (trimmed, any case), may add an item with mem_name as text and
        // mem_id as value. SRH and TYP rows are always added, ADD rows only when GetRights grants
        // create on the bind's object, and EDT or other ids are skipped. An error is logged, and
        // items added before it stay in the list.
        ListItem item = null;
        try
        {
            DataTable dt = HDD.GetDataTable("select * from sy_acr_mem where acr_id = 'e72dc66101a78b18' order by mem_seq"); // acr_id extended items in the dropdown
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row["mem_value1"].ToString().Trim() != "")
                    {
                        if (row["mem_value1"].ToString().Trim().ToLower() == "true")
                        {
                            switch (row["mem_id"].ToString().ToUpper())
                            {
                                case "EDT": //Edit
                                    break;
                                case "ADD"://Add
                                    if (GetRights(Bindid, "create"))
                                    {
                                        item = new ListItem(row["mem_name"].ToString(), row["mem_id"].ToString());
                                        DDL.Items.Add(item);
                                    }
                                    break;
                                case "SRH"://Search
                                    item = new ListItem(row["mem_name"].ToString(), row["mem_id"].ToString());
                                    DDL.Items.Add(item);
                                    break;
                                case "TYP"://Add multi
                                    item = new ListItem(row["mem_name"].ToString(), row["mem_id"].ToString());
                                    DDL.Items.Add(item);
                                    break;
                                default:
                                    break;
                            }

                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddDropDownExtendedItems :" + ex.Message);
        }
    }

    /// <summary>
    ///  to get perticular rights in bind
    /// </summary>
    /// <param name="bind_id"></param>
    /// <param name="rights"></param>
    public bool GetRights(string bind_id, string rights)
    {
        // Finds the object whose object_table equals the bind's bind_table and asks security
        // whether the user has the named right on it. Any exception is logged and gives false.
        security secure = new security();
        bool visible = false;
        try
        {
            string object_id = HDD.GetColumnValue("select object_id from sy_obj A, sy_bnd B where A.object_table = B.bind_table and B.bind_id = '" + (bind_id ?? "").Replace("'", "''") + "'"); // get object_id from pgs bind_id
            visible = secure.getObjectRightsForUser(object_id, rights);
            
        }
        catch (Exception ex) {
            LogWriter.WriteLog("Error : GetRights :" + ex.Message);
           // safe fail
        }
        finally {
            secure = null;
        }
        return visible;
    }
    #endregion
    #region [ Remove Record From Bind Data ]
    private DataSet Removeafadminrecord(DataSet ds) 
    {
        // Scans every row and keeps only the index of the last row whose val equals a fixed id, so
        // at most one row is removed. The lookup by "val" finds the "[Val]" alias because
        // DataTable column names are matched case-insensitively.
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            int iRemoveRecord = -1;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (ds.Tables[0].Rows[i]["val"].ToString() == "e51e0327224a2eb9")
                {
                    iRemoveRecord = i;
                }
            }
            if (iRemoveRecord > -1)
            {
                ds.Tables[0].Rows.RemoveAt(iRemoveRecord);
                // Commits pending row changes across the whole DataSet after the removal.
                ds.AcceptChanges();
            }
        }
        return ds;
    }
    private void removeUnwantedRecords(DataSet dsBind, string strBindafrowid)
    {
        // Applies only to one fixed bind row id and only when a session user is set and is not the
        // fixed id that Removeafadminrecord strips. Removal changes the passed DataSet in place,
        // so the caller's dsBind sees it even though this assignment does not reach the caller.
        if (HttpContext.Current.Session["user_afrowid"] != null && HttpContext.Current.Session["user_afrowid"].ToString() != "e51e0327224a2eb9" && strBindafrowid == "f496930dfe0b690f") // remove af admin records from the bind
        {

            dsBind = Removeafadminrecord(dsBind);
        }
    }
    #endregion
    #region [ To get Bind Data ]
    /// <summary>
    ///  to get data based on bind and search value
    /// </summary>
    /// <param name="bindid"></param>
    /// <param name="isSearchByValue"></param>
    /// <param name="currentValue"></param>
    /// <param name="displayValue"></param>
    /// <param name="storageValue"></param>
    /// <returns></returns>
    public DataSet getBindData(string bindid, bool isSearchByValue, string currentValue, out string displayValue, out string storageValue, string limitQry)
    {
        // The outputs are cleared first so they are defined even if the lookup fails. They receive
        // the bind's text and value column names, not data values.
        displayValue = ""; storageValue = "";


        HDDatabase HDD = new HDDatabase();
        // A fresh instance is used for the search SQL, so its isDDE, SearchValue and empty-item
        // fields are kept apart from this instance's fields.
        BindControl BC = new BindControl();

        DataSet dsBind = new DataSet();

        string strBindafrowid = "";
        try
        {
            string SQLstr = "select * from sy_bnd where bind_id = '" + (bindid ?? "").Replace("'", "''") + "'";
            DataTable dt = HDD.GetDataTable(SQLstr);
            if (dt != null && dt.Rows.Count > 0)
            {
                
                // Select with no filter returns all rows, and only the first one is used.
                DataRow[] filteredRows = dt.Select();
                strBindafrowid = filteredRows[0]["af_row_id"].ToString();
                displayValue = filteredRows[0]["bind_text"].ToString();
                storageValue = filteredRows[0]["bind_value"].ToString();
            }
            string strbindsql = "";
            // Like matching is always requested; isSearchByValue only decides whether currentValue
            // filters the rows.
            if (isSearchByValue)
                strbindsql = BC.GetSearchSQLBySearchValue(bindid, currentValue, true, true, limitQry);
            else
                strbindsql = BC.GetSearchSQLBySearchValue(bindid, currentValue, false, true, limitQry);

            dsBind = HDD.GetDataset(strbindsql);
            if(strBindafrowid != "")
            {
                // Skipped when no bind row was found, since no bind row id is then known.
                removeUnwantedRecords(dsBind, strBindafrowid);
            }
        }
        catch (Exception ex)
        {
            // On failure the error is logged and whatever dsBind holds is returned, at first an
            // empty DataSet.
            LogWriter.WriteLog("Error : getBindData : " + ex.Message);
          // safe fail
        }
        finally
        {
            HDD = null;
            BC = null;
        }
        return dsBind;
    }
    #endregion
}
