using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// List page of a page set (DisplayGrid.aspx?mn=&amp;pgs_id=[&amp;PK=]): GridPaging draws it on every request.
/// </summary>
public class DisplayGrid : Page
{
    protected Label lblDeleteMessage;
    protected HtmlInputButton btnAddNew;
    protected HtmlInputButton btnAddNewTop;

    protected void Page_Load(object sender, EventArgs e)
    {
        //signed out: the master page sends the user to the sign-in page
        if (Session["userid"] == null)
        {
            return;
        }
        string strPageSetId = Request.QueryString["pgs_id"];

        //column header sort: the same column again turns asc into desc
        string strSort = Request.Form["hdnSortData"];
        if (!IsPostBack)
        {
            Session["datasort"] = "";
        }
        else if (!string.IsNullOrEmpty(strSort))
        {
            Session["datasort"] = strSort + (Convert.ToString(Session["datasort"]) == strSort + " asc" ? " desc" : " asc");
        }

        if (!string.IsNullOrEmpty(Request["DPK"]))
        {
            deleteRecord(Request.Form["DeletePageset"] ?? strPageSetId, Request["DPK"], lblDeleteMessage);
        }

        btnAddNew.Attributes["onclick"] = "window.location.href='" + new GenerateGrid().btnAdd_URL(strPageSetId) + "';";
        btnAddNewTop.Attributes["onclick"] = btnAddNew.Attributes["onclick"];

        new GridPaging().DisplayPage(strPageSetId, Form);
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        moveOnClick(Form);
    }

    //Mono renders an ImageButton's onclick attribute besides the onclick it builds with the cross-page
    //post (PostBackUrl); browsers keep the first, so Edit and Copy would post back here (the list's rows
    //and the form's child grids)
    public static void moveOnClick(Control ctrl)
    {
        foreach (Control child in ctrl.Controls)
        {
            ImageButton btn = child as ImageButton;
            if (btn != null && btn.PostBackUrl != "" && btn.Attributes["onClick"] != null)
            {
                btn.OnClientClick = btn.Attributes["onClick"];
                btn.Attributes.Remove("onClick");
            }
            moveOnClick(child);
        }
    }

    /// <summary>
    /// Delete of a list's row, here and in the form's child grids: with the delete right on the page set, Master
    /// deletes the rows of strKeys (Session DPK meanwhile) and its message goes into lblMessage.
    /// </summary>
    public static void deleteRecord(string strPageSetId, string strKeys, Label lblMessage)
    {
        bool blnRead = false, blnCreate = false, blnEdit = false, blnDelete = false;
        new security().getPagesetRights(strPageSetId, ref blnRead, ref blnCreate, ref blnEdit, ref blnDelete);
        if (!blnDelete)
        {
            return;
        }
        HttpContext.Current.Session["DPK"] = strKeys;
        global::Master objMaster = new global::Master();
        objMaster.ProcessOperation(new PageInfoLoad().GetPageSetPageCtrlInfo(strPageSetId), strKeys, "DELETE");
        lblMessage.Text = objMaster.DeleteMessage;
        HttpContext.Current.Session.Remove("DPK");
    }
}
