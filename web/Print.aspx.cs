using System;

/// <summary>
/// Printer friendly page of a stored record (the form's print icon): Print.aspx?pgs_id=&PK=&mn=
/// The record is drawn as the form page draws it in view mode (VMODE=1), without the site's menus.
/// </summary>
public class Print : DynamicScreen
{
    protected override void Page_Load(object sender, EventArgs e)
    {
        Context.RewritePath(Request.Path, "", Request.QueryString + "&VMODE=1");
        if (!loadPageInfo())
        {
            return;
        }
        DDI.Load(Request.QueryString["pgs_id"], Form, ref dsePageInfo, null, null);
        loadRecord(tdcPage);
    }
}
