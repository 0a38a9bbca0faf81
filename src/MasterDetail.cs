/*
 * Looks up the master rows behind a form's foreign-key field: getMasterTable turns the page key's
 * master_obj into a table name through sy_obj, getMasterRows reads matching rows of that table,
 * and the FillMasterValues overloads show display_att text while keeping the master af_row_id as
 * the hidden or list value. A failed query is logged and comes back as null, so callers see no
 * rows instead of an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// Reads the master (foreign-key) records of a detail field: the master table comes from sy_obj for
/// the page key's master_obj, the shown column from its display_att.
/// </summary>
public class MasterDetail
{
    public MasterDetail()
    {
    }

    public DataTable GetMasterDataFromAfrowid(string objectTable, string afRowId)
    {
        return getMasterRows(objectTable, "af_row_id", afRowId);
    }

    public DataTable GetMasterDataFromValue(string objectTable, string displayText, string displayAttribId)
    {
        return getMasterRows(objectTable, displayAttribId, displayText);
    }

    public void FillMasterValues(string actualControlId, DataRow pageKeyRow, TextBox txt, HiddenField hf, string defaultValue)
    {
        string strDisplayAtt = pageKeyRow["display_att"].ToString();
        // The default value is tried as an af_row_id first and only then as display text; with no
        // match the controls keep what they had.
        DataRow drw = getMasterRow(getMasterTable(pageKeyRow), strDisplayAtt, defaultValue);
        if (drw != null)
        {
            txt.Text = drw[strDisplayAtt].ToString();
            hf.Value = drw["af_row_id"].ToString();
        }
    }

    public void FillMasterValues(string actualControlId, DataRow pageKeyRow, DropDownList ddl, string defaultValue)
    {
        string strDisplayAtt = pageKeyRow["display_att"].ToString();
        // All rows of the master table are loaded; when the master table can't be resolved the
        // list is left as it was.
        DataTable dta = getMasterRows(getMasterTable(pageKeyRow), null, null);
        if (dta == null)
        {
            return;
        }
        ddl.Items.Clear();
        foreach (DataRow drw in dta.Rows)
        {
            ddl.Items.Add(new ListItem(drw[strDisplayAtt].ToString(), drw["af_row_id"].ToString()));
        }
        DataRow drDefault = getMasterRow(dta.TableName, strDisplayAtt, defaultValue);
        // Setting SelectedValue to a value that is not in the list makes the list throw, hence the
        // FindByValue check.
        if (drDefault != null && ddl.Items.FindByValue(drDefault["af_row_id"].ToString()) != null)
        {
            ddl.SelectedValue = drDefault["af_row_id"].ToString();
        }
    }

    // The master row a default value names: by af_row_id, else by display text.
    private DataRow getMasterRow(string strTable, string strDisplayAtt, string defaultValue)
    {
        if (strTable == "" || defaultValue == null || defaultValue == "")
        {
            return null;
        }
        DataTable dta = getMasterRows(strTable, "af_row_id", defaultValue);
        if (dta == null || dta.Rows.Count == 0)
        {
            dta = getMasterRows(strTable, strDisplayAtt, defaultValue);
        }
        return dta != null && dta.Rows.Count > 0 ? dta.Rows[0] : null;
    }

    private string getMasterTable(DataRow pageKeyRow)
    {
        DataTable dta = getMasterRows("sy_obj", "object_id", pageKeyRow["master_obj"].ToString());
        return dta != null && dta.Rows.Count > 0 ? dta.Rows[0]["object_table"].ToString() : "";
    }

    // Rows of [strTable] whose [strColumn] equals strValue (all rows when strColumn is null); null on error.
    private DataTable getMasterRows(string strTable, string strColumn, string strValue)
    {
        if (strTable == null || strTable == "")
        {
            return null;
        }
        try
        {
            HDDatabase HDD = new HDDatabase();
            // Names are bracket-quoted with ] doubled, so a table named a]b becomes [a]]b]; only
            // the value goes in as a parameter.
            SqlCommand objCmd = new SqlCommand("select * from [" + strTable.Replace("]", "]]") + "]", HDD.GetConnection());
            if (strColumn != null)
            {
                objCmd.CommandText += " where [" + strColumn.Replace("]", "]]") + "] = @value";
                // A null value is sent as an empty string, so it matches empty strings, not NULL
                // columns.
                objCmd.Parameters.AddWithValue("@value", strValue ?? "");
            }
            DataTable dta = new DataTable(strTable);
            new SqlDataAdapter(objCmd).Fill(dta);
            return dta;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in MasterDetail: " + ex.Message);
            return null;
        }
    }
}
