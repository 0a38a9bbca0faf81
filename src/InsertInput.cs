/*
 * Turns entered form data into parameterized SQL insert commands but does not run them.
 * InsertOperation walks the Page rows and keeps only pages for which the session's security object
 * grants create rights. For each such page it passes InsertPage the page row, the PageCtrl rows
 * bound to it and the input table named after its page_id. InsertPage makes one SqlCommand per
 * input row, and the results come back in page order, then row order. getDateValues is a separate
 * helper that normalizes date strings.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Globalization;



/// <summary>
/// Summary description for InsertInput
/// </summary>
public class InsertInput
{
	public InsertInput()
	{
	}

    /// <summary>
    /// The returned list holds SqlCommand objects with text and parameters but no connection, so
    /// running them is left to the caller. A page that fails the rights check adds nothing, which
    /// means the list can be empty.
    /// </summary>
    public ArrayList InsertOperation(DataSet dsePageInfo,DataSet dseInputInfo)
    {
        string pageid = "";
        string PageSetMemID = "";
        ArrayList alstSqlCmd = new ArrayList();
        ArrayList alstSqlCmdTmp = new ArrayList();

        DataTable dtaPageSet = dsePageInfo.Tables["PageSet"];
        DataTable dtaPages = dsePageInfo.Tables["Page"];
        DataTable dtaPageCtrls = dsePageInfo.Tables["PageCtrl"];

        security secPages = new security();//has the session information
        for (int i = 0; i < dtaPages.Rows.Count; i++)
        {
            // The rights result goes through Convert.ToBoolean, so it must be a boolean or text
            // such as True or False; anything else throws out of this method.
            if (System.Convert.ToBoolean(secPages.getObjectRightsForUser(dtaPages.Rows[i]["object_id"].ToString(), "create")))//include this page if user has create rights
            {
                pageid = dtaPages.Rows[i]["page_id"].ToString();
                PageSetMemID = dtaPages.Rows[i]["af_row_id"].ToString();

                DataTable dtaInputInfo = dseInputInfo.Tables[pageid];
                // Controls are matched where their page_id equals the page's af_row_id, while the
                // input table is found by the page's page_id. If no input table has that name, the
                // DataSet returns null and InsertPage throws when it reads its rows.
                alstSqlCmdTmp = this.InsertPage(dtaPages.Rows[i], dtaPageCtrls.Select("page_id='" + PageSetMemID + "'"), dseInputInfo.Tables[pageid]);
                for (int j = 0; j < alstSqlCmdTmp.Count; j++)
                {
                    alstSqlCmd.Add(alstSqlCmdTmp[j]);
                }
            }
        }

        return alstSqlCmd;
    }

    /// <summary>
    /// When convertToUniversal is true, or no PK value is on the query string, the text is parsed
    /// with the invariant culture and shifted to UTC by ToUniversalTime, where an unspecified kind
    /// counts as server local time. It is then written back in the current culture's default
    /// format. With a PK present and no conversion asked, it is only parsed and reformatted. Text
    /// that cannot be parsed is returned unchanged.
    /// </summary>
    public string getDateValues(string strFldValue, bool convertToUniversal)
     {
        string retVal = "";
        try
        {
            if (convertToUniversal)
            {
                DateTime ndate = DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture);
                DateTime convUTC = ndate.ToUniversalTime();
                retVal = convUTC.ToString();
            }
            else
            {
                if (HttpContext.Current.Request.QueryString["PK"] == null)
                {
                    DateTime ndate = DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture);
                    DateTime convUTC = ndate.ToUniversalTime();
                    retVal = convUTC.ToString();
                }
                else
                {
                    retVal = DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture).ToString();
                }
            }
        }
        catch (Exception exc)
        {
            retVal = strFldValue;
        }
        return retVal;
    }

    /// <summary>
    /// Makes one insert command per row of dtaInputInfo, with one column per control in
    /// droPageCtrl. Each input row must therefore have a column named by every control's
    /// control_attrib_id, or reading it throws.
    /// </summary>
    public ArrayList InsertPage(DataRow droPage, DataRow[] droPageCtrl, DataTable dtaInputInfo)
    {
        SqlCommand sqlCmd = null;
        ArrayList alSqlCmd = new ArrayList();
        string strInACmd = "";
        string strValACmd = "";
        string strCmdText = "";
        string strDbColName = "";
        string controlAttribType = "";
        string strDbColVal = "";
        string strDbTable = droPage["page_table_name"].ToString();

        for (int j = 0; j < dtaInputInfo.Rows.Count; j++)
        {
            strInACmd = "";
            strValACmd = "";
            sqlCmd = new SqlCommand();
            for (int i = 0; i < droPageCtrl.Length; i++)
            {
                SqlParameter Param = new SqlParameter();

                strDbColName = droPageCtrl[i]["control_attrib_id"].ToString();
                controlAttribType = droPageCtrl[i]["control_attrib_type"].ToString();
                strDbColVal = dtaInputInfo.Rows[j][strDbColName].ToString();
                // A comma goes before every entry but the first, so the column list and the value
                // list keep the same length and order.
                if(strInACmd != "" ) 
                {
                    strInACmd += ",";
                }
                if (strValACmd != "")
                {
                    strValACmd += ",";
                }
                strInACmd += " [" + strDbColName + "]";
                // Parameter names drop single quotes and turn spaces and colons into '#'. For
                // example, a control named Due Date gives the column [Due Date] and the parameter
                // @Due#Date. This line and the next apply the same replacements, so the
                // placeholder in the values list matches the parameter added below.
                strValACmd += "@" + strDbColName.Replace("'", "").Replace(" ", "#").Replace(":", "#");
                strDbColName = "@" + strDbColName.Replace(" ", "#").Replace("'", "").Replace(":", "#"); ;

                // Every typed case sends an empty string as DBNull, but the default case sends it
                // as an empty NVarChar. Non-empty values are passed as strings and converted to
                // the parameter's type by SqlClient when the command runs, so a bad number or date
                // fails then, not here.
                switch (controlAttribType.ToUpper())
                {
                    case "TX":
                        if (strDbColVal == "")
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.NVarChar).Value = System.DBNull.Value;
                        }
                        else
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.NVarChar).Value = strDbColVal;
                        }
                        break;
                    case "NU":
                        if (strDbColVal == "")
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.Int).Value = System.DBNull.Value;
                        }
                        else
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.Int).Value = strDbColVal;
                        }
                        break;
                    case "DA":
                        if (strDbColVal == "")
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.DateTime).Value = System.DBNull.Value;
                        }
                        else
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.DateTime).Value = strDbColVal;
                        }
                        break;
                    case "DT":
                        if (strDbColVal == "")
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.DateTime).Value = System.DBNull.Value;
                        }
                        else
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.DateTime).Value = strDbColVal; 
                        }
                        break;
                    case "BO":
                        // Boolean input accepts 1 and 0 as well as True and False; any other
                        // non-empty text reaches Convert.ToBoolean and throws.
                        if (strDbColVal != "")
                        {
                            if (strDbColVal == "1")
                            {
                                strDbColVal = "True";
                            }
                            else if (strDbColVal == "0")
                            {
                                strDbColVal = "False";
                            }
                        }
                        if (strDbColVal == "")
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.Bit).Value = System.DBNull.Value;
                        }
                        else
                        {
                            if (System.Convert.ToBoolean(strDbColVal))
                            {
                                sqlCmd.Parameters.Add(strDbColName, SqlDbType.Bit).Value = 1;
                            }
                            else
                            {
                                sqlCmd.Parameters.Add(strDbColName, SqlDbType.Bit).Value = 0;
                            }
                        }
                        break;
                    case "CU":
                    case "DC":
                        if (strDbColVal == "")
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.Decimal).Value = System.DBNull.Value;
                        }
                        else
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.Decimal).Value = strDbColVal;
                        }
                        break;
                    case "FL":
                        if (strDbColVal == "")
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.Float).Value = System.DBNull.Value;
                        }
                        else
                        {
                            sqlCmd.Parameters.Add(strDbColName, SqlDbType.Float).Value = strDbColVal;
                        }
                        break;
                    default:
                        sqlCmd.Parameters.Add(strDbColName, SqlDbType.NVarChar).Value = strDbColVal;
                        break;
                }
            }
            // With controls A (TX) and B (NU) on table T, this yields: insert into [T] ( [A], [B])
            // values (@A,@B).
            strCmdText = "insert into [" + strDbTable + "] (" + strInACmd + ") values (" + strValACmd + ")";
            sqlCmd.CommandText = strCmdText;
            alSqlCmd.Add(sqlCmd);
        }
        return alSqlCmd;
    }
}
