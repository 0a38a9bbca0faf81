using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// The pages' own queries: a table filled by SQL that takes one value as @value (HDDatabase runs SQL
/// without parameters), on the session's connection or the one given; an error is logged and gives an
/// empty table.
/// </summary>
public static class PageData
{
    public static DataTable getTable(string strName, string strSql, string strValue)
    {
        return getTable(strName, strSql, strValue, null);
    }

    public static DataTable getTable(string strName, string strSql, string strValue, string strConString)
    {
        DataTable dta = new DataTable(strName);
        SqlCommand objCmd = null;
        try
        {
            objCmd = new SqlCommand(strSql, (strConString == null ? new HDDatabase() : new HDDatabase(strConString)).GetConnection());
            objCmd.Parameters.AddWithValue("@value", strValue);
            new SqlDataAdapter(objCmd).Fill(dta);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : PageData.getTable " + strName + " : " + ex.Message);
        }
        finally
        {
            if (objCmd != null)
            {
                objCmd.Connection.Dispose();
            }
        }
        return dta;
    }
}
