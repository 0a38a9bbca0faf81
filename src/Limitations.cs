/*
 * Decides whether an insert or update may go ahead under the record-count limits stored in
 * sy_limitations. For each Page row it resolves the object's af_row_id and the session user's
 * role, then loads that object's limitations. It keeps those whose user_id and role_id are empty
 * or match the session user or role. A kept limitation of type 1 with a number_to_restrict counts
 * stored rows, optionally filtered by its condition, adds or subtracts the matching entered rows,
 * and compares the total with that number. The result is true only if no total exceeds its number
 * and no exception occurs.
 */
using System;
using System.Data;
using System.Web;

/// <summary>
/// Summary description for Limitations
/// </summary>
public class Limitations
{
	public Limitations()
	{
    }

    /// <summary>
    /// If there are any limits on creating and editing records
    /// </summary>
    /// <param name="PageInfo">Dataset containing the object information</param>
    /// <param name="InputInfo">Dataset containing the data entered for insert/update</param>
    /// <param name="Operation">Whether it is an insert or a Update</param>
    /// <param name="limitation_message">Error message for limitation defined</param>
    /// <returns></returns>
    public bool ApplyLimitations(ref DataSet PageInfo, ref DataSet InputInfo, string Operation, ref string limitation_message)
    {
        // Starts true and is only ever set to false, so a limit that fails on one page cannot be
        // undone by later pages. Each break leaves only the current page's limitation loop.
        bool apply_limit = true;
        HDDatabase dbobject;
        DataTable limitdt;
        try
        {
            //For each pageset containing the object
            foreach (System.Data.DataRow pageset in PageInfo.Tables["Page"].Rows)
            {
                dbobject = new HDDatabase();
                string objid =pageset["object_id"].ToString();
                // The limitations table refers to objects by their sy_obj af_row_id, so the
                // object_id text from the page row is first turned into that key.
                string sql_object_id = dbobject.GetColumnValue("select af_row_id from sy_obj where object_id='" + objid.Replace("'", "''") + "'");
                string userrole = dbobject.GetColumnValue("select role_id from sy_usr_rol where user_id='" + HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "'");
                // userrole is the role_id stored in sy_usr_rol for the session user. roleid is the
                // role_id of the sy_rol row whose af_row_id equals it, so a limitation may name
                // the role by either value.
                string roleid = dbobject.GetColumnValue("select role_id from sy_rol where af_row_id='" + userrole.Replace("'", "''") + "'");
                limitdt = dbobject.GetDataTable("select * from sy_limitations where object_id='" + sql_object_id.Replace("'", "''") + "'");

                //For each limitation in the table
                if (limitdt != null)
                {
                    foreach (DataRow limit in limitdt.Rows)
                    {
                        // A limitation with an empty user_id applies to everyone; otherwise it
                        // must equal the session's user_afrowid or userid. A missing session value
                        // makes ToString throw, and the catch turns that into false.
                        if (limit["user_id"].ToString() == "" || limit["user_id"].ToString() == HttpContext.Current.Session["user_afrowid"].ToString() ||
                            limit["user_id"].ToString() == HttpContext.Current.Session["userid"].ToString())
                        {
                            if (limit["role_id"].ToString() == "" || limit["role_id"].ToString() == userrole || limit["role_id"].ToString()==roleid)
                            {

                                // Only type 1 limits that have a number are checked.
                                // limitation_message is overwritten for every such limit, so after
                                // a later page it can hold a different limit's text than the one
                                // that failed.
                                if (limit["type"].ToString() == "1" && limit["number_to_restrict"].ToString() != "")
                                {
                                    // A value that is not an integer throws here, and the catch
                                    // reports it as false.
                                    int count_to_restrict = int.Parse(limit["number_to_restrict"].ToString());
                                    limitation_message = limit["override_message"].ToString();

                                    //If there is no condition defined in sql query
                                    if (limit["condition"].ToString() == "")
                                    {
                                        // Without a condition, an insert counts every stored row
                                        // plus every entered row. With a limit of 10 and 8 stored
                                        // rows, 2 new rows pass (10) and 3 fail (11).
                                        if (Operation == "INSERT")
                                        {
                                            if (dbobject.GetDataTable("select * from " + pageset["page_table_name"].ToString()).Rows.Count + InputInfo.Tables[pageset["page_id"].ToString()].Rows.Count <= count_to_restrict)
                                                continue;
                                            else
                                            {
                                                apply_limit = false;
                                                break;
                                            }
                                        }
                                        else if (Operation == "UPDATE")
                                        {
                                            DataTable retrieved = dbobject.GetDataTable("select * from " + pageset["page_table_name"].ToString());
                                            // Only the first entered row's af_row_id decides
                                            // whether the update edits a stored record.
                                            if (retrieved.Select("af_row_id='" + InputInfo.Tables[pageset["page_id"].ToString()].Rows[0]["af_row_id"].ToString().Replace("'", "''") + "'").Length > 0)
                                            {
                                                // The condition is empty on this path, and
                                                // DataTable.Select with an empty filter returns
                                                // every row. Here the total is stored rows minus
                                                // entered rows; in the not-found branch below it is
                                                // stored rows plus entered rows.
                                                if ((retrieved.Rows.Count -
                                                    InputInfo.Tables[pageset["page_id"].ToString()].Select(limit["condition"].ToString()).Length) <= count_to_restrict)
                                                    continue;
                                                else
                                                {
                                                    apply_limit = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                if (retrieved.Select(limit["condition"].ToString()).Length + InputInfo.Tables[pageset["page_id"].ToString()].Select(limit["condition"].ToString()).Length <= count_to_restrict)
                                                    continue;
                                                else
                                                {
                                                    apply_limit = false;
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                    else//If condition is defined in sql query
                                    {
                                        // The condition serves both as a SQL WHERE clause for
                                        // stored rows and as a DataTable filter for entered rows,
                                        // so it must be valid in both syntaxes.
                                        if (Operation == "INSERT")
                                        {
                                            if ((dbobject.GetDataTable("select * from " + pageset["page_table_name"].ToString() + " where " + limit["condition"].ToString()).Rows.Count +
                                                InputInfo.Tables[pageset["page_id"].ToString()].Select(limit["condition"].ToString()).Length) <= count_to_restrict)
                                                continue;
                                            else
                                            {
                                                apply_limit = false;
                                                break;
                                            }
                                        }
                                        else if (Operation == "UPDATE")
                                        {
                                            DataTable retrieved = dbobject.GetDataTable("select * from " + pageset["page_table_name"].ToString() + " where " + limit["condition"].ToString());
                                            // The stored rows are already filtered by the
                                            // condition, so filtering again by af_row_id shows
                                            // whether the edited record currently matches. If it
                                            // does, matching entered rows are subtracted; if not,
                                            // they are added. For example, with a limit of 5, 5
                                            // matching stored rows and one entered row that newly
                                            // matches give 6, which fails.
                                            if (retrieved.Select(limit["condition"].ToString() + " and af_row_id='" + InputInfo.Tables[pageset["page_id"].ToString()].Rows[0]["af_row_id"].ToString().Replace("'", "''") + "'").Length > 0)
                                            {
                                                if ((dbobject.GetDataTable("select * from " + pageset["page_table_name"].ToString() + " where " +
                                                    limit["condition"].ToString()).Rows.Count -
                                                    InputInfo.Tables[pageset["page_id"].ToString()].Select(limit["condition"].ToString()).Length) <= count_to_restrict)
                                                    continue;
                                                else
                                                {
                                                    apply_limit = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                if ((retrieved.Select(limit["condition"].ToString()).Length +
                                                    InputInfo.Tables[pageset["page_id"].ToString()].Select(limit["condition"].ToString()).Length) <= count_to_restrict)
                                                    continue;
                                                else
                                                {
                                                    apply_limit = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any error, whether from SQL, a bad filter or a missing input table, is logged and
            // blocks the operation.
            LogWriter.WriteLog("ApplyLimitations : Error : " + ex.Message);
            apply_limit = false;
        }
        return apply_limit;
    }
}
