/// <summary>
/// Global Values Contains the properties necessary for the application.
/// </summary>
public static class GlobalValues
{
    /// <summary>
    /// Represents DateTime Attribute val 
    /// </summary>
    public const string DateTime = "DT";
    /// <summary>
    /// Represents Currency Attribute val 
    /// </summary>
    public const string Currency = "CU";
    /// <summary>
    /// Represents Date Attribute val 
    /// </summary>
    public const string Date = "DA";
    /// <summary>
    /// Represents Number Attribute val 
    /// </summary>
    public const string Number = "NU";
    /// <summary>
    /// Represents Text Attribute val 
    /// </summary>
    public const string Text = "TX";
    /// <summary>
    /// Represents Boolean Attribute val 
    /// </summary>
    public const string Boolean = "BO";
    /// <summary>
    /// Represents Decimal Attribute val 
    /// </summary>
    public const string Decimal = "DC";
    /// <summary>
    /// Represents Float Attribute val 
    /// </summary>
    public const string Float = "FL";
    /// <summary>
    /// Column name for the last-modified date.
    /// </summary>
    public const string ModifiedDate = "modified_date";
    /// <summary>
    /// Column name for the creation date.
    /// </summary>
    public const string CreatedDate = "created_date";
    /// <summary>
    /// Column name for the business unit id.
    /// </summary>
    public const string BusinessUnit = "bu_id";
    /// <summary>
    /// Insert Operation handler
    /// </summary>
    public const string InsertOperation = "INSERT";
    /// <summary>
    /// Update Operation handler
    /// </summary>
    public const string UpdateOperation = "UPDATE";
    /// <summary>
    /// delete Operation handler
    /// </summary>
    public const string DeleteOperation = "DELETE";
    /// <summary>
    /// Page set Key delimiter.
    /// </summary>
    public static char PageSetKeyChar = '|';
    /// <summary>
    /// Page key delimiter
    /// </summary>
    public static char PageKeyChar = '~';
    /// <summary>
    /// No of records to be handled per page.
    /// </summary>
    public static int intNoOfRecordsPerPage = 8;
    /// <summary>
    /// Login in Page.
    /// </summary>
    public static string LoginPage = System.Configuration.ConfigurationManager.AppSettings["LoginPage"];
    /// <summary>
    /// Text for the welcome caption.
    /// </summary>
    public static string Welcome = "Welcome";
    /// <summary>
    /// Default number of controls laid out in each form row.
    /// </summary>
    public static int DefaultControlPerRow = 2;
    /// <summary>
    /// When true, only the first row shows a caption.
    /// </summary>
    public static bool FirstRowCaptionOnly = false;
    /// <summary>
    /// Required Validator failure message.
    /// </summary>
    public static string RequireErrorMessage = "Please Enter {0} ";
    /// <summary>
    /// Validator failure message
    /// </summary>
    public static string ValidateErrorMessage = "{0} is not valid";
    /// <summary>
    /// Replace Character
    /// </summary>
    public static string ReplaceChar = "{0}";
    /// <summary>
    /// Display All Option 
    /// </summary>
    public static string ShowAll = "--All--";
    /// <summary>
    /// Folder name for database scripts.
    /// </summary>
    public static string AppDBScriptLocation = "DBScripts";
    /// <summary>
    /// Default Grid
    /// </summary>
    public static string DefaultPageView = "1";
    /// <summary>
    /// Default Theme
    /// </summary>
    public static string DefaultTheme = "LightBlueTheme";
    /// <summary>
    /// These wizard flags are static, so one request's value is seen by every session in the
    /// application domain.
    /// </summary>
    public static bool loadwizard = false;
    public static bool loadchildwizard = false;
    public static bool loadeventwizard = false;
    public static bool loadpagemodewizard = false;
    /// <summary>
    /// The record as it was before the change, kept per user session for the audit log.
    /// </summary>
    public static System.Data.DataSet dsAudit
    {
        get
        {
            if (System.Web.HttpContext.Current.Session["dsAudit"] == null)
            {
                System.Web.HttpContext.Current.Session["dsAudit"] = new System.Data.DataSet();
            }
            return (System.Data.DataSet)System.Web.HttpContext.Current.Session["dsAudit"];
        }
    }
}
