/*
 * Builds lists of SqlCommand objects that write a user's browsed input back to the database tables
 * behind a set of pages. UpdateOperation walks the page rows, keeps those the user may edit, and
 * passes each page's input table to UpdatePage, joining the returned commands in page order.
 * UpdatePage either builds one parameterized UPDATE per input row keyed on af_row_id, or, for
 * pages flagged multiple_recs_page, switches to delete-then-insert through UpdateMultipleRecsPage
 * or, on PageWizard.aspx, UpdatePagewizard. The queued commands are not run here, but some lookups
 * query the database at once through HDDatabase. Several methods read the current request's path
 * and its "PK" query value, so they need a live HttpContext.
 */
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Collections;
using System.Globalization;
using System.Web;
using System;

/// <summary>
/// Summary description for UpdateInput
/// </summary>
public class UpdateInput
{
    public UpdateInput()
    {
    }

    /// <summary>
    /// Method to Update the input values into respective master & details table
    /// </summary>
    /// <param name="dsePageInfo">Dataset containing all pages info</param>
    /// <param name="dseInputInfo">Dataset containing input browsed by user</param>
    /// <returns></returns>
    public ArrayList UpdateOperation(DataSet dsePageInfo, DataSet dseInputInfo)
    {
        #region Local Variable Declaration
        string strPageId = "";
        SqlCommand cmdPageSqlCommand;
        ArrayList lstSqlCom = new ArrayList();
        ArrayList lstGetSqlCommand = null;
        // The page dataset must hold tables named PageSet, Page, PageKeys and PageCtrl; a missing
        // name yields null here, and the loop below then throws on dtaPage.
        DataTable dtaPageSet = dsePageInfo.Tables["PageSet"];
        DataTable dtaPage = dsePageInfo.Tables["Page"];
        DataTable dtaPageKeys = dsePageInfo.Tables["PageKeys"];
        DataTable dtaPageCtrl = dsePageInfo.Tables["PageCtrl"];
        DataTable dtaInput;
        security objSecurity = new security();
        #endregion

        // For Each Page, get page id
        for (int iPageCnt = 0; iPageCnt < dtaPage.Rows.Count; iPageCnt++)
        {
            //Check Right For Modify 
            if ((Convert.ToBoolean(objSecurity.getObjectRightsForUser(dtaPage.Rows[iPageCnt]["object_id"].ToString(), "edit")) == true))
            {
                // Reached only when the edit right for the page's object_id converts to true;
                // other pages are skipped and add no commands. The page_id is also the name of
                // this page's table in the input dataset, so if no such table exists dtaInput is
                // null and the row check below throws.
                strPageId = dtaPage.Rows[iPageCnt]["page_id"].ToString();

                // Find Operation on Page
                dtaInput = dseInputInfo.Tables[strPageId];

                // Reset for every page, so a page with no input rows adds nothing instead of
                // adding the previous page's commands again.
                lstGetSqlCommand = new ArrayList();
                if (dtaInput.Rows.Count > 0)
                {
                    // iPageCnt is passed so that UpdatePage reads the same page row; the input
                    // table is fetched again by the same name, so it is the same table as
                    // dtaInput.
                    lstGetSqlCommand = UpdatePage(dtaPage, dtaPageCtrl, dseInputInfo.Tables[strPageId], dtaPageKeys, iPageCnt);
                }

                // Copying keeps the page order and, within a page, the order UpdatePage returned,
                // so deletes queued ahead of inserts stay ahead of them.
                for (int i = 0; i < lstGetSqlCommand.Count; i++)
                {
                    lstSqlCom.Add(lstGetSqlCommand[i]);
                }
            }
        }
        // An empty list means no editable page had input; the commands built in this file carry
        // only CommandText and parameters.
        return lstSqlCom;
    }

