/*
 * Limits which records the signed-in user sees, using the session keys user_afrowid and roleid,
 * the user's custodian_filter setting and the administrator role. GetFilterDataset rewrites a
 * query so it also selects owner_id as af_c_by and modified_at as af_m_at. It then filters rows in
 * memory with FilterDataset and collapses duplicates with RemoveDuplicateRecords, dropping both
 * helper columns along the way. Separately, QueryForAFAdmin and QueryForCustodianFilter build
 * owner_id conditions, which applysecurity splices into SQL text and ApplySecurityforDataTable
 * applies to an existing table. GetSubOrdinates walks the reporting hierarchy.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;

/// <summary>
/// Summary description for SecurityFilter
/// </summary>
public class SecurityFilter
{
    #region variable
    /// <summary>
    /// Database helper used by every query this instance makes.
    /// </summary>
    HDDatabase HDD = new HDDatabase();
    #endregion

    public SecurityFilter()
    {
    }

    /// <summary>
    /// Give subOrdinates based on the reporting manager
    /// </summary>
    /// <param name="user_afrowid"></param>
    /// <returns></returns>
    public string GetSubOrdinates(string user_afrowid)
    {
        // lstrUsers gathers the found ids as a quoted, comma-terminated list. l1 holds the ids
        // whose direct reports are searched in the next pass, starting with the given user.
        string lstrUsers = "";
        string l1 = "'" + user_afrowid + "'";
        string lstrSql = "Select p_usr.af_row_id as [AFID],reporting_to as [RP]  from sy_usr p_usr ";

        // The whole user table is read once, and each level of the hierarchy is then searched in
        // memory.
        DataTable dt = HDD.GetDataTable(lstrSql);

        do
        {
            // Worked example: if B reports to A and C reports to B, the pass with l1 'A' finds B,
            // the pass with 'B' finds C, and the third pass finds no one, which ends the loop.
            DataRow[] dr = dt.Select("RP in (" + l1 + ")");
            l1 = "";
            foreach (DataRow d in dr)
            {
                // An id already found is not walked again, so a loop in the reporting chain ends.
                if (lstrUsers.Contains("'" + d["AFID"].ToString() + "',"))
                    continue;
                lstrUsers = lstrUsers + "'" + d["AFID"].ToString() + "',";
                l1 = l1 + "'" + d["AFID"].ToString() + "',";
            }
            // Removes the trailing comma so l1 is a valid in-list for the next Select; an empty l1
            // ends the loop.
            if (l1.Trim().Length > 0)
                l1 = l1.Substring(0, l1.Length - 1);
        } while (l1.Length > 0);
        // The result starts with a comma and has no trailing one, for example ,'B','C'. It is an
        // empty string when the user has no reports.
        if (lstrUsers.Trim().Length > 0)
        {
            lstrUsers = lstrUsers.Substring(0, lstrUsers.Length - 1);
            lstrUsers = "," + lstrUsers;
        }
        return lstrUsers;
    }

    /// <summary>
    /// Apply custodian and Administrative fulter for the dataset 
    /// </summary>
    /// <param name="dseObj"></param>
    /// <returns></returns>
    public DataSet FilterDataset(DataSet dseObj)
    {
        try
        {
            // Throws when the session has no user_afrowid, and the catch then returns an empty
            // clone.
            string custodian_filter = HDD.GetColumnValue("select custodian_filter from sy_usr where af_row_id='" + HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "'");

            // Id of a user who holds the administrator role id that QueryForAFAdmin also tests.
            string user_afrowid = HDD.GetColumnValue("select user_id from sy_usr_rol where role_id='e7029dafbe379f85'");//afadmin

            string userrole = HDD.GetColumnValue("select role_id from sy_usr_rol where user_id='" + HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "'");

            // Resolves the role code of the user's role. The code afadmin:accessrights skips all
            // row filtering below.
            string role_code = HDD.GetColumnValue("select role_id from sy_rol where af_row_id='" + userrole + "'");

            DataRow[] dStatus;
            DataSet dFilterds = new DataSet();
            // Clone copies the tables and columns without rows, giving an empty target for the
            // kept rows.
            dFilterds = dseObj.Clone();
            if (role_code == "afadmin:accessrights")
            {
                if (dseObj.Tables[0].Columns.Contains("af_c_by"))
                {
                    // The helper column is removed on this path as on the filtered paths.
                    dseObj.Tables[0].Columns.Remove("af_c_by");
                }
                return dseObj;
            }
            // Filter ar keeps the rows not created by the administrator user found above, plus the
            // rows with no owner.
            if (custodian_filter.ToLower() == "ar")
            {
                dStatus = dseObj.Tables[0].Select("af_c_by <> '" + user_afrowid + "' or af_c_by is null");

                foreach (DataRow dr in dStatus)
                {
                    dFilterds.Tables[0].ImportRow(dr);
                }
                if (dFilterds.Tables[0].Columns.Contains("af_c_by"))
                {
                    dFilterds.Tables[0].Columns.Remove("af_c_by");
                }
                return dFilterds;
            }
            else
            {
                // Any other filter value keeps only the rows owned by the current user, plus the
                // rows with no owner.
                dStatus = dseObj.Tables[0].Select("af_c_by = '" + HttpContext.Current.Session["user_afrowid"].ToString() + "' or af_c_by is null");

                foreach (DataRow dr in dStatus)
                {
                    dFilterds.Tables[0].ImportRow(dr);
                }
                if (dFilterds.Tables[0].Columns.Contains("af_c_by"))
                {
                    dFilterds.Tables[0].Columns.Remove("af_c_by");
                }
                return dFilterds;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in FilterDataset function : " + ex.Message);
            // On failure the caller gets the schema with no rows, still including af_c_by.
            return dseObj.Clone();
        }
    }

    /// <summary>
    /// Get the dataset based on the custodian filter for the user.
    /// </summary>
    /// <param name="strSql"></param>
    /// <returns></returns>
    public DataSet GetFilterDataset(string strSql)
    {
        // An empty custodian_filter returns the query's result unfiltered, with no helper columns
        // and no duplicate removal.
        string custodian_filter = HDD.GetColumnValue("select custodian_filter from sy_usr where af_row_id='" + HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "'");

        if (custodian_filter == "")
        {
            return HDD.GetDataset(strSql);
        }
        DataSet Final = new DataSet();
        try
        {
            //Custodian filter
            strSql = strSql.Replace(" from ", ", owner_id as af_c_by, modified_at as af_m_at from ");

            // The rewrite above changes every case-sensitive " from " in the text. For example,
            // select name from t becomes select name, owner_id as af_c_by, modified_at as af_m_at
            // from t.
            Final = RemoveDuplicateRecords(FilterDataset(HDD.GetDataset(strSql)));
            return Final;
        }
        catch (Exception ex)
        {
            // The error is logged together with the rewritten query, and null is returned.
            LogWriter.WriteLog("Error in GetQuery function : " + ex.Message + ", " + strSql);
            return null;
        }
    }

    /// <summary>
    /// Get the dataset based on the custodian filter for the user.
    /// passes isSearch to solve special grid search issue values disappears
    /// </summary>
    /// <param name="strSql"></param>
    /// <returns></returns>
    public DataSet GetFilterDataset(string strSql, bool isSearch)
    {
        DataSet Final = new DataSet();
        try
        {
            // Unlike the one-argument overload, this one always rewrites and filters, even when
            // the user's custodian_filter is empty.
            strSql = strSql.Replace(" from ", ", owner_id as af_c_by, modified_at as af_m_at from ");

            // With isSearch true, the result is ordered by its first column ascending instead of
            // by modification time.
            Final = RemoveDuplicateRecords(FilterDataset(HDD.GetDataset(strSql)), isSearch);
            return Final;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in GetQuery function : " + ex.Message + ", " + strSql);
            return null;
        }
    }
    /// <summary>
    /// Collapses rows that are identical in every column, af_m_at included. It then orders them
    /// newest first by af_m_at and drops that column. The source table is read before the try, so a
    /// null dataset or one with no tables throws to the caller.
    /// </summary>
    public DataSet RemoveDuplicateRecords(DataSet SourceDataset)
    {
        int i = 0;
        DataTable TempDataTable = new DataTable();
        DataSet NewTable = new DataSet();
        TempDataTable = SourceDataset.Tables[0];
        string[] Fields = new string[TempDataTable.Columns.Count];
        try
        {
            //add field columns to the string array
            foreach (DataColumn dc in TempDataTable.Columns)
            {
                // Every column takes part in the distinct comparison.
                Fields[i] = dc.ColumnName;
                i++;
            }

            //add a DistinctTable to hold the values from method SelectDistinct
            //then add values from this method

            NewTable.Tables.Add(SelectDistinct(TempDataTable, Fields));

            //This table contains the distinct values

            DataRow[] dStatus;

            // Sorting on af_m_at needs that column. Without it, Select throws and the catch
            // returns the distinct rows in the order SelectDistinct produced.
            dStatus = NewTable.Tables[0].Select("", "af_m_at desc");

            DataSet dFilterds = new DataSet();

            // Importing into a schema-only clone keeps the rows in the sorted order.
            dFilterds = NewTable.Clone();
            foreach (DataRow dr in dStatus)
            {
                dFilterds.Tables[0].ImportRow(dr);
            }
            if (dFilterds.Tables[0].Columns.Contains("af_m_at"))
            {
                dFilterds.Tables[0].Columns.Remove("af_m_at");
            }
            // Copy gives an independent dataset before the intermediate one is disposed.
            NewTable = dFilterds.Copy();

            dFilterds.Dispose();
            dFilterds = null;
            return NewTable;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in RemoveDuplicateRecords function : " + ex.Message);
            return NewTable;
        }

    }
    /// <summary>
    /// method er duplicate records of the dataset with sorte based on 1st column 
    /// passes isSearch to solve special grid search issue values disappears
    /// values disappeared due to data sorted in wrong order
    /// methodd check for asending order of data is given here 
    /// </summary>
    /// <param name="SourceDataset"></param>
    /// <returns></returns>
    public DataSet RemoveDuplicateRecords(DataSet SourceDataset, bool IsSearch)
    {
        // Follows the same steps as the one-argument overload, except for the ordering chosen
        // below.
        int i = 0;
        DataTable TempDataTable = new DataTable();
        DataSet NewTable = new DataSet();
        TempDataTable = SourceDataset.Tables[0];
        string[] Fields = new string[TempDataTable.Columns.Count];
        try
        {
            //add field columns to the string array
            foreach (DataColumn dc in TempDataTable.Columns)
            {
                Fields[i] = dc.ColumnName;
                i++;
            }

            //add a DistinctTable to hold the values from method SelectDistinct
            //then add values from this method

            NewTable.Tables.Add(SelectDistinct(TempDataTable, Fields));

            //This table contains the distinct values

            DataRow[] dStatus;

            // Search results sort on the table's first column, so a first column named code orders
            // rows by code ascending. Otherwise the af_m_at order applies, and the catch returns
            // the distinct rows when that column is absent.
            if (IsSearch)
                dStatus = NewTable.Tables[0].Select("", NewTable.Tables[0].Columns[0].ColumnName + " asc");
            else
                dStatus = NewTable.Tables[0].Select("", "af_m_at desc"); //select by modified date desc

            DataSet dFilterds = new DataSet();

            dFilterds = NewTable.Clone();
            foreach (DataRow dr in dStatus)
            {
                dFilterds.Tables[0].ImportRow(dr);
            }
            if (dFilterds.Tables[0].Columns.Contains("af_m_at"))
            {
                dFilterds.Tables[0].Columns.Remove("af_m_at");
            }
            NewTable = dFilterds.Copy();

            dFilterds.Dispose();
            dFilterds = null;
            return NewTable;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in RemoveDuplicateRecords function : " + ex.Message);
            return NewTable;
        }

    }
    //Method to select distinct
    private static DataTable SelectDistinct(DataTable SourceTable, params string[] FieldNames)
    {
        // Throws before doing any work when no field names are given.
        if (FieldNames == null || FieldNames.Length == 0)
            throw new ArgumentNullException("FieldNames");

        object[] lastValues = new object[FieldNames.Length];
        // The result holds only the named columns, each with its source type.
        DataTable newTable = new DataTable();

        foreach (string fieldName in FieldNames)
            newTable.Columns.Add(fieldName, SourceTable.Columns[fieldName].DataType);

        // Sorting on all fields places equal rows next to each other. Fields a and b give the sort
        // string [a], [b].
        DataRow[] orderedRows = SourceTable.Select("", "[" + string.Join(", ", FieldNames).Replace(", ", "], [") + "]");
        foreach (DataRow row in orderedRows)
        {
            // A row is kept only when it differs from the last kept row in some field. lastValues
            // starts all null, so the first row is always kept.
            if (!fieldValuesAreEqual(lastValues, row, FieldNames))
            {
                newTable.Rows.Add(createRowClone(row, newTable.NewRow(), FieldNames));

                setLastValues(lastValues, row, FieldNames);
            }
        }
        return newTable;
    }
    private static bool fieldValuesAreEqual(object[] lastValues, DataRow currentRow, string[] fieldNames)
    {
        bool areEqual = true;

        for (int i = 0; i < fieldNames.Length; i++)
        {
            // A null slot counts as different. DBNull values compare equal through Equals, so rows
            // that are null in the same fields collapse into one.
            if (lastValues[i] == null || !lastValues[i].Equals(currentRow[fieldNames[i]]))
            {
                areEqual = false;
                break;
            }
        }
        return areEqual;
    }

    private static DataRow createRowClone(DataRow sourceRow, DataRow newRow, string[] fieldNames)
    {
        // Copies only the named fields into the row created from the target table.
        foreach (string field in fieldNames)
            newRow[field] = sourceRow[field];

        return newRow;
    }

    private static void setLastValues(object[] lastValues, DataRow sourceRow, string[] fieldNames)
    {
        // Remembers the kept row's values for the next comparison.
        for (int i = 0; i < fieldNames.Length; i++)
            lastValues[i] = sourceRow[fieldNames[i]];
    }

    /// <summary>
    /// Returns a clause keeping rows not owned by the administrator-role users, an empty string
    /// for those users themselves, or "1=0", keeping no rows, on any error.
    /// </summary>
    public string QueryForAFAdmin()
    {
        string cond = "";
        try
        {
            // A missing roleid makes ToString throw, which leads to the 1=0 result.
            if (HttpContext.Current.Session["roleid"].ToString() != "e7029dafbe379f85")
            {
                //Get All users who has administration rights
                DataTable utable = HDD.GetDataTable("select user_id from sy_usr_rol where role_id='e7029dafbe379f85'");

                foreach (DataRow user in utable.Rows)
                {
                    // Ids are quoted and joined with commas, and Trim then strips the trailing
                    // comma. Ids u1 and u2 give owner_id not in ('u1','u2').
                    cond = cond + "'" + user[0].ToString() + "',";
                }
                cond = cond.Trim(',');

                // With no administrator users, the clause stays empty.
                if (cond.Trim() != "")
                {
                    cond = "owner_id not in (" + cond + ") ";
                }
            }
        }
        catch
        {
            cond = "1=0";
        }

        return cond;

    }

    /// <summary>
    /// Returns an owner clause, an empty string for administrators, or "1=0", keeping no rows, on
    /// error. With filter "ar" the clause begins with "or", and callers check for that prefix.
    /// </summary>
    public string QueryForCustodianFilter()
    {
        string cond = "";
        try
        {
            // Users in the administrator role get an empty clause; a missing session key throws
            // and yields 1=0.
            if (HttpContext.Current.Session["roleid"].ToString() != "e7029dafbe379f85")
            {
                string custodian_filter = HDD.GetColumnValue("select custodian_filter from sy_usr where af_row_id='" + HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "'");

                // Only a filter other than ar fills cond. That case yields owner_id in (the user's
                // quoted id) or owner_id is null, while ar reaches the final else.
                if (custodian_filter.ToLower() != "ar")
                { cond = "'" + HttpContext.Current.Session["user_afrowid"].ToString() + "'"; }

                if (cond.Trim() != "")
                {

                    if (custodian_filter.ToLower() != "ar")
                    {
                        cond = " owner_id in (" + cond + ") or owner_id is null";
                    }
                    else
                    {
                        cond = "(owner_id in (" + cond + ") or owner_id is null)";
                    }
                }
                else
                {
                    // For ar the result has no leading operand and relies on a caller joining it
                    // after another clause.
                    cond = "or owner_id is null";
                }
            }
        }
        catch
        {
            cond = "1=0";
        }

        return cond;

    }

    /// <summary>
    /// Returns null for null input. It returns the same table when the table has no rows, has no
    /// owner_id column, or produces no condition. Otherwise it returns a new table holding only the
    /// rows that match the combined clause.
    /// </summary>
    public DataTable ApplySecurityforDataTable(DataTable dt)
    {
        DataTable dt1 = null;
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                if (dt.Columns.Contains("owner_id"))
                {
                    // Schema-only copy that receives the matching rows.
                    dt1 = dt.Clone().Copy();
                    // A second SecurityFilter, with its own database helper, builds both clauses.
                    SecurityFilter SFilter = new SecurityFilter();
                    string afadmincond = SFilter.QueryForAFAdmin();
                    string customodianfilter = SFilter.QueryForCustodianFilter();
                    DataRow[] dStatus;
                    if (customodianfilter.Trim() != "")
                    {
                        // For ar the or-prefixed clause is appended directly, giving for example
                        // (owner_id not in ('u1')  or owner_id is null).
                        if (customodianfilter.StartsWith("or"))//for r filter...not adding brackets
                        {
                            if (afadmincond.Trim() != "")
                                afadmincond = "(" + afadmincond + " " + customodianfilter + ") ";
                            else
                                afadmincond = "(" + customodianfilter + ") ";
                        }
                        else
                        {
                            // Other filters are joined with and, giving owner_id not in (...) and
                            // owner_id in (...) or owner_id is null. Since and binds before or,
                            // rows with no owner always pass.
                            if (afadmincond.Trim() != "")
                                afadmincond = "(" + afadmincond + " and " + customodianfilter + ") ";
                            else
                                afadmincond = "(" + customodianfilter + ") ";
                        }
                    }

                    if (afadmincond != "")
                    {
                        // Select evaluates the clause in memory. If nothing matches, the returned
                        // table has the schema and no rows.
                        dStatus = dt.Select(afadmincond);
                        if (dStatus.Length > 0)
                        {
                            foreach (DataRow dr in dStatus)
                            {
                                dt1.ImportRow(dr);
                            }
                        }
                    }
                    else
                        dt1 = dt;
                }
                else
                    dt1 = dt;
            }
            else
                dt1 = dt;
        }
        return dt1;
    }

    /// <summary>
    /// Adds the combined owner clause, built as in ApplySecurityforDataTable, to SQL text. The text
    /// is returned unchanged when the clause is empty or an error occurs, since sql is reassigned
    /// only in the final step.
    /// </summary>
    public string applysecurity(string sql)
    {
        try
        {
            SecurityFilter SFilter = new SecurityFilter();
            string afadmincond = SFilter.QueryForAFAdmin();
            string customodianfilter = SFilter.QueryForCustodianFilter();
            if (customodianfilter.Trim() != "")
            {
                if (!customodianfilter.StartsWith("or"))
                {
                    afadmincond = "(" + (afadmincond.Trim() != "" ? afadmincond + " and " : "") + customodianfilter + ") ";
                }
                else
                {
                    afadmincond = "(" + afadmincond + " " + customodianfilter + ") ";
                }
            }

            // With an order by, the clause goes before it, so select * from t order by name
            // becomes select * from t where (clause) order by name; if a where is present, and is
            // used instead. Matching is case-sensitive and replaces every occurrence.
            if (sql.Contains("order by"))
            {
                if (afadmincond.Trim() != "")
                {
                    if (sql.Contains("where"))
                    {
                        sql = sql.Replace("order by", " and " + afadmincond + " order by ");
                    }
                    else
                    {
                        sql = sql.Replace("order by", "where " + afadmincond + " order by ");
                    }
                }
            }
            else
            {
                // Without order by, the clause is appended at the end, with and when the text
                // contains "where " and with where otherwise.
                if (afadmincond.Trim() != "")
                {
                    if (sql.Contains("where "))
                    {
                        sql = sql + " and " + afadmincond;
                    }
                    else
                    {
                        sql = sql + " where " + afadmincond;
                    }
                }
            }
        }
        catch
        {
        }

        return sql;

    }


}
