using System;
using System.Web.UI;

/// <summary>
/// Paging of the category view (CategoryData.aspx?pgs_id=&amp;mn=[&amp;PK=]&amp;view=CVH|CVI&amp;paging=&amp;field=[&amp;value=]),
/// called by DemandMoreRecord (scripts/views.js): the next category headers (CVH) or the next items of
/// one category (CVI) as the JSON that CategoryView builds.
/// </summary>
public class CategoryData : Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentType = "application/json";
        if (Session["userid"] == null)
        {
            return;
        }
        string strPageSetId = Request.QueryString["pgs_id"] ?? "";
        bool blnRead = false, blnCreate = false, blnEdit = false, blnDelete = false;
        new security().getPagesetRights(strPageSetId, ref blnRead, ref blnCreate, ref blnEdit, ref blnDelete);
        if (!blnRead)
        {
            return;
        }

        //records per page as the list page sets them
        string strNoOfRecordsPerPage = new HDDatabase().getAcrMemValue("6", "1");
        GlobalValues.intNoOfRecordsPerPage = strNoOfRecordsPerPage != "" && strNoOfRecordsPerPage != "0" ? int.Parse(strNoOfRecordsPerPage) : 8;

        CategoryView objCategory = new CategoryView();
        string strPaging = Request.QueryString["paging"] ?? "";
        string strField = Request.QueryString["field"] ?? "";
        if (Request.QueryString["view"] == "CVH")
        {
            Response.Write(objCategory.getCategoryHeaderJSONStr(strPageSetId, strPaging, strField));
        }
        else
        {
            Response.Write(objCategory.getCategoryItemsJSONStr(strPageSetId, strPaging, strField, Request.QueryString["value"] ?? ""));
        }
    }
}
