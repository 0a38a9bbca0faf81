/*
 * Builds an ASP.NET data-entry form at runtime from page metadata held in a DataSet. Load tags
 * system and blank sections, copies text attribute sizes onto the controls and groups each page's
 * controls by section. It then calls LoadPageMember, which adds a header, a tooltip row and record
 * rows of controls (built by PageCommonFunctions.ControlInit) to one HtmlTable per page, and
 * places that table in a named cell of the form. When an input DataSet is supplied, the page is
 * treated as a transaction document: the row count is kept in session, and caption, total, tax and
 * grand-total rows with client-side change handlers are added. LoadPageMember stores the form in
 * frmMainObj and Load stores the metadata in dsePageInfoMain; the header builder, the tax helpers
 * and the postback click handlers all read these fields later. The remaining public methods
 * convert dates, time zones and currency values using per-user settings read from the database.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Globalization;

/// <summary>
/// The instance fields below carry state between Load, LoadPageMember and the click handlers. The
/// handlers are attached as delegates on this instance, so the instance that rendered the page is
/// the one whose fields they read when a created button posts back.
/// </summary>
public class DynamicDisplayI
{
    /// <summary>
    /// PCF builds the cells for each rendered control. BC is only passed through to
    /// PCF.ControlInit. HDD runs the attribute-size query in Load, the totals query and the
    /// user-setting and page-set lookups.
    /// </summary>
    private PageCommonFunctions PCF = new PageCommonFunctions();
    private BindControl BC = new BindControl();
    private HDDatabase HDD = new HDDatabase();
    /// <summary>
    /// Assigned by the first LoadPageMember overload. PageHeaderAdd, the hidden-field placement,
    /// btnRemoveimgObj_Click, btnRemoveObj_Click and dropdown1_SelectedIndexChanged read it, so it
    /// is null until that overload has run on this instance.
    /// </summary>
    private HtmlForm frmMainObj;

    /// <summary>
    /// Reference to the caller's page metadata DataSet, assigned in Load.
    /// AddTransactionDocumentSetting then changes that same DataSet, so every later reader sees the
    /// updated Page row. The tax helpers read its Page table, and the remove handlers pass it on to
    /// RemovePageRow.
    /// </summary>
    private DataSet dsePageInfoMain;
    /// <summary>
    /// Last row count computed for a transaction document page. Inside the second LoadPageMember
    /// overload, a local HtmlInputHidden with the same name hides this field.
    /// </summary>
    private int rowcount = 0;
	public DynamicDisplayI()
	{

	}

    /// <summary>
    /// Walks the control tree depth-first and makes the form read-only. Text boxes (except one with
    /// ID feedbacktext), drop-downs, check boxes (except rbtnadmin and rbtnuser), file uploads and
    /// list boxes get Enabled=false. Buttons and HtmlInputButtons are hidden. HtmlImage and
    /// HtmlInputImage get display:none. IDs are lowercased before the exception checks, so text
    /// boxes and check boxes reached here need a non-null ID.
    /// </summary>
    public void disableControls(Control cntrl)
    {
        foreach (Control c in cntrl.Controls)
        {
            if (c is TextBox)
            {
                TextBox txtbx = (TextBox)c;
                if (txtbx.ID.ToLower() != "feedbacktext")
                {
                    txtbx.Enabled = false;
                    disableControls(c);
                }
            }
            if (c is DropDownList)
            {
                DropDownList ddl = (DropDownList)c;
                ddl.Enabled = false;
                disableControls(c);
            }

            if (c is Button)
            {
                Button btn = (Button)c;
                btn.Visible = false;
                disableControls(c);

            }

            if (c is HtmlInputButton)
            {
                HtmlInputButton btn = (HtmlInputButton)c;
                btn.Visible = false;
            }

            if (c is CheckBox)
            {
                CheckBox ckBx = (CheckBox)c;

                // The two exempt check boxes stay usable on a read-only form. Every other check
                // box is disabled.
                if (ckBx.ID.ToLower() != "rbtnadmin" && ckBx.ID.ToLower() != "rbtnuser")
                {
                    ckBx.Enabled = false;
                }
            }

            if (c is HtmlImage)
            {
                HtmlImage imgBtn = (HtmlImage)c;
                imgBtn.Style.Add("display", "none");
            }

            if (c is HtmlInputImage)
            {
                HtmlInputImage imgBtn = (HtmlInputImage)c;
                imgBtn.Style.Add("display", "none");
            }

            if (c is System.Web.UI.WebControls.Image)
            {
                System.Web.UI.WebControls.Image imgBtn = (System.Web.UI.WebControls.Image)c;
                // A WebControls.Image is not hidden; it only receives a disabled style entry.
                imgBtn.Style.Add("disabled", "true");
            }

            if (c is FileUpload)
            {
                FileUpload fu = (FileUpload)c;
                fu.Enabled = false;
            }
            if (c is ListBox)
            {
                ListBox listBox = (ListBox)c;
                listBox.Enabled = false;
            }

            // Recurses into every child whatever its type, so controls nested in tables, panels
            // and other containers are reached as well.
            disableControls(c);
        }
    }


    /// <summary>
    /// Searches one level at a time. It first checks all direct children for a case-insensitive ID
    /// match, then descends into each child that has children and stops at the first subtree that
    /// returns a match. A direct child therefore wins over a deeper control with the same ID. The
    /// comparison uses Control.ID rather than the rendered client ID, which is why callers pass IDs
    /// such as tbl_ plus the page id. Returns null when nothing matches.
    /// </summary>
    public Control FindControl(ControlCollection frmControl, string strControlId)
    {
        Control objControl = null;

        foreach (Control c in frmControl)
        {
            // Controls without an ID are skipped. strControlId must be non-null because it is
            // lowercased for every candidate.
            if (c.ID != null && c.ID.ToLower() == strControlId.ToLower())
            {
                return c;
            }
        }

        foreach (Control c in frmControl)
        {
            if (c.Controls.Count > 0)
            {
                objControl = FindControl(c.Controls, strControlId);
                if (objControl != null)
                {
                    break; 
                }
            }
        }
        return objControl;
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
    /// O'Neil becomes O''Neil. Null becomes an empty string.
    /// </summary>
    private static string escapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Gives rows whose section name is blank the __MB_EMPTY_SECTION marker, so every control
    /// belongs to a named group when getOrderedpageCtrl orders them. A DBNull value converts to an
    /// empty string here, so the second test catches it. checkForEmptySection later stops this
    /// marker from producing a visible header row.
    /// </summary>
    private void refreshSectionnames(ref DataTable dt)
    {
        foreach (DataRow dr in dt.Rows)
        {
            if (dr["section_name"] == null || dr["section_name"].ToString().Trim() == "")
            {
                dr["section_name"] = "__MB_EMPTY_SECTION";
            }
        }
    }

    //Setting the section name for system variables
    private void refreshSysVarSectionNames(ref DataTable dt)
    {
        // Moves the six bookkeeping columns into the __SYS_VAR__ section, whatever section they
        // had before. The match on control_id is exact and case-sensitive. Like the empty-section
        // marker, __SYS_VAR__ produces no visible header.
        foreach (DataRow dr in dt.Rows)
        {
            switch (dr["control_id"].ToString())
            {
                case "af_row_id":
                    dr["section_name"] = "__SYS_VAR__";
                    break;
                    
                case "created_by":
                    dr["section_name"] = "__SYS_VAR__";
                    break;
                case "modified_at":
                    dr["section_name"] = "__SYS_VAR__";
                    break;
                case "created_at":
                    dr["section_name"] = "__SYS_VAR__";
                    break;
                case "modified_by":
                    dr["section_name"] = "__SYS_VAR__";
                    break;
                case "owner_id":
                    dr["section_name"] = "__SYS_VAR__";
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Renders every row of the Page table into one outer table. For each page it queries the
    /// attributes of the page's object, copies attrib_size onto controls whose attribute type is
    /// TX, orders the controls by section and calls LoadPageMember. Finally it adds the outer table
    /// to the target cell. The returned flag is true whenever the method completes; failures
    /// surface as exceptions.
    /// </summary>
    public bool Load(string strPgsId, HtmlForm frmObj, ref DataSet dsePageInfo, System.Data.DataSet dsInput,DataSet dsTax)
    {
        bool Success = true;
        HtmlTable htaMain = new HtmlTable();

        // A non-null dsInput selects transaction document mode. That mode changes the outer table
        // ID, rewrites the Page row settings and changes the name of the target cell.
        if (dsInput != null)
        {
            htaMain.ID = "tblDynamicMain1";
        }
        else
        {
            htaMain.ID = "tblDynamicMain";
        }

        htaMain.Width = "100%";
        // Assigned before AddTransactionDocumentSetting runs, but both refer to the same DataSet,
        // so the stored reference also sees the rewritten Page row.
        dsePageInfoMain = dsePageInfo;

        if (dsInput != null)
        {
            // Rewrites the first Page row (multi-record, one view, one grid row per record) before
            // any of the tables below are read.
            AddTransactionDocumentSetting(ref dsePageInfo);
        }


        DataTable dtablePageSet = dsePageInfo.Tables["PageSet"];
        DataTable dtablePage = dsePageInfo.Tables["Page"];
        DataTable dtablePageKeys = dsePageInfo.Tables["PageKeys"];
        DataTable dtablePageCtrl = dsePageInfo.Tables["PageCtrl"];

        // System columns are grouped under __SYS_VAR__ and blank sections under
        // __MB_EMPTY_SECTION. Both markers keep these controls together during ordering and
        // suppress their header rows later.
        refreshSysVarSectionNames(ref dtablePageCtrl); //Setting the section name for system variables
        refreshSectionnames(ref dtablePageCtrl);

        // Adds a column to the caller's PageCtrl table. A DataColumnCollection rejects a duplicate
        // name, so a second Load call on the same DataSet throws here.
        dtablePageCtrl.Columns.Add(new DataColumn("attrib_size"));
        for (int i = 0; i < dtablePage.Rows.Count; i++)
        {
            string sPageId = dtablePage.Rows[i]["page_id"].ToString();
            // PageCtrl rows point to their page through the Page row's af_row_id, not its page_id,
            // so this value is used for the filters below.
            string tempPageId = dtablePage.Rows[i]["af_row_id"].ToString();
            string objectid = dtablePage.Rows[i]["object_id"].ToString();
            // One query per page returns every attribute of the page's object; each control's
            // attribute is then picked from it in memory.
            DataTable attribs = HDD.GetDataTable("select attrib_id, attrib_size, attrib_data_type from sy_obj_att obj_att inner join sy_obj obj on obj.af_row_id=obj_att.object_id where obj.object_id='" + escapeSql(objectid) + "'");
            DataRow[] attribrow;
            foreach (DataRow dr in dtablePageCtrl.Select("page_id='" + tempPageId + "'"))
            {

                // Only text-typed (TX) attributes carry a size. Other controls keep a DBNull
                // attrib_size, which becomes an empty string when it is read as text later.
                attribrow = attribs.Select("attrib_id = '" + dr["control_attrib_id"].ToString() + "'");
                if (attribrow.Length > 0 && attribrow[0]["attrib_data_type"].ToString() == "TX")
                {
                    dr["attrib_size"] = attribrow[0]["attrib_size"].ToString();
                }
            }
            // Returns copies of this page's control rows with each section's controls kept
            // together.
            DataRow[] drPagCtrl = getOrderedpageCtrl(dtablePageCtrl, tempPageId);

            LoadPageMember(dtablePage, frmObj, htaMain, drPagCtrl, dtablePageKeys, i, dsInput,dsTax);
        }

        // The outer table goes into tdcPage, or into tdcPagedetail in transaction document mode.
        // If no such cell exists, FindControl returns null and the Controls access below throws.
        string cellname = GetHtmlTableCellName(dsInput);
        HtmlTableCell htaCell = (HtmlTableCell)FindControl(frmObj.Controls, cellname);
        htaMain.CellPadding = 0;
        htaMain.CellSpacing = 0;
        // View state is off for the generated table and its children, so the whole structure is
        // rebuilt on every request, postbacks included.
        htaMain.EnableViewState = false;
        htaCell.Controls.Add(htaMain);
        return Success;
    }

    /// <summary>
    /// Sorts the page's controls by control_seq and then section_name. It records section names in
    /// order of first appearance, then imports the rows section by section. Example: A1, B2, A3
    /// (section and sequence) give section order A, B and output A1, A3, B2. Each section's
    /// controls stay together, and the section that appears first keeps its place. ImportRow copies
    /// each row into the clone, so the returned rows belong to that clone and not to dtPageCtrl.
    /// </summary>
    private DataRow[] getOrderedpageCtrl(DataTable dtPageCtrl, string pageId)
    {
        DataTable dt = new DataTable();
        dt = dtPageCtrl.Clone();
        DataRow[] drPageCtrl = dtPageCtrl.Select("page_id='" + pageId + "'", "control_seq,section_name asc");
        ArrayList SectionNames = new ArrayList();
        ArrayList arySectionnames = new ArrayList();
        foreach (DataRow dr in drPageCtrl)
        {
            if (!SectionNames.Contains(dr["section_name"].ToString()))
            {
                SectionNames.Add(dr["section_name"].ToString());
            }
        }
        foreach (string strSectionName in SectionNames)
        {
            foreach (DataRow dr in drPageCtrl)
            {
                if (dr["section_name"].ToString() == strSectionName)
                {
                    dt.ImportRow(dr);
                }
            }
        }
        // Select with no arguments returns the imported rows in insertion order, which is the
        // grouped order built above.
        return dt.Select();
    }

    //----------------------------------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------------
    public bool LoadPageMember(DataTable dtaPage, HtmlForm frmObj,
                                              HtmlTable htaMain, DataRow[] droPageCtrl, DataTable dtaPageKeys, int intPageSeq, DataSet dsInput,
                                              DataSet dsTax)
    {
        bool bRetval = true;
        int RowCnt = 1;
        // multiple_recs_page must be a boolean string; an empty or DBNull value makes
        // Convert.ToBoolean throw.
        bool Multiple_Recs = System.Convert.ToBoolean(dtaPage.Rows[intPageSeq]["multiple_recs_page"].ToString());
        string sPageId = dtaPage.Rows[intPageSeq]["page_id"].ToString();
        frmMainObj = frmObj;
        // On a postback, a multi-record page takes its row count from the posted
        // _sys<page>_RowCount field, which LoadPageMember writes on every render. The ctl00$ form
        // covers the name that field gets when it sits under the ctl00 naming container. On the
        // first request the count stays 1.
        if (Multiple_Recs)
        {
            if (frmObj.Page.IsPostBack)
            {
                if (frmObj.Page.Request.Form["_sys" + sPageId + "_RowCount"] != null)
                {
                    RowCnt = System.Convert.ToInt32(frmObj.Page.Request.Form["_sys" + sPageId + "_RowCount"].ToString());
                }
                else if (frmObj.Page.Request.Form["ctl00$_sys" + sPageId + "_RowCount"] != null)
                {
                    RowCnt = System.Convert.ToInt32(frmObj.Page.Request.Form["ctl00$_sys" + sPageId + "_RowCount"].ToString());
                }
            }
            // In transaction document mode the session-based count replaces the value found above;
            // otherwise the value is returned unchanged.
            RowCnt = GetRowCountForTransactionDocumentPage(dsInput, frmObj, RowCnt);
        }
        // Starting from 0 makes the overload add the page header and place the page table in the
        // outer table, then render records 0 to RowCnt-1.
        LoadPageMember(dtaPage, frmObj, htaMain, droPageCtrl, dtaPageKeys, intPageSeq, 0, RowCnt, dsInput, dsTax);
        return bRetval;
    }

    /// <summary>
    /// On a postback, starts from Session[hfrowcount] and adds one when the hfrowcount hidden field
    /// holds "add" (any case). It stores the result back in session and clears the field, so a
    /// later postback does not add again. On the first request it uses the number of input rows,
    /// for example 3 data rows give 3. With no tables or no rows it keeps the incoming count and
    /// writes it to session. Any exception, such as no session value, is logged and the count
    /// computed so far is returned.
    /// </summary>
    private int GetRowCountForTransactionDocumentPage(DataSet dsInput, HtmlForm frmObj, int intRowCnt)
    {
        try
        {
            if (dsInput != null)
            {
                if (frmObj.Page.IsPostBack)
                {
                    intRowCnt = System.Convert.ToInt32(System.Web.HttpContext.Current.Session["hfrowcount"].ToString());
                    // Found by its path under ContentPlaceHolder3. When the field is absent, the
                    // session count is used as it is and the session is not rewritten.
                    HiddenField hf = (HiddenField)frmObj.FindControl("ContentPlaceHolder3$hfrowcount");
                    if (hf != null)
                    {
                        string strevent = hf.Value;
                        if (strevent.ToLower() == "add")
                        {
                            intRowCnt += 1;
                        }
                        System.Web.HttpContext.Current.Session["hfrowcount"] = intRowCnt.ToString();
                        hf.Value = "";
                    }
                }
                else
                {
                    if (dsInput != null)
                    {
                        if (dsInput.Tables.Count > 0)
                        {
                            if (dsInput.Tables[0].Rows.Count > 0)
                            {
                                intRowCnt = dsInput.Tables[0].Rows.Count;
                                // On the first request the session is primed only for
                                // transdoc.aspx URLs. Other pages that have input rows leave the
                                // session value untouched.
                                if (System.Web.HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
                                {
                                    System.Web.HttpContext.Current.Session["hfrowcount"] = intRowCnt.ToString();
                                }
                            }
                            else
                            {
                                System.Web.HttpContext.Current.Session["hfrowcount"] = intRowCnt.ToString();
                            }
                        }
                        else
                        {
                            System.Web.HttpContext.Current.Session["hfrowcount"] = intRowCnt.ToString();
                        }
                    }
                }
                // The instance field is updated only when dsInput is present.
                rowcount = intRowCnt;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetRowCountForTransactionDocumentPage :" + ex.Message);
        }



        return intRowCnt;
    }

    /// <summary>
    /// Rewrites the first Page row in place: multi-record, page view 1 and first-row captions only.
    /// Controls per row is set to the number of PageCtrl rows whose control_visible is the string
    /// 'true'. For example, 5 visible controls give 5 per row, so each record fills exactly one
    /// grid row. The DataSet is changed through the caller's reference and the same object is
    /// returned. Both the Page table (with at least one row) and the PageCtrl table must exist.
    /// </summary>
    public DataSet AddTransactionDocumentSetting(ref DataSet dsePageInfo)
    {
        if (dsePageInfo != null && dsePageInfo.Tables.Count > 0)
        {
            dsePageInfo.Tables["Page"].Rows[0]["multiple_recs_page"] = "true";
            dsePageInfo.Tables["Page"].Rows[0]["page_view"] = 1;
            int controls_per_row = dsePageInfo.Tables["PageCtrl"].Select("control_visible = 'true'").Length;
            dsePageInfo.Tables["Page"].Rows[0]["control_per_row"] = controls_per_row;
            dsePageInfo.Tables["Page"].Rows[0]["first_row_caption_only"] = "true";
        }
        return dsePageInfo;
    }

    /// <summary>
    /// The returned ID must match a cell on the hosting form, because Load adds the outer table to
    /// it without a null check.
    /// </summary>
    private string GetHtmlTableCellName(DataSet dsInput)
    {
        string cellname = "tdcPage";
        try
        {
            if (dsInput != null)
            {
                cellname = "tdcPagedetail";
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetHtmlTableCellName: " + ex.Message);
        }
        return cellname;
    }

    /// <summary>
    /// Appends a single-cell row holding a red access-denied label to the given table.
    /// </summary>
    private void addNoRightsMessage(HtmlTable htaMain, string sPageId)
    {
        Label Obj = new Label();
        Obj.Text = "You do not have sufficient access permission.";
        Obj.ForeColor = Color.Red;
        HtmlTableCell cell = new HtmlTableCell();
        HtmlTableRow row = new HtmlTableRow();
        cell.Controls.Add(Obj);
        row.Cells.Add(cell);
        htaMain.Rows.Add(row);
    }
    /// <summary>
    /// Returns false when the user lacks the named right on the object. The message row is added
    /// only while the table is still empty, so repeated failed checks against one table show a
    /// single message.
    /// </summary>
    private bool checkRightsForObject(HtmlTable htaMain, security objSec, string sPageId, string sObjectId, string Right)
    {
        bool retval = true;
        if (!objSec.getObjectRightsForUser(sObjectId, Right))
        {
            if (htaMain.Rows.Count == 0)
                addNoRightsMessage(htaMain, sPageId);
            retval = false;
        }
        return retval;
    }

    private string isRelationalField(string objId)
    {
        return "";
    }

    //----------------------------------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------------
    public bool LoadPageMember(DataTable dtaPage, HtmlForm frmObj,
                                              HtmlTable htaMain, DataRow[] droPageCtrl, DataTable dtaPageKeys, int intPageSeq, int intStartFrom, int intRowCnt, DataSet dsInput,DataSet dsTax)
    {
        // Renders records intStartFrom to intRowCnt-1 of one page. It adds the header (only when
        // starting at 0) and the tooltip row, checks read rights and fires page-load events. For
        // each record it builds a flat list of cells using addSection and PCF.ControlInit, creates
        // hidden fields, and passes the list to GeneratePageTable. A start above 0 means records
        // are being appended to an existing tbl_<page> table. In transaction document mode,
        // caption, total, tax and grand-total rows are added as well.
        bool bRetval = true;
        DataRow drPageCtrl;
        HtmlTableCell htaPagecell;
        string sFldNam = "";
        int RowCnt = 0;
        string controlName = "";
        string attrib = "";
        string control_attrib = "";
        string controlwidth = "";
        string attribsize = "";
        string strinputmask = "";
        htaPagecell = new HtmlTableCell();

        //Get Default values
        DataRow drPage = dtaPage.Rows[intPageSeq];
        ArrayList arlHtmlCells = new ArrayList();
        ArrayList arlsectionDistinctName = new ArrayList();
        String userRight = "";

        HDDatabase objHDD = new HDDatabase();
        security objSec = new security();
        PageInfoLoad objPgLoad = new PageInfoLoad();
        int totalamount = 0;
        // GeneratePageTable looks for a ControlEvents table in the page metadata through this
        // reference.
        DataSet dsInputParent = new DataSet();
        dsInputParent = dsePageInfoMain;

        if (frmObj.Page.Request.QueryString["mn"] != null)
        {
            userRight = frmObj.Page.Request.QueryString["mn"].ToString();
        }

        // The header row, which can hold the add button, is built only for the first batch, so an
        // appended batch does not repeat it.
        if (intStartFrom == 0)
        {
            PageHeaderAdd(htaMain, drPage, userRight, objSec, dsInput);
        }

        PageTooltipAdd(htaMain, drPage);
        string pageId = dtaPage.Rows[intPageSeq]["page_id"].ToString();
        bool Multiple_Recs = System.Convert.ToBoolean(dtaPage.Rows[intPageSeq]["multiple_recs_page"].ToString());
        bool firstrowcaptionsonly = false;
        // A DBNull value falls back to GlobalValues.FirstRowCaptionOnly; any other value must be a
        // boolean string.
        if (dtaPage.Rows[intPageSeq]["first_row_caption_only"] == System.DBNull.Value)
        {
            firstrowcaptionsonly = GlobalValues.FirstRowCaptionOnly;
        }
        else
        {
            firstrowcaptionsonly = System.Convert.ToBoolean(dtaPage.Rows[intPageSeq]["first_row_caption_only"].ToString());
        }
        
        HtmlTable htaPageTable = new HtmlTable();

        // Appending requires tbl_<page> to be on the form already. If it is absent, the null
        // result makes the property assignments below throw.
        if (intStartFrom > 0)
        {
            htaPageTable = (HtmlTable)FindControl(frmObj.Controls, "tbl_" + pageId);
        }

        if (dsInput == null)
        {
            htaPageTable.Attributes.Add("width", "100%");
        }

        htaPageTable.ID = "tbl_" + pageId;
        htaPageTable.CellPadding = 0;
        htaPageTable.CellSpacing = 2;
        htaPageTable.Border = 0;
        HtmlInputHidden rowcount;



        // The hidden row-count field is created once per form. The first LoadPageMember overload
        // reads its posted value on the next request, and the end of this method writes the
        // current count into it.
        if (Multiple_Recs == true)
        {
            if (FindControl(frmObj.Controls, "_sys" + pageId + "_RowCount") == null)
            {
                rowcount = new HtmlInputHidden();
                rowcount.ID = "_sys" + pageId + "_RowCount";
                frmObj.Controls.Add(rowcount);
            }
        }

        bool bAllowAdd = false;
        bool bFirstSequence = true;
        String sPageView = "";
        if (drPage["page_view"] == System.DBNull.Value)
        {
            sPageView = GlobalValues.DefaultPageView;
        }
        else
        {
            sPageView = drPage["page_view"].ToString();
        }


        // When the user lacks read rights, none of the record rows are built. The page table then
        // holds only the no-rights message, but it is still placed in the outer table.
        if (checkRightsForObject(htaPageTable, objSec, pageId, drPage["object_id"].ToString(), "read"))
        {
            Hashtable ht = new Hashtable();
            // Fires the page-load (PL) handlers against a copy of the page DataSet. Values the
            // handlers put in ht under keys like [object_id].[attrib] replace default_value for
            // the matching controls further down.
            DataSet pageEventHandler =  objPgLoad.pageEventHandler(pageId);
            if (pageEventHandler != null) 
            {
                DataSet dsPg = dtaPage.DataSet.Copy();
                if (pageEventHandler.Tables.Count > 0)
                {
                    objPgLoad.triggerEvent(pageEventHandler, "PL", ref ht, ref dsPg, frmObj);
                }
                // The handlers worked on the copy, so their changes to dsPg are dropped here and
                // do not reach dtaPage.
                dsPg.Dispose();
                dsPg = null;
            }

            DataTable attribs = new DataTable();
            // Loads the key, primary and tooltip flags for every attribute of the page's object.
            // The quote doubling matches escapeSql.
            String strAttribs = "select attrib_id,attrib_name,is_key,is_primary,object_tooltip from sy_obj_att obj_att inner join sy_obj obj on obj.af_row_id=obj_att.object_id where obj.object_id='" + drPage["object_id"].ToString().Replace("'", "''") + "'";
            attribs = objHDD.GetDataTable(strAttribs);
            string sPrKeyFldId = "";
            string sPrFldId = "";
            string rlFld = "";

            // Hashtable.Add throws on a repeated attrib_id. This loop is outside the try below, so
            // such an exception ends the page render.
            Hashtable ht_tooltip = new Hashtable();
            foreach (DataRow dr in attribs.Rows)
            {
                ht_tooltip.Add(dr["attrib_id"].ToString(), dr["object_tooltip"].ToString());
            }

            try
            {
                //Get Primary Key Attribute
                DataRow[] drPrKeys = attribs.Select("is_key='true'");
                // When several attributes are flagged is_key, only the first is treated as the key
                // field.
                if (drPrKeys.Length > 0)
                {
                    sPrKeyFldId = drPrKeys[0]["attrib_id"].ToString();
                }

                // The is_primary attributes feed two things: the comma-wrapped list used for
                // matching controls, and the required-field hidden value written just after.
                DataRow[] drPrFlds = attribs.Select("is_primary='true'");
                for (int s = 0; s < drPrFlds.Length; s++)
                {
                    // IDs are wrapped in commas on both sides, for example a and b give ",a,,b,".
                    // A later search for ",b," then matches whole IDs only, never an ID such as
                    // "bb".
                    sPrFldId += "," + drPrFlds[s]["attrib_id"].ToString() + ",";
                }

                //REQUIRED FIELD
                AddRequiredFieldValuesToHiddenVariable(dsInput, frmObj, drPrFlds);
            }
            catch (Exception vex)
            {
            }

            attribs = null;
            rlFld = isRelationalField(drPage["object_id"].ToString().Replace("'", "''"));

            // Either the edit or the create right makes controls editable. read_only and VMODE=1
            // can still turn editing off for individual controls.
            bool bEditRights = objSec.getObjectRightsForUser(drPage["object_id"].ToString(), "Edit") || objSec.getObjectRightsForUser(drPage["object_id"].ToString(), "Create");
            //Add Caption row
            DataRow[] drTotalFields=null;

            if (dsInput != null)
            {
                // Transaction documents get one caption row above all records, plus the total
                // definitions from sy_trans_doc_totals. droPageCtrl must be non-empty, because its
                // first row supplies the page id.
                AddTransDocCaptions(htaPageTable, droPageCtrl, dtaPageKeys);
                drTotalFields = getTotalFields(droPageCtrl[0]["page_id"].ToString());
            }
            
            //Display records from session and database...
            for (int iRowCtr = intStartFrom; iRowCtr < intRowCnt; iRowCtr++)
            {
                // Each record starts with fresh cell and section lists, so every record repeats
                // its own section header rows.
                arlHtmlCells = new ArrayList();
                arlsectionDistinctName = new ArrayList();

                //Row's js variable
                RowCnt = iRowCtr + 1;

                // With first-row captions on, ControlInit is told through bFirstSequence, from the
                // second record on, that the record is not the first one.
                if (firstrowcaptionsonly)
                {
                    if (iRowCtr > 0)
                    {
                        bFirstSequence = false;
                    }
                }

                for (int iDataCtr = 0; iDataCtr < droPageCtrl.Length; iDataCtr++)
                {
                    //Variable for data
                    drPageCtrl = droPageCtrl[iDataCtr];

                    sFldNam = drPageCtrl["section_name"].ToString();
                    attrib = drPageCtrl["control_attrib_id"].ToString();
                    control_attrib = drPageCtrl["control_attrib_id"].ToString();
                    controlName = drPageCtrl["control_bind_id"].ToString();
                    controlwidth = drPageCtrl["control_width"].ToString();
                    attribsize = drPageCtrl["attrib_size"].ToString();

                    if (drPageCtrl.Table.Columns.Contains("input_mask_format"))
                    {
                        strinputmask = drPageCtrl["input_mask_format"].ToString();

                    }
                    // Control IDs have the form page_id + '_' + attribute, plus '_' + record
                    // number on multi-record pages. SetEventsforControl, the hidden-field notes
                    // lookup and the tax helpers all rebuild IDs using this pattern.
                    attrib = pageId + "_" + attrib;

                    string strIsPrKey = "false";
                    string strIsPr = "false";
                    string strIsrltf = "false";

                    // Both sides are lowercased, so the key match does not depend on case.
                    if (control_attrib.ToLower() == sPrKeyFldId.ToLower())
                        strIsPrKey = "true";
                    if (sPrFldId.ToLower().IndexOf("," + control_attrib.ToLower() + ",") > -1)
                        strIsPr = "true";
                    if (rlFld.ToLower().IndexOf("," + control_attrib.ToLower() + ",") > -1)
                        strIsrltf = "true";

                    bool bAllowEdit = bEditRights;
                    // read_only must parse as a boolean when present. It can only narrow the
                    // user's edit rights, never widen them.
                    if ((drPageCtrl.Table.Columns.Contains("read_only")) && (drPageCtrl["read_only"] != System.DBNull.Value))
                        bAllowEdit = bEditRights && !(System.Convert.ToBoolean(drPageCtrl["read_only"].ToString()));

                    if (Multiple_Recs)
                    {
                        attrib = attrib + "_" + RowCnt.ToString();
                    }
                    // bAllowAdd keeps the last non-null is_seq_control value seen. A control
                    // without the value therefore inherits it from an earlier control in this
                    // loop.
                    if (drPageCtrl["is_seq_control"] != System.DBNull.Value)
                    {
                        bAllowAdd = System.Convert.ToBoolean(drPageCtrl["is_seq_control"].ToString());
                    }
                    // HI controls never go through ControlInit. A visible one becomes an
                    // HtmlInputHidden added directly to the form instead.
                    if (drPageCtrl["control_html"].ToString() != "HI")
                    {
                        // An empty control_visible counts as false; any other value must parse as
                        // a boolean.
                        if (System.Convert.ToBoolean(drPageCtrl["control_visible"].ToString() == "" ? "false" : drPageCtrl["control_visible"].ToString()))
                        {
                            string strCaption = drPageCtrl["control_name"].ToString();
                            string objectControlId = drPageCtrl["control_attrib_id"].ToString(); ;
                            string objid = dtaPage.Rows[0]["object_id"].ToString();
                            string htmlType = drPageCtrl["control_html"].ToString();
                            string controlValue = drPageCtrl["default_value"].ToString();
                            if (ht.Contains("[" + objid + "].[" + control_attrib + "]"))
                            {
                                controlValue = Convert.ToString(ht["[" + objid + "].[" + control_attrib + "]"]);
                            }

                            // VMODE=1 in the query string turns editing off for every visible
                            // control, whatever the rights.
                            if (HttpContext.Current.Request.QueryString["VMODE"] != null && HttpContext.Current.Request.QueryString["VMODE"] == "1")
                            {
                                bAllowEdit = false;
                            }

                            // The tooltip is looked up by the raw attribute id; an attribute with
                            // no entry gets an empty tooltip.
                            string pageTooltip = getValueFromKey(ht_tooltip, objectControlId); 
                            // addSection may insert padding cells and a full row of section-header
                            // cells before ControlInit appends this control's cells.
                            // GeneratePageTable later relies on those header rows to break the
                            // list into rows.
                            addSection(ref arlHtmlCells, sPageView, drPageCtrl, drPage, ref arlsectionDistinctName);
                            PCF.ControlInit(htaPagecell, RowCnt, sPageView, attrib, strCaption, controlName,
                                   htmlType, arlHtmlCells, bAllowAdd, BC, controlValue, bFirstSequence, control_attrib, controlwidth,
                                   objid, strIsPrKey.ToLower(), strIsPr.ToLower(), Multiple_Recs,
                                   bAllowEdit, attribsize, drPageCtrl, dtaPageKeys, strIsrltf, pageTooltip, strinputmask, dsInput, drTotalFields, frmObj, dsTax,pageId);
                        }
                    }

                    if (drPageCtrl["control_html"].ToString() == "HI" && System.Convert.ToBoolean(drPageCtrl["control_visible"].ToString() == "" ? "false" : drPageCtrl["control_visible"].ToString()))
                    {
                     

                        HtmlInputHidden htmlHideControl = new HtmlInputHidden();
                        htmlHideControl.ID = attrib;
                        frmObj.Controls.Add(htmlHideControl);
                    }

                    // Invisible controls become HiddenField instances that keep values off screen.
                    // Where the value comes from depends on the query string and the mode.
                    if (!System.Convert.ToBoolean(drPageCtrl["control_visible"].ToString() == "" ? "false" : drPageCtrl["control_visible"].ToString()))
                    {
                        HiddenField hf = new HiddenField();
                        hf.ID = attrib;
                        // Without PK (the case the header labels Add), the value comes from notes
                        // data on the ps_notes page set or from default_value. With PK it is
                        // filled from dsInput, in transaction document mode and on the first
                        // request only.
                        if (HttpContext.Current.Request.QueryString["PK"] == null )
                        {
                            //Quick Note
                            if (HttpContext.Current.Request.QueryString["pgs_id"] != null)
                            {
                                if (HttpContext.Current.Request.QueryString["pgs_id"].ToString().ToLower() == "ps_notes")
                                {
                                    hf.Value = GetNotesHiddenFieldData(attrib, dsePageInfoMain);
                                }
                                else
                                {
                                    if (drPageCtrl.Table.Columns.Contains("default_value"))
                                    {
                                        hf.Value = drPageCtrl["default_value"].ToString();

                                    }
                                }
                            }
                        }
                        else
                        {
                             // Skipped on postback, so ControlInit's transaction-document helper
                             // fills the field only on the first request.
                             if (dsInput != null && !frmObj.Page.IsPostBack)
                             {
                                string sValue ="";
                                Control control = hf; 
                                hf.Visible = true;
                                PCF.SetValuesforTransactionDocument("", dsInput, drTotalFields, ref sValue, frmObj, control_attrib, ref control, RowCnt,ref controlName);
                             }
                        }

                        // For af_row_id fields this replaces the value with the stored row id of
                        // the record at the same zero-based index.
                        if (dsInput != null)
                        {
                            UpdateAfrowidForTransactionDocumentPage(ref hf, dsInput, iRowCtr);
                        }

                        // Transaction document hidden fields go into
                        // ContentPlaceHolder3$UpdatePanel1 when that panel exists; otherwise the
                        // field is not added. On other pages the field is added directly to the
                        // form.
                        if (frmMainObj != null)
                        {
                            if (dsInput != null)
                            {
                                if (frmMainObj.FindControl("ContentPlaceHolder3$UpdatePanel1") != null)
                                {
                                    UpdatePanel updPnl = (UpdatePanel)frmMainObj.FindControl("ContentPlaceHolder3$UpdatePanel1");
                                    updPnl.ContentTemplateContainer.Controls.Add(hf);
                                }

                            }
                            else
                            {
                                if (drPageCtrl["control_id"].ToString().Trim() == "af_row_id")
                                {
                                    if (HttpContext.Current.Request.QueryString["CPY"] != null || HttpContext.Current.Request.QueryString["PK"] == null)
                                    {
                                        ScreenReader SR = new ScreenReader();
                                    }
                                }
                                frmMainObj.Controls.Add(hf);
                            }
                        }

                    }
                }


                // The delete right decides whether GeneratePageTable adds remove buttons to this
                // record.
                bool delete = objSec.getObjectRightsForUser(drPage["object_id"].ToString(), "Delete");

                //Add arrlist(Rows) data to control
                GeneratePageTable(arlHtmlCells, htaPageTable, drPage, RowCnt, intRowCnt, intStartFrom, delete, dsInputParent, droPageCtrl, drTotalFields, dsInput);
            }
            //
            //Add Total Fields to Page Table
            //
            if (dsInput!=null)
            {
                // The totals row is built first; it returns the column position of the last total
                // field and fills hsh with a position for each field. Tax rows use that last
                // position, while grand-total rows prefer the per-field positions in hsh.
                Hashtable hsh = new Hashtable();
                totalamount = AddTotalFields(htaPageTable, droPageCtrl, drTotalFields, dtaPage, intRowCnt, frmMainObj, htaPageTable,ref hsh);
                if (htaPageTable != null)
                {
                    AddTotalLabel(ref htaPageTable, totalamount);
                }
                CreateTaxFields(dsTax, htaPageTable, totalamount, frmObj);
                CreateGrandTotalFields(dsTax, htaPageTable, totalamount, frmObj, hsh);
                SetEventsForTransDocTaxFields(dsTax, ref htaPageTable, pageId);
                hsh = null;
            }
        }
        // Writes the rendered count into the hidden field so the next postback reads it back. The
        // field was created earlier in this method for multi-record pages.
        if (Multiple_Recs)
        {
            HtmlInputHidden hid = (HtmlInputHidden)FindControl(frmObj.Controls, "_sys" + pageId + "_RowCount");
            hid.Value = intRowCnt.ToString();
        }
        // Only the first batch wraps the page table in a row of the outer table. Later batches add
        // their rows to a table that is already placed.
        if (intStartFrom == 0)
        {
            HtmlTableCell c = new HtmlTableCell();
            c.Controls.Add(htaPageTable);
            HtmlTableRow r = new HtmlTableRow();
            r.Cells.Add(c);
            htaMain.Rows.Add(r);
        }
      
        return bRetval;
    }

    /// <summary>
    /// Builds one row aligned with the record grid: a leading spacer cell, then one cell per
    /// visible control. Columns that have a total definition get a right-aligned label with ID
    /// total_&lt;page&gt;_&lt;attrib&gt;. totpos counts visible controls, so it equals the cell
    /// index in grid rows. Example: visible a, b, c with a total on c record position 3 under key
    /// page_c. Returns the last matched position, or 0 if none matched or if an exception was
    /// logged.
    /// </summary>
    private int AddTotalFields(HtmlTable ht, DataRow[] dr, DataRow[] totalfield, DataTable dtaPage, int rowcount, HtmlForm frm, HtmlTable htapagetable,ref Hashtable hshtotals)
    {
        HtmlTableRow htrTotalsRow = new HtmlTableRow();
        HtmlTableCell htcGrandTotalCell = new HtmlTableCell();
        


        int ret = 0;
        int totpos = 0;
        try
        {
            // With no total definitions the row stays empty, but it is still appended to the
            // table.
            if (totalfield.Length > 0)
            {
                htrTotalsRow.Controls.Add(htcGrandTotalCell);
                for (int i = 0; i < dr.Length; i++)
                {
                    htcGrandTotalCell = new HtmlTableCell();
                    if (System.Convert.ToBoolean(dr[i]["control_visible"].ToString() == "" ? "false" : dr[i]["control_visible"].ToString()))
                    {
                        totpos++;
                    }
                    for (int iFand = 0; iFand < totalfield.Length; iFand++)
                    {
                        if (dr[i]["control_attrib_id"].ToString().ToLower() == totalfield[iFand]["attrib_id"].ToString().ToLower())
                        {
                            Label lb = new Label();
                            lb.CssClass = "controllabelfont";
                            lb.Text = "&nbsp;";
                            string page_id = totalfield[iFand]["attrib_id"].ToString();
                            string pageid = dtaPage.Rows[0]["page_id"].ToString();
                            lb.ID = "total_" + pageid + "_" + page_id;
                            htcGrandTotalCell.Controls.Add(lb);
                            htcGrandTotalCell.Align = "Right";
                            if (hshtotals != null && !hshtotals.Contains(pageid + "_" + page_id))
                            {
                                hshtotals.Add(pageid + "_" + page_id, totpos);
                            }

                            ret = totpos;

                        }
                        if (System.Convert.ToBoolean(dr[i]["control_visible"].ToString() == "" ? "false" : dr[i]["control_visible"].ToString()))
                        {
                            // Visible columns get cell IDs td_trans_doc_sub_total_<position>.
                            // AddTotalLabel uses these IDs to find the cell to the left of the
                            // last total.
                            htcGrandTotalCell.ID = "td_trans_doc_sub_total_" + totpos;
                            htrTotalsRow.Controls.Add(htcGrandTotalCell);
                        }
                    }
                }
            }

            ht.Controls.Add(htrTotalsRow);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error Add Total Fields :" + ex.Message);
        }
        return ret;

    }

    private void GetTotalAmount(string pageid, int rowcount, System.Web.UI.HtmlControls.HtmlForm frmobj, System.Web.UI.HtmlControls.HtmlTable htapagetable)
    {
        for (int i = 1; i < rowcount; i++)
        {
            TextBox txtCrtlSeq = (TextBox)FindControl(frmobj.Controls, "p_pg_ctr_");
            TextBox txtCrtlSeq1 = (TextBox)FindControl(frmobj.Controls, "ctl00_ContentPlaceHolder3_p_pg_ctr_control_seq_1");
            TextBox txtCrtlSeq2 = (TextBox)FindControl(frmobj.Controls, "p_pg_ctr_control_seq_1");
            HtmlTable pagetable = (HtmlTable)FindControl(frmobj.Controls, "ctl00_ContentPlaceHolder3_tbl_p_pg_ctr");
            Control c = htapagetable.FindControl("ctl00_ContentPlaceHolder3_p_pg_ctr_control_seq_1");
            Control c2 = frmobj.FindControl("ctl00_ContentPlaceHolder3_p_pg_ctr_control_bind_id_6");
        }

    }

    /// <summary>
    /// Acts only on hidden fields whose ID contains af_row_id. It copies af_row_id from input row
    /// j, or a key from ScreenReader.getHashKey when that value is empty. An index past the input
    /// rows, such as a freshly added record, throws inside the try, and the field keeps the value
    /// it already had.
    /// </summary>
    private void UpdateAfrowidForTransactionDocumentPage(ref HiddenField hf, DataSet dsInput, int j)
    {
        if (hf.ID.Contains("af_row_id"))
        {
            ScreenReader SR = new ScreenReader();
            if (dsInput != null && dsInput.Tables.Count > 0 && dsInput.Tables[0].Rows.Count > 0)
            {

                try
                {
                    hf.Value = dsInput.Tables[0].Rows[j]["af_row_id"].ToString();
                    if (dsInput.Tables[0].Rows[j]["af_row_id"].ToString() == "")
                    {
                        hf.Value = SR.getHashKey();
                    }
                }
                catch
                {


                }
            }
            SR = null;
        }
    }

    /// <summary>
    /// On transdoc.aspx, writes one ",id:name," pair per is_primary attribute into hfrequiredfield.
    /// For example, qty/Quantity and price/Price give ",qty:Quantity,,price:Price,". On other URLs
    /// the field is set to an empty string. Nothing happens without dsInput or without the field on
    /// the form.
    /// </summary>
    private void AddRequiredFieldValuesToHiddenVariable(DataSet dsInput, HtmlForm frmObj, DataRow[] drPrKeys)
    {
        try
        {
            if (dsInput != null)
            {
                HiddenField reqfields = (HiddenField)FindControl(frmObj.Controls, "hfrequiredfield");
                if (reqfields != null)
                {
                    string strfieldids = "";
                    if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
                    {
                        for (int i = 0; i < drPrKeys.Length; i++)
                        {
                            strfieldids += "," + drPrKeys[i]["attrib_id"].ToString()+":"+drPrKeys[i]["attrib_name"].ToString()+",";
                        }
                    }
                    reqfields.Value = strfieldids;
                }
            }
        }
        catch
        {
        }

    }

    /// <summary>
    /// Builds one caption row: a leading blank cell that lines up with the record-number column,
    /// then a Grid_Header_Cell label lb_&lt;attrib&gt; for each control whose control_visible is
    /// 'true'. The owner_id label, and the label matching the most recently found page-key
    /// attribute, are hidden. Their cells stay, so columns remain aligned.
    /// </summary>
    private void AddTransDocCaptions(HtmlTable htaPageTable, DataRow[] droPageCtrl, DataTable dtaPageKeys)
    {
        HtmlTableCell htaPagecell = new HtmlTableCell();
        htaPagecell.Width = "100%";
        HtmlTableRow htaCaptionRow = new HtmlTableRow();
        string attribId = "";
        htaPagecell = new HtmlTableCell();
        htaPagecell.Controls.Add(new LiteralControl("&nbsp;"));
        htaCaptionRow.Controls.Add(htaPagecell);
        for (int i = 0; i < droPageCtrl.Length; i++)
        {
            if (droPageCtrl[i]["control_visible"].ToString().ToLower() == "true")
            {
                
                DataRow[] drPk = dtaPageKeys.Select("attrib_id='" + droPageCtrl[i]["control_attrib_id"].ToString() + "'");
                if (drPk.Length > 0)
                {
                    attribId = drPk[0]["attrib_id"].ToString().ToLower();
                }
                htaPagecell = new HtmlTableCell();
                Label lbl10 = new Label();
                lbl10.CssClass = "controllabelfont";
                lbl10.ID = "lb_" + droPageCtrl[i]["control_attrib_id"].ToString();
                lbl10.Text = droPageCtrl[i]["control_name"].ToString() + "&nbsp;";
                if (droPageCtrl[i]["control_attrib_id"].ToString().ToLower() == attribId || droPageCtrl[i]["control_attrib_id"].ToString().ToLower() == "owner_id")
                {
                    lbl10.Visible = false;
                }
                htaPagecell.Controls.Add(lbl10);
                htaPagecell.Attributes.Add("class", "Grid_Header_Cell");
                htaCaptionRow.Controls.Add(htaPagecell);
            }
        }
        htaPageTable.Controls.Add(htaCaptionRow);
    }

    /// <summary>
    /// Returns every sy_trans_doc_totals row for the page. If the query fails, the error is logged
    /// and null is returned; AssignTotalFieldEvents checks for null, and AddTotalFields logs the
    /// error when it reads Length.
    /// </summary>
    public DataRow[] getTotalFields(string pageid)
    {
        DataSet dsSQuery = new DataSet();
        DataRow[] drTotalFields = null;
        try
        {
            string strQuery = "select * from sy_trans_doc_totals where page_id = '" + escapeSql(pageid) + "'";
            dsSQuery = HDD.GetDataset(strQuery);
            drTotalFields = dsSQuery.Tables[0].Select();
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error getTotalFields :" + ex.Message);
        }
        return drTotalFields;
    }

    /// <summary>
    /// Two steps per control. If the control has a section name, addDistinctSectionNameCell adds a
    /// header for the first control of that section. Then, when is_section is set, the current
    /// partial row is padded with blank cells to a full row. Row width is control_per_row, doubled
    /// in page view 2. Example: control_per_row 3, view 1 and 4 cells so far give 4 % 3 = 1, so 2
    /// blanks are added to reach 6.
    /// </summary>
    private void addSection(ref ArrayList arlHtmlCells, string strPageView, DataRow droPageControl, DataRow droPage, ref ArrayList arlsectionDistinctName)
    {
        string strSectioID;
        //Add the section header cell based on section name
        if (droPageControl.Table.Columns.Contains("section_name"))
        {
            if (droPageControl["section_name"].ToString().ToLower() != "")
            {
                strSectioID = droPageControl["section_name"].ToString();
                addDistinctSectionNameCell(ref arlsectionDistinctName, strSectioID, ref arlHtmlCells, droPage, strPageView);
            }
        }


        //Add new row if is_section control is true and there a no fields are added in row.
        if (droPageControl.Table.Columns.Contains("is_section"))
        {
            if (droPageControl["is_section"].ToString().ToLower() == "false")
                return;
            if (droPageControl["is_section"].ToString().ToLower() == "0")
                return;
            if (droPageControl["is_section"].ToString().ToLower() == "")
                return;
        }
        else
        {
            return;
        }

        int intControlPerRow = 0;
        int remainingCellInRow = 0;
        // An empty or DBNull control_per_row uses the global default. A value of 0 makes the
        // modulo below throw DivideByZeroException.
        if (droPage["control_per_row"].ToString() == "")
        {
            intControlPerRow = GlobalValues.DefaultControlPerRow;
        }
        else
        {
            intControlPerRow = System.Convert.ToInt32(droPage["control_per_row"].ToString());
        }
        int rows = 1;
        if (strPageView == "2")
        {
            rows = 2;
        }
        remainingCellInRow = arlHtmlCells.Count % (intControlPerRow * rows);

        if (remainingCellInRow == 0)
            return;

        remainingCellInRow = (intControlPerRow * rows) - remainingCellInRow;
        //Add cells to make halwy the row 
        for (int i = 0; i < remainingCellInRow; i++)
        {
            HtmlTableCell htcCell = new HtmlTableCell();
            htcCell.Controls.Add(new LiteralControl("&nbsp;"));
            arlHtmlCells.Add(htcCell);
        }
    }

    /// <summary>
    /// Compares against the sections already seen in this record, ignoring case. For a new section
    /// it pads the current partial row to full width, then appends a full row of cells whose first
    /// cell has the ID and the literal text pe_sectionheader_&lt;name&gt;. GeneratePageTable
    /// recognises that text and turns the row into a collapsible header. Example: width 4 and 6
    /// existing cells give 2 blanks, then 4 header cells, ending at 12.
    /// </summary>
    private void addDistinctSectionNameCell(ref ArrayList arlSectionDistinctName, string strSectionName, ref ArrayList arlHtmlCells, DataRow droPage, string strPageView)
    {
        bool bFound = false;

        foreach (string cell in arlSectionDistinctName)
        {
            if (cell.ToLower() == strSectionName.ToLower())
                bFound = true;
        }


        if (bFound == false)
        {
            //AddRow cell to the arraylist
            arlSectionDistinctName.Add(strSectionName);

            int intControlPerRow = 0;
            int remainingCellInRow = 0;
            if (droPage["control_per_row"].ToString() == "")
            {
                intControlPerRow = GlobalValues.DefaultControlPerRow;
            }
            else
            {
                intControlPerRow = System.Convert.ToInt32(droPage["control_per_row"].ToString());
            }
            int rows = 1;
            if (strPageView == "2")
            {
                rows = 2;
            }
            remainingCellInRow = arlHtmlCells.Count % (intControlPerRow * rows);

            //Add cells to make halwy the row 
            if (remainingCellInRow != 0)
            {
                remainingCellInRow = (intControlPerRow * rows) - remainingCellInRow;
                //Add cells to make halwy the row 
                for (int i = 0; i < remainingCellInRow; i++)
                {
                    HtmlTableCell htcCell = new HtmlTableCell();
                    htcCell.Controls.Add(new LiteralControl("&nbsp;"));
                    arlHtmlCells.Add(htcCell);
                }
            }

            int colspan = 0;
            colspan = intControlPerRow * rows;

            for (int i = 0; i < colspan; i++)
            {
                HtmlTableCell htcCell = new HtmlTableCell();
                if (i == 0)
                {
                    htcCell.ID = "pe_sectionheader_" + strSectionName;
                    htcCell.Controls.Add(new LiteralControl("pe_sectionheader_" + strSectionName));
                }
                else
                {
                    htcCell.Controls.Add(new LiteralControl("&nbsp;"));
                }
                arlHtmlCells.Add(htcCell);
            }
        }
    }

    /// <summary>
    /// Returns the stored text for the key, or an empty string when the key is absent. A stored
    /// null value makes ToString throw, and the catch also turns that into an empty string.
    /// </summary>
    private string getValueFromKey(Hashtable ht, string keyName)
    {
        try
        {
            if (ht.ContainsKey(keyName))
            {
                return ht[keyName].ToString();
            }
            else
            {
                return "";
            }
        }
        catch (Exception e)
        {
            return "";
        }
    }
    
    /// <summary>
    /// Returns false when the query string has VMODE=1 and true otherwise. Callers treat true as
    /// allowing remove buttons and editable tax controls.
    /// </summary>
    private bool isViewMode()
    {
        if (HttpContext.Current.Request.QueryString["VMODE"] != null && HttpContext.Current.Request.QueryString["VMODE"] == "1")
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Parses with the invariant culture. When asked, or when the query string has no PK, it
    /// converts to UTC; DateTime treats a parsed time with unspecified kind as local for this.
    /// Otherwise the parsed time is returned unchanged. Both results use the current culture's
    /// default DateTime format. Input that fails to parse is returned as given.
    /// </summary>
    public string getDateValues(string strFldValue, bool convertToUniversal)
    {
        try
        {
            if (convertToUniversal)
            {
                DateTime dt = System.DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture);
                DateTime utcDate = dt.ToUniversalTime();    /* using ToUniversalTime method to store in UTC format */
                return utcDate.ToString();
            }
            else if (HttpContext.Current.Request.QueryString["PK"]==null) 
            {
                DateTime dt = System.DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture);
                DateTime utcDate = dt.ToUniversalTime();    /* using ToUniversalTime method to store in UTC format */
                return utcDate.ToString();
            }
            else
            {
                return System.DateTime.Parse(strFldValue, System.Globalization.CultureInfo.InvariantCulture).ToString();
            }
        }
        catch (Exception e)
        {
            return strFldValue;
        }
    }
    //This function fetches user setting for a mapped database field
    public string getUserSetting(string SourceTableName, string SourceFieldName, string LookupTableName, string LookupFieldName, string MappingFieldName)
    {
        // Two-step lookup. It reads SourceFieldName from SourceTableName for the session's
        // user_id, then reads LookupFieldName from LookupTableName where MappingFieldName equals
        // that value. getUsersDateTime, for example, goes from sy_usr.time_zone to
        // sy_timezone.utc_offset. An empty first result, or any exception such as no userid in
        // session, gives an empty string.
        string retVal = "";

        try
        {
            //get
            retVal = HDD.GetColumnValue(SourceTableName, SourceFieldName, "user_id = '" + System.Web.HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "'");

            if (retVal != "")
            {
                //based on value do
                retVal = HDD.GetColumnValue(LookupTableName, LookupFieldName, MappingFieldName + "='" + escapeSql(retVal) + "'");
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : getUserSetting : " + e.Message);
            retVal = "";
        }

        return retVal;
    }

    /// <summary>
    /// Same first step as the single-field overload, then one query selects all LookupFieldNames
    /// and returns the first row's values in column order. An empty name list returns an empty list
    /// without touching the database. A lookup that finds no row throws at Rows[0] before anything
    /// is added, so the logged result is an empty list.
    /// </summary>
    public ArrayList getUserSetting(string SourceTableName, string SourceFieldName, string LookupTableName, ArrayList LookupFieldNames, string MappingFieldName)
    {
        ArrayList retVal = new ArrayList();
        if (LookupFieldNames.Count < 1)
        {
            return retVal;
        }

        string sourceValue = "";
        string lookupFields = "";

        try
        {
            //get
            sourceValue = HDD.GetColumnValue(SourceTableName, SourceFieldName, "user_id = '" + System.Web.HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "'");

            if (sourceValue != "")
            {
                //get the column list
                int i = 0;
                for (i = 0; i < LookupFieldNames.Count; i++)
                {
                    lookupFields += LookupFieldNames[i].ToString() + ",";
                }
                // Removes the trailing separator: names a and b build "a,b," and end as "a,b".
                lookupFields = lookupFields.TrimEnd(',');

                //now get the row
                DataTable dt = HDD.GetDataTable("select " + lookupFields + " from " + LookupTableName + " where " + MappingFieldName + "='" + escapeSql(sourceValue) + "'");

                //datatable to arraylist
                if (dt != null)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        retVal.Add(dt.Rows[0][dc.ColumnName].ToString());
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : getUserSetting : " + e.Message);
        }

        return retVal;
    }

    /// <summary>
    /// currencyCode[0]=user currency rate
    /// currencyCode[1]=user currency code
    /// currencyCode[2]=corporate currency rate
    /// </summary>
    /// <param name="originalValue"></param>
    /// <param name="currencyCode"></param>
    /// <returns></returns>
    public string manageCurrency(string originalValue, ArrayList currencyCode)
    {
        // Computes value × corporate rate ÷ user rate and formats the result with the user's
        // currency code. Example: 100 with user rate 2 and corporate rate 1 gives 50. An empty
        // value counts as 0 and an empty user rate as 1. Parse errors inside the try are logged,
        // and the original string is returned.
        if (currencyCode.Count < 1)
        {
            return originalValue;
        }
        if (currencyCode.Count < 2)
        {
            LogWriter.WriteLog("No Corporate currency defined.");
            return originalValue;
        }

        string retVal = originalValue;
        double d_originalValue = 0;
        double d_sUserCurCode = 0;
        double d_corpCurCode = 0;
        double d_sCurCode = 0;

        // The corporate rate is parsed before the try. A list with fewer than three entries, or a
        // non-numeric rate, therefore throws to the caller instead of being logged.
        d_corpCurCode = double.Parse(currencyCode[2].ToString()); //Corporate Currency = 1

        try
        {
            d_originalValue = originalValue == "" ? 0 : double.Parse(originalValue);
            d_sUserCurCode = currencyCode[0].ToString() == "" ? 1 : double.Parse(currencyCode[0].ToString());
            d_sCurCode = d_originalValue * d_corpCurCode / d_sUserCurCode;
            retVal = getValueInUserCurrency(d_sCurCode);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("manageCurrency : Error : " + e.Message);
        }

        return retVal;
    }

    /// <summary>
    /// Prefixes the amount, formatted by Localization, with the user's currency code and a space.
    /// </summary>
    private string getValueInUserCurrency(double e)
    {
        string strCurValue = "";
        Localization objLoc = new Localization();
        strCurValue = objLoc.getUserCurrencyCode() + " " + objLoc.getUserCurrency(e);
        objLoc = null;
        return strCurValue;
    }

    /// <summary>
    /// Returns c_rate from the row flagged c_iscorporate=1. A null DataSet gives 1. A missing
    /// table, no rows or an unparseable rate is logged and also gives 1.
    /// </summary>
    public double getCorporateCurrency()
    {
        try
        {
            DataSet dsCur = new DataSet();
            //To get User Currency value
            dsCur = HDD.GetDataset("select c_rate from sy_currency where c_iscorporate=1");
            if (dsCur != null)
            {
                return double.Parse(dsCur.Tables[0].Rows[0][0].ToString());
            }
            else
            {
                return 1;
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("manageCurrency : Error : " + e.Message);
        }
        return 1; // dummy return
    }

    //This function formats the date values. If user's not defined then values stored in date fields are formatted to
    //company's global date format+hh:mm:ss
    private string getDTFormat4user()
    {
        Localization objLoc = new Localization();
        string strDTFormat = objLoc.getDateFormat() + " hh:mm tt";
        objLoc = null;
        return strDTFormat;
    }

    //server-time to GMT ( sUTC_Offset: Server's offset from GMT)
    //GMT to user-time ( sUTC_Offset: User's offset from GMT)
    public string getUsersDT(string Value, string sUTC_Offset)
    {
        // Delegates the conversion to Localization.getDateTime4TimeZone with both trailing flags
        // false.
        string returnVal = "";
        Localization objLoc = new Localization();
        returnVal = objLoc.getDateTime4TimeZone(Value, sUTC_Offset, false, false);
        objLoc = null;
        return returnVal;
    }

    /// <summary>
    /// Shifts a date-time back by an offset string whose first character is its sign, such as
    /// "+5.30" or "-3". The part before the dot is hours and the part after it is whole minutes;
    /// both take the sign. Example: 10:00 with "+5.30" gives 04:30, and with "-3" gives 13:00.
    /// Because the first character is always dropped, an unsigned "5.30" yields 0 hours and 30
    /// minutes. An empty Value is returned as is, and parse errors return Value unchanged.
    /// </summary>
    public string getGMT(string Value, string sUTC_Offset)
    {
        string returnVal = "";

        try
        {
            string strUTCHourOffset = "";
            string strUTCMinOffset = "";
            if (Value == "")
                return Value;
            if (sUTC_Offset != "")
            {
                if (sUTC_Offset.IndexOf('.') != -1)
                {
                    strUTCHourOffset = sUTC_Offset.Substring(1, sUTC_Offset.IndexOf('.') - 1);
                    strUTCMinOffset = sUTC_Offset.Substring(sUTC_Offset.IndexOf('.') + 1, sUTC_Offset.Length - sUTC_Offset.IndexOf('.') - 1);
                }
                else
                {
                    strUTCHourOffset = sUTC_Offset.Substring(1, sUTC_Offset.Length - 1);
                }

                if (sUTC_Offset.StartsWith("-"))
                {
                    strUTCHourOffset = "-" + strUTCHourOffset;
                    if (strUTCMinOffset != "")
                    {
                        strUTCMinOffset = "-" + strUTCMinOffset;
                    }
                }
            }
            if (strUTCHourOffset == "")
            {
                strUTCHourOffset = "0";
            }

            DateTime dt = DateTime.Parse(Value);

            dt = dt.AddHours(-System.Convert.ToDouble(strUTCHourOffset));               //because GMT value is first converted to its server value & then to user's timezone
            if (strUTCMinOffset != "")
            {
                dt = dt.AddMinutes(-System.Convert.ToDouble(strUTCMinOffset));             //because GMT value is first converted to its server value & then to user's timezone
            }
            returnVal = dt.ToString();

        }
        catch (Exception e)
        {
            LogWriter.WriteLog("getUsersDT : Error : " + e.Message);
            returnVal = Value;
        }

        return returnVal;
    }


    /// <summary>
    /// Reads the user's utc_offset through the sy_usr.time_zone and sy_timezone lookup, then
    /// converts Value with getUsersDT. A user with no setting passes an empty offset through.
    /// </summary>
    public string getUsersDateTime(string Value)
    {
        string returnVal = "";

        try
        {
            string utcOffset = getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
            returnVal = getUsersDT(Value, utcOffset);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("getUsersDT : Error : " + e.Message);
            returnVal = Value;
        }

        return returnVal;
    }

    /// <summary>
    /// Lays the flat cell list into rows of width control_per_row, doubled in page view 2. Each row
    /// starts with a cell holding the record number or a blank, then the control cells, then a
    /// trailing cell. On a multi-record page, the trailing cell of a record's last row gets a
    /// remove button when there is more than one record, isViewMode is true and the user may
    /// delete. Marker cells for a section header take a full row width and become a header row
    /// instead.
    /// </summary>
    private bool GeneratePageTable(ArrayList arlHtmlCells, HtmlTable htaPageTable, DataRow droPage, int intCurrentRow, int intTotalRow, int intStartFrom, bool Delete, DataSet dsControlEvents, DataRow[] droPageCtrl, DataRow[] drtotals,System.Data.DataSet dsInput)
    {
        bool bRetval = true;
        //	Control Per Row is picked up from Page Master
        bool bAddClone = System.Convert.ToBoolean(droPage["multiple_recs_page"].ToString());

        string sPageId = droPage["page_id"].ToString();

  
        string sPageView = "";
        string txtBoxInputMask = "";
        DataRow[] drpgctrl = null;
        //Get Control Events
        if (dsControlEvents != null && dsControlEvents.Tables.Count > 0 && dsControlEvents.Tables.Contains("ControlEvents") && dsControlEvents.Tables["ControlEvents"].Rows.Count > 0)
        {
            // ControlEvents rows, when present in the page metadata, drive the client-side
            // handlers that SetEventsforControl adds to each cell.
            drpgctrl = dsControlEvents.Tables["ControlEvents"].Select();
        }

        if (droPage["page_view"] == System.DBNull.Value)
        {
            sPageView = GlobalValues.DefaultPageView;
        }
        else
        {
            sPageView = droPage["page_view"].ToString();
        }

        int intControlPerRow = 0;

        if (droPage["control_per_row"] == System.DBNull.Value)
        {
            intControlPerRow = GlobalValues.DefaultControlPerRow;
        }
        else
        {
            intControlPerRow = System.Convert.ToInt32(droPage["control_per_row"].ToString());
        }

        if (sPageView == "2")
        {
            intControlPerRow = intControlPerRow * 2;

        }

        // When the second record is appended, the first record's last row gets its remove button
        // now. That record was rendered when it was the only one, so it had none. The button goes
        // into cell control_per_row+1, the trailing cell after the number cell and the control
        // cells.
        if (intStartFrom > 0 && intCurrentRow==2 && isViewMode())
        {
            if (Delete)
            {
                if (dsInput!=null)
                {
                    ImageButton btnRemoveObj = new ImageButton();
                    btnRemoveObj.ID = "btn_" + sPageId + "_Remove_1";
                    btnRemoveObj.CausesValidation = false;
                    btnRemoveObj.ImageUrl = "Images/delete.GIF";
                    btnRemoveObj.ToolTip="Delete";
                    btnRemoveObj.Click += new System.Web.UI.ImageClickEventHandler(this.btnRemoveimgObj_Click);
                    btnRemoveObj.OnClientClick = "javascript:" + "updateclickstatus('del'); return RemoveRow('" + sPageId + "','1')";
                    htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intControlPerRow + 1].Controls.Clear();
                    htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intControlPerRow + 1].Controls.Add(btnRemoveObj);
                }
                else
                {
                    Button btnRemoveObj = new Button();
                    btnRemoveObj.ID = "btn_" + sPageId + "_Remove_1";
                    btnRemoveObj.Text = "Remove";
                    btnRemoveObj.Click += new System.EventHandler(this.btnRemoveObj_Click);
                    btnRemoveObj.OnClientClick = "javascript:" + "RemoveRow('" + sPageId + "','1'); __doPostBack('" + btnRemoveObj.ID + "','');";
                    btnRemoveObj.UseSubmitBehavior = false;
                    htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intControlPerRow + 1].Controls.Clear();
                    htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intControlPerRow + 1].Controls.Add(btnRemoveObj);
                }
            }
        }



        string strSectionHeaderId = string.Empty;
        bool bshouldAddEmpSec = false;

        // The index advances by one full row width per pass, whether the pass produced a header
        // row or a data row.
        for (int arlCtr = 0; arlCtr < arlHtmlCells.Count; )
        {

            // A cell holding a single LiteralControl whose text starts with pe_sectionheader_
            // marks a header. The marker sections __MB_EMPTY_SECTION and __SYS_VAR__ use up their
            // row without any output.
            HtmlTableCell htaCell = (HtmlTableCell)(arlHtmlCells[arlCtr]);

            //Append section header row if htmlcell contains caption and it is first element of the 
            //arraylist.
            if (htaCell.Controls.Count == 1 && checkandAppendSectionHeader(ref htaPageTable, intControlPerRow, sPageId + "_" + intCurrentRow, htaCell, ref strSectionHeaderId))
            {
                // On a multi-record page, a header at the very start of the record moves the
                // record number onto the next data row.
                if (bAddClone && arlCtr == 0)
                {
                    bshouldAddEmpSec=true;
                }
                arlCtr += intControlPerRow;
            }
            else
            {

                HtmlTableRow htapageRow = new HtmlTableRow();
                HtmlTableCell htapageCell = new HtmlTableCell();


                if (bshouldAddEmpSec)
                {
                    htapageCell.Controls.Add(new LiteralControl(intCurrentRow.ToString()));
                    bshouldAddEmpSec = false;
                }
                else
                {
                    htapageCell.Controls.Add(new LiteralControl("&nbsp;"));
                }


                // Row IDs combine the latest section marker, page, record number and cell index,
                // for example pe_sectionheader_Main_p_2__Child4. Before any header the marker part
                // is empty.
                htapageRow.ID = strSectionHeaderId + "_" + sPageId + "_" + intCurrentRow + "__Child" + arlCtr;
                htapageRow.Cells.Add(htapageCell);

                for (int c = arlCtr; c < arlCtr + intControlPerRow; c++)
                {
                    htapageCell = new HtmlTableCell();
                    if (c < arlHtmlCells.Count)
                    {
                        htapageCell = (HtmlTableCell)(arlHtmlCells[c]);
                        AssignTotalFieldEvents(ref htapageCell, drtotals, sPageId);
                        SetEventsforControl(ref htapageCell, drpgctrl, sPageId);

                        // On transdoc.aspx pages without dsInput and with page view 1, each filled
                        // cell is wrapped in a 250px single-row sub-table.
                        if (dsInput == null && HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
                        {
                            if (htapageCell.Controls.Count > 0)
                            {
                                if (sPageView == "1")
                                {

                                    HtmlTable tblSubTable = new HtmlTable();
                                    tblSubTable.CellSpacing = 0;
                                    tblSubTable.CellPadding = 0;
                                    tblSubTable.Border = 0;
                                    tblSubTable.CellSpacing = 5;
                                    tblSubTable.Width = "250px";

                                    HtmlTableRow tblCaptionTableRow = new HtmlTableRow();
                                    HtmlTableCell tblCaptionTableCell = new HtmlTableCell();
                                    // The original cell moves into the sub-table, and a new outer
                                    // cell holds that sub-table.
                                    tblCaptionTableCell = htapageCell;
                                    tblCaptionTableCell.Align = "left";
                                    tblCaptionTableRow.Controls.Add(tblCaptionTableCell);

                                    htapageCell = new HtmlTableCell();
                                    htapageCell.Style.Add(HtmlTextWriterStyle.Left, "2px");
                                    tblSubTable.Controls.Add(tblCaptionTableRow);

                                    htapageCell.Controls.Add(tblSubTable);
                                }

                            }
                        }

                    }
                    else
                    {
                        htapageCell.Controls.Add(new LiteralControl("&nbsp;"));
                    }

                    if (dsInput == null && HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
                    {
                        // Under the same transdoc.aspx and view-1 condition, the last column of
                        // each row is right-aligned and its class cleared, unless the row has a
                        // single column.
                        if (intControlPerRow != 1 && sPageView == "1" && c == (arlCtr + intControlPerRow) - 1)
                        {
                            htapageCell.Align = "Right";
                            htapageCell.Attributes.Add("class", "");
                        }
                    }

                    htapageRow.Cells.Add(htapageCell);
                }

                //Add dynamic remove row button
                htapageCell = new HtmlTableCell();
                // Remove buttons go only on the last row of a record, which is the row where
                // arlCtr plus the width reaches the end of the list.
                if (arlCtr + intControlPerRow >= (arlHtmlCells.Count) && bAddClone != false)
                {
                    if (intTotalRow > 1 && isViewMode() && Delete != false)
                    {
                        // Transaction documents use a LinkButton showing a delete image that
                        // changes to a loading image when clicked. Other pages use a Remove button
                        // that posts back through __doPostBack. Both call the client RemoveRow
                        // with the page id and the record number.
                        if (dsInput != null)
                        {
                            LinkButton btnRemoveObj = new LinkButton();
                            btnRemoveObj.ID = "btn_" + sPageId + "_Remove_" + intCurrentRow;
                            btnRemoveObj.CausesValidation = false;
                            btnRemoveObj.ToolTip = "Remove";
                            btnRemoveObj.Style.Add("text-decoration", "none");
                            btnRemoveObj.Style.Add("border", "none");
                            btnRemoveObj.Text = "<img id=\"imgDel_" + sPageId + "_Remove_" + intCurrentRow + "\" src=\"Images/delete.GIF\" style=\"border:none;\"></img>";
                            string ctrlname = "imgDel_" + sPageId + "_Remove_" + intCurrentRow;
                            btnRemoveObj.OnClientClick = "javascript:" + "if(document.getElementById('" + ctrlname + "')!=null){document.getElementById('" + ctrlname + "').src='Images/load.GIF';} updateclickstatus('del');  RemoveRow('" + sPageId + "','" + intCurrentRow + "');";
                            btnRemoveObj.Click += new System.EventHandler(this.btnlnkRemove_Click);
                            htapageCell.Controls.Add(btnRemoveObj);
                        }
                        else
                        {
                            Button btnRemoveObj = new Button();
                            btnRemoveObj.ID = "btn_" + sPageId + "_Remove_" + intCurrentRow;
                            btnRemoveObj.Text = "Remove";
                            btnRemoveObj.Click += new System.EventHandler(this.btnRemoveObj_Click);
                            btnRemoveObj.OnClientClick = "javascript:" + "RemoveRow('" + sPageId + "','" + intCurrentRow + "'); __doPostBack('" + btnRemoveObj.ID + "','');";
                            btnRemoveObj.UseSubmitBehavior = false;
                            htapageCell.Controls.Add(btnRemoveObj);
                        }
                    }
                    else
                    {
                        htapageCell.Controls.Add(new LiteralControl("&nbsp;"));
                    }
                }
                else
                {
                    htapageCell.Controls.Add(new LiteralControl("&nbsp;"));
                }


                htapageRow.Cells.Add(htapageCell);


                htapageRow.VAlign = "middle";
               if (dsInput != null)
               {
                   htapageRow.Attributes.Add("class", "Dynamic_TransDocHtmlTableCell");
               }
               else
               {
                   htapageRow.Attributes.Add("class", "Dynamic_HtmlTableCell");
               }

                htaPageTable.Rows.Add(htapageRow);
                arlCtr += intControlPerRow;
            }

        }

        return bRetval;
    }

    /// <summary>
    ///  Check whether the current HtmlCell contains a section header. If it is section header then append a row containing
    ///  section header text. 
    /// </summary>
    /// <param name="htaPageTable"></param>
    /// <param name="colspan"></param>
    /// <param name="intCurrentRow"></param>
    /// <param name="ccell"></param>
    /// <param name="strSectionName">returns contenet of sectioname+id</param>
    /// <returns></returns>
    private bool checkandAppendSectionHeader(ref HtmlTable htaPageTable, int colspan, string intCurrentRow, HtmlTableCell ccell, ref string strSectionName)
    {
        // Returns true for any marker cell, so the caller skips a full row. appendSectionHeader
        // runs only for named sections. strSectionName receives the full marker text even for the
        // two hidden markers.
        try
        {
            if (ccell.Controls[0] is LiteralControl)
            {
                string s = ccell.InnerText;
                if (s.StartsWith("pe_sectionheader_"))
                {
                    strSectionName = s;
                    if (checkForEmptySection(s))
                    {
                        appendSectionHeader(ref htaPageTable, colspan, s, intCurrentRow.ToString());
                        return true;
                    }
                    return true;
                }
            }
            return false;
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error in checkandAppendSectionHeader function. Error " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns false for the two marker sections so they never get a header row. The text is
    /// trimmed before comparing.
    /// </summary>
    private bool checkForEmptySection(string strSectionNameWithId)
    {
        if (strSectionNameWithId.Trim() == "pe_sectionheader___MB_EMPTY_SECTION" || strSectionNameWithId.Trim() == "pe_sectionheader___SYS_VAR__")
            return false;
        return true;
    }

    /// <summary>
    /// Adds a three-cell row: a blank cell, a header cell spanning colspan with the section name
    /// and a collapse image, and a blank trailing cell. This matches the number/controls/remove
    /// layout of data rows. Example: marker pe_sectionheader_Billing with row key p_2 gives row ID
    /// pe_sectionheader_Billing_p_2 and image ID ExpandCollapseImagepe_sectionheader_Billing_p_2.
    /// Clicking the row passes the image and the row ID to ExpandandCollapseSection.
    /// </summary>
    private void appendSectionHeader(ref HtmlTable htaPageTable, int colspan, string sectionnamewithid, string intCurrentRow)
    {
        string sectionname="";
        string partialname = "pe_sectionheader_";
        string id = "";
        
        //Get section name from sesction name+id variable just to display on screen
        sectionname = sectionnamewithid.Substring(partialname.Length, sectionnamewithid.Length - partialname.Length);

        HtmlTableRow htaRow = new HtmlTableRow();
        HtmlTableCell htaCell = new HtmlTableCell();
        htaCell.Controls.Add(new LiteralControl("&nbsp;"));
        htaRow.Cells.Add(htaCell);

        htaCell = new HtmlTableCell();
        htaCell.ColSpan = colspan;
        id = sectionnamewithid + "_" + intCurrentRow;
        htaCell.Attributes.Add("class", "Dynamic_PageSectionHeaderRow");

        //label for section name
        Panel panel = new Panel();
        panel.Attributes.Add("class", "Dynamic_PageSectionHeaderName");
        panel.Controls.Add(new LiteralControl(sectionname));
        htaCell.Controls.Add(panel);

        Panel panel1 = new Panel();
        panel1.Attributes.Add("class", "Dynamic_PageSectionHeaderIconHolder");
        string imgId = "ExpandCollapseImage" + id;

        //Image for collapse expand section functionality
        LiteralControl img = new LiteralControl();
        img.Text = "<img src='Images/collapse3.GIF' title='Collapse' id='" + imgId + "'>";
        panel1.Controls.Add(img);
        htaCell.Controls.Add(panel1);

        htaRow.Cells.Add(htaCell);

        htaCell = new HtmlTableCell();
        htaCell.Controls.Add(new LiteralControl("&nbsp;"));
        htaRow.Cells.Add(htaCell);

        //Set property for javascript functionality
        htaRow.Attributes.Add("onclick", "javascript:ExpandandCollapseSection(document.getElementById('" + imgId + "'),'" + id + "');");
        htaRow.ID = id;
        htaPageTable.Controls.Add(htaRow);     
    }   

    /// <summary>
    /// Postback handler for the transaction document LinkButton. RemovePageRow works on the
    /// button's own form and the stored page metadata.
    /// </summary>
    private void btnlnkRemove_Click(object sender, EventArgs e)
    {
        LinkButton btn = (LinkButton)sender;
        RemovePageRow RPR = new RemovePageRow();
        RPR.RemoveRow(btn.Page.Form,dsePageInfoMain);
        updateTotalAmountOnEvents();
    }

    /// <summary>
    /// Acts on each control in the cell whose ID contains a total field's attribute id, ignoring
    /// case. Text boxes get an onchange call to transdoc_calculateTotal with the page, the
    /// attribute and the label ID total_&lt;page&gt;_&lt;attrib&gt;. Drop-downs switch to
    /// AutoPostBack and run the server-side control-events pass. The match is a substring test, so
    /// attribute amt also matches an ID containing amt_tax.
    /// </summary>
    private void AssignTotalFieldEvents(ref HtmlTableCell htc, DataRow[] drtotals, string strPageId)
    {
        if (drtotals != null && htc.Controls.Count > 0)
        {
            foreach (Control c in htc.Controls)
            {
                if (drtotals.Length > 0)
                {
                    for (int i = 0; i < drtotals.Length; i++)
                    {
                        if (c != null && c.ID != null && drtotals[i]["attrib_id"].ToString() != "" && c.ID.ToLower().Contains(drtotals[i]["attrib_id"].ToString().ToLower()))
                        {
                            if (c is TextBox)
                            {

                                TextBox txtBox = (TextBox)c;
                                setAttribute(txtBox.Attributes, "onchange", "javascript:" + "transdoc_calculateTotal('" + strPageId + "','" + drtotals[i]["attrib_id"].ToString() + "','','total_" + strPageId + "_" + drtotals[i]["attrib_id"].ToString() + "');");
                            }
                            if (c is DropDownList)
                            {
                                DropDownList ddl = (DropDownList)c;
                                ddl.CausesValidation = false;
                                setAttribute(ddl.Attributes, "onchange", "javascript:seteventsender('" + ddl.ID + "');");
                                ddl.AutoPostBack = true;
                                ddl.SelectedIndexChanged += new EventHandler(this.dropdown1_SelectedIndexChanged);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handler for the remove ImageButton added when the second record is appended. It uses
    /// frmMainObj, so LoadPageMember must already have run on this instance during the postback.
    /// </summary>
    private void btnRemoveimgObj_Click(object sender, EventArgs e)
    {
        ImageButton btn = (ImageButton)sender;
        RemovePageRow RPR = new RemovePageRow();
        RPR.RemoveRow(frmMainObj, dsePageInfoMain);
        updateTotalAmountOnEvents();
    }

    private void updateTotalAmountOnEvents()
    {
    }

    private void AddDeleteButtonForTransDocPage(ref HtmlTable htaPageTable, string strPageId, int intRowCtrlCnt)
    {
        try
        {
            ImageButton btnRemoveObj = new ImageButton();
            btnRemoveObj.CausesValidation = false;
            btnRemoveObj.ID = "btn_" + strPageId + "_Remove_1";
            btnRemoveObj.ImageUrl = "Images/delete.GIF";
            btnRemoveObj.ToolTip = "Delete";
            btnRemoveObj.Click += new System.Web.UI.ImageClickEventHandler(btnRemoveObj_Click);
            btnRemoveObj.OnClientClick = "updateclickstatus('del'); return RemoveRow('" + strPageId + "','1')";
            htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intRowCtrlCnt + 1].Controls.Clear();
            htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intRowCtrlCnt + 1].Controls.Add(btnRemoveObj);
        
        }
        catch
        {
        }
    }

    private void cb1_CheckedChanged(object sender, EventArgs e)
    {
        PageControlEvents PCF = new PageControlEvents();
        PCF.DoControlEvents(frmMainObj, dsePageInfoMain);
    }


    private void textbox1_TextChanged(object sender, EventArgs e)
    {
        PageControlEvents PCF = new PageControlEvents();
        PCF.DoControlEvents(frmMainObj, dsePageInfoMain);
    }

    /// <summary>
    /// Runs the server-side control-events pass over the stored form with the stored page metadata.
    /// It is the handler attached to total-field drop-downs.
    /// </summary>
    private void dropdown1_SelectedIndexChanged(object sender, EventArgs e)
    {
        PageControlEvents PCF = new PageControlEvents();
        PCF.DoControlEvents(frmMainObj, dsePageInfoMain);
    }


    /// <summary>
    /// For each control whose ID contains a rule's source_control, appends a contrlevnt_handleEvent
    /// call on blur (text box), change (drop-down) or click (check box). The call passes the
    /// target, expression, event type, record suffix and trigger values. The suffix is the ID with
    /// page_source removed and leading underscores trimmed; p_qty_3 with source qty gives 3.
    /// setAttribute appends, so several rules on one control all run.
    /// </summary>
    private void SetEventsforControl(ref HtmlTableCell htc, DataRow[] drcontrolevents, string strPageId)
    {
        if (htc.Controls.Count > 0)
        {
            foreach (Control c in htc.Controls)
            {
                if (drcontrolevents != null && drcontrolevents.Length > 0)
                {
                    for (int i = 0; i < drcontrolevents.Length; i++)
                    {
                        if (c != null && c.ID != null && c.ID.ToLower().Contains(drcontrolevents[i]["source_control"].ToString().ToLower()))
                        {
                            if (c is TextBox)
                            {

                                TextBox txtBox = (TextBox)c;
                                setAttribute(txtBox.Attributes, "onblur", "javascript:" + "contrlevnt_handleEvent('" + strPageId + "','" + drcontrolevents[i]["target_control"].ToString() + "',\"" + drcontrolevents[i]["expression"].ToString().Trim() + "\",'" + drcontrolevents[i]["event_type"].ToString() + "','" + txtBox.ID.Replace(strPageId + "_" + drcontrolevents[i]["source_control"].ToString(),"").TrimStart('_') + "',this,'" + drcontrolevents[i]["target_trigger_values"].ToString() + "');");
                            }
                            if (c is DropDownList)
                            {
                                DropDownList ddl = (DropDownList)c;
                                setAttribute(ddl.Attributes, "onchange", "javascript:" + "contrlevnt_handleEvent('" + strPageId + "','" + drcontrolevents[i]["target_control"].ToString() + "',\"" + drcontrolevents[i]["expression"].ToString().Trim() + "\",'" + drcontrolevents[i]["event_type"].ToString() + "','" + ddl.ID.Replace(strPageId + "_" + drcontrolevents[i]["source_control"].ToString(), "").TrimStart('_') + "',this,'" + drcontrolevents[i]["target_trigger_values"].ToString() + "');");

                            }
                            if (c is CheckBox)
                            {
                                CheckBox chkbox = (CheckBox)c;
                                setAttribute(chkbox.Attributes, "onclick", "javascript:" + "contrlevnt_handleEvent('" + strPageId + "','" + drcontrolevents[i]["target_control"].ToString() + "',\"" + drcontrolevents[i]["expression"].ToString().Trim() + "\",'" + drcontrolevents[i]["event_type"].ToString() + "','" + chkbox.ID.Replace(strPageId + "_" + drcontrolevents[i]["source_control"].ToString(), "").TrimStart('_') + "',this,'" + drcontrolevents[i]["target_trigger_values"].ToString() + "');");

                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handler for the Remove buttons on multi-record pages outside transaction document mode; it
    /// removes the row through RemovePageRow using the stored form.
    /// </summary>
    private void btnRemoveObj_Click(object sender, EventArgs e)
    {
        Button btn = (Button)sender;
        RemovePageRow RPR = new RemovePageRow();
        RPR.RemoveRow(frmMainObj,dsePageInfoMain);
    }
    private void btnAddObj_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Adds a row with the page_desc text placed into the tooltip template. Returns false, without
    /// adding a row, when the column is absent or blank.
    /// </summary>
    private bool PageTooltipAdd(HtmlTable htaMain, DataRow droPage)
    {
        try
        {
            if (!droPage.Table.Columns.Contains("page_desc"))
            {
                return false;
            }
            if (droPage["page_desc"].ToString().Trim() == "")
            {
                return false;
            }

            HtmlTableRow htaRow = new HtmlTableRow();
            HtmlTableCell htaCell = new HtmlTableCell();
            htaCell.Controls.Add(new LiteralControl(getTooltipContent(droPage)));
            htaRow.Cells.Add(htaCell);
            htaMain.Rows.Add(htaRow);

            return true;

                    }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error in PageTooltipAdd function. Error " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Reads scripts\pagetooltipcontent.txt under the directory mapped for the current request and
    /// replaces &lt;&lt;content&gt;&gt; with the encoded description. A missing template gives an
    /// empty string, so the added row is then empty.
    /// </summary>
    private string getTooltipContent(DataRow droPage)
    {
        if (!droPage.Table.Columns.Contains("page_desc"))
        {
            return "";
        }
        if (droPage["page_desc"].ToString().Trim() == "")
        {
            return "";
        }
        return this.getContent(HttpContext.Current.Server.MapPath("") + "\\scripts\\pagetooltipcontent.txt").Replace("<<content>>", CommonFunctions.SafeEncode(droPage["page_desc"].ToString()));
    }

    /// <summary>
    /// Reads the whole file. A missing file or any read error gives an empty string.
    /// </summary>
    private string getContent(string fileName)
    {
        try
        {
            if (!File.Exists(fileName))
            {
                return "";
            }

            string retVal = "";

            StreamReader sr = new StreamReader(fileName);
            retVal = sr.ReadToEnd();
            sr.Close();
            sr = null;

            return retVal;
        }
        catch (Exception e)
        {
            return "";
        }
    }

    /// <summary>
    /// Icon HTML added after the header title when page_desc is set; clicking it calls
    /// showHideTooltipDIV.
    /// </summary>
    private string getTootipIcon(DataRow droPage)
    {
        try
        {
            if (!droPage.Table.Columns.Contains("page_desc"))
            {
                return "";
            }
            if (droPage["page_desc"].ToString().Trim() == "")
            {
                return "";
            }

            return "&nbsp;<img id=\"page_tooltip_img\" style=\"cursor:pointer;\" src=\"Images/collapse3.gif\" onClick=\"javascript:showHideTooltipDIV();\" border=\"0\"></img>";
        }
        catch (Exception e)
        {
            return "";
        }
    }

    /// <summary>
    /// Builds the title bar. The title cell holds the page icon, the page name and a mode suffix:
    /// Add without PK, Copy with CPY, View with VMODE, Edit otherwise. Then come the optional
    /// add-button cells, a print icon for existing records outside transdoc.aspx, and a hidden help
    /// button. The title cell spans control_per_row+1 columns in view 1, or twice control_per_row
    /// plus one in view 2.
    /// </summary>
    private bool PageHeaderAdd(HtmlTable htaMain, DataRow droPage, string strMenuId, security objSec, System.Data.DataSet dsinput)
    {

        bool bRetval = true;
        HtmlTableRow htaRow = new HtmlTableRow();
        htaRow.Attributes.Add("class", "Dynamic_PageHeaderRow");
        HtmlTableCell htaCell = new HtmlTableCell();

        HtmlTable tabPgHeader = new HtmlTable();
        tabPgHeader.Width = "100%";

        HtmlTableRow htaCurrentHeaderRow = new HtmlTableRow();
        int intControlPerRows = -1;
        if (droPage["control_per_row"] == System.DBNull.Value)
        {
            intControlPerRows = GlobalValues.DefaultControlPerRow;
        }
        else
        {
            intControlPerRows = System.Convert.ToInt32(droPage["control_per_row"].ToString());
        }

        HtmlTableCell htaCurrentHeaderCell = new HtmlTableCell();

        string sView = "";

        if (droPage["page_view"] == System.DBNull.Value)
        {
            sView = GlobalValues.DefaultPageView;
        }
        else
        {
            sView = droPage["page_view"].ToString();
        }

        if (sView == "1")
        {
            htaCurrentHeaderCell.ColSpan = intControlPerRows + 1;
        }
        else if (sView == "2")
        {
            htaCurrentHeaderCell.ColSpan = (intControlPerRows * 2) + 1;
        }

        string userRight = "";
        string pgsId = droPage["page_name"].ToString();
        pgsId = GetPageIcons(droPage["page_id"].ToString()).Text + pgsId;
        // PK is tested first, so a request with CPY but without PK is still labelled Add.
        if (HttpContext.Current.Request.QueryString["PK"] == null)
        {
            pgsId = pgsId + " - Add";
        }
        else if (HttpContext.Current.Request.QueryString["CPY"] != null)
        {
            pgsId = pgsId + " - Copy";
        }
        else if (HttpContext.Current.Request.QueryString["VMODE"] != null)
        {
            pgsId = pgsId + " - View";
        }
        else
        {
            pgsId = pgsId + " - Edit";
        }
        
        pgsId=pgsId+getTootipIcon(droPage);


        if (frmMainObj.Page.Request.QueryString["pgs_id"] != null)
        {
            userRight = frmMainObj.Page.Request.QueryString["pgs_id"].ToString();
        }

        htaCurrentHeaderCell.Controls.Add(new LiteralControl(pgsId));

        htaCurrentHeaderCell.Width = "30%";


        htaCurrentHeaderRow.Cells.Add(htaCurrentHeaderCell);

        htaCurrentHeaderCell = new HtmlTableCell();


        bool bMultiRecs = false;
        string sPageId = droPage["page_id"].ToString();
        bMultiRecs = System.Convert.ToBoolean(droPage["multiple_recs_page"].ToString());
        Button btnAddObj = null;


        LinkButton btnAddObjBtm = null;


        // Transaction documents place an Add link in the header. When clicked, it swaps to a
        // loading image, disables itself, records 'add' and returns the result of AddRow.
        if (dsinput != null)
        {
            if (bMultiRecs)
            {
                btnAddObjBtm = new LinkButton();
                btnAddObjBtm.ID = "btn_" + sPageId + "_Transdoc_Add_1";
                btnAddObjBtm.CssClass = "Lnkbttn";
                btnAddObjBtm.Text = "<img id=\"imgAdd_" + sPageId + "_Transdoc_Add_1\" src=\"Images/add.GIF\" style=\"border:none;\"></img> Add";
                btnAddObjBtm.ToolTip = "Add";
                btnAddObjBtm.CausesValidation = false;
                btnAddObjBtm.Style.Add("text-decoration", "none");
                btnAddObjBtm.Style.Add("border", "none");
                // The script finds the link by its client ID under ctl00_ContentPlaceHolder3, so
                // the link must render inside that container for the image swap and disable to
                // work.
                btnAddObjBtm.Attributes.Add("onclick", "javascript:if(document.getElementById('imgAdd_" + sPageId + "_Transdoc_Add_1')!=null) {document.getElementById('imgAdd_" + sPageId + "_Transdoc_Add_1').src = 'images/load.gif'; document.getElementById('ctl00_ContentPlaceHolder3_btn_" + sPageId + "_Transdoc_Add_1').disabled=true;}  updateclickstatus('add'); return AddRow('" + sPageId + "')");

                btnAddObjBtm.Click += new EventHandler(this.btnimgAddObj_Click);
            }
        }


        // Only while the outer table is still empty, meaning the first header, does the second
        // cell get a spacer. For transaction documents outside view mode it also gets the Add
        // link.
        if (htaMain.Rows.Count < 1)
        {
			Literal spacer=new Literal();
            spacer.Text = "&nbsp;";
            htaCurrentHeaderCell.Controls.Add(spacer);
            htaCurrentHeaderCell.ID = bMultiRecs ? "addNoButtons" : "addButtons";
            htaCurrentHeaderCell.Width = "37%";
            htaCurrentHeaderCell.Align = "Right";
            htaCurrentHeaderCell.NoWrap = true;

            if (dsinput != null)
            {
                if (bMultiRecs && HttpContext.Current.Request.QueryString["VMODE"] == null)
                {
                    htaCurrentHeaderCell.Align = "Left";
                    htaCurrentHeaderCell.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
                    htaCurrentHeaderCell.Controls.Add(btnAddObjBtm);
                }
            }
        }


        // From here bMultiRecs only decides the Add button of pages without dsInput. View mode,
        // editing an existing record (PK without CPY) and lacking the create right each turn it
        // off.
        if (HttpContext.Current.Request.QueryString["VMODE"] != null && HttpContext.Current.Request.QueryString["VMODE"] == "1")
        {
            bMultiRecs = false;
        }


        if (HttpContext.Current.Request.QueryString["CPY"] == null && HttpContext.Current.Request.QueryString["PK"] != null)
        {
            bMultiRecs = false;
        }


        if (!objSec.getObjectRightsForUser(droPage["object_id"].ToString(), "create"))
        {
            bMultiRecs = false;
        }

        if (bMultiRecs && dsinput == null)
        {
            btnAddObj = new Button();
            btnAddObj.ID = "btn_" + sPageId + "_Add_1";
            btnAddObj.UseSubmitBehavior = false;
            btnAddObj.Text = "Add";
            // Runs AddRow on the client, then posts back under the button's own ID.
            btnAddObj.OnClientClick = "AddRow('" + sPageId + "'); __doPostBack('" + btnAddObj.ID + "','')";
            btnAddObj.UseSubmitBehavior = false;
            btnAddObj.Click += new EventHandler(this.btnAddObj_Click);
        }

        if (htaCurrentHeaderCell.Controls.Count > 0)
        {
            htaCurrentHeaderCell.Width = "33%";
            htaCurrentHeaderCell.Align = "Center";
            htaCurrentHeaderRow.Cells.Add(htaCurrentHeaderCell);
            htaCurrentHeaderCell = new HtmlTableCell();
        }
        htaCurrentHeaderCell.Width = "33%";
        if (bMultiRecs)
        {
            htaCurrentHeaderCell.Align = "Center";
            if (dsinput == null)
            {
                htaCurrentHeaderCell.Controls.Add(btnAddObj);
            }
            htaCurrentHeaderRow.Controls.Add(htaCurrentHeaderCell);
        }

        //for print option
        htaCurrentHeaderCell = new HtmlTableCell();

        try
        {
            // Opens Print.aspx in a popup for the current record. Each query value is URL-encoded,
            // then JavaScript-string-encoded, then attribute-encoded, one layer for each context
            // it sits in. Without an mn parameter the ToString call throws, and the catch leaves
            // the cell without the icon.
            if (!HttpContext.Current.Request.Url.AbsoluteUri.ToLower().Contains("transdoc.aspx") && HttpContext.Current.Request.QueryString["PK"] != null)
            {
                Label l = new Label();
                l.ID = "PFP" + sPageId + HttpContext.Current.Request.QueryString["PK"];
                l.Text = "<img src=\"Images/mb_button_print.GIF\" onclick=\"javascript:Popup=(window.open('Print.aspx?pgs_id=" + encodePopupQueryValue(userRight) + "&PK=" + encodePopupQueryValue(HttpContext.Current.Request.QueryString["PK"].ToString()) + "&mn=" + encodePopupQueryValue(HttpContext.Current.Request.QueryString["mn"].ToString()) + "','Popup','toolbar=no,location=no,status=yes,menubar=no,scrollbars=yes,resizable=yes,width=800,height=630,left=100,top=30')||window).focus(); return false;\" ></img>";
                l.ToolTip = "Printer friendly page";
                l.CssClass = "SearchPopup";

                if (HttpContext.Current.Request.QueryString["VMODE"] != null && HttpContext.Current.Request.QueryString["VMODE"] == "1")
                {
                    l.Visible = false;
                }
                htaCurrentHeaderCell.Controls.Add(l);
            }
        }
        catch { }

        //help button

        ImageButton helpbuttonheader = new ImageButton();
        // The help button's ID depends on the mode and on whether this is the first header in the
        // outer table. It is created hidden.
        if (dsinput != null)
        {
            helpbuttonheader.ID = "imgHelp_transdoc";
        }
        else
        {
            helpbuttonheader.ID = htaMain.Rows.Count < 1 ? "imgHelp" : "imgHelp_" + sPageId;
        }
        helpbuttonheader.ImageUrl = "images/ic_help.png";
        helpbuttonheader.Visible = false;

        htaCurrentHeaderCell.Align = "right";
        htaCurrentHeaderCell.Controls.Add(helpbuttonheader);
        htaCurrentHeaderCell.Controls.Add(new LiteralControl("&nbsp;"));
        htaCurrentHeaderCell.Width = "33%";


        htaCurrentHeaderRow.Controls.Add(htaCurrentHeaderCell);


        tabPgHeader.Attributes.Add("class", "Dynamic_PageHeaderRow");
        tabPgHeader.Rows.Add(htaCurrentHeaderRow);
        htaCell.Controls.Add(tabPgHeader);

        htaRow.Cells.Add(htaCell);
        htaMain.Rows.Add(htaRow);

        return bRetval;
    }


    private void btnimgAddObj_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Encodes from the inside out: URL encoding for the query string, JavaScript string encoding
    /// for the single-quoted window.open argument, and HTML attribute encoding for the onclick
    /// attribute. Example: a&amp;b becomes a%26b in the first step and passes the other two
    /// unchanged.
    /// </summary>
    private static string encodePopupQueryValue(string value)
    {
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(value)));
    }


    /// <summary>
    /// Follows a chain of single-value lookups: pageset id to sy_pgs af_row_id, to a member page,
    /// to that page's object, to the sy_obj_mas_detail rows whose master_obj is that object. Any
    /// exception is logged, and an empty table is returned.
    /// </summary>
    public DataTable getAllChildObjects(string PagesetId)
    {
        DataTable dt = new DataTable();
        try
        {
            string PageId = "";
            string rayObjId = "";
            string strGetAfrowid = "";
            strGetAfrowid = "select af_row_id from sy_pgs where pageset_id='" + escapeSql(PagesetId) + "'";
            strGetAfrowid = HDD.GetColumnValue(strGetAfrowid);
            strGetAfrowid = "select page_id from sy_pgs_mem where pageset_id='" + escapeSql(strGetAfrowid) + "'";
            PageId = HDD.GetColumnValue(strGetAfrowid);
            strGetAfrowid = "select object_id from sy_pg where page_id='" + escapeSql(PageId) + "'";
            rayObjId = HDD.GetColumnValue(strGetAfrowid);
            strGetAfrowid = "select * from sy_obj_mas_detail where master_obj = '" + escapeSql(rayObjId) + "'";
            dt = HDD.GetDataTable(strGetAfrowid);


        }
        catch (Exception e)
        {
            LogWriter.WriteLog("getAllChildObjects : Error : " + e.Message);
        }

        return dt;
    }

    private bool manageADS()
    {
        bool returnflag = false;
        try
        {
            HDDatabase objHDD = new HDDatabase(HttpContext.Current.Session["servercon"].ToString());
            DataTable dt = objHDD.GetDataTable("select * from ngcompany where company_id='" + escapeSql(HttpContext.Current.Session["company_id"].ToString()) + "'");
            dt = objHDD.GetDataTable("select * from AD_Manager where company_id='" + escapeSql(dt.Rows[0]["af_row_id"].ToString()) + "' and show_ads=1 order by sequence");
            if (dt != null && dt.Rows.Count > 0)
            {
                returnflag = true;
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("manageADS : Error : " + e.Message);
        }


        return returnflag;
    }

    /// <summary>
    /// For each child object row, finds its page set and, when one is found, renders it with a new
    /// GenerateGrid. An exception ends the loop and is logged.
    /// </summary>
    public void getPagesetandLoad(DataTable dtChildObjects, HtmlForm frmobj)
    {
        GenerateGrid genGrid = null;
        try
        {
            string pageSetId = "";
            foreach (DataRow dr in dtChildObjects.Rows)
            {
                pageSetId = getPagesetId(dr["object_id"].ToString());
                genGrid = new GenerateGrid();
                if (pageSetId != "")
                    genGrid.DisplayPage(pageSetId, frmobj);
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("getPagesetandLoad : Error : " + e.Message);
        }
        finally
        {
            if (genGrid != null)
            {
                genGrid = null;
            }
        }

    }

    /// <summary>
    /// Walks the chain in reverse: the sy_obj af_row_id gives the object_id, which gives a page, a
    /// page-set member and finally the pageset_id. Returns an empty string when any step throws.
    /// </summary>
    private string getPagesetId(string Object_Id)
    {
        string returnValue = "";

        try
        {
            string PageId = "";
            string rayPageSetId = "";
            string strGetAfrowid = "";
            strGetAfrowid = "select object_id from sy_obj where af_row_id='" + escapeSql(Object_Id) + "'";
            Object_Id = HDD.GetColumnValue(strGetAfrowid);
            strGetAfrowid = "select page_id from sy_pg where object_id='" + escapeSql(Object_Id) + "'";
            PageId = HDD.GetColumnValue(strGetAfrowid);
            strGetAfrowid = "select pageset_id from sy_pgs_mem where page_id='" + escapeSql(PageId) + "'";
            rayPageSetId = HDD.GetColumnValue(strGetAfrowid);
            strGetAfrowid = "select pageset_id from sy_pgs where af_row_id='" + escapeSql(rayPageSetId) + "'";
            returnValue = HDD.GetColumnValue(strGetAfrowid);

        }
        catch (Exception e)
        {
            LogWriter.WriteLog("getPagesetId : Error : " + e.Message);
        }

        return returnValue;
    }
    /// <summary>
    /// Wraps the icon path from PageIcons.geticons in an img tag padded with non-breaking spaces.
    /// If that call throws, the default icon is used.
    /// </summary>
    private Literal GetPageIcons(string pageid)
    {

        Literal returnValue = new Literal();
        PageIcons pageicoIcon = new PageIcons();
        try
        {
            string imgclientvalue = pageicoIcon.geticons(pageid, 2);
            pageicoIcon = null;
            returnValue.Text = "&nbsp;<img src = " + imgclientvalue + "></img>&nbsp;";
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error GetPageIcons:" + ex.Message);
            returnValue.Text = "&nbsp;<img src = " + PageIcons.strdefaulticon + "></img>&nbsp; ";
        }
        finally
        {
            pageicoIcon = null;
        }

        return returnValue;
    }

    /// <summary>
    /// Supplies values for the notes page set. The related row id comes from the MK query value,
    /// and the related object id from the first ObjectNotes row. The switch compares the full
    /// generated ID, so it matches only when page id, attribute and record suffix combine to
    /// exactly these strings. Any other ID, or no MK value, gives an empty string.
    /// </summary>
    private string GetNotesHiddenFieldData(string attrib_id, DataSet dsPageInfo)
    {
        string returnvalue = "";

        try
        {
            switch (attrib_id)
            {
                //Related doc type
                case "p_notes_related_af_row_id":
                    returnvalue = HttpContext.Current.Request.QueryString["MK"].ToString();
                    break;
                case "p_notes_related_object_id":
                    if (dsPageInfo != null)
                    {
                        if (dsPageInfo.Tables["ObjectNotes"] != null)
                        {
                            if (dsPageInfo.Tables["ObjectNotes"].Rows.Count > 0)
                            {
                                returnvalue = dsPageInfo.Tables["ObjectNotes"].Rows[0]["af_row_id"].ToString();
                            }
                        }
                    }
                    break;
            }
        }
        catch
        {
        }

        return returnvalue;
    }

    private bool IsTransactionDocumentPage()
    {
        bool retVal = false;
        try
        {
            if (HttpContext.Current.Request.Url != null)
            {
                if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
                {
                    retVal = true;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : IsTransactionDocumentPage :" + ex.Message);
        }
        return retVal;
    }

    /// <summary>
    /// Puts a right-aligned "Total:" label in the totals-row cell one column to the left of the
    /// last total field. Example: a last total at position 3 finds td_trans_doc_sub_total_2.
    /// Nothing is added when the position is 1 or less.
    /// </summary>
    private void AddTotalLabel(ref HtmlTable ht, int intpos)
    {
        try
        {
            if (ht != null)
            {
                int intpostition = intpos - 1;
                if (intpostition > 0)
                {
                    Control c = FindControl(ht.Controls, "td_trans_doc_sub_total_" + intpostition);
                    if (c != null)
                    {
                        HtmlTableCell htc = (HtmlTableCell)c;
                        htc.Align = "Right";
                        Label lb = new Label();
                        lb.Text = "Total:";
                        lb.CssClass = "controllabelfont";
                        htc.Controls.Add(lb);
                    }
                }

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddTotalLabel :" + ex.Message);
        }

    }


    /// <summary>
    /// For each TaxRecords row with a percentage or master field, appends a tax row through
    /// CreateTableRow. When no total column was found (intPos 0), the column of the row's
    /// child_field control in the page table is used instead; if that is also not found, the
    /// position stays 0.
    /// </summary>
    private void CreateTaxFields(DataSet dsTax, HtmlTable htPageTable, int intPos, HtmlForm frmobj)
    {
        try
        {

            string page_id = "";
            if (dsePageInfoMain != null)
            {
                if (dsePageInfoMain.Tables.Count > 0)
                {
                    if (dsePageInfoMain.Tables["Page"] != null)
                    {
                        if (dsePageInfoMain.Tables["Page"].Rows.Count > 0)
                        {
                            page_id = dsePageInfoMain.Tables["Page"].Rows[0]["page_id"].ToString();
                        }
                    }
                }
            }

            if (dsTax != null)
            {
                if (dsTax.Tables.Count > 0)
                {
                    if (dsTax.Tables["TaxRecords"] != null)
                    {
                        if (dsTax.Tables["TaxRecords"].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dsTax.Tables["TaxRecords"].Rows)
                            {
                                if (dr["percentage_field"].ToString().Trim() != "" || dr["master_field"].ToString().Trim() != "")
                                {
                                    if (dsTax.Tables["PageCtrl"] != null)
                                    {
                                        int childpos = 0;
                                        if (intPos == 0)
                                        {
                                            GetAssociatedFieldGrandTotalPosition(dr["child_field"].ToString(), page_id, htPageTable, ref childpos);
                                            CreateTableRow(ref htPageTable, childpos, dr, dsTax.Tables["PageCtrl"], dsTax, frmobj);
                                        }
                                        else
                                        {
                                            CreateTableRow(ref htPageTable, intPos, dr, dsTax.Tables["PageCtrl"], dsTax, frmobj);
                                        }
                                    }
                                }                                
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : CreateTaxFields : " + e.Message);
        }
    }

    /// <summary>
    /// Chooses a position for each GrandTotal row in this order: the totals-row position stored in
    /// hshTotals for associated_child_attrib_id, then the column of that control found by scanning
    /// the page table, then intPos. Example: page_amount stored at 4 puts the caption in cell 3 and
    /// the control in cell 4.
    /// </summary>
    private void CreateGrandTotalFields(DataSet dsTax, HtmlTable htPageTable, int intPos, HtmlForm frmobj,Hashtable hshTotals)
    {
        
        try
        {
            string page_id = "";
            if (dsePageInfoMain != null)
            {
                if (dsePageInfoMain.Tables.Count > 0)
                {
                    if (dsePageInfoMain.Tables["Page"] != null)
                    {
                        if (dsePageInfoMain.Tables["Page"].Rows.Count > 0)
                        {
                            page_id = dsePageInfoMain.Tables["Page"].Rows[0]["page_id"].ToString();
                        }
                    }
                }
            }
            if (dsTax != null)
            {
                if (dsTax.Tables.Count > 0)
                {
                    if (dsTax.Tables["GrandTotal"] != null)
                    {
                        if (dsTax.Tables["GrandTotal"].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dsTax.Tables["GrandTotal"].Rows)
                            {
                                if (dr["grand_total_attrib_id"].ToString().Trim() != "")
                                {
                                    if (dsTax.Tables["PageCtrl"] != null)
                                    {
                                        int intRowPos = 0;
                                        if (page_id.Trim() != "")
                                        {
                                            intRowPos = GetAssociatedFieldGrandTotalPosition(dr["associated_child_attrib_id"].ToString(), page_id, hshTotals);
                                            
                                        }

                                        if (intRowPos > 0)
                                        {
                                            CreateGrandTotalTableRow(ref htPageTable, intRowPos, dr, dsTax.Tables["PageCtrl"], dsTax, frmobj);
                                        }
                                        else
                                        {
                                            int childpos = 0;
                                            GetAssociatedFieldGrandTotalPosition(dr["associated_child_attrib_id"].ToString(), page_id, htPageTable, ref childpos);
                                            if (childpos > 0)
                                            {
                                                CreateGrandTotalTableRow(ref htPageTable, childpos, dr, dsTax.Tables["PageCtrl"], dsTax, frmobj);
                                            }
                                            else
                                            {
                                                CreateGrandTotalTableRow(ref htPageTable, intPos, dr, dsTax.Tables["PageCtrl"], dsTax, frmobj);
                                            }
                                        }
                                    }
                                }                               
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : CreateGrandTotalFields : " + e.Message);
        }
    }


    /// <summary>
    /// Looks up page_id_control_id in the table that AddTotalFields filled. A blank control id or
    /// an absent key gives 0.
    /// </summary>
    private int GetAssociatedFieldGrandTotalPosition(string control_id, string page_id,Hashtable hshTotals)
    {
        int iPos=0;
        try
        {
            if (control_id.Trim() != "")
            {
                string key = page_id + "_" + control_id;
                if (hshTotals.Contains(key) && hshTotals[key].ToString() != "")
                {
                    iPos = Convert.ToInt32(hshTotals[key].ToString());
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : GetAssociatedFieldGrandTotalPosition : " + e.Message);
        }

        return iPos;
    }

    /// <summary>
    /// Scans every row and cell and sets iPos to the cell index of the first control whose ID
    /// contains page_control. Record suffixes do not stop the match, so p_amount matches
    /// p_amount_1. iPos is left unchanged when nothing matches.
    /// </summary>
    private void GetAssociatedFieldGrandTotalPosition(string control_id, string page_id, HtmlTable htTotals,ref int iPos)
    {
        try
        {
            string key = page_id + "_" + control_id;
            if (htTotals != null)
            {
                for (int i = 0; i < htTotals.Rows.Count; i++)
                {
                    for (int j = 0; j < htTotals.Rows[i].Cells.Count; j++)
                    {
                        if (htTotals.Rows[i].Cells[j].Controls.Count > 0)
                        {
                            foreach (Control vCtrl in htTotals.Rows[i].Cells[j].Controls)
                            {
                                if (vCtrl.ID != null && vCtrl.ID.Trim() != "" && vCtrl.ID.Trim().ToLower().Contains(key))
                                {
                                    iPos = j;
                                    return;
                                }
                            }

                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : GetAssociatedFieldGrandTotalPosition : " + e.Message);
        }
    }





    /// <summary>
    /// Builds a row with as many cells as the table's first row. Cell intPos-2 holds the percentage
    /// field's caption. Cell intPos-1 holds the percentage control or, when there is none, the
    /// master field's caption. Cell intPos holds the master field's control. Example: intPos 4 uses
    /// cells 2, 3 and 4. Captions are hidden when control_visible is blank or false.
    /// </summary>
    private void CreateTableRow(ref HtmlTable htTable, int intPos, DataRow dr, DataTable dtpageCtrl, DataSet dsTax, HtmlForm frmobj)
    {
        int tablecellcount = htTable.Rows[0].Cells.Count;
        try
        {
            HtmlTableRow htavalRow = new HtmlTableRow();
            HtmlTableCell htvalCell = new HtmlTableCell();
            int captionPos = intPos - 2;
            int controlPos = intPos - 1;
            for (int i = 0; i < tablecellcount; i++)
            {
              htvalCell = new HtmlTableCell();

                if (i == captionPos)
                {
                    DataRow[] drpgCtrl = dtpageCtrl.Select("control_id='" + dr["percentage_field"].ToString() + "'");
                    if (drpgCtrl.Length > 0)
                    {
                        Label lb = new Label();
                        lb.Text = drpgCtrl[0]["control_name"].ToString() + "&nbsp;";
                        lb.CssClass = "controllabelfont";
                        if (!System.Convert.ToBoolean(drpgCtrl[0]["control_visible"].ToString().Trim() != "" ? System.Convert.ToBoolean(drpgCtrl[0]["control_visible"].ToString().Trim()) : false))
                        {
                            lb.Visible = false;
                        }
                        htvalCell.Align = "Right";
                        htvalCell.Controls.Add(lb);
                    }
                }

                if (i == controlPos)
                {
                    if (dr["percentage_field"].ToString().Trim() != "")
                    {
                        DataRow[] drpgCtrl = dtpageCtrl.Select("control_id='" + dr["percentage_field"].ToString() + "'");
                        if (drpgCtrl.Length > 0)
                        {
                            CreateTaxControl(drpgCtrl[0], drpgCtrl[0]["control_id"].ToString(), ref htvalCell, dsTax, frmobj);
                        }
                    }
                    else if (dr["master_field"].ToString().Trim() != "")
                    {
                        DataRow[] drpgCtrl = dtpageCtrl.Select("control_id='" + dr["master_field"].ToString() + "'");
                        if (drpgCtrl.Length > 0)
                        {
                            Label lb = new Label();
                            lb.Text = drpgCtrl[0]["control_name"].ToString() + "&nbsp;";
                            lb.CssClass = "controllabelfont";
                            if (!System.Convert.ToBoolean(drpgCtrl[0]["control_visible"].ToString().Trim() != "" ? System.Convert.ToBoolean(drpgCtrl[0]["control_visible"].ToString().Trim()) : false))
                            {
                                lb.Visible = false;
                            }
                            htvalCell.Align = "Right";
                            htvalCell.Controls.Add(lb);
                        }
                    }
                }
                if (i == intPos)
                {
                    DataRow[] drpgCtrl = dtpageCtrl.Select("control_id='" + dr["master_field"].ToString() + "'");
                    if (drpgCtrl.Length > 0)
                    {
                        CreateTaxControl(drpgCtrl[0], drpgCtrl[0]["control_id"].ToString(), ref htvalCell, dsTax, frmobj);
                    }
                }

                htvalCell.NoWrap = true;
                htavalRow.Controls.Add(htvalCell);
            }
            htTable.Rows.Add(htavalRow);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : CreateTableRow : " + e.Message);
        }

    }


    /// <summary>
    /// Same approach for one field: the grand-total control's caption in cell intPos-1 and the
    /// control itself in cell intPos.
    /// </summary>
    private void CreateGrandTotalTableRow(ref HtmlTable htTable, int intPos, DataRow dr, DataTable dtpageCtrl, DataSet dsTax, HtmlForm frmobj)
    {
        int tablecellcount = htTable.Rows[0].Cells.Count;
        try
        {
            HtmlTableRow htavalRow = new HtmlTableRow();
            HtmlTableCell htvalCell = new HtmlTableCell();
            int captionPos = intPos - 1;
            for (int i = 0; i < tablecellcount; i++)
            {
                htvalCell = new HtmlTableCell();

                if (i == captionPos)
                {
                    DataRow[] drpgCtrl = dtpageCtrl.Select("control_id='" + dr["grand_total_attrib_id"].ToString() + "'");
                    if (drpgCtrl.Length > 0)
                    {
                        Label lb = new Label();
                        lb.Text = drpgCtrl[0]["control_name"].ToString() + "&nbsp;";
                        lb.CssClass = "controllabelfont";
                        if (!System.Convert.ToBoolean(drpgCtrl[0]["control_visible"].ToString().Trim() != "" ? System.Convert.ToBoolean(drpgCtrl[0]["control_visible"].ToString().Trim()) : false))
                        {
                            lb.Visible = false;
                        }
                        htvalCell.Align = "Right";
                        htvalCell.NoWrap = true;
                        htvalCell.Controls.Add(lb);
                    }
                }

                if (i == intPos)
                {
                    DataRow[] drpgCtrl = dtpageCtrl.Select("control_id='" + dr["grand_total_attrib_id"].ToString() + "'");
                    if (drpgCtrl.Length > 0)
                    {
                        CreateTaxControl(drpgCtrl[0], drpgCtrl[0]["control_id"].ToString(), ref htvalCell, dsTax, frmobj);
                    }
                }

                htavalRow.Controls.Add(htvalCell);
            }
            htTable.Rows.Add(htavalRow);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : CreateGrandTotalTableRow : " + e.Message);
        }

    }

    /// <summary>
    /// Renders one tax or total control with ControlInit, using page view 1 and one control per
    /// row. Page id, object id and page keys come from dsTax. Size, key flags, caption and tooltip
    /// come from the control's PageObjects row. The first cell ControlInit produces replaces the
    /// caller's cell through ref, so the caller adds that cell. ControlInit gets a new empty
    /// DataSet and no total rows, not the page's input data.
    /// </summary>
    private void CreateTaxControl(DataRow drrpgctrl, string control_id, ref HtmlTableCell htc, DataSet dsTax, HtmlForm frmobj)
    {
        PageCommonFunctions pcf = new PageCommonFunctions();
        DataTable dtPageKeys = new DataTable();
        DataSet dsInput = new DataSet();
        ArrayList arlhtmlcells = new ArrayList();
        BindControl bc = new BindControl();

        try
        {
            if (drrpgctrl != null)
            {
                string page_id="";
                DataRow[] rowGrandTotal = null;
                string objid = "";
                if (dsTax != null)
                {
                    if (dsTax.Tables["Page"] != null)
                    {
                        page_id = dsTax.Tables["Page"].Rows[0]["page_id"].ToString();
                        objid = dsTax.Tables["Page"].Rows[0]["object_id"].ToString();
                    }
                    
                    if (dsTax.Tables["PageKeys"] != null)
                    {
                        dtPageKeys = dsTax.Tables["PageKeys"];
                    }
                }
                string sPageView = "1";
                int intControlperRow = 1;
                string controlName = drrpgctrl["control_bind_id"].ToString();
                // read_only must be blank or a boolean string. True, like VMODE=1, turns editing
                // off for this control.
                bool bConstraint = drrpgctrl["read_only"].ToString() != "" ? System.Convert.ToBoolean(drrpgctrl["read_only"].ToString()) : false;
                if (drrpgctrl["control_visible"].ToString() != "")
                {
                    System.Convert.ToBoolean(drrpgctrl["control_visible"].ToString());
                }
                string sAttribId = page_id + "_" + drrpgctrl["control_id"].ToString();
                string control_attrib = drrpgctrl["control_id"].ToString();
                string sHtmlType = drrpgctrl["control_html"].ToString();
                string strCaption = "";
                string sCtrlWidth = drrpgctrl["control_width"].ToString();
                string sDefaultValue = drrpgctrl["default_value"].ToString();


                bool sKeyFld = false;
                string strPageWidth = drrpgctrl["control_width"].ToString();
                string sObjId = objid;
                string sIsPrKey = "";
                string sIsPrFile = "";
                string sIsrltFld = "";
                bool sFirstSeq = false;
                bool bAllowEdit = true;
                if (!isViewMode())
                    bAllowEdit = false;
                if (bConstraint)
                    bAllowEdit = false;
                string sAttribSize = "";
                string tipmsg = "";
                string strinputmask = drrpgctrl["input_mask_format"].ToString();
                if (dsTax.Tables["PageObjects"] != null)
                {

                    DataTable dtattibs = dsTax.Tables["PageObjects"];
                    DataRow[] rayattibs = dtattibs.Select("attrib_id = '" + control_id + "'");
                    if (rayattibs.Length > 0)
                    {
                        sAttribSize = rayattibs[0]["attrib_size"].ToString();
                        sIsPrKey = rayattibs[0]["is_key"].ToString();
                        sIsPrFile = rayattibs[0]["is_primary"].ToString();
                        strCaption = rayattibs[0]["attrib_description"].ToString();
                        tipmsg = rayattibs[0]["object_tooltip"].ToString();
                    }
                }

                pcf.ControlInit(htc, intControlperRow, sPageView, sAttribId,
                                   strCaption, controlName,
                                   sHtmlType, arlhtmlcells, false, bc, sDefaultValue, sFirstSeq, control_attrib, sCtrlWidth,
                                   sObjId, sIsPrKey, sIsPrFile, sKeyFld,
                                   bAllowEdit, sAttribSize, drrpgctrl, dtPageKeys, sIsrltFld, tipmsg, strinputmask, dsInput, rowGrandTotal, frmobj, dsTax,page_id);
                if (arlhtmlcells.Count > 0)
                {
                    HtmlTableCell htcc = (HtmlTableCell)arlhtmlcells[0];
                    htc = htcc;
                }

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : CreateTaxControl : " + ex.Message);
        }
        finally
        {
            pcf = null;
            dtPageKeys = null;
            dsInput = null;
            arlhtmlcells = null;
            bc = null;
        }

    }

    /// <summary>
    /// Runs only when dsTax has tables and the page table has rows. Master fields are wired first,
    /// then child fields.
    /// </summary>
    private void SetEventsForTransDocTaxFields(DataSet dsTax, ref HtmlTable htPageTable, string childPageid)
    {
        try
        {
            if (dsTax != null && dsTax.Tables.Count > 0)
            {
                if (htPageTable != null && htPageTable.Rows.Count > 0)
                {
                    SetEventForMasterTaxFields(ref htPageTable, dsTax);
                    SetEventForChildTaxFields(ref htPageTable, dsTax, childPageid);
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : SetEventsForTransDocTaxFields : " + e.Message);
        }
    }

    /// <summary>
    /// Attaches transdoc_refreshTotalFields on change to the grand-total controls and to each tax
    /// record's percentage and master fields. Each is looked up in the page table by the ID
    /// page_attribute.
    /// </summary>
    private void SetEventForMasterTaxFields(ref HtmlTable htPageTable,DataSet dsTax)
    {
        try
        {
            string strPageId = "";
            if (dsTax.Tables["Page"] != null)
            {
                if (dsTax.Tables["Page"].Rows.Count > 0)
                {
                    strPageId = dsTax.Tables["Page"].Rows[0]["page_id"].ToString();
                }
            }
            if (strPageId.Trim() != "")
            {
                if (dsTax.Tables["GrandTotal"] != null)
                {
                    DataTable dtGrandTotal = dsTax.Tables["GrandTotal"];
                    if (dtGrandTotal.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtGrandTotal.Rows)
                        {
                            if (dr["grand_total_attrib_id"].ToString().Trim() != "")
                            {
                                string strCtrlId = strPageId + "_" + dr["grand_total_attrib_id"].ToString();
                                Control c = FindControl(htPageTable.Controls, strCtrlId);
                                if (c != null)
                                {
                                    AssociateEventToControl(ref c, "transdoc_refreshTotalFields();");
                                }
                            }
                        }
                    }
                }

                if (dsTax.Tables["TaxRecords"] != null)
                {
                    DataTable dtTaxRecords = dsTax.Tables["TaxRecords"];
                    if (dtTaxRecords.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtTaxRecords.Rows)
                        {
                            if (dr["percentage_field"].ToString().Trim() != "")
                            {
                                string strPerentageFieldId = strPageId + "_" + dr["percentage_field"].ToString();
                                Control c = FindControl(htPageTable.Controls, strPerentageFieldId);
                                if (c != null)
                                {
                                    AssociateEventToControl(ref c, "transdoc_refreshTotalFields();");
                                }
                            }

                            if (dr["master_field"].ToString() != null)
                            {
                                string strMasterFieldId = strPageId + "_" + dr["master_field"].ToString();
                                Control c = FindControl(htPageTable.Controls, strMasterFieldId);
                                if (c != null)
                                {
                                    AssociateEventToControl(ref c, "transdoc_refreshTotalFields();");
                                }

                            }
                        }
                    }
                }

            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : SetEventForMasterTaxFields : " + e.Message);
        }
    }

    /// <summary>
    /// Wires the same refresh call to child and taxable fields. It first tries the unsuffixed ID,
    /// then suffixes from _0 up to one less than the table's row count, which covers per-record
    /// controls. Example: a table with 6 rows tries suffixes 0 to 5.
    /// </summary>
    private void SetEventForChildTaxFields(ref HtmlTable htPageTable, DataSet dsTax, string childPageId)
    {
        try
        {
            if (dsTax.Tables["TaxRecords"] != null)
            {
                DataTable dtTaxRecords = dsTax.Tables["TaxRecords"];
                foreach (DataRow dr in dtTaxRecords.Rows)
                {
                    string strChildFieldId = "";
                    string strTaxableFieldId = "";
                    strChildFieldId = dr["child_field"].ToString().Trim() != "" ? childPageId + "_" + dr["child_field"].ToString() : "";
                    strTaxableFieldId = dr["taxable_field"].ToString().Trim() != "" ? childPageId + "_" + dr["taxable_field"].ToString() : "";

                    if (strChildFieldId.Trim() != "")
                    {
                        Control c = FindControl(htPageTable.Controls, strChildFieldId);
                    }

                    if (strTaxableFieldId.Trim() != "")
                    {
                        Control c = FindControl(htPageTable.Controls, strTaxableFieldId);
                        if (c != null)
                        {
                            AssociateEventToControl(ref c, "transdoc_refreshTotalFields();");
                        }
                    }

                    for (int irowcnt = 0; irowcnt < htPageTable.Rows.Count; irowcnt++)
                    {
                        if (strChildFieldId.Trim() != "")
                        {
                            Control c = FindControl(htPageTable.Controls, strChildFieldId + "_" + irowcnt);
                            if (c != null)
                            {
                                AssociateEventToControl(ref c, "transdoc_refreshTotalFields();");
                            }
                        }

                        if (strTaxableFieldId.Trim() != "")
                        {
                            Control c = FindControl(htPageTable.Controls, strTaxableFieldId + "_" + irowcnt);
                            if (c != null)
                            {
                                AssociateEventToControl(ref c, "transdoc_refreshTotalFields();");
                            }
                        }
                    }
                }

            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error: SetEventForChildTaxFields :" + e.Message);
        }
    }
    
    /// <summary>
    /// Adds the handler only once: if any attribute already contains the call text, nothing
    /// changes. Text boxes and drop-downs use onchange, check boxes onclick; other control types
    /// are left as they are.
    /// </summary>
    private void AssociateEventToControl(ref Control cn,string eventname)
    {
        try
        {
            if (cn is TextBox)
            {
                TextBox txt = (TextBox)cn;
                if (!CheckIfAttributeExists(txt.Attributes, eventname))
                {
                    setAttribute(txt.Attributes, "onchange", "javascript:" + eventname);
                }
            }
            else if (cn is DropDownList)
            {
                DropDownList ddl = (DropDownList)cn;
                if (!CheckIfAttributeExists(ddl.Attributes, eventname))
                {
                    setAttribute(ddl.Attributes, "onchange", "javascript:" + eventname);
                }
            }
            else if (cn is CheckBox)
            {
                CheckBox chk = (CheckBox)cn;
                if (!CheckIfAttributeExists(chk.Attributes, eventname))
                {
                    setAttribute(chk.Attributes, "onclick", "javascript:" + eventname);
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : AssociateEventToControl : " + e.Message);
        }
    }

    /// <summary>
    /// Searches every attribute value, not only the event attribute, ignoring case. The call text
    /// found anywhere counts as present.
    /// </summary>
    private bool CheckIfAttributeExists(AttributeCollection attr, string strkey)
    {
        bool retVal = false;
        try
        {
            if (attr != null && attr.Count > 0)
            {
                foreach (string key in attr.Keys)
                {

                    if (attr[key].ToLower().Contains(strkey.ToLower()))
                    {
                        retVal = true;
                    }
                }

            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : CheckIfAttributeExists : " + e.Message);
        }

        return retVal;
    }


    /// <summary>
    /// Appends to an existing attribute value instead of replacing it. Keys are compared with case.
    /// If the combined text contains javascript:, every occurrence is removed and one prefix is
    /// placed in front. Example: existing "javascript:a();" plus "javascript:b();" becomes
    /// "javascript:a();b();". Errors are swallowed and leave the collection as it was at that
    /// point.
    /// </summary>
    public void setAttribute(AttributeCollection ac, string attrName, string attrValue)
    {
        try
        {

            string origVal = "";
            foreach (string key in ac.Keys)
            {
                if (key == attrName)
                {
                    origVal = ac[key];
                    ac.Remove(attrName);
                    break;
                }
            }

            if (origVal.IndexOf("javascript:") > -1)
            {
                // Stripping every prefix before adding one back keeps the value a single script
                // with one javascript: label, however many handlers have been appended.
                origVal = origVal + attrValue;
                origVal = "javascript:" + origVal.Replace("javascript:", "");
            }
            else
            {
                origVal = origVal + attrValue;
            }

            ac.Add(attrName, origVal);
        }
        catch (Exception ex)
        {

        }
    }


    private void SetHiddenValues(ref HiddenField hf, HtmlForm frmObj)
    {
        try
        {
            if (hf != null)
            {
                string strKey = hf.ID;
                if (frmObj.Page.Request.Form["ctl00$" + strKey] != null)
                {
                    string strVal = frmObj.Page.Request.Form["ctl00$" + strKey].ToString();
                    hf.Value = strVal;
                }
            }
        }
        catch
        {
        }
    }
}
