/*
 * Recalculates a transaction page's total fields after a control event by handing the page's
 * total-field rows and the row count kept in session to TransactionDocument; any error is logged
 * and swallowed.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.HtmlControls;

/// <summary>
/// Server side of a control event on a transaction document page: recalculates the page's total fields.
/// </summary>
public class PageControlEvents
{
    public PageControlEvents()
    {
    }

    public void DoControlEvents(HtmlForm form, DataSet dsePageInfo)
    {
        try
        {
            if (form == null || dsePageInfo == null || !dsePageInfo.Tables.Contains("Page"))
            {
                return;
            }
            DataRow[] drTotals = new DynamicDisplayI().getTotalFields(dsePageInfo.Tables["Page"].Rows[0]["af_row_id"].ToString());
            if (drTotals == null)
            {
                return;
            }
            // A missing or non-numeric hfrowcount session value throws and ends up in the log.
            int rowcount = Convert.ToInt32(HttpContext.Current.Session["hfrowcount"].ToString());
            new TransactionDocument().updateTotalFields(form, drTotals, dsePageInfo, rowcount);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in DoControlEvents: " + ex.Message);
        }
    }
}
