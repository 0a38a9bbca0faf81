using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using System.Web.UI.HtmlControls;
using JsonFunctions;

/// <summary>
/// Transaction document: the header form of a page set with its line items, their totals, tax and
/// grand total (TransactionDocument): TransDoc.aspx?pgs_id=&mn=[&PK=<header key>][&VMODE=1]
/// Loads, reads and saves as the form page DynamicScreen, the lines counted by the session's hfrowcount.
/// </summary>
public class TransDoc : DynamicScreen
{
    protected HtmlTableCell tdcPagedetail;
    protected HiddenField hfdelafrowids;
    protected HtmlInputHidden hfdeladditionalrows;
    private DataSet dseLineInfo;
    private DataSet dsTax;
    private TransactionDocument objTD;

    protected override void Page_Load(object sender, EventArgs e)
    {
        if (!loadPageInfo())
        {
            return;
        }
        string strPgsId = Request.QueryString["pgs_id"];
        string strMasterPageId = dsePageInfo.Tables["Page"].Rows[0]["af_row_id"].ToString();
        dsTax = getTaxInfo(strMasterPageId);

        // The header's tax and grand-total fields are drawn below the lines, not in the header.
        DataSet dseHeader = dsePageInfo.Copy();
        foreach (DataRow drw in dseHeader.Tables["PageCtrl"].Select())
        {
            if (isTaxField(drw["control_id"].ToString()))
            {
                drw.Delete();
            }
        }
        dseHeader.AcceptChanges();
        DDI.Load(strPgsId, Form, ref dseHeader, null, null);

        HtmlForm frmObj = Form;
        objTD = new TransactionDocument();
        dseLineInfo = objTD.createChildPage(strMasterPageId, ref frmObj, objTD.getChildSortBy(strMasterPageId), dsTax);
        // the rows that follow the lines' total row (RemovePageRow)
        hfdeladditionalrows.Value = (dsTax.Tables["TaxRecords"].Rows.Count + dsTax.Tables["GrandTotal"].Rows.Count).ToString();
        Dictionary<string, object> dicTax = JsonMethods.ToJson(dsTax);
        ClientScript.RegisterClientScriptBlock(GetType(), "transdoc", "var transdoc_document = " + new JavaScriptSerializer().Serialize(new Dictionary<string, object> {
            { "master", dsePageInfo.Tables["Page"].Rows[0]["page_id"].ToString() }, { "lines", dseLineInfo.Tables["Page"].Rows[0]["page_id"].ToString() },
            { "taxes", dicTax["TaxRecords"] }, { "grandtotals", dicTax["GrandTotal"] } }) + ";", true);

        // The stored header fills the form on every request; posted values then replace it.
        loadRecord(tdcPage, tdcPagedetail);
    }

    // After the add and remove events: the totals of the lines drawn.
    protected override void Page_PreRender(object sender, EventArgs e)
    {
        base.Page_PreRender(sender, e);
        if (objTD != null)
        {
            objTD.updateTotals(Form);
        }
    }

    protected override void btnSave_Click(object sender, EventArgs e)
    {
        DataSet dsInput = readInput(dsePageInfo, dseLineInfo);
        if (dsInput == null)
        {
            return;
        }
        string strOpr = getOperation();

        // The lines carry the header's key; a new document's lines are new rows.
        DataRow drwHeader = dsInput.Tables[0].Rows[0];
        if (drwHeader["af_row_id"].ToString() == "")
        {
            drwHeader["af_row_id"] = new ScreenReader().getHashKey();
        }
        string strKeyAttrib = dseLineInfo.Tables["PageKeys"].Rows[0]["attrib_id"].ToString();
        foreach (DataRow drw in dsInput.Tables[1].Rows)
        {
            drw[strKeyAttrib] = drwHeader["af_row_id"];
            if (strOpr == "INSERT")
            {
                drw["af_row_id"] = "";
            }
        }

        // Header and lines in one operation.
        DataSet dseDocument = dsePageInfo.Copy();
        dseDocument.Tables["Page"].Merge(dseLineInfo.Tables["Page"]);
        dseDocument.Tables["PageCtrl"].Merge(dseLineInfo.Tables["PageCtrl"]);
        dseDocument.Tables["PageKeys"].Merge(dseLineInfo.Tables["PageKeys"]);
        global::Master objMaster = new global::Master();
        bool blnSaved = objMaster.ProcessOperation(dseDocument, dsInput, strOpr);

        // Stored lines removed on the page (RemovePageRow lists them in hfdelafrowids).
        if (blnSaved && strOpr == "UPDATE")
        {
            foreach (string strKey in hfdelafrowids.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                blnSaved = blnSaved && objMaster.ProcessOperation(dseLineInfo, strKey, "DELETE");
            }
        }
        endSave(objMaster, blnSaved);
    }

    // the lines drawn (DynamicDisplayI and RemovePageRow keep their count in the session)
    protected override int getRowCount(string strPageId)
    {
        return Convert.ToInt32(Session["hfrowcount"].ToString());
    }

    private bool isTaxField(string strControlId)
    {
        return dsTax.Tables["TaxRecords"].Select("percentage_field='" + strControlId.Replace("'", "''") + "' or master_field='" + strControlId.Replace("'", "''") + "'").Length > 0
            || dsTax.Tables["GrandTotal"].Select("grand_total_attrib_id='" + strControlId.Replace("'", "''") + "'").Length > 0;
    }

    /// <summary>
    /// The document's tax and grand-total definitions with the header page they refer to, as
    /// DynamicDisplayI draws them below the lines: TaxRecords, GrandTotal, Page, PageCtrl, PageKeys, PageObjects.
    /// </summary>
    private DataSet getTaxInfo(string strMasterPageId)
    {
        DataSet dsTax = new DataSet();
        dsTax.Tables.Add(PageData.getTable("TaxRecords", "select percentage_field, master_field, child_field, taxable_field from sy_trans_doc_tax where master_object = @value", strMasterPageId));
        dsTax.Tables.Add(PageData.getTable("GrandTotal", "select grand_total_attrib_id, associated_child_attrib_id from sy_trans_doc_grand_total where master_object = @value", strMasterPageId));
        dsTax.Tables.Add(PageData.getTable("PageObjects", "select b.attrib_id, b.attrib_size, b.is_key, b.is_primary, b.attrib_description, b.object_tooltip from sy_obj a inner join sy_obj_att b on b.object_id = a.af_row_id where a.object_id = @value", dsePageInfo.Tables["Page"].Rows[0]["object_id"].ToString()));
        dsTax.Tables.Add(dsePageInfo.Tables["Page"].Copy());
        dsTax.Tables.Add(dsePageInfo.Tables["PageCtrl"].Copy());
        dsTax.Tables.Add(dsePageInfo.Tables["PageKeys"].Copy());
        return dsTax;
    }
}
