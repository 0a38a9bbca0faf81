/*
 * Holds per-instance state: two HtmlForm references, a DataSet, a row counter and three helper
 * objects created with each instance.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// Summary description for TransactionDocDisplayI
/// </summary>
public class TransactionDocDisplayI
{
    private HtmlForm frmMainObj;
    private DataSet dsePageInfoMain;
    private HtmlForm frmObjTotals;
    private int rowcount;
    PageCommonFunctions PCF = new PageCommonFunctions();
    BindControl BC = new BindControl();
    HDDatabase HDD = new HDDatabase();
	/// <summary>
	/// The field initializers already create the three helper objects before this body runs, so it
	/// needs no setup of its own.
	/// </summary>
	public TransactionDocDisplayI()
	{
	} 
}