    /// <summary>
    /// Method to convert input date value into universal format
    /// </summary>
    /// <param name="strFldValue">Date field value</param>
    /// <returns></returns>
    public string getDateValues(string strFldValue, bool convertToUniversal)
    {
        string strVal;
        try
        {
            // When convertToUniversal is set, the text is parsed with the invariant culture and
            // shifted to UTC. A parsed value without an offset counts as server local time, so
            // "10:00" on a server at UTC+2 becomes 08:00.
            if (convertToUniversal == true)
            {
                System.DateTime dt = DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture);
                System.DateTime now = dt.ToUniversalTime();
                // ToString uses the current thread culture, so the returned text follows the
                // server's culture, not the invariant one used for parsing.
                strVal = now.ToString();
            }
            else
            {
                // With convertToUniversal false, the result depends on the request: with no PK
                // query value it is converted to UTC as above, and with PK present it is only
                // parsed and reformatted, keeping its time unchanged.
                if (System.Web.HttpContext.Current.Request.QueryString["PK"] == null)
                {
                    System.DateTime dt = DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture);
                    System.DateTime now = dt.ToUniversalTime();
                    strVal = now.ToString();
                }
                else
                {
                    strVal = DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture).ToString();
                }
            }
        }
        catch (Exception)
        {
            // Any failure to parse, including a null or empty value, returns the input unchanged,
            // so a caller cannot tell a failed parse from a converted value by the result alone.
            strVal = strFldValue;
        }

        return strVal;
    }

    /// <summary>
    /// To Insert into the Respective master & details table of browsed input value on page
    /// </summary>
    /// <param name="dtaPage">Page Info</param>
    /// <param name="dtaPageCtrl">Page Controls Info</param>
    /// <param name="dtaInputInfo">Input row browsed by user</param>
    /// <param name="dtaPageKeys">Page Key info</param>
    /// <param name="intPageSeq">Page Sequence</param>
    /// <returns></returns>
    public ArrayList UpdatePage(DataTable dtaPage, DataTable dtaPageCtrl, DataTable dtaInputInfo, DataTable dtaPageKeys, int intPageSeq)
    {
        #region Local Variable Declaration
        ArrayList lstCommands = new ArrayList();
        string strSql = "";
        string strColName = "";
        string strCntrl = "";
        string strCntrlAttribType = "";
        string strCntrlAttribValue = "";
        string strWhereCond = "";
        string strPageId;
        string strPageTabCode;
        // intPageSeq must be a valid row index of dtaPage; UpdateOperation passes its own loop
        // counter.
        DataRow droPage = dtaPage.Rows[intPageSeq];
        #endregion

        strPageId = droPage["page_id"].ToString();
        // Control rows refer to their page by the page row's af_row_id held in their page_id
        // column, so this value, not page_id, selects the controls below.
        string strPgeRowId = droPage["af_row_id"].ToString();
        DataRow[] droPageCtrl = dtaPageCtrl.Select("page_id='" + strPgeRowId + "'");
        bool bMulRecsPage;
        // Convert.ToBoolean on text accepts only "True" or "False" in any case, so a stored "1"
        // would throw a FormatException here.
        bMulRecsPage = Convert.ToBoolean(droPage["multiple_recs_page"].ToString());
        if (bMulRecsPage == true)
        {
            // The IndexOf check is case-sensitive: only a path that contains "PageWizard.aspx"
            // exactly takes the wizard route.
            if (HttpContext.Current.Request.Path.IndexOf("PageWizard.aspx") == -1)
            {
                lstCommands = UpdateMultipleRecsPage(dtaPage, dtaPageCtrl, dtaInputInfo, dtaPageKeys, intPageSeq);
            }
            else
            {
                lstCommands = UpdatePagewizard(dtaPage, dtaPageCtrl, dtaInputInfo, dtaPageKeys, intPageSeq);
            }
            // Returns early, so for multi-record pages neither the per-row UPDATE below nor the
            // relation step runs here.
            return lstCommands;
        }
        string strTableName = droPage["page_table_name"].ToString();
        
        SqlCommand cmdPageSqlCommand;
        // One UPDATE command is built for each input row, each with its own parameter set.
        for(int iInputCnt = 0;iInputCnt < dtaInputInfo.Rows.Count;iInputCnt++)
        {
            // Cleared for each row so that the SET list of the last row is not carried into the
            // next one.
            strSql = "";

            // Create SqlCommand Instance
            cmdPageSqlCommand = new SqlCommand();

            #region Genrating Update Command
            // Every control of the page gives one "[column]=@param" assignment, so each input row
            // must have a column named by each control_attrib_id; otherwise the DataRow indexer
            // throws.
            for (int i = 0; i < droPageCtrl.Length; i++)
            {
                // Create SqlParameter Instance
                SqlParameter spmPageSqlParam = new SqlParameter();

                // Get Control Attribute
                strCntrl = droPageCtrl[i]["control_attrib_id"].ToString();
                // The column name and the parameter name both come from control_attrib_id; only
                // the parameter name is altered below.
                strColName = droPageCtrl[i]["control_attrib_id"].ToString();
                
                // Get Attribute Type
                strCntrlAttribType = droPageCtrl[i]["control_attrib_type"].ToString();

                // Get Attribute Value
                strCntrlAttribValue = dtaInputInfo.Rows[iInputCnt][strCntrl].ToString();

                // A comma goes before every assignment except the first.
                if (strSql != "")
                    strSql += ",";
                
                // Spaces and colons become '#' and quotes are dropped so the text is a valid
                // parameter name, while the bracketed column keeps its name: control "Due Date"
                // gives "[Due Date]=@Due#Date".
                strCntrl = strCntrl.Replace(" ", "#").Replace("'", "").Replace(":","#");
                
                strSql = strSql + "[" + strColName + "]=@" + strCntrl;
                
                strCntrl = "@" + strCntrl;

              
                #region Filling Sql Command Parameter using Switch Case
                // Type codes are matched without regard to case. For each typed code, an empty
                // value is sent as DBNull, so the column becomes SQL NULL instead of failing to
                // convert.
                switch (strCntrlAttribType.ToUpper())
                {
                    case "TX":
                        #region Control Type Text
                        if (strCntrlAttribValue == "")
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.NVarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.NVarChar).Value = strCntrlAttribValue;
                        }
                        #endregion
                        break;
                    case "NU":
                        #region Control Type Number
                        if (strCntrlAttribValue == "")
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Int).Value = DBNull.Value;
                        }
                        else
                        {
                            // The value stays a string; SqlClient converts it to the declared type
                            // when the command runs, so non-numeric text fails then rather than
                            // here. The DA, DT, CU, DC and FL branches work the same way.
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Int).Value = strCntrlAttribValue;
                        }
                        #endregion
                        break;
                    case "DA":
                        #region Control Type Date
                        if (strCntrlAttribValue == "")
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.DateTime).Value = DBNull.Value;
                        }
                        else
                        {
                            // Date text goes into the parameter as typed; it is not passed through
                            // getDateValues here.
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.DateTime).Value = strCntrlAttribValue;
                        }
                        #endregion
                        break;
                    case "DT":
                        #region Control Type Date Time
                        if (strCntrlAttribValue == "")
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.DateTime).Value = DBNull.Value;
                        }
                        else
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.DateTime).Value = strCntrlAttribValue;
                        }
                        #endregion
                        break;
                    case "BO":
                        #region Control Type Boolean
                        if (strCntrlAttribValue == "")
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Bit).Value = DBNull.Value;
                        }
                        else
                        {
                            // "1" and "0" are mapped to "True" and "False" first, so "1", "0",
                            // "true" and "FALSE" all work, while text such as "yes" throws a
                            // FormatException while the command is being built.
                            if (Convert.ToBoolean(strCntrlAttribValue == "1" ? "True" : strCntrlAttribValue == "0" ? "False" : strCntrlAttribValue) == true)
                            {
                                cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Bit).Value = 1;
                            }
                            else
                            {
                                cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Bit).Value = 0;
                            }
                        }
                        #endregion
                        break;
                    // CU and DC share the Decimal mapping.
                    case "CU":
                    case "DC":
                        #region Control Type Decimal
                        if (strCntrlAttribValue == "")
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Decimal).Value = DBNull.Value;
                        }
                        else
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Decimal).Value = strCntrlAttribValue;
                        }
                        #endregion
                        break;
                    case "FL":
                        #region Control Type Float
                        if (strCntrlAttribValue == "")
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Float).Value = DBNull.Value;
                        }
                        else
                        {
                            cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.Float).Value = strCntrlAttribValue;
                        }
                        #endregion
                        break;
                    default:
                        #region Control Type Other , NVARCHAR
                        // Unknown type codes keep an empty value as an empty NVarChar string
                        // instead of NULL.
                        cmdPageSqlCommand.Parameters.Add(strCntrl, SqlDbType.NVarChar).Value = strCntrlAttribValue;
                        #endregion
                        break;
                }
                #endregion
            }

            // Find Condition For Where Clause
            strWhereCond = GetWhereCond(droPage, dtaPageKeys, droPageCtrl, dtaInputInfo.Rows[iInputCnt]);

            // Concate Update Command
            strSql = "update [" + strTableName + "] set " + strSql + " where " + strWhereCond;

            // For table Orders with controls a and b and row id R1 the text is "update [Orders]
            // set [a]=@a,[b]=@b where  [Orders].[af_row_id]='R1'", so every input row must carry
            // an af_row_id.
            cmdPageSqlCommand.CommandText = strSql;
            #endregion

            // The row's UPDATE is added before the relation step, so the commands that step
            // appends follow it in the list.
            lstCommands.Add(cmdPageSqlCommand);

            RelationOperation rltnOpn = new RelationOperation();
            // RelationOperation appends to the same list through ref, using the PK query value and
            // the whole input table; it runs once for each input row.
            rltnOpn.ApplyRelationOperation(ref lstCommands, HttpContext.Current.Request.QueryString["PK"], dtaPage, dtaInputInfo, "UPDATE");
            rltnOpn = null;
        }
              
        return lstCommands;
    }

    /// <summary>
    /// Find the Condition of Where Clause
    /// </summary>
    /// <param name="droPage">Page row</param>
    /// <param name="dtaPageKeys">Page Key Info</param>
    /// <param name="droInputInfo">Input Row browsed by user</param>
    /// <returns></returns>
    private string GetWhereCond(DataRow droPage, DataTable dtaPageKeys, DataRow[] droPageCtrl, DataRow droInputInfo)
    {
        string strWhereCond = "";
        string strPageId = droPage["page_id"].ToString();
        string strPageRecId = droPage["af_row_id"].ToString();
        string strTableName = droPage["page_table_name"].ToString();
        DataRow[] dtaPageKeyArry = dtaPageKeys.Select("af_row_id='" + strPageRecId + "'");

        // The condition depends only on the table name and the input row's af_row_id, with quotes
        // doubled: table Orders and id A'1 give " [Orders].[af_row_id]='A''1'".
        strWhereCond = " [" + strTableName + "].[af_row_id]='" + droInputInfo["af_row_id"].ToString().Replace("'", "''") + "'";

        return strWhereCond;
    }

    /// <summary>
    /// Method to Update multiple record Page
    /// </summary>
    /// <param name="dtaPage">Page Info</param>
    /// <param name="dtaPageCtrl">Page Controls Info</param>
    /// <param name="dtaInputInfo">Input Row browsed by user</param>
    /// <param name="dtaPageKeys">Page Key Info</param>
    /// <param name="intPageSeq">Page Sequence Id</param>
    /// <returns></returns>
    private ArrayList UpdateMultipleRecsPage(DataTable dtaPage, DataTable dtaPageCtrl, DataTable dtaInputInfo, DataTable dtaPageKeys, int intPageSeq)
    {
        ArrayList lstCommands = new ArrayList();
        // No input rows means no delete and no insert, so an empty table leaves the stored records
        // as they are.
        if (dtaInputInfo.Rows.Count == 0)
            return lstCommands;

        DataRow droPage = dtaPage.Rows[intPageSeq];
        DeleteInput objDeleteInput = new DeleteInput();
        ArrayList lstCommands1 = new ArrayList();
        string strMstFlds = "";
        PageCommonFunctions objPageCmnFunc = new PageCommonFunctions();
        LoadEditPage objLoadEdit = new LoadEditPage();
        string strFldValue = "";
        string strPageId;
        
        string strPageRecId = droPage["af_row_id"].ToString();
        strPageId = droPage["page_id"].ToString();
        DataRow[] droPageCtrl = dtaPageCtrl.Select("page_id='" + strPageRecId + "'");
        DataRow[] dtaPageKeyArry = dtaPageKeys.Select("af_row_id='" + strPageRecId + "'");
        string strFldName = "af_row_id";
        // The af_row_id value found by FindInputValue is what the delete calls below use to pick
        // the records to remove.
        strFldValue = objPageCmnFunc.FindInputValue(dtaInputInfo, strPageRecId, strFldName, dtaPageCtrl);

        // More than one row goes through DeleteMultipleRecords, which takes the input table by
        // ref, so the insert below uses whatever table that call leaves; a single row goes through
        // DeletePage.
        if (dtaInputInfo.Rows.Count > 1)
            lstCommands1 = objDeleteInput.DeleteMultipleRecords(dtaPage, droPageCtrl, strFldValue, dtaPageKeys, intPageSeq, ref dtaInputInfo);
        else
            lstCommands1 = objDeleteInput.DeletePage(dtaPage, droPageCtrl, strFldValue, dtaPageKeys, intPageSeq);

        int iCnt;
        // Deletes are queued first so that the inserts added after them replace the old records
        // instead of sitting next to them.
        for (iCnt = 0; iCnt < lstCommands1.Count; iCnt++)
        {
            lstCommands.Add(lstCommands1[iCnt]);
        }

        InsertInput objInsert = new InsertInput();
        // Every input row is inserted again through InsertPage, using the controls of this page.
        ArrayList lstIns = objInsert.InsertPage(droPage, droPageCtrl, dtaInputInfo);
        for (int i = 0; i < lstIns.Count; i++)
        {
            lstCommands.Add(lstIns[i]);
        }       
        return lstCommands;
    }

    /// <summary>
    /// Method to Update pagewizard page
    /// </summary>
    /// <param name="dtaPage">Page Info</param>
    /// <param name="dtaPageCtrl">Page Controls</param>
    /// <param name="dtaInputInfo">Input Row browsed by user</param>
    /// <param name="dtaPageKeys">Page Key Info</param>
    /// <param name="intPageSeq">Page Sequence Id</param>
    /// <returns></returns>
    private ArrayList UpdatePagewizard(DataTable dtaPage, DataTable dtaPageCtrl, DataTable dtaInputInfo, DataTable dtaPageKeys, int intPageSeq)
    {
        ArrayList lstCommands = new ArrayList();        
        DataRow droPage = dtaPage.Rows[intPageSeq];
        string strPageRecId = droPage["af_row_id"].ToString();
        DataRow[] droPageCtrl = dtaPageCtrl.Select("page_id='" + strPageRecId + "'");
        SqlCommand cmdPageSqlCommand;
        string strWhereCond = "";
        string strQuery = "";
        HDDatabase hddObj;
        string strPgsModeRecId;

        // The input table's name picks which child rows are deleted before the re-insert; any
        // other name skips straight to the insert.
        switch (dtaInputInfo.TableName)
        {
            case "p_dobj_att":
                #region  Delete Object Table - sy_obj_att,sy_obj_mas_detail
                // Delete sy_obj_att
                cmdPageSqlCommand = new SqlCommand();
                // Only the first input row is read, so this branch needs at least one row;
                // UpdateOperation calls UpdatePage only when the input has rows.
                strWhereCond = "object_id='" + dtaInputInfo.Rows[0]["object_id"].ToString().Replace("'", "''") + "'";
                // loadedLines adds its @pk parameters to this same command and limits the delete
                // to the keys in PK, giving "object_id='O1' and [af_row_id] in (@pk0,@pk1)" for PK
                // "k1~k2".
                strQuery = "Delete from [sy_obj_att] where " + strWhereCond + loadedLines(cmdPageSqlCommand);
                cmdPageSqlCommand.CommandText = strQuery;
                lstCommands.Add(cmdPageSqlCommand);

                //Delete  sy_obj_mas_detail
                cmdPageSqlCommand = new SqlCommand();
                strWhereCond = "object_id='" + dtaInputInfo.Rows[0]["object_id"].ToString().Replace("'", "''") + "'";
                strQuery = "Delete from [sy_obj_mas_detail] where " + strWhereCond + loadedLines(cmdPageSqlCommand);
                cmdPageSqlCommand.CommandText = strQuery;
                lstCommands.Add(cmdPageSqlCommand);
                #endregion
                break;
            case "p_pg_ctr":
                #region  Delete Page Control Table - sy_pg_ctr , sy_pg_evnt
                // Delete sy_pg_ctr
                cmdPageSqlCommand = new SqlCommand();
                // Unlike the object branch, this delete is limited only by page_id and does not
                // use the PK keys.
                strWhereCond = "page_id='" + dtaInputInfo.Rows[0]["page_id"].ToString().Replace("'", "''") + "'";
                strQuery = "Delete from [sy_pg_ctr] where " + strWhereCond;
                cmdPageSqlCommand.CommandText = strQuery;
                lstCommands.Add(cmdPageSqlCommand);

                //Delete  sy_pg_evnt
                cmdPageSqlCommand = new SqlCommand();
                strWhereCond = "page_id='" + dtaInputInfo.Rows[0]["page_id"].ToString().Replace("'", "''") + "'";
                strQuery = "Delete from [sy_pg_evnt] where " + strWhereCond;
                cmdPageSqlCommand.CommandText = strQuery;
                lstCommands.Add(cmdPageSqlCommand);                                
                #endregion
                break;
            case "p_pgs_mem":
                #region  Delete Pageset Member Table - sy_pgs_mem
                // Delete sy_pgs_mem
                cmdPageSqlCommand = new SqlCommand();
                // All member rows of the pageset are removed, then rebuilt by the insert below.
                strWhereCond = "pageset_id='" + dtaInputInfo.Rows[0]["pageset_id"].ToString().Replace("'", "''") + "'";
                strQuery = "Delete from [sy_pgs_mem] where " + strWhereCond;
                cmdPageSqlCommand.CommandText = strQuery;
                lstCommands.Add(cmdPageSqlCommand);
                #endregion
                break;
            case "p_pgs_srh":
                #region  Delete Pageset Screen Search Table - sy_pgs_srh , sy_pgs_mode , sy_pgs_mode_fields
                // Delete sy_pgs_srh
                cmdPageSqlCommand = new SqlCommand();
                strWhereCond = "pageset_id='" + dtaInputInfo.Rows[0]["pageset_id"].ToString().Replace("'", "''") + "'";
                strQuery = "Delete from [sy_pgs_srh] where " + strWhereCond;
                cmdPageSqlCommand.CommandText = strQuery;
                lstCommands.Add(cmdPageSqlCommand);

                //Delete  sy_pgs_mode
                cmdPageSqlCommand = new SqlCommand();
                strWhereCond = "pageset_id='" + dtaInputInfo.Rows[0]["pageset_id"].ToString().Replace("'", "''") + "'";
                strQuery = "Delete from [sy_pgs_mode] where " + strWhereCond;
                cmdPageSqlCommand.CommandText = strQuery;
                lstCommands.Add(cmdPageSqlCommand);

                // GetColumnValue runs at once while the deletes are only queued, so the mode row
                // ids are read before the queued sy_pgs_mode delete removes them.
                hddObj = new HDDatabase();
                strPgsModeRecId = "";
                strPgsModeRecId = hddObj.GetColumnValue("select af_row_id  from sy_pgs_mode where pageset_id = '" + dtaInputInfo.Rows[0]["pageset_id"].ToString().Replace("'", "''") + "' and mode = 'TV'");
                // An empty result means no TV mode row exists, and no sy_pgs_mode_fields delete is
                // queued for it.
                if (strPgsModeRecId != "")
                {
                    //Delete  sy_pgs_mode_fields
                    cmdPageSqlCommand = new SqlCommand();
                    strWhereCond = "mode_id = @mode_id";
                    strQuery = "Delete from [sy_pgs_mode_fields] where " + strWhereCond;
                    cmdPageSqlCommand.CommandText = strQuery;
                    cmdPageSqlCommand.Parameters.Add("@mode_id", SqlDbType.NVarChar).Value = strPgsModeRecId.ToString();
                    lstCommands.Add(cmdPageSqlCommand);
                }

                strPgsModeRecId = "";
                // The CV mode is looked up the same way, and each of the two modes found gets its
                // own fields delete.
                strPgsModeRecId = hddObj.GetColumnValue("select af_row_id  from sy_pgs_mode where pageset_id = '" + dtaInputInfo.Rows[0]["pageset_id"].ToString().Replace("'", "''") + "' and mode = 'CV'");
                if (strPgsModeRecId != "")
                {
                    //Delete  sy_pgs_mode_fields
                    cmdPageSqlCommand = new SqlCommand();
                    strWhereCond = "mode_id = @mode_id";
                    strQuery = "Delete from [sy_pgs_mode_fields] where " + strWhereCond;
                    cmdPageSqlCommand.CommandText = strQuery;
                    cmdPageSqlCommand.Parameters.Add("@mode_id", SqlDbType.NVarChar).Value = strPgsModeRecId.ToString();
                    lstCommands.Add(cmdPageSqlCommand);
                }
                #endregion
                break;
            default:
                break;
        }
        InsertInput objInsert = new InsertInput();
        // As in UpdateMultipleRecsPage, all input rows are inserted after the queued deletes.
        ArrayList lstIns = objInsert.InsertPage(droPage, droPageCtrl, dtaInputInfo);
        for (int i = 0; i < lstIns.Count; i++)
        {
            lstCommands.Add(lstIns[i]);
        }       
        return lstCommands;
    }

    /// <summary>
    /// Condition of the lines the page wizard loaded: those of the keys in PK (k1~k2~...)
    /// </summary>
    /// <param name="cmdPageSqlCommand">Command that takes the keys as parameters</param>
    /// <returns></returns>
    private string loadedLines(SqlCommand cmdPageSqlCommand)
    {
        // PK must be present in the query string, or Split is called on null. The value is split
        // on '~', so "k1~k2" gives two keys and an empty PK gives one empty key.
        string[] arrKeys = HttpContext.Current.Request.QueryString["PK"].Split('~');
        string strKeys = "";
        for (int i = 0; i < arrKeys.Length; i++)
        {
            // Parameter names are numbered from zero, so the keys "k1" and "k2" give " and
            // [af_row_id] in (@pk0,@pk1)" with @pk0='k1' and @pk1='k2'.
            strKeys += (i > 0 ? "," : "") + "@pk" + i;
            cmdPageSqlCommand.Parameters.Add("@pk" + i, SqlDbType.NVarChar).Value = arrKeys[i];
        }
        return " and [af_row_id] in (" + strKeys + ")";
    }

    /// <summary>
    /// To update the master fields in the input info table
    /// </summary>
    /// <param name="dtInputInfo"></param>
    /// <param name="Master_Field"></param>
    /// <param name="Key_Value"></param>
    private void updateMasterKey(ref DataTable dtInputInfo, string Master_Field, string Key_Value)
    {
        // Writes Key_Value into Master_Field of every row; an empty table is left as it is, and a
        // missing column throws.
        foreach (DataRow dr in dtInputInfo.Rows)
        {
            dr[Master_Field] = Key_Value;
        }
    }

    /// <summary>
    /// To get update commands for the Relational tables and add them to the command list
    /// 
    /// </summary>
    /// <param name="PageInfo"></param>
    /// <param name="InputInfo"></param>
    /// <param name="cmdArrayList"></param>
    internal void getRelationUpdateCommands(ref DataTable PageInfo, ref DataTable InputInfo, ref ArrayList cmdArrayList)
    {
        HDDatabase HDDDocs = new HDDatabase();
        // Loads every active relation whose operations text contains "update"; rows are then
        // filtered in memory by source page.
        DataTable dtRelation = HDDDocs.GetDataTable("select * from sy_relation where is_active='1' and operations like '%update%'");
        PageInfoLoad objPageLoad = new PageInfoLoad();
        // A relation applies when its source_table equals the page_id of the first PageInfo row.
        DataRow[] drRelation = dtRelation.Select("source_table='" + PageInfo.Rows[0]["page_id"].ToString() + "'");
        foreach (DataRow dr in drRelation)
        {
            // Loads page-set control info for the pageset that holds the related page, found by
            // joining sy_pgs to sy_pgs_mem.
            objPageLoad.GetPageSetPageCtrlInfo(HDDDocs.GetColumnValue("select sy_pgs.pageset_id from sy_pgs, sy_pgs_mem where sy_pgs.af_row_id=sy_pgs_mem.pageset_id and sy_pgs_mem.page_id='" + dr["Relation_Table"].ToString() + "'"));
            // Reads the stored Source_Field value of the edited record now, before the queued
            // commands run, so the relation update can match rows that still hold the old value.
            string KeyValue = getKeyValueForRelationTable(PageInfo.Rows[0]["page_table_name"].ToString().Replace("'", "''"), dr["Source_Field"].ToString(), "af_row_id", InputInfo.Rows[0]["af_row_id"].ToString(), ref HDDDocs);
            // The related page's table name comes from sy_pg, keyed by the relation's
            // Relation_Table page id.
            string Rel_TableName = HDDDocs.GetColumnValue("Select page_table_name from sy_pg where page_id='" + dr["Relation_Table"].ToString() + "'");
            // Only the first input row supplies the new value, so this step handles one record at
            // a time.
            getRelationCommand(ref cmdArrayList, Rel_TableName, dr["Relation_Field"].ToString(), dr["Source_Field"].ToString(), dr["condition"].ToString().Trim(), KeyValue, InputInfo.Rows[0]);
        }
        objPageLoad = null;
        drRelation = null;
        dtRelation.Dispose();
        dtRelation = null;
    }

    private void getRelationCommand(ref ArrayList cmdArrayList, string RelationTable, string RelationField, string SourceField, string Condition, string KeyValue, DataRow CurrentData)
    {
        string sqlStr = "";

        // Sets the relation field to the new source value wherever it still equals the old one:
        // table Inv, field cust, old A and new B give "update Inv set cust='B' where cust = 'A'".
        // A non-empty Condition is appended after "and" as it stands.
        if (Condition == "") // To Escape condition on the search table
            sqlStr = "update " + RelationTable.Replace("'", "''") + " set " + RelationField.Replace("'", "''") + "='" + CurrentData[SourceField].ToString().Replace("'", "''") + "' where " + RelationField.Replace("'", "''") + " = '" + KeyValue.Replace("'", "''") + "'";
        else
            sqlStr = "update " + RelationTable.Replace("'", "''") + " set " + RelationField.Replace("'", "''") + "='" + CurrentData[SourceField].ToString().Replace("'", "''") + "' where " + RelationField.Replace("'", "''") + " = '" + KeyValue.Replace("'", "''") + "' and " + Condition;
        // The text is built complete with quoted values, so the command carries no parameters.
        SqlCommand cmdSql = new SqlCommand(sqlStr);
        cmdArrayList.Add(cmdSql);
    }

    private string getKeyValueForRelationTable(string SourceTableName, string SouceFieldName, string KeyField, string KeyValue, ref HDDatabase HDD)
    {
        // Starts empty, and stays empty when the lookup fails.
        string strValue = "";

        try
        {
            HDDatabase hdd = HDD;
            // Identifiers are bracketed and the key value is quoted, so for source table Cust,
            // field code and id R1 the query is "select [code] from [Cust] where
            // [af_row_id]='R1'".
            strValue = hdd.GetColumnValue("select [" + SouceFieldName.Replace("'", "''") + "] from [" + SourceTableName.Replace("'", "''") + "] where  [" + KeyField.Replace("'", "''") + "]='" + KeyValue.Replace("'", "''") + "'");
        }
        catch
        { }

        // Any exception is swallowed, so a failed lookup returns the empty string, and the
        // relation update built from it then matches rows whose relation field is empty.
        return strValue;
    }
}
