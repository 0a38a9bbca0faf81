using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

/// <summary>
/// Every note of a record (viewAllNotes.aspx?PK=&lt;record key&gt;&amp;mn=), opened by the View All
/// buttons of the notes grid; each note has Edit and Copy buttons to DynamicScreen.aspx.
/// </summary>
public class viewAllNotes : Page
{
    protected HtmlTableCell tdNotes;

    protected void Page_Load(object sender, EventArgs e)
    {
        //signed out: the master page sends the user to the sign-in page
        if (Session["userid"] == null)
        {
            return;
        }
        new AdditionalPageInfo().CreateExpandedNotesSection(ref tdNotes, Request.QueryString["PK"] ?? "");
    }
}
