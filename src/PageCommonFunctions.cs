/*
 * Builds ASP.NET Web Forms input controls from page-metadata rows and lays them out as
 * HtmlTableCells. ControlInit is the entry point: it resolves the default value, then either
 * builds a master-detail lookup or picks a control by its type code, and appends the resulting
 * cells to the caller's list. Along the way it attaches required-field, e-mail and masked-edit
 * validators, calendar extenders, lookup popups and links to list pages. Behavior depends on the
 * request query string (PK, CPY, VMODE, pgs_id, mn) and on session entries (SysVar, roleid,
 * userid, user_afrowid). Lookup metadata comes from sy_* tables through HDDatabase. A separate
 * region splits SQL script files into SqlCommand objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using System.IO;
using AjaxControlToolkit;
using System.Drawing;
using Infragistics.WebUI.UltraWebGrid;
using Infragistics.WebUI.UltraWebChart;
using Infragistics.WebUI.Misc;
using Infragistics.WebUI.UltraWebNavigator;
using Microsoft.Win32;

public class PageCommonFunctions
{

    /// <summary>
    /// Lower-case field name that marks the record-owner attribute. Callers lower-case the
    /// attribute id before comparing it with this value, so matching ignores case. Owner fields get
    /// special rights checks, default values taken from the session, and their own rules for the
    /// search link.
    /// </summary>
    private string ownerid = "owner_id";
    HtmlTable Htmltable = new HtmlTable();
    HtmlForm frmObjTotals;

	public PageCommonFunctions()
	{
	}

    public PageCommonFunctions( HtmlForm htmlform)
    {
        this.frmObjTotals = htmlform;
    }

    
    /// <summary>
    /// Returns true when strCtrlColumn matches, ignoring case, any page_key listed in dtaPageKeys
    /// for the page in dtaPage's first row. When intPageSeq is zero or negative it returns false
    /// without touching either table.
    /// </summary>
    public bool IsParentPageKeyControl(string strCtrlColumn,DataTable dtaPage,DataTable dtaPageKeys,int intPageSeq)
    {
        bool tmp = false;
        string strKeyField = "";
        string strPageId = "";
        if (intPageSeq > 0)//Check only in the containing page
        {
            // Only the first row of dtaPage is consulted, so the caller must pass a table whose
            // first row is the containing page.
            strPageId = dtaPage.Rows[0]["page_id"].ToString();
            // Every key row of the page is scanned, with no early exit, so duplicate key rows give
            // the same result as a single one.
            foreach (DataRow drKF in dtaPageKeys.Select("page_id='" + strPageId + "'"))
            {
                strKeyField = drKF["page_key"].ToString();
                if (strKeyField.ToLower() == strCtrlColumn.ToLower())
                {
                    tmp = true;
                }
            }
        }
        return tmp;
    }

    /// <summary>
    /// Picks the table named after the page id out of the DataSet and hands it to the DataTable
    /// overload.
    /// </summary>
    public string FindInputValue(DataSet dsePageInputInfo, string strPageId, string strCtrlColumnId,DataTable dtaPageCtrl)
    {
        string tmp = "";
        tmp = FindInputValue(dsePageInputInfo.Tables[strPageId], strPageId, strCtrlColumnId, dtaPageCtrl);
        return tmp;
    }

    /// <summary>
    /// Finds the control row for the page and attribute in dtaPageCtrl, then reads the column of
    /// that name from the first row of dtaPageInputInfo. It returns an empty string when no control
    /// row matches.
    /// </summary>
    public string FindInputValue(DataTable dtaPageInputInfo, string strPageId, string strCtrlColumnId, DataTable dtaPageCtrl)
    {
        string tmp = "";
        string strColumnName = "";
        DataTable dta = dtaPageCtrl;

        DataRow[] drAry = dta.Select("page_id='" + strPageId + "' and control_attrib_id='" + strCtrlColumnId + "'");
        
        if (drAry.Length > 0)
        {
            strColumnName = drAry[0]["control_attrib_id"].ToString();
            // Only row 0 of the input table is read, so this serves single-record input. A DBNull
            // value becomes an empty string through ToString.
            tmp = dtaPageInputInfo.Rows[0][strColumnName].ToString();
        }

        return tmp;
    }

    /// <summary>
    /// Looks up the attribute in dtPageKeys by attrib_id. When it is found,
    /// MasterDetail.FillMasterValues fills the drop-down from the first match and the method
    /// returns true; otherwise the control is left untouched and the result is false.
    /// </summary>
    private bool getMasterValues(string ActualControlId, DataTable dtPageKeys, DropDownList DDL, string DefaultValue)
    {
        bool tmp = false;
        DataRow[] drAry = dtPageKeys.Select("attrib_id='" + ActualControlId + "'");
        if (drAry.Length > 0)
        {
            MasterDetail MD = new MasterDetail();
            MD.FillMasterValues(ActualControlId, drAry[0], DDL, DefaultValue);
            tmp = true;
        }
        return tmp;
    }

    /// <summary>
    /// Text-box form of the master lookup. FillMasterValues receives both the visible text box and
    /// the hidden field, so it can set the display text and the stored key separately.
    /// </summary>
    private bool getMasterValues(string ActualControlId, DataTable dtPageKeys, TextBox txtobj, HiddenField hfobj, string DefaultValue)
    {
        bool tmp = false;
        DataRow[] drAry = dtPageKeys.Select("attrib_id='" + ActualControlId + "'");
        if (drAry.Length > 0)
        {
            MasterDetail MD = new MasterDetail();
            MD.FillMasterValues(ActualControlId, drAry[0], txtobj, hfobj, DefaultValue);
            tmp = true;
        }
        return tmp;
    }
    

    /// <summary>
    /// Builds a master-detail field: a text box "txt_&lt;id&gt;" for display text and a hidden
    /// field "&lt;id&gt;" for the key. It returns true only when the attribute is a master key in
    /// dtPageKeys; in that case the cells are appended to arlHtmlCells and ControlInit skips its
    /// own switch. On false nothing is appended.
    /// </summary>
    private bool CreateMasterDetailControl(ref ArrayList arlHtmlCells, string ActualControlId, string ControlId, string ControlDesc, string strBr, string ControlWidth, bool EveryRowCaption, string strPageView, DataTable dtPageKeys, string DefaultValue, DataSet dsInput)
    {

        bool tmp = false;
        Label lbl = new Label();
        HtmlTableCell clm = new HtmlTableCell();
        clm.VAlign = "middle";
        clm.Attributes.Add("class","Dynamic_HtmlTableCell");
        lbl.ID = "lb_" + ControlId;
        lbl.Text = ControlDesc + strBr;
        setLabelFont(ref lbl);

        // A non-null dsInput marks a transaction-document layout, where captions are hidden
        // because the grid supplies headers.
        if (dsInput != null)
            lbl.Visible = false;

        TextBox txtb = new TextBox();
        txtb.ID = "txt_" + ControlId;
        
        HiddenField hf = new HiddenField();
        hf.ID = ControlId;
        txtb.CssClass = "controlFont";

        // In transaction documents the text box is hidden and the hidden field takes the PK query
        // value, so the detail row links to the parent record.
        if (dsInput != null)
        {
            txtb.Visible = false;
            if (HttpContext.Current.Request.QueryString["PK"] != null)
            {
                hf.Value = (HttpContext.Current.Request.QueryString["PK"].ToString());
            }
        }
        // ControlWidth must be empty or an integer string; any other text makes Convert.ToInt32
        // throw.
        if (ControlWidth != "")
            txtb.Width = Unit.Pixel(Convert.ToInt32(ControlWidth));
        if (EveryRowCaption)
        {
            clm.Controls.Add(lbl);
        }

        //Get the Key fields for the master and display text field
        if (getMasterValues(ActualControlId, dtPageKeys, txtb, hf, DefaultValue))
        {
            // Reached only after getMasterValues has populated txtb and hf, so the control is
            // known to be a master field.
            tmp = true;
            // In column view ("2") the caption gets its own cell, and a new cell is started for
            // the input. One field therefore adds two cells.
            if (strPageView == "2")//Columns
            {
                arlHtmlCells.Add(clm);
                clm = new HtmlTableCell();
            }
            if (HttpContext.Current.Request.QueryString["Vmode"] != null)
            {
                txtb.Enabled = false;
            }
            clm.Controls.Add(txtb);
            clm.Controls.Add(hf);

                // Resolves the master object's table and display attribute. The search link below
                // needs both to open the master-detail lookup.
                string strMasterTable = "";
                string strDisplayText = "";
                if (dtPageKeys != null && dtPageKeys.Rows.Count > 0)
                {
                    HDDatabase objHDDatabase = new HDDatabase();
                    DataRow[] drAry = dtPageKeys.Select("attrib_id = '" + ActualControlId + "'");
                    string strObjectId = "";
                    if (drAry.Length > 0)
                    {
                        strObjectId = drAry[0]["master_obj"].ToString();
                        strDisplayText = drAry[0]["display_att"].ToString();
                    }
                    // Maps the master object id to its physical table through sy_obj. An unknown
                    // id gives an empty table name, which suppresses the search link.
                    strMasterTable = objHDDatabase.GetColumnValue("sy_obj", "object_table", "object_id='" + strObjectId.Replace("'", "''") + "'");
                    objHDDatabase = null;
                }
                // The search link is offered only outside view mode, only when both display
                // attribute and table resolved, and only for non-transaction layouts. QueryString
                // lookups ignore case, so "VMode" and "Vmode" are the same key.
                if (HttpContext.Current.Request.QueryString["VMode"] == null
                    && strDisplayText.Trim() != "" && strMasterTable.Trim() != ""
                    && dsInput == null)
                {
                    AddSearchLinkForMasterDetail(ref clm, ActualControlId, hf.ID, txtb.ID, "", strDisplayText, strMasterTable);
                }
                // Transaction documents skip the required-field validator; other layouts always
                // get one for master fields.
                if(dsInput == null)
                {
                    addMandatoryValidator(ref clm, txtb);
                }
                arlHtmlCells.Add(clm);
        }
        else
        {
            tmp = false;
        }

        return tmp;

    
    }


    public string GetHtmlTableCellClassName(DataSet dsInput)
    {
        string tmp = "Dynamic_HtmlTableCell";
        try
        {
            if (dsInput != null)
            {
                tmp = "Dynamic_TransDocHtmlTableCell";
            }
        }
        catch { }

        return tmp;
    }

    /// <summary>
    /// Creates the cells for one page field and returns arlHtmlCells with them appended; the same
    /// list is returned, not a copy. strCtrlHtml picks the control type: TB/EM text, TA multi-line,
    /// AN auto number, CB check box, DD/DDE drop-down, DA/DT date, PW password, and anything else
    /// becomes a read-only label. intCurrentRow is 1-based and indexes dsInput rows.
    /// </summary>
    public ArrayList ControlInit(HtmlTableCell htc,int intCurrentRow,string strPageView, string strCtrlId,string strCtrlDesc,string strBindId, string strCtrlHtml,ArrayList arlHtmlCells,bool blnSeqControl,BindControl BC,string strDefaultVal,bool blnCaption, string strActualCtrlId, string strCtrlWidth, string ObjId, string IsKey, string IsPrimary,bool IsMutipleRecordPage, bool IsEdit, string Attrib_Size, DataRow droTemp, DataTable dtPageKeys, string IsRelationalField, string tooltip, string inputMask, DataSet dsInput, DataRow[] drTotals, HtmlForm frmtotals, DataSet dsTax, string strpageid)
    {
        
        string strBr = "";       
        DataTable dtBind = new DataTable();
        Color colorBlue = Color.Gray;
        // Row view ("1") places the caption above the input by ending it with a line break. Column
        // view instead puts the caption in a separate cell.
        if (strPageView == "1")//Rows
        {
            strBr = "<br>";
        }
        
        // Default tokens are resolved before any control is built. "{!…}" is looked up in the
        // session's SysVar table, and "{@…}" in the application variables. The whole token, braces
        // included, is the key, and an unknown token stays as literal text.
        if (strDefaultVal.StartsWith("{!") && strDefaultVal.EndsWith("}"))
        {
            // Session["SysVar"] must hold a Hashtable whenever a "{!" default is used, or the
            // Contains call throws.
            Hashtable htSysVar = ((Hashtable)HttpContext.Current.Session["SysVar"]);
            if (htSysVar.Contains(strDefaultVal))
                strDefaultVal = htSysVar[strDefaultVal].ToString();
        }
        else if (strDefaultVal.StartsWith("{@") && strDefaultVal.EndsWith("}"))
        {
            security oSec = new security();
            Hashtable htAppVar = new Hashtable();
            oSec.loadAppVariables(ref htAppVar);
            oSec = null;
            if (htAppVar.Contains(strDefaultVal))
                strDefaultVal = htAppVar[strDefaultVal].ToString();
        }
        else if (strDefaultVal == "CurrentDate()")
        {
            // "CurrentDate()" becomes today's date in the server culture's short format, e.g.
            // "3/5/2024" under en-US.
            DateTime currDate = DateTime.Now;
            strDefaultVal = currDate.ToShortDateString();
        }
        
        string totalscript = "";

        // Master-detail fields take priority. The type switch runs only when
        // CreateMasterDetailControl reports that the attribute is not a master key.
        if (!CreateMasterDetailControl(ref arlHtmlCells, strActualCtrlId, strCtrlId, strCtrlDesc, strBr, strCtrlWidth, blnCaption, strPageView, dtPageKeys,strDefaultVal,dsInput))
        {
            Label lbl = new Label();    
            switch (strCtrlHtml.ToUpper())
            {
                // TB and EM share this branch; EM only adds e-mail validation near the end.
                case "TB": //Text Box
                case "EM": //Email Text Control
                    // Stays false unless the field is owner_id and the user has the change_owner
                    // right for the pageset in the pgs_id query string. It then governs both
                    // whether the field can be edited and whether a search link appears.
                    bool budgettobeprotected = false;
                    security sec = new security();
                    // For owner_id fields the pgs_id query value must be present, because ToString
                    // is called on it directly.
                    if (strActualCtrlId.ToLower() == ownerid)
                        budgettobeprotected = sec.getRightsForMRUObjects(HttpContext.Current.Request.QueryString["pgs_id"].ToString(), "change_owner");
                    sec = null;
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = HttpUtility.HtmlEncode(strCtrlDesc) + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;

                    TextBox txtb = new TextBox();

                    // Without a binding the text box keeps the plain id. A bound field moves it to
                    // "txt_<id>" so a hidden field can take the plain id and carry the stored
                    // value.
                    txtb.ID = strCtrlId;

                    if (strBindId != "")
                    {
                        txtb.ID = "txt_" + strCtrlId;
                    }

                    // Defaults apply only to new records; when PK is present the value comes from
                    // the record or the transaction data instead.
                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        txtb.Text = strDefaultVal;
                    }

                    Control c = (Control)txtb;
                    // Fills the text box from dsInput on first load. For bound fields it swaps the
                    // stored value for its display text, so this must run before the later
                    // overrides below.
                    SetValuesforTransactionDocument("TB", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);
                    
                    if (tooltip != "")
                        txtb.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        txtb.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    // Audit dates are fixed here: created_date shows the server's current time and
                    // both are read-only. Either way this overrides any default or loaded value.
                    if (strActualCtrlId == "created_date")
                    {
                        txtb.Text = System.DateTime.Now.ToString();
                        txtb.Enabled = false;
                    }
                    else if (strActualCtrlId == "modified_date")
                    {
                        txtb.Enabled = false;
                    }
                    // Attrib_Size becomes MaxLength, so it must be empty or numeric.
                    if (Attrib_Size != "")
                        txtb.MaxLength = Convert.ToInt32(Attrib_Size);

                    // Sequence controls show their 1-based row position instead of any default.
                    if (blnSeqControl)
                        txtb.Text = intCurrentRow.ToString();

                    if (!IsEdit)
                        //Set the controls to be disabled.
                        txtb.Enabled = false;

                    // An owner field without the change_owner right is locked whatever the other
                    // flags say.
                    if (strActualCtrlId.ToLower() == ownerid && !budgettobeprotected)
                    {
                        txtb.Enabled = false;
                    }

                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    // Column view: the caption cell is committed now and the input goes into a new
                    // cell.
                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }
                    // In transaction documents the owner text box is hidden; the hidden field
                    // added below still posts the owner value.
                    if (dsInput != null && strActualCtrlId.ToLower() == ownerid.ToLower())
                        txtb.Visible = false;
                    txtb.CssClass = "controlFont controlWidth";
                    htc.Controls.Add(txtb);

                    // For bound text fields the hidden field takes the plain id and holds the key.
                    // SetDefaultValueForOwnerID fills both parts for a new or copied owner field.
                    if (strBindId != "")
                    {
                        HiddenField hfOwner = new HiddenField();
                        hfOwner.ID = strCtrlId;
                        SetDefaultValueForOwnerID(ref txtb, ref hfOwner, strActualCtrlId);
                        htc.Controls.Add(hfOwner);
                    }

                    // Adds a calendar extender when the attribute's stored type is DA or DT, even
                    // though this is a text box branch.
                    addDateIfDateTime(droTemp, ref htc, txtb.ID);
                    if (strBindId != "")
                    {
                        // Search links appear only outside view mode (VMODE=1). Owner fields get
                        // one only on non-transaction layouts when the change_owner right was
                        // granted; every other bound field always gets one.
                        if (!isViewMode())
                        {
                            if (strActualCtrlId.ToLower() == ownerid.ToLower())
                            {
                                //Skip search button if existing record
                                if (dsInput == null)
                                {
                                    if (budgettobeprotected)
                                    {
                                        AddSearchLink(ref htc, strActualCtrlId, strCtrlId, txtb.ID, strBindId);
                                    }
                                }
                            }
                            else
                            {
                                AddSearchLink(ref htc, strActualCtrlId, strCtrlId, txtb.ID, strBindId);
                            }
                        }
                        // The list-page link is omitted for owner fields. The comparison uses the
                        // exact text, so an owner id written in other letter case still gets the
                        // link.
                        if (strActualCtrlId != ownerid)
                            htc.Controls.Add(getBindNewLink(strBindId, null));
                        htc.Style.Add("white-space", "nowrap");
                    }

                    // Key fields are marked with a gray border. They are locked when an existing
                    // record is opened for edit (PK present, no CPY) on a single-record page, so
                    // keys are not changed in place.
                    if (IsKey == "true")
                    {
                        txtb.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        txtb.Enabled = false;
                    }
                    // Required-field validation applies only outside transaction documents.
                    if (IsPrimary == "true")
                    {
                        if (dsInput == null)
                            addMandatoryValidator(ref htc, txtb);
                    }


                    // inputMask is an af_row_id in sy_format_masks; processInputMask adds a
                    // masked-edit validator and extender when that row exists.
                    if (inputMask != "")
                    {
                        processInputMask(ref htc, txtb, inputMask);
                    }

                    if (strCtrlHtml.ToUpper() == "EM")
                    {
                        if (dsInput != null)
                        {
                            if (dsInput.Tables.Count > 0)
                            {
                                // In transaction documents the row's af_row_id is passed on, so
                                // the compose link can identify the detail row. intCurrentRow - 1
                                // converts the 1-based row number to an index.
                                string afRowId = dsInput.Tables[0].Rows[intCurrentRow - 1]["af_row_id"].ToString();
                                provideEmailValidation(ref htc, txtb, strActualCtrlId, droTemp, afRowId, dtPageKeys, strpageid);
                            }
                        }
                        else
                        {
                            provideEmailValidation(ref htc, txtb, strActualCtrlId, droTemp, "", dtPageKeys, strpageid);
                        }
                    }

                    htc.VAlign = "top";
                    
                    arlHtmlCells.Add(htc);
                    break;

                // Multi-line text area: four rows, filled the same way as TB but without binding,
                // size limit or search links.
                case "TA": //Text Area
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;

                    // MultiLineTextBox is assigned to the TextBox variable, so the shared TextBox
                    // code below applies to it.
                    txtb = new MultiLineTextBox();
                    txtb.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
                    txtb.Rows = 4;
                    txtb.ID = strCtrlId;
                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        txtb.Text = strDefaultVal;
                    }

                    c = (Control)txtb;
                    SetValuesforTransactionDocument("TA", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);

                    if (tooltip != "")
                        txtb.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        txtb.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    if (strActualCtrlId == "created_date")
                    {
                        txtb.Text = System.DateTime.Now.ToString();
                        txtb.Enabled = false;
                    }
                    else if (strActualCtrlId == "modified_date")
                    {
                        txtb.Enabled = false;
                    }

                    if (blnSeqControl)
                        txtb.Text = intCurrentRow.ToString();


                    if (!IsEdit)
                        //Set the controls to be disabled.
                        txtb.Enabled = false;

                    
                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }

                    // This one control id gets a fixed 150-pixel height.
                    if (strCtrlId.ToLower() == "p_notes_notes")
                    {
                        txtb.Height = Unit.Pixel(150);
                    }
                    txtb.CssClass = "controlFont controlWidth";
                    htc.Controls.Add(txtb);
                    addDateIfDateTime(droTemp, ref htc, txtb.ID);


                    if (IsKey == "true")
                    {
                        txtb.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        txtb.Enabled = false;
                    }
                    if (IsPrimary == "true")
                    {
                        if (dsInput == null)
                            addMandatoryValidator(ref htc, txtb);
                    }

                    arlHtmlCells.Add(htc);

                    break;

                // Auto-number field: its value is computed from the table's current maximum and it
                // is always read-only. It is not filled from dsInput.
                case "AN": //Auto Text Box
                    htc = new HtmlTableCell();
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;                    
                    
                    txtb = new TextBox();
                    txtb.ID = strCtrlId;
                    // With intCurrentRow greater than 1 the number is offset by the row, so each
                    // row of a multi-row page gets its own number (see getAutoNumberValue).
                    txtb.Text = getAutoNumberValue(ObjId, strActualCtrlId,intCurrentRow);                     
                    txtb.Enabled = false;
                    if (tooltip != "")
                        txtb.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        txtb.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    if (strActualCtrlId == "created_date")
                    {
                        txtb.Text = System.DateTime.Now.ToString();
                        txtb.Enabled = false;
                    }
                    else if (strActualCtrlId == "modified_date")
                    {
                        txtb.Enabled = false;
                    }

                    if (blnSeqControl)
                        txtb.Text = intCurrentRow.ToString();

                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }
                    txtb.CssClass = "controlFont controlWidth";
                    htc.Controls.Add(txtb);

                    if (IsKey == "true")
                    {
                        txtb.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        txtb.Enabled = false;
                    }
                    if (IsPrimary == "true")
                    {
                            if (dsInput == null)
                                addMandatoryValidator(ref htc, txtb);
                    }

                    arlHtmlCells.Add(htc);

                    break;

                // Check box. Its default is applied twice: once here, and again after the
                // transaction fill.
                case "CB": //Check Box
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;

                    CheckBox chbx = new CheckBox();
                    chbx.ID = strCtrlId;
                    
                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        // First pass accepts only "true", ignoring case.
                        chbx.Checked = (strDefaultVal.ToLower()=="true"?true:false);
                    }

                    c = (Control)chbx;
                    SetValuesforTransactionDocument("CB", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);

                    if (tooltip != "")
                        chbx.ToolTip = tooltip;

                    // For sequence controls the row number becomes the check box's caption text.
                    if (blnSeqControl)
                        chbx.Text = intCurrentRow.ToString();

                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }
                    //******Defaultvalue if checked
                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        // Second pass, for new records only, runs after the transaction fill: a
                        // non-empty default of "1" or "true" checks the box, and any other
                        // non-empty text unchecks it.
                        if (strDefaultVal != "")
                        {
                            Boolean blValue = ((strDefaultVal.ToLower().Trim() == "1" || strDefaultVal.Trim().ToLower() == "true") ? true : false);
                            chbx.Checked = blValue;
                        }
                    }
                    // **********
                    chbx.CssClass = "controlFont";
                    htc.Controls.Add(chbx);

                    if (!IsEdit)
                        //Set the controls to be disabled.
                        chbx.Enabled = false;

                    if (IsKey == "true")
                    {
                        chbx.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        chbx.Enabled = false;
                    }

                    arlHtmlCells.Add(htc);

                    break;

                // DD binds a plain list through BindControl. DDE also reads bind metadata, wires
                // client-side actions and rebuilds its selection on postback in ConfigureDDE.
                case "DD":    //Drop Down
                case "DDE": //Drop Down extended
                    
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);
                    if (dsInput != null)
                        lbl.Visible = false;

                    DropDownList DDL = new DropDownList();
                    DDL.ID = strCtrlId;

                    if (tooltip != "")
                        DDL.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        DDL.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    // Holds the five-slot array from GetBindFields; it stays null for plain DD.
                    string[] DDEBindFields = null;
                    if (strCtrlHtml.ToUpper() == "DDE")
                    {
                        // The bind value and text column names come from sy_bnd and are prefixed
                        // with the page id by GetBindFields for the client-side calls.
                        HDDatabase hdd = new HDDatabase();
                        string strBindTable = hdd.GetColumnValue("select bind_value from sy_bnd where bind_id = '" + strBindId + "'");
                        string strBindText = hdd.GetColumnValue("select bind_text from sy_bnd where bind_id = '" + strBindId + "'");
                        DDEBindFields = GetBindFields(strBindId, strBindTable,strBindText,true);
                        ConfigureDDE(ref DDL, droTemp, strBindId, ref htc, frmtotals, DDEBindFields);
                    }
                    else
                    {
                        // Plain DD: BC.Bind fills the list and returns the bound rows in dtBind,
                        // which the lookup popup and list-page link reuse below.
                        if (strBindId != "")
                        {
                            BC.Bind(strBindId, DDL, ref dtBind, null);
                        }
                    }
                    // Default selection runs only for new records and not for DDE, whose selection
                    // ConfigureDDE handles.
                    if (HttpContext.Current.Request.QueryString["PK"] == null && strCtrlHtml.ToUpper() != "DDE")
                    {
                        // With no default, sequence controls select the value equal to their row
                        // number; others select the empty value.
                        if (strDefaultVal == "")
                        {
                            if (blnSeqControl)
                                DDL.SelectedValue = intCurrentRow.ToString();
                            else
                                DDL.SelectedValue = "";
                        }
                        else
                        {
                            // The default is matched against item text, not value. When nothing
                            // matches, FindByText returns null and the exception is swallowed,
                            // leaving the list's own selection.
                            try
                            {
                                if (strDefaultVal != "")
                                    DDL.Items.FindByText(strDefaultVal).Selected = true;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    // On first load of a transaction document the stored value becomes
                    // SelectedValue; a value missing from the list leaves the selection unchanged
                    // through the swallowed exception.
                    c = (Control)DDL;
                    SetValuesforTransactionDocument("DD", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);
                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (!IsEdit)
                        //Set the controls to be disabled.
                        DDL.Enabled = false;

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }
                    DDL.CssClass = "controlFont";
                    // Owner drop-downs may gain an extra entry and, for new or copied records,
                    // select the session user's af_row_id.
                    SetDefaultValueForOwnerID(ref DDL, strActualCtrlId);
                    htc.Controls.Add(DDL);

                    if (strBindId != "")
                    {
                        // Bound drop-downs get a hidden lookup popup built from dtBind and the
                        // extra columns listed in sy_bnd.
                        htc.Controls.Add(getBindDIV(DDL.ID, strBindId, dtBind, false));
                        if (strActualCtrlId.ToLower() != ownerid)
                            htc.Controls.Add(getBindNewLink(strBindId,dtBind));
                        htc.Style.Add("white-space", "nowrap");
                    }


                    if (IsKey == "true")
                    {
                        DDL.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        DDL.Enabled = false;
                    }
                    // The DDE edit button is added after the list, only when the user has edit
                    // rights on the binding.
                    if (strCtrlHtml.ToUpper() == "DDE")
                    {
                        AddDDEEditButton(ref htc, ref DDL, strCtrlId, strBindId, DDEBindFields);
                    }
                    if (IsPrimary == "true")
                    {
                            if (dsInput == null)
                                addMandatoryValidator(ref htc, DDL);
                    }
                    htc.VAlign = "Top";
                    arlHtmlCells.Add(htc);

                    break;
                // Date and date-time fields are text boxes with a calendar extender; whether the
                // time part is included follows the attribute's stored type, via
                // addDateIfDateTime.
                case "DA": //Date control
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;

                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    // The "Class" attribute was already added on this cell above; this second add
                    // writes the same value again.
                    TextBox txtdate = new TextBox();
                    txtdate.ID = strCtrlId;
                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        txtdate.Text = strDefaultVal;
                    }
                    if (tooltip != "")
                        txtdate.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        txtdate.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    if (strActualCtrlId == "created_date")
                    {
                        txtdate.Text = System.DateTime.Now.ToString();
                        txtdate.Enabled = false;
                    }
                    else if (strActualCtrlId == "modified_date")
                    {
                        txtdate.Enabled = false;
                    }

                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (!IsEdit)
                        //Set the controls to be disabled.
                        txtdate.Enabled = false;

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }
                    c = (Control)txtdate;
                    SetValuesforTransactionDocument("DA", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);
                    txtdate.CssClass = "controlFont controlWidth";
                    htc.Controls.Add(txtdate);                   

                    addDateIfDateTime(droTemp, ref htc, txtdate.ID);

                    if (IsKey == "true")
                    {
                        txtdate.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        txtdate.Enabled = false;
                    }
                    if (IsPrimary == "true")
                    {
                            if (dsInput == null)
                                addMandatoryValidator(ref htc, txtdate);
                    }

                    arlHtmlCells.Add(htc);

                    break;

                case "DT": //Date Time control
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;

                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    TextBox txtdt = new TextBox();
                    txtdt.ID = strCtrlId;

                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        txtdt.Text = strDefaultVal;
                    }
                    if (tooltip != "")
                        txtdt.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        txtdt.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    if (strActualCtrlId == "created_date")
                    {
                        txtdt.Text = System.DateTime.Now.ToString();
                        txtdt.Enabled = false;
                    }
                    else if (strActualCtrlId == "modified_date")
                    {
                        txtdt.Enabled = false;
                    }

                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (!IsEdit)
                        //Set the controls to be disabled.
                        txtdt.Enabled = false;

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }

                    c = (Control)txtdt;
                    SetValuesforTransactionDocument("DT", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);
                    txtdt.CssClass = "controlFont controlWidth";
                    htc.Controls.Add(txtdt);
                    addDateIfDateTime(droTemp, ref htc, txtdt.ID);

                    if (IsKey == "true")
                    {
                        txtdt.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        txtdt.Enabled = false;
                    }
                    if (IsPrimary == "true")
                    {
                            if (dsInput == null)
                                addMandatoryValidator(ref htc, txtdt);
                    }

                    arlHtmlCells.Add(htc);

                    break;

                // Password field. ASP.NET does not write the Text of a password-mode text box back
                // to the browser, so loaded or default values do not appear on the page.
                case "PW": //Password control
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;

                    TextBox txtb1 = new TextBox();
                    // TextBoxMode.Password makes the browser mask the input.
                    txtb1.TextMode = System.Web.UI.WebControls.TextBoxMode.Password;
                    txtb1.ID = strCtrlId;

                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        txtb1.Text = strDefaultVal;
                    }
                    if (tooltip != "")
                        txtb1.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        txtb1.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    if (strActualCtrlId == "created_date")
                    {
                        txtb1.Text = System.DateTime.Now.ToString();
                        txtb1.Enabled = false;
                    }
                    else if (strActualCtrlId == "modified_date")
                    {
                        txtb1.Enabled = false;
                    }
                    if (Attrib_Size != "")
                        txtb1.MaxLength = Convert.ToInt32(Attrib_Size);

                    if (blnSeqControl)
                        txtb1.Text = intCurrentRow.ToString();


                    // The transaction fill still runs for passwords, so the value is set on the
                    // server even though it is not rendered.
                    c = (Control)txtb1;
                    SetValuesforTransactionDocument("PW", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);
                    txtb1.Attributes.Add("class", "controlfont controlWidth");

                    if (!IsEdit)
                        //Set the controls to be disabled.
                        txtb1.Enabled = false;

                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }

                    // Key icon shown after the password box.
                    Literal lit = new Literal();
                    lit.Text = "&nbsp;<img src=\"Images/key.gif\" alt=\"Password Field\" border=\"0\" />";                                        
                    
                    htc.Controls.Add(txtb1);

                    // Hidden field "pwd_org_<id>" is added empty.
                    HiddenField hfpass = new HiddenField();
                    hfpass.ID = "pwd_org_" + strCtrlId;
                    htc.Controls.Add(hfpass);

                    htc.Controls.Add(lit);
                    addDateIfDateTime(droTemp, ref htc, txtb1.ID);
                    // A bound password field gets the popup in text-box mode, which queries the
                    // bind table itself instead of using dtBind.
                    if (strBindId != "")
                    {
                        htc.Controls.Add(getBindDIV(txtb1.ID, strBindId, null, true));
                        htc.Controls.Add(getBindNewLink(strBindId,null));
                        htc.Style.Add("white-space", "nowrap");
                    }

                    if (IsKey == "true")
                    {
                        txtb1.BorderColor = colorBlue;
                        if (HttpContext.Current.Request.QueryString.Get("CPY") == null && HttpContext.Current.Request.QueryString.Get("PK") != null && !IsMutipleRecordPage)
                        txtb1.Enabled = false;
                    }
                    if (IsPrimary == "true")
                    {
                            if (dsInput == null)
                                addMandatoryValidator(ref htc, txtb1);
                    }
                    if (inputMask != "")
                    {
                        processInputMask(ref htc, txtb1, inputMask);
                    }
                    arlHtmlCells.Add(htc);

                    break;
                // Unknown type codes become a read-only label: the caption is bold and the value
                // is shown as plain text.
                default:
                    //Initialize labels
                    htc = new HtmlTableCell();
                    htc.VAlign = "top";
                    htc.Attributes.Add("Class", GetHtmlTableCellClassName(dsInput));
                    lbl.ID = "lb_" + strCtrlId;
                    lbl.Text = strCtrlDesc + strBr;
                    setLabelFont(ref lbl);

                    if (dsInput != null)
                        lbl.Visible = false;

                    lbl.Font.Bold = true;
                    
                    Label l = new Label();
                    l.ID = strCtrlId;
                    if (HttpContext.Current.Request.QueryString["PK"] == null)
                    {
                        l.Text = strDefaultVal;
                    }
                    // An empty type code makes the transaction fill use its catch-all case, which
                    // can set a Label, HiddenField or TextBox.
                    c = (Control)l;
                    SetValuesforTransactionDocument("", dsInput, drTotals, ref totalscript, frmtotals, strActualCtrlId, ref c, intCurrentRow, ref strBindId);
                    if (tooltip != "")
                        l.ToolTip = tooltip;
                    if (strCtrlWidth != "")
                        l.Width = Unit.Pixel(Convert.ToInt32(strCtrlWidth));

                    if (strActualCtrlId == "created_date")
                    {
                        l.Text = System.DateTime.Now.ToString();
                        l.Enabled = false;
                    }
                    else if (strActualCtrlId == "modified_date")
                    {
                        l.Enabled = false;
                    }

                    if (blnSeqControl)
                        l.Text = intCurrentRow.ToString();

                    if (blnCaption)
                    {
                        htc.Controls.Add(lbl);
                    }

                    if (strPageView == "2")//Columns
                    {
                        arlHtmlCells.Add(htc);
                        htc = new HtmlTableCell();
                    }

                    l.CssClass = "controlFont controlWidth";
                    htc.Controls.Add(l);
                    arlHtmlCells.Add(htc);
                    break;
            }
        }

        dtBind = null;
        // The list passed in is returned with this field's cells appended. In column view each
        // field adds its caption and input cells in order.
        return arlHtmlCells;
    }

    private bool keepPasswordAsText()
    {
        bool ret = false;
        try
        {
            ret = true;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in keepPasswordAsText: " + ex.Message);
        }
        return ret;
    }

    /// <summary>
    /// Copies one column of dsInput's first table into the control on first load only, so postbacks
    /// keep what the user typed. intCurrentRow is 1-based. A missing column, a bad row number or a
    /// control of the wrong type is ignored and the control keeps its value. sbindtext and
    /// strBindId are used only by TB.
    /// </summary>
    public void SetValuesforTransactionDocument(string controlhtml,DataSet dsInput, DataRow[] drTotals,ref string sbindtext, HtmlForm frmtotals, string strActualCtrlId, ref Control conobj, int intCurrentRow, ref string strBindId)
    {
        // Needed only to build the bind SQL in the TB case.
        BindControl BC = new BindControl();
        switch (controlhtml.ToUpper())
        {

            case "TB": //Text Box
                // frmtotals must be non-null with a Page, because IsPostBack is read before any
                // dsInput check.
                if (!frmtotals.Page.IsPostBack)
                {
                    if (dsInput != null)
                    {
                        if (dsInput.Tables.Count > 0)
                        {
                            if (dsInput.Tables[0].Rows.Count > 0)
                            {
                                try
                                {
                                    if (conobj is TextBox)
                                    {
                                        TextBox txtb = (TextBox)conobj;
                                        txtb.Text = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                        // Bound text boxes store the key, so the bind query's rows
                                        // are searched for that val and the text box is switched
                                        // to the display text "fld".
                                        if (strBindId != "")
                                        {
                                            HDDatabase objHDD = new HDDatabase();
                                            string strSql = BC.GetBindSql(strBindId);
                                            DataSet objds = objHDD.GetDataset(strSql);
                                            if (objds != null && objds.Tables.Count > 0 && objds.Tables[0].Rows.Count > 0)
                                            {
                                                // The Select filter quotes the raw value, so a value
                                                // containing an apostrophe breaks the expression;
                                                // the catch below then leaves the key text in place.
                                                DataRow[] drAry = objds.Tables[0].Select("val = '" + txtb.Text + "'");
                                                if (drAry.Length > 0)
                                                {
                                                    txtb.Text = drAry[0]["fld"].ToString();
                                                    // The matched key is handed back through sbindtext
                                                    // for the caller.
                                                    sbindtext = drAry[0]["val"].ToString();
                                                }
                                            }

                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }

                }

                break;

            case "TA": //Text Area
                if (!frmtotals.Page.IsPostBack)
                {
                    if (dsInput != null)
                    {
                        if (dsInput.Tables.Count > 0)
                        {
                            if (dsInput.Tables[0].Rows.Count > 0)
                            {
                                try
                                {
                                    if (conobj is TextBox)
                                    {
                                        TextBox txtb = (TextBox)conobj;
                                        txtb.Text = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                    }
                                }
                                catch { }
                            }
                        }
                    }

                }

                break;

            case "CB": //Check Box                
                if (!frmtotals.Page.IsPostBack)
                {
                    if (dsInput != null)
                    {
                        if (dsInput.Tables.Count > 0)
                        {
                            if (dsInput.Tables[0].Rows.Count > 0)
                            {
                                try
                                {
                                    if (conobj is CheckBox)
                                    {
                                        CheckBox chbx = (CheckBox)conobj;
                                        // Only the text "true", in any letter case, checks the
                                        // box; 1, "yes" or DBNull leave it unchecked.
                                        chbx.Checked = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString().ToLower() == "true") ? true : false;
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }

                break;

            case "DD": //Drop Down                 
                    if (!frmtotals.Page.IsPostBack)
                    {
                        if (dsInput != null)
                        {
                            if (dsInput.Tables.Count > 0)
                            {
                                if (dsInput.Tables[0].Rows.Count > 0)
                                {
                                    try
                                    {
                                        if (conobj is DropDownList)
                                        {
                                            DropDownList ddl = (DropDownList)conobj;
                                            // Setting SelectedValue to a value not in the list
                                            // throws, and the catch leaves the current selection.
                                            ddl.SelectedValue = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    break;

                    
            case "DA": //Date control
                    if (!frmtotals.Page.IsPostBack)
                    {
                        if (dsInput != null)
                        {
                            if (dsInput.Tables.Count > 0)
                            {
                                if (dsInput.Tables[0].Rows.Count > 0)
                                {
                                    try
                                    {
                                        if (conobj is TextBox)
                                        {
                                            TextBox txtb = (TextBox)conobj;
                                            txtb.Text = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                break;
                    

            case "DT": //Date Time control
                    if (!frmtotals.Page.IsPostBack)
                    {
                        if (dsInput != null)
                        {
                            if (dsInput.Tables.Count > 0)
                            {
                                if (dsInput.Tables[0].Rows.Count > 0)
                                {
                                    try
                                    {
                                        if (conobj is TextBox)
                                        {
                                            TextBox txtb = (TextBox)conobj;
                                            txtb.Text = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }

                    }                                     
                break;
                    

            case "PW": //Password Field
                    if (!frmtotals.Page.IsPostBack)
                    {
                        if (dsInput != null)
                        {
                            if (dsInput.Tables.Count > 0)
                            {
                                if (dsInput.Tables[0].Rows.Count > 0)
                                {
                                    try
                                    {
                                        if (conobj is TextBox)
                                        {
                                            TextBox txtb = (TextBox)conobj;
                                            txtb.Text = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }

                    }
                break;

            // Catch-all for labels and other read-only output. Unlike the typed cases it does not
            // require any rows; an empty table fails on the row index and is absorbed by the
            // catch.
            case "":
                    if (!frmtotals.Page.IsPostBack)
                    {
                        if (dsInput != null)
                        {
                            if (dsInput.Tables.Count > 0)
                            {
                                try
                                {
                                    // Checks run in this order: Label, HiddenField, then TextBox.
                                    // Any other control type is left alone.
                                    if (conobj is Label)
                                    {
                                        Label l = (Label)conobj;
                                        l.Text = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                    }
                                    else if (conobj is HiddenField)
                                    {
                                        HiddenField l = (HiddenField)conobj;
                                        l.Value = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                    }
                                    else if (conobj is TextBox)
                                    {
                                        TextBox l = (TextBox)conobj;
                                        l.Text = (dsInput.Tables[0].Rows[intCurrentRow - 1][strActualCtrlId].ToString());
                                    }
                                    
                                    
                                }
                                catch { }
                            }
                        }
                    }
                break;
                    
        }
    }
     
    /// <summary>
    /// Every caption label gets the same CSS class through this helper.
    /// </summary>
    private void setLabelFont(ref Label lbl)
    {
        lbl.CssClass = "controlLabelFont";
    }

    /// <summary>
    /// Provides validation for email controls
    /// </summary>
    public void provideEmailValidation(ref HtmlTableCell htc, Control ctrl)
    {
        // Does nothing unless both the cell and the control are given and the control is a
        // TextBox.
        if (ctrl != null && htc != null)
        {
            if (ctrl is TextBox)
            {
                Literal lit = new Literal();
                lit.ID = "email_" + ctrl.ID;
                // The script addresses the box by its rendered client id. The prefix is
                // hard-coded, so handleEmail finds the box only while it renders under that naming
                // container.
                lit.Text = "&nbsp;<img" +
                            " onMouseOut=\"javascript:this.src='images/email.gif'\" " +
                            "onmouseover=\"javascript:this.src='images/email-hover.gif'\" "+
                            "src=\"Images/email.gif\"" +
                            " style=\"cursor:pointer;vertical-align:middle;\"" +
                            " alt=\"Send E-mail\" onClick=\"javascript:handleEmail('ctl00_ContentPlaceHolder3_" + ctrl.ID + "');\"></img>";
                htc.Controls.Add(lit);

                // With Display None the validator shows nothing inline; its message appears only
                // through the callout extender added below.
                RegularExpressionValidator reg = new RegularExpressionValidator();
                reg.ID = "rev_em_" + ctrl.ID;
                reg.ErrorMessage = "Invalid E-mail";
                reg.Display = ValidatorDisplay.None;
                reg.ValidationExpression = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
                reg.ControlToValidate = ctrl.ID;
                htc.Controls.Add(reg);

                ValidatorCalloutExtender vce = new ValidatorCalloutExtender();
                vce.TargetControlID = reg.ID;
                vce.WarningIconImageUrl = "Images/warning_small.gif";
                vce.ID = "vce_rev_em_" + ctrl.ID;
                vce.HighlightCssClass = "maskInvalid";
                htc.Controls.Add(vce);
            }
        }
    }

    /// <summary>
    /// Provides validation for email controls
    /// </summary>
    public void provideEmailValidation(ref HtmlTableCell htc, Control ctrl,string strctrlid,DataRow drtemp,string afrowid,DataTable dtaPageKeys,string strpageid)
    {
        // A page id with a "p_" prefix is reduced to the pageset id, e.g. "p_42" becomes "42";
        // other ids pass through unchanged.
        string pgsid = strpageid.StartsWith("p_") ? strpageid.Substring(2) : strpageid;
        if (ctrl != null && htc != null)
        {
            if (ctrl is TextBox)
            {
                string strAttrib = "";
                // Without a control metadata row nothing is added at all, not even the format
                // validator.
                if (drtemp != null)
                {
                    strAttrib = pgsid;
                    string strDispAttribVal = "";
                    string strMasterObject = "";
                    if (dtaPageKeys != null)
                    {
                        if (dtaPageKeys.Rows.Count > 0)
                        {
                            strDispAttribVal = dtaPageKeys.Rows[0]["display_att"].ToString();
                            strMasterObject = dtaPageKeys.Rows[0]["master_obj"].ToString();
                            
                        }                        
                    }


                    // View mode always gets the e-mail icon. QueryString keys ignore case, so any
                    // presence of Vmode counts here, unlike isViewMode, which also requires the
                    // value "1".
                    if (HttpContext.Current.Request.QueryString["Vmode"] != null)//Datacontainer
                        {
                            Literal lit = new Literal();
                            lit.ID = "email_" + ctrl.ID;
                            // A configuration row in sy_acr_mem decides whether the icon opens the
                            // compose page or calls handleEmail.
                            if (UseMaxBloxEmailCompose())
                            {
                                // The compose URL carries the pageset, menu, record key and
                                // control id. mn and PK must both be in the query string, or
                                // ToString throws on null.
                                string strUrl = "ComposeEmail.aspx?pgs_id=" + strAttrib + "&mn=" + HttpContext.Current.Request.QueryString["mn"].ToString() + "&PK=" + HttpContext.Current.Request.QueryString["PK"].ToString() +
                                                    "&CnID=" + strctrlid;
                                // For transaction-document rows MK adds the detail row id, so the
                                // compose page can tell rows apart.
                                if (afrowid.Trim() != "")
                                    strUrl += "&MK=" + afrowid;

                                // The URL is JavaScript-encoded for the quoted script argument and
                                // then attribute-encoded because it sits inside the onclick
                                // attribute, so quotes in query values cannot end either context.
                                lit.Text = "&nbsp;<img" +
                                            " src=\"Images/email.gif\"" +
                                            " alt=\"Send E-mail\" onclick=\"javascript:handleEmailField('ctl00_ContentPlaceHolder3_" + ctrl.ID + "',true,'"+HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(strUrl))+"');\""+
                                            " onMouseOut=\"javascript:this.src='images/email.gif'\" " +
                                            "onmouseover=\"javascript:this.src='images/email-hover.gif'\" "+
                                            "style=\"cursor:pointer;vertical-align:middle;\"></img>";
                            }
                            else
                            {
                                lit.Text = "&nbsp;<img" +
                                            " onMouseOut=\"javascript:this.src='images/email.gif'\" " +
                                            "onmouseover=\"javascript:this.src='images/email-hover.gif'\" " +
                                            "src=\"Images/email.gif\"" +
                                            " style=\"cursor:pointer;vertical-align:middle;\"" +
                                            " alt=\"Send E-mail\" onClick=\"javascript:handleEmail('ctl00_ContentPlaceHolder3_" + ctrl.ID + "');\"></img>";
                            }
                            htc.Controls.Add(lit);
                        }
                        else if (HttpContext.Current.Request.QueryString["PK"] != null && 
                            HttpContext.Current.Request.QueryString["VMODE"] == null &&
                            HttpContext.Current.Request.QueryString["CPY"] == null)//Data page
                        {
                            // Existing records opened for edit (PK present, no VMODE, no CPY) also
                            // get the icon. New and copied records get only the validator, since
                            // there is no saved address to mail yet.
                            Literal lit = new Literal();
                            lit.ID = "email_" + ctrl.ID;
                            if (UseMaxBloxEmailCompose())
                            {
                                string strUrl = "ComposeEmail.aspx?pgs_id=" + strAttrib + "&mn=" + HttpContext.Current.Request.QueryString["mn"].ToString() + "&PK=" + HttpContext.Current.Request.QueryString["PK"].ToString() +
                                                    "&CnID=" + strctrlid;
                                if (afrowid.Trim() != "")
                                    strUrl += "&MK=" + afrowid;

                                lit.Text = "&nbsp;<img" +
                                            " src=\"Images/email.gif\"" +
                                            " alt=\"Send E-mail\" onclick=\"javascript:handleEmailField('ctl00_ContentPlaceHolder3_" + ctrl.ID + "',true,'" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(strUrl)) + "');\"" +
                                            " onMouseOut=\"javascript:this.src='images/email.gif'\" " +
                                            "onmouseover=\"javascript:this.src='images/email-hover.gif'\" " +
                                            "style=\"cursor:pointer;vertical-align:middle;\"></img>";
                            }
                            else
                            {
                                lit.Text = "&nbsp;<img" +
                                            " onMouseOut=\"javascript:this.src='images/email.gif'\" " +
                                            "onmouseover=\"javascript:this.src='images/email-hover.gif'\" " +
                                            "src=\"Images/email.gif\"" +
                                            " style=\"cursor:pointer;vertical-align:middle;\"" +
                                            " alt=\"Send E-mail\" onClick=\"javascript:handleEmail('ctl00_ContentPlaceHolder3_" + ctrl.ID + "');\"></img>";
                            }

                            htc.Controls.Add(lit);
                        }

                    // The format validator is added in every mode, including view mode.
                    RegularExpressionValidator reg = new RegularExpressionValidator();
                    reg.ID = "rev_em_" + ctrl.ID;
                    reg.ErrorMessage = "Invalid E-mail";
                    reg.Display = ValidatorDisplay.None;
                    reg.ValidationExpression = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
                    reg.ControlToValidate = ctrl.ID;
                    htc.Controls.Add(reg);

                    ValidatorCalloutExtender vce = new ValidatorCalloutExtender();
                    vce.TargetControlID = reg.ID;
                    vce.WarningIconImageUrl = "Images/warning_small.gif";
                    vce.ID = "vce_rev_em_" + ctrl.ID;
                    vce.HighlightCssClass = "maskInvalid";
                    htc.Controls.Add(vce);
                }
            }
        }
    }

    /// <summary>
    /// Adds a masked-edit validator and extender for the mask row maskId. A missing or empty mask
    /// table returns quietly, and any exception, such as a bad boolean in the row, is logged and
    /// leaves the cell as it was.
    /// </summary>
    public void processInputMask(ref HtmlTableCell cc,Control ctrl, string maskId)
    {
        DataTable dtaMask = new DataTable();
        try
        {
            dtaMask = _getMaskDetails(maskId);
            if (dtaMask == null)
                return;
            if (dtaMask.Rows.Count < 1) return;

            // Only the first matching mask row is used.
            DataRow dr = dtaMask.Rows[0];

            Literal lit = new Literal();
            lit.Text = "&nbsp;" ;

            cc.Controls.Add(lit);

            // The validator is added before the extender, and its ControlExtender names the
            // extender's id "mex_<id>"; both helpers must keep that naming in step.
            cc.Controls.Add(_getMaskEditValidator(dr, ctrl));
            cc.Controls.Add(_getMaskEditExtender(dr, ctrl));
            dtaMask = null;
        }
        catch (Exception ex) 
        {
            dtaMask = null;
            LogWriter.WriteLog("Error in processInputMask: " + ex.Message);
        }
    }



    /// <summary>
    /// Turns one sy_format_masks row into a MaskedEditExtender on ctrl, mapping each column to an
    /// extender property.
    /// </summary>
    private MaskedEditExtender _getMaskEditExtender(DataRow dr, Control ctrl)
    {

        MaskedEditExtender ret = new MaskedEditExtender();
        ret.ID = "mex_" + ctrl.ID; //some unique Id
        ret.MaskType = getMaskType(dr["type"].ToString()); //type of control
        ret.TargetControlID = ctrl.ID; //which control to extend
        ret.ErrorTooltipEnabled = true; //shows the tooltips of the error
        ret.Enabled = true; //is the masked edit going to be enabled
        ret.EnableViewState = true; //is the viewstate going to be enabled
        ret.Mask = dr["mask_string"].ToString(); //type of mask
        ret.PromptCharacter = dr["prompt_character"].ToString(); //prompt character    
        ret.AcceptNegative = getMaskEditSymbol(dr["accept_negative"].ToString());
        // Boolean columns pass through Convert.ToBoolean, so they must hold "True" or "False" in
        // any letter case. An empty value means false here and for MessageValidatorTip.
        ret.AutoComplete = dr["auto_complete"].ToString() == "" ? false : System.Convert.ToBoolean(dr["auto_complete"].ToString());
        ret.MessageValidatorTip = dr["message_validator_tip"].ToString() == "" ? false : System.Convert.ToBoolean(dr["message_validator_tip"].ToString());
        ret.OnInvalidCssClass = "maskInvalid";
        // An empty clear_mask_blur defaults to true, unlike the other boolean columns.
        ret.ClearMaskOnLostFocus = dr["clear_mask_blur"].ToString() == "" ? true : System.Convert.ToBoolean(dr["clear_mask_blur"].ToString());
        return ret;
    }

    /// <summary>
    /// Builds the validator matching the extender; optional message and range columns are applied
    /// only when non-empty, so the control's own defaults otherwise remain.
    /// </summary>
    private MaskedEditValidator _getMaskEditValidator(DataRow dr, Control ctrl)
    {
        MaskedEditValidator ret = new MaskedEditValidator();
        ret.ID = "mev_" + ctrl.ID;
        // Must equal the extender id built in _getMaskEditExtender.
        ret.ControlExtender = "mex_" + ctrl.ID;

        //tooltip message
        if (dr["tooltip_message"].ToString() != "")
            ret.TooltipMessage = dr["tooltip_message"].ToString();

        //control to validate
        ret.ControlToValidate = ctrl.ID;
        ret.SetFocusOnError = true;
        ret.Display = ValidatorDisplay.Static;
        ret.EnableClientScript = true;
        ret.Enabled = true;
        ret.EnableTheming = true;
        ret.EnableViewState = true;
        // An empty is_valid_empty means false, so an empty value fails validation unless the row
        // allows it.
        ret.IsValidEmpty = dr["is_valid_empty"].ToString() == "" ? false : System.Convert.ToBoolean(dr["is_valid_empty"].ToString());
        // This later assignment leaves SetFocusOnError false.
        ret.SetFocusOnError = false;

        //Greater than validator
        if (dr["maximum_value"].ToString() != "")
            ret.MaximumValue = dr["maximum_value"].ToString();
        // Range values and their messages are copied as text; the extender's mask type decides how
        // they are compared.
        if (dr["maximum_value_message"].ToString() != "")
            ret.MaximumValueMessage = dr["maximum_value_message"].ToString();
        if (dr["maximum_value_blurred_message"].ToString() != "")
            ret.MaximumValueBlurredMessage = dr["maximum_value_blurred_message"].ToString();

        //Less than Validator
        if (dr["minimum_value"].ToString() != "")
            ret.MinimumValue = dr["minimum_value"].ToString();
        if (dr["minimum_value_message"].ToString() != "")
            ret.MinimumValueMessage = dr["minimum_value_message"].ToString();
        if (dr["minimum_value_blurred_message"].ToString() != "")
            ret.MinimumValueBlurredText = dr["minimum_value_blurred_message"].ToString();

        //empty Text and blurred validator
        if (dr["empty_value_message"].ToString() != "")
            ret.EmptyValueMessage = dr["empty_value_message"].ToString();
        if (dr["empty_value_blurred_message"].ToString() != "")
            ret.EmptyValueBlurredText = dr["empty_value_blurred_message"].ToString();


        //Invalid Text and blurred validator
        if (dr["invalid_value_message"].ToString() != "")
            ret.InvalidValueMessage = dr["invalid_value_message"].ToString();
        if (dr["invalid_value_blurred_message"].ToString() != "")
            ret.InvalidValueBlurredMessage = dr["invalid_value_blurred_message"].ToString();

        //regEx validator
        if (dr.Table.Columns.Contains("validation_expression") && dr["validation_expression"].ToString() != "")
            ret.ValidationExpression = dr["validation_expression"].ToString();

        // validation_expression is read only when the table has that column, so mask tables
        // without it still work.
        return ret;
    }

    /// <summary>
    /// Maps accept_negative text, ignoring case, to a symbol position. Empty, "none" and any
    /// unknown text all give None.
    /// </summary>
    private MaskedEditShowSymbol getMaskEditSymbol(string acceptNegative)
    {
        switch (acceptNegative.ToLower())
        {
            case "none":
            case "":
                return MaskedEditShowSymbol.None;
            case "left":
                return MaskedEditShowSymbol.Left;
            case "right":
                return MaskedEditShowSymbol.Right;
            default:
                return MaskedEditShowSymbol.None;
        }
    }
    /// <summary>
    /// Maps the mask type text, ignoring case, to a MaskedEditType; unknown or empty text gives
    /// None.
    /// </summary>
    private AjaxControlToolkit.MaskedEditType getMaskType(string type)
    {

        switch (type.ToLower())
        {
            case "none":
            case "":
                return MaskedEditType.None;
            case "number":
                return MaskedEditType.Number;
            case "date":
                return MaskedEditType.Date;
            case "time":
                return MaskedEditType.Time;
            case "datetime":
                return MaskedEditType.DateTime;
            default:
                return MaskedEditType.None;
        }
    }

    /// <summary>
    /// Reads all columns of the mask row by af_row_id; apostrophes in the id are doubled before it
    /// goes into the query.
    /// </summary>
    private DataTable _getMaskDetails(string maskId)
    {
        DataTable dtr = new DataTable();
        HDDatabase hdd = new HDDatabase();
        dtr = hdd.GetDataTable("Select * from sy_format_masks where af_row_id='" + maskId.Replace("'", "''") + "'");
        hdd = null;
        return dtr;
    }

    /// <summary>
    /// Works out the list page for a table through a chain of lookups: object id, read access for
    /// the session role, pageset membership, pageset id and name, active menu, then menu access for
    /// the role. pagesetId and pagesetName may be filled even when the chain stops before menuId,
    /// so callers must check both.
    /// </summary>
    private void getMenuidAndPagesetid(string objTable, ref string menuId, ref string pagesetId, ref string pagesetName, HDDatabase hdd)
    {
        // An empty or blank table name returns at once, leaving all outputs unchanged.
        if (objTable.Trim().Length < 1) return;
        
        HDDatabase hdb = null;
        try
        {
            // When the caller passes its HDDatabase it is reused for every query here, avoiding a
            // new object per lookup.
            if (hdd != null) //Reusing connection
                hdb = hdd;
            else
                hdb = new HDDatabase();
            string objId = "";
            DataTable dta = hdb.GetDataTable("Select object_id from sy_obj where object_table='" + objTable.Replace("'", "''") + "'");
            if (dta != null)
            {
                if (dta.Rows.Count > 0)
                {
                    objId = dta.Rows[0]["object_id"].ToString();
                    // Session["roleid"] must be set; a missing role throws on ToString and the
                    // whole chain ends in the log.
                    dta = hdb.GetDataTable("Select [read] from sy_obj_acc where object_id='" + objId.Replace("'", "''") + "' and role_id='" + HttpContext.Current.Session["roleid"].ToString().Replace("'", "''") + "'");
                    if (dta != null)
                    {
                        if (dta.Rows.Count > 0)
                        {
                            if (dta.Rows[0]["read"].ToString().ToLower() == "true")
                            {
                                // Only the first pageset containing the object is used.
                                dta = hdb.GetDataTable("Select pageset_id from sy_pgs_mem where object_id='" + objId.Replace("'", "''") + "'");
                                if (dta != null)
                                {
                                    if (dta.Rows.Count > 0)
                                    {
                                        objId = dta.Rows[0]["pageset_id"].ToString();
                                        dta = hdb.GetDataTable("Select pageset_id,pageset_name from sy_pgs where af_row_id='" + objId.Replace("'", "''") + "'");
                                        if (dta != null)
                                        {
                                            if (dta.Rows.Count > 0)
                                            {
                                                pagesetId = dta.Rows[0]["pageset_id"].ToString();
                                                pagesetName = dta.Rows[0]["pageset_name"].ToString();
                                                // Only active menus (is_active=1) count; the first
                                                // one found is taken.
                                                dta = hdb.GetDataTable("Select menu_id from sy_mnu where pageset_id='" + pagesetId.Replace("'", "''") + "' and is_active=1");
                                                if (dta != null)
                                                {
                                                    if (dta.Rows.Count > 0)
                                                    {
                                                        objId = dta.Rows[0]["menu_id"].ToString();

                                                        // menu_id is appended to the SQL without quotes, so
                                                        // it is treated as a number.
                                                        dta = hdb.GetDataTable("Select is_accessible from sy_rol_acc where role_id='" + HttpContext.Current.Session["roleid"].ToString().Replace("'", "''") + "' and menu_id=" + objId);
                                                        if (dta != null)
                                                        {
                                                            if (dta.Rows.Count > 0)
                                                            {
                                                                if (dta.Rows[0]["is_accessible"].ToString().ToLower() == "true")
                                                                {
                                                                    // menuId is written only here, after every access
                                                                    // check has passed.
                                                                    menuId = objId;
                                                                    dta = null;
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

                        }
                    }

                }
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in getMenuidAndPagesetid: " + ex.Message);
        }
        finally
        {
            hdb = null;
        }
        
    }

    /// <summary>
    /// Returns a Literal linking to the list page of the binding's source table. The text is empty
    /// when the binding, pageset or accessible menu cannot be resolved or an error occurs, so
    /// callers can always add the result.
    /// </summary>
    private Literal getBindNewLink(string bindID, DataTable dtBind) 
    {
        string menuId = "";
        string pageId = "";
        string pageName = "";
        string ret = "";
        try 
        {
            HDDatabase hdd = new HDDatabase();
            DataTable dtb = hdd.GetDataTable("select * from sy_bnd where bind_id='" + bindID.Replace("'", "''") + "'");
            if (dtb != null)
            {
                if (dtb.Rows.Count > 0)
                {
                    // The bind table goes through the full access chain, reusing this HDDatabase.
                    getMenuidAndPagesetid(dtb.Rows[0]["bind_table"].ToString(), ref menuId, ref pageId, ref pageName, hdd);
                    // Both ids are required; a pageset with no accessible menu gives no link.
                    if (menuId.Trim().Length > 0 && pageId.Trim().Length > 0)
                    {
                        ret = "&nbsp;<a href='displaygrid.aspx?pgs_id=" + pageId + "&mn=" + menuId + "'><img class=\"SearchPopup\"" +
                                        " src='Images/list.gif' border='0' alt='Click here for " + pageName + " page'></img></a>";
                    }
                }
            }
            dtb = null;
            hdd = null;            
        }
        catch (Exception ex)
        {
            ret = "";
            LogWriter.WriteLog("Error in getBindNewLink: " + ex.Message);
        }
        Literal lit = new Literal();
        lit.Text = ret;
        return lit;

    }

    /// <summary>
    /// Returns a Literal holding the hidden lookup popup for a drop-down or text box. It is empty
    /// in view mode, when getBindContent yields nothing, or on error.
    /// </summary>
    private Literal getBindDIV(string ddlID, string bindID, DataTable dtBind,bool isTextBox)
    {        
        string ret = "";
        try
        {
            // The IncludeEmpty flag comes from dtBind's extended properties and is what goes into
            // the script template. getBindContent re-reads include_empty_value from sy_bnd for its
            // own row links.
            bool isIncludeEmpty = getExtendProperty(dtBind, "IncludeEmpty");
            string strEmailScript = "";

            if (isViewMode() == false)
            {
                strEmailScript = getBindContent(bindID, "DIV_" + ddlID, ddlID, dtBind, isTextBox, isIncludeEmpty);
            }

            if (strEmailScript.Length > 0)
            {
                // The popup wrapper comes from scripts\lookup.txt under the current request path;
                // a missing file gives an empty template and so an empty Literal.
                ret = getContent(HttpContext.Current.Server.MapPath("") + "\\scripts\\lookup.txt");
                ret = ret.Replace("<<divid>>", "DIV_" + ddlID);
                ret = ret.Replace("<<includeEmpty>>", isIncludeEmpty ? "true" : "false");
                ret = ret.Replace("<<content>>", strEmailScript);
                ret = ret.Replace("<<controlid>>", ddlID);
               
            }
        }
        catch (Exception ex)
        {
            ret = "";
            LogWriter.WriteLog("Error in getBindDIV: " + ex.Message);
        }

        Literal lit = new Literal();
        lit.Text = ret;
        return lit;
    }

    /// <summary>
    /// Gets the values of a specified extend property on a datatable.
    /// </summary>
    /// <param name="dt">The dt.</param>
    /// <param name="propertyName">Name of the property.</param>
    /// <returns>true, if the property exists, with value as true;
    /// false if value is false or property does not exist.</returns>
    private bool getExtendProperty(DataTable dt, string propertyName)
    {
        // Reports whether dt carries the named extended property set to true. A null table, a
        // missing key or a non-boolean value (whose cast throws) all give false.
        try
        {
            if (dt == null)
                return false;

            if (dt.ExtendedProperties.ContainsKey(propertyName))
            {
                return (bool)dt.ExtendedProperties[propertyName];
            }
            else
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// True only when VMODE is present and equals "1"; other code treats any VMODE value as view
    /// mode.
    /// </summary>
    private bool isViewMode()
    {
        if (HttpContext.Current.Request.QueryString["VMODE"] != null && HttpContext.Current.Request.QueryString["VMODE"] == "1")
            return true;
        else
            return false;
    }

    /// <summary>
    /// Builds the HTML table shown in a lookup popup: a header row, then one clickable row per
    /// bound item. Drop-downs need rows in dtBind plus additional_fields in sy_bnd; text boxes
    /// query the bind table themselves. Any failure returns an empty string, which getBindDIV
    /// treats as no popup.
    /// </summary>
    private string getBindContent(string bindID, string DIVID, string controlId, DataTable dtBind, bool isTextBox, bool includeEmptyValues)
    {
        if (!isTextBox)
        {
            if (dtBind == null)
                return "";
            if (dtBind.Rows.Count < 1)
                return "";
        }
        try
        {
            // Client ids are built with this fixed prefix, so the scripts find controls only under
            // that naming container.
            string prefix = "ctl00_ContentPlaceHolder3_";
            StringBuilder ret = new StringBuilder();
            DataSet dsb = new DataSet();
            int colorCounter = 0;

            HDDatabase hdd = new HDDatabase();
            string bindField = "";
            string bindText = "";
            string tableName = "";
            string filters = "";
            string additionalFields = "";

            // The sy_bnd row provides table, value and text columns, filter, extra columns and the
            // include-empty flag.
            dsb = hdd.GetDataset("select *" + " from sy_bnd where bind_id='" + bindID.Replace("'", "''") + "'");
            if (dsb != null)
            {
                if (dsb.Tables[0].Rows.Count > 0)
                {
                    tableName = dsb.Tables[0].Rows[0]["bind_table"].ToString();
                    bindField = dsb.Tables[0].Rows[0]["bind_value"].ToString();
                    bindText = dsb.Tables[0].Rows[0]["bind_text"].ToString();
                    filters = dsb.Tables[0].Rows[0]["bind_parameter"].ToString().Trim();
                    additionalFields = dsb.Tables[0].Rows[0]["additional_fields"].ToString().Trim();

                    // The database flag replaces the includeEmptyValues argument; DBNull means
                    // false.
                    includeEmptyValues = dsb.Tables[0].Rows[0]["include_empty_value"] ==
                        System.DBNull.Value ? false : Convert.ToBoolean(dsb.Tables[0].Rows[0]["include_empty_value"]);

                    // A single table name is bracketed, e.g. Order Lines becomes [Order Lines]. A
                    // comma-separated list is left as written so it can act as a join.
                    if (tableName.IndexOf(",") < 0)
                        tableName = "[" + tableName + "]";

                }



                // For drop-downs the popup exists only to show extra columns, so without
                // additional_fields no popup is built.
                if (additionalFields.Length < 1 && !isTextBox)
                {
                    dsb = null;
                    hdd = null;
                    return "";
                }
                //Get the fields alone
                String[] dynAry = additionalFields.Split(',');            

                if (additionalFields.Trim().Length > 0)
                    additionalFields = "," + additionalFields;



                // An empty table name, for example when sy_bnd has no row, skips building and
                // returns an empty string.
                if (tableName.Length > 0)
                {
                    if (isTextBox)
                    {                        
                        // Text boxes fetch just the key as Val and the display as Fld, filtered by
                        // bind_parameter when set. This replaces any dtBind passed in.
                        dtBind = hdd.GetDataTable("select " + bindField + " as Val, " + bindText + " as Fld from " + tableName + (filters.Length > 0 ? " where " + filters : ""));
                    }


                    // An empty result means no popup.
                    if (dtBind.Rows.Count < 1)
                    {
                        dsb = null;
                        hdd = null;
                        return "";
                    }
                    ret.Append("<table style='border-color:#B5B5B5' border='0' cellpadding='2' cellspacing='0'>");

                    ret.Append("<tr><td style='border-bottom: solid 1px #A0A0A0;' align='right' colspan='3'>");
                    ret.Append("<a href='#' onClick=\"javascript:document.getElementById('" + prefix + controlId + "').focus();document.getElementById('" + DIVID + "').style.display='none';return false;\"><img border='0' src='Images/xClose.gif' title='Close this window'></img></a>");
                    ret.Append("&nbsp;&nbsp;&nbsp;&nbsp;</td><tr>");

                    ret.Append("<tr><td colspan='3' class='defaultFont'><font size='2px'>");
                    ret.Append("&nbsp;&nbsp;&nbsp;Select your choice below");
                    ret.Append("</font></td><tr>");

                    ret.Append("<tr><td width='2px'>&nbsp;");
                    ret.Append("</td>");

                    ret.Append("<td>");
                    ret.Append("<table id='tbl_div_" + controlId + "' style='border-color:#B5B5B5' border='0' cellpadding='2' cellspacing='0'>");

                    ret.Append("<tr>");
                    ret.Append("<td style=\"white-space:nowrap;background-color:#000000;\" height='20px' valign='middle' border='0'>&nbsp;</td>");
                    ret.Append("<td style=\"white-space:nowrap;background-color:#000000;\" height='20px' border='0' class='defaultFont'><b><font size='1px' color='#FFFFFF'>");
                    // When the text column, after its table prefix, contains "+", it is an
                    // expression, so the header shows a blank instead of the raw expression.
                    if (getExactColumnName(bindText).IndexOf("+") > -1)
                        ret.Append("&nbsp;");
                    else
                        ret.Append(bindText);
                    ret.Append("</font></b></td>");

                    // Columns from index 2 on are the extra columns; positions 0 and 1 are taken
                    // to be the value and the display text.
                    for (int i = 2; i < dtBind.Columns.Count; i++)
                    {
                        ret.Append("<td style=\"white-space:nowrap;background-color:#000000;\" height='20px' border='0' class='defaultFont'><b><font size='1px' color='#FFFFFF'>");
                        ret.Append(dtBind.Columns[i].ColumnName);
                        ret.Append("</font></b></td>");
                    }

                    ret.Append("</tr>");


                    // Rows alternate selectDIV0 and selectDIV1 by even and odd counter. The
                    // counter also numbers the link and image ids, e.g. "hyper_<id>0",
                    // "hyper_<id>1".
                    foreach (DataRow drb in dtBind.Rows)
                    {

                        ret.Append("<tr onMouseOver=\"this.className='selectDIVBG'\" onMouseOut=\"this.className=" + (colorCounter % 2 == 0 ? "'selectDIV0'" : "'selectDIV1'") + "\"" + (colorCounter % 2 == 0 ? " class='selectDIV0' " : " class='selectDIV1'") + ">");
                        ret.Append("<td style=\"white-space:nowrap;\" height='20px' valign='middle' border='0'>");

                        // Drop-down rows pass their row index to handleDropDownLookup. Text-box
                        // rows write the Val straight into the box and hide the popup.
                        if (!isTextBox)
                        {
                            ret.Append("&nbsp;<a href='#' id='hyper_" + controlId + colorCounter.ToString() + "' onClick=\"javascript:handleDropDownLookup('" + prefix + "','" + controlId + "'," + (includeEmptyValues ? "true" : "false") + ",'" + colorCounter.ToString() + "','" + DIVID + "');\"><img border='0' id='img_" + controlId + colorCounter.ToString() + "' src='Images/tick4.gif' title='Click to select this'></img></a>");
                        }
                        else
                        {
                            // The value is JavaScript-encoded for the quoted string and then
                            // attribute-encoded for the onClick attribute that contains it.
                            ret.Append("&nbsp;<a href='#' id='hyper_" + controlId + colorCounter.ToString() + "' onClick=\"javascript:document.getElementById('" + prefix + controlId + "').value='" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(drb["Val"].ToString())) + "';document.getElementById('" + DIVID + "').style.display = 'none';return false;\"><img border='0' id='img_" + controlId + colorCounter.ToString() + "' src='Images/tick4.gif' title='Click to select this'></img></a>");
                        }


                        ret.Append("</td>");

                        ret.Append("<td style=\"white-space:nowrap;\" height='20px' border='0'>");
                        ret.Append(HttpUtility.HtmlEncode(drb["Fld"].ToString()));
                        ret.Append("</td>");
                        for (int i = 2; i < dtBind.Columns.Count; i++)
                        {
                            ret.Append("<td style=\"white-space:nowrap;\" height='20px' border='0'>");
                            // Extra column values are shortened by getValueUpto and HTML-encoded
                            // before output.
                            ret.Append(HttpUtility.HtmlEncode(getValueUpto(drb[dtBind.Columns[i].ToString()].ToString(), 35)));
                            ret.Append("</td>");
                        }

                        ret.Append("</tr>");

                        colorCounter++;

                    }

                    ret.Append("</table>");
                    ret.Append("</td>");
                    ret.Append("<td width='2px'>&nbsp;");
                    ret.Append("</td></tr>");
                    ret.Append("<tr><td align='right' colspan='3'>");
                    ret.Append("<a href='#' onClick=\"javascript:document.getElementById('" + prefix + controlId + "').focus();document.getElementById('" + DIVID + "').style.display='none';return false;\"><img border='0' src='Images/xClose.gif' title='Close this window'></img></a>");
                    ret.Append("&nbsp;&nbsp;&nbsp;</td><tr></table>");
                }

            }
            dsb = null;
            hdd = null;

            return ret.ToString();

        }
        catch (Exception ex)
        {
            return "";
        }
    }

    /// <summary>
    /// Returns inp unchanged when length is 0, when inp is blank or when it is shorter than length;
    /// otherwise a leading part is kept with Substring.
    /// </summary>
    private string getValueUpto(string inp, int length)
    {
        if (length == 0)
            return inp;

        if (inp.Trim() == "")
            return inp;

        if (inp.Length < length)
            return inp;
        return inp.Substring(0, length - 1);
    }


    /// <summary>
    /// Strips a table prefix at the first dot: "t.name" gives "name" and "a.b.c" gives "b.c"; text
    /// without a dot is returned as is.
    /// </summary>
    private string getExactColumnName(string inpColName)
    {
        if (inpColName.IndexOf(".") < 0)
            return inpColName;

        return inpColName.Substring(inpColName.IndexOf(".") + 1);
    }


    /// <summary>
    /// Adds a star image, a RequiredFieldValidator and a callout. The ids are derived from the
    /// control id, so this should run once per control or the ids clash; errors are only logged.
    /// </summary>
    private void addMandatoryValidator(ref HtmlTableCell cc, Control ctrl)
    {
        try
        {
            Literal lit = new Literal();
            lit.ID = "reqimg_" + ctrl.ID;
            lit.Text = "&nbsp;<img src=\"Images/star.gif\" alt=\"Required Field\"></img>";
            cc.Controls.Add(lit);
            RequiredFieldValidator req = new RequiredFieldValidator();
            req.ID = "rfv_" + ctrl.ID;
            req.ErrorMessage = "This is a required field.";
            // Display None hides the inline text; the callout extender shows the message.
            req.Display = ValidatorDisplay.None;
            req.ControlToValidate = ctrl.ID;
            cc.Controls.Add(req);

            ValidatorCalloutExtender vce = new ValidatorCalloutExtender();
            vce.TargetControlID = req.ID;
            vce.WarningIconImageUrl = "Images/warning_small.gif";
            vce.ID = "vce_" + ctrl.ID;
            vce.HighlightCssClass = "maskInvalid";
            cc.Controls.Add(vce);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in addMandatoryValidator: " +  ex.Message);
        }

    }



    private void loadDateTimeScript(DataRow dr,ref HtmlTableCell htc,string id,ref string script)
    {
        string prefix = "ctl00_ContentPlaceHolder3_";
        switch (dr["control_attrib_type"].ToString().ToUpper())
        {
            case "DA":
                script += getContent(HttpContext.Current.Server.MapPath("") + "\\JSCalendar\\datescript.txt").Replace("<<controlid>>", prefix + id).Replace("<<functionname>>", id);
                break;

            case "DT":
                script += getContent(HttpContext.Current.Server.MapPath("") + "\\JSCalendar\\datetimescript.txt").Replace("<<controlid>>", prefix + id).Replace("<<functionname>>", id);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Adds a calendar to the cell when the metadata row's control_attrib_type is DA or DT. A null
    /// row or any error is logged and the cell is left as it was.
    /// </summary>
    private void addDateIfDateTime(DataRow dr, ref HtmlTableCell htc, string id)
    {
        try
        {
            switch (dr["control_attrib_type"].ToString().ToUpper())
            {
                case "DA":
                    htc.Controls.Add(addAjaxCalendarDate(id));
                    break;

                case "DT":

                    // The date-time helper adds the extender to the cell itself; the date helper
                    // returns it for adding here.
                    addAjaxCalendarDateTime(id, ref htc);
                    break;

                default:
                    break;
            }
        }
        catch(Exception ex)
        {
            LogWriter.WriteLog("Error in addDateIfDateTime: " + ex.Message);
        }
    }

    /// <summary>
    /// Returns null for an empty id; adding that null above throws, and addDateIfDateTime logs it.
    /// </summary>
    private CalendarExtender addAjaxCalendarDate(string id)
    {
        if (id.Length < 1)
            return null;
        CalendarExtender ajaxcalendar = new CalendarExtender();
        ajaxcalendar.ID = "ce_ajax_" + id;
        ajaxcalendar.Format = getUserDateFormat();
        ajaxcalendar.TargetControlID = id;
        return ajaxcalendar;
    }

    /// <summary>
    /// The calendar format follows the user's localized date format from Localization.
    /// </summary>
    private string getUserDateFormat()
    {
        Localization l = new Localization();
        string formatStr = l.getDateFormat();
        l = null;
        return formatStr;
    }
    private void addAjaxCalendarDateTime(string id,ref HtmlTableCell htc)
    {
        if (id.Length < 1)
            return;
        CalendarExtender ajaxcalendar = new CalendarExtender();
        ajaxcalendar.ID = "ce_ajax_" + id;
        // Appends a 12-hour time with AM/PM, e.g. "MM/dd/yyyy" becomes "MM/dd/yyyy hh:mm tt".
        ajaxcalendar.Format = getUserDateFormat() + " hh:mm tt";
        ajaxcalendar.TargetControlID = id;
        htc.Controls.Add(ajaxcalendar);
        
    }

    private void addtoForm(Control c,Label s)
    {
    }

    private Literal getDateLiteral(string id, string constant)
    {
        Literal l = new Literal();
        l.Text = getContent(HttpContext.Current.Server.MapPath("") + "\\JSCalendar\\datescript.txt").Replace("<<controlid>>", constant + id).Replace("<<functionname>>", id);
        return l;
    }
    private Literal getDateTimeLiteral(string id,string constant)
    {
        Literal l = new Literal();
        l.Text = getContent(HttpContext.Current.Server.MapPath("") + "\\JSCalendar\\datetimescript.txt").Replace("<<controlid>>", constant + id).Replace("<<functionname>>", id);
        return l;
    }
    private Label getDateLabel(string id, string constant)
    {
        Label l = new Label();
        l.ID = "afdatelbl" + id;
        l.Text = getContent(HttpContext.Current.Server.MapPath("") + "\\JSCalendar\\datescript.txt").Replace("<<controlid>>", constant + id).Replace("<<functionname>>", id);
        return l;
    }
    private Label getDateTimeLabel(string id, string constant)
    {
        Label l = new Label();
        l.ID = "afdatelbl" + id;
        l.Text = getContent(HttpContext.Current.Server.MapPath("") + "\\JSCalendar\\datetimescript.txt").Replace("<<controlid>>", constant + id).Replace("<<functionname>>", id);
        return l;
    }

    /// <summary>
    /// Returns the whole text of a file, or an empty string when the file is missing or cannot be
    /// read.
    /// </summary>
    private string getContent(string fileName)
    {
        try
        {
            if (!File.Exists(fileName))
                return "";
            string ret = "";
            StreamReader sr = new StreamReader(fileName);
            ret = sr.ReadToEnd();
            sr.Close();
            sr = null;
            return ret;
        }
        catch (Exception ex)
        {
            return "";
        }
    }

    
    /// <summary>
    /// Computes the next number for a field as the table's maximum plus one. The object id gives
    /// the table through sy_obj, and the field and table names are bracketed in the query.
    /// </summary>
    private string getAutoNumberValue(string ObjId,string Field,int PageRowCount) 
    {
        HDDatabase hdb = new HDDatabase();


        string strTableName = hdb.GetColumnValue("Select object_table from sy_obj where object_id = '" + ObjId.Replace("'", "''") + "'");

        // MAX over an empty table is NULL, which is taken to come back as an empty string and is
        // handled below.
        string maxNo = hdb.GetColumnValue("select max([" + Field.Replace("'", "''") + "]) + 1 as AN from [" + strTableName.Replace("'", "''") + "]");
        hdb = null;
        // An empty result starts numbering at "1".
        maxNo = (maxNo == "" ? "1" : maxNo);
        // Later rows are offset by their position: with a maximum of 41, row 1 gets 42 and row 3
        // gets 44; on an empty table row 3 gets 3. The value must parse as Int32.
        if (PageRowCount > 1)
            maxNo = Convert.ToString(Convert.ToInt32(maxNo) + PageRowCount - 1);
        return maxNo;
    }

    #region Help File Generation

    /// <summary>
    /// Splits a SQL script into SqlCommand objects without connections. Lines starting with "--"
    /// after trimming are skipped. System-generated scripts collect lines until a line that is
    /// exactly "GO" (any letter case); otherwise each line becomes its own command.
    /// </summary>
    public ArrayList GetCmdObj(string strFileName, bool IsSystemGenerated)
    {
        ArrayList objTemp = new ArrayList();
        StreamReader objSr = new StreamReader(strFileName);
        string line = "";
        string strCmdObj = "";
        bool blnAdd = false;

        //Read through the file and add each command to an arraylist
        //The identification for a command is 'GO'
        //The lines in the file starting with '--' are comments

        while ((line = objSr.ReadLine()) != null)
        {
            // Lines are trimmed first, so indented comments and GO markers are still recognised.
            line = line.Trim();
            if (!line.StartsWith("--"))
            {
                // GO is never part of a command; every other line is joined to the current text
                // with a trailing space, e.g. "CREATE TABLE t", "(a int)", "GO" give "CREATE TABLE
                // t (a int) ".
                if (line.ToUpper() != "GO")
                {
                    strCmdObj += (line + " ");
                }

                // In system-generated mode, text after the last GO is never flushed and so does
                // not become a command.
                if (IsSystemGenerated)
                {
                    if (line.ToUpper() == "GO")
                        blnAdd = true;
                }
                else
                {
                    // Per-line mode emits every line as it is read.
                    blnAdd = true;
                }

                if (blnAdd)
                {
                    // Blank accumulations, from empty lines or a lone GO, do not become commands.
                    if (strCmdObj.Trim() != "")
                    {
                        SqlCommand objSqlCmd = new SqlCommand();
                        objSqlCmd.CommandText = strCmdObj;
                        objTemp.Add(objSqlCmd);
                    }
                    strCmdObj = "";
                    blnAdd = false;
                }

            }
        }

        objSr.Close();
        objSr = null;

        return objTemp;
    }

    /// <summary>
    /// Reads the whole file as one command text with no GO splitting.
    /// </summary>
    public SqlCommand GetHelpCmdObj(string strFileName, bool IsSystemGenerated)
    {
        StreamReader objSr = new StreamReader(strFileName);

        string strCmdObj = "";
        strCmdObj = objSr.ReadToEnd();
        objSr.Close();
        objSr = null;

        SqlCommand objSqlCmd = new SqlCommand();
        objSqlCmd.CommandText = strCmdObj;

        return objSqlCmd;
    }
    #endregion
    /// <summary>
    /// Owner drop-downs may first gain the extra account entry. On new records (no PK) and on
    /// copies (CPY) the session user's af_row_id is selected, so the current user becomes the
    /// default owner.
    /// </summary>
    private void SetDefaultValueForOwnerID(ref DropDownList DDL,string strActualCtrlId)
    {
        if (strActualCtrlId.ToLower() == ownerid)
        {
            AddafadminInDropDown(ref DDL);
        }

        //added for mru
        if (HttpContext.Current.Request.QueryString["PK"] == null && strActualCtrlId.ToLower() == ownerid)
        {
            // Session["user_afrowid"] must be set; otherwise ToString throws.
            DDL.SelectedValue = HttpContext.Current.Session["user_afrowid"].ToString();
        }
        //added for copy
        if (HttpContext.Current.Request.QueryString["CPY"] != null && strActualCtrlId.ToLower() == ownerid)
        {
            DDL.SelectedValue = HttpContext.Current.Session["user_afrowid"].ToString();
        }
    }


    /// <summary>
    /// Text-box form for bound owner fields: the box shows the session user id and the hidden field
    /// carries the user's af_row_id, on new records and on copies.
    /// </summary>
    private void SetDefaultValueForOwnerID(ref TextBox Text, ref HiddenField hf, string strActualCtrlId)
    {
        //added for mru
        if (HttpContext.Current.Request.QueryString["PK"] == null && strActualCtrlId.ToLower() == ownerid)
        {
            Text.Text = HttpContext.Current.Session["userid"].ToString();
            hf.Value = HttpContext.Current.Session["user_afrowid"].ToString();
        }
        //added for copy
        if (HttpContext.Current.Request.QueryString["CPY"] != null && strActualCtrlId.ToLower() == ownerid)
        {
            Text.Text = HttpContext.Current.Session["userid"].ToString();
            hf.Value = HttpContext.Current.Session["user_afrowid"].ToString();
        }
    }


    private void AddafadminInDropDown(ref DropDownList DDL)
    {
        HDDatabase hdb = new HDDatabase();
        try
        {
            // Runs only when the session user's af_row_id is this fixed row id; every other user
            // leaves the list unchanged.
            if (HttpContext.Current.Session["user_afrowid"] != null && HttpContext.Current.Session["user_afrowid"].ToString() == "e51e0327224a2eb9")
            {
                // The item's text is that row's user_id and its value the fixed id.
                ListItem item = new ListItem(hdb.GetColumnValue("select user_id from sy_usr where af_row_id = 'e51e0327224a2eb9'"), "e51e0327224a2eb9");
                // ListItemCollection.Contains compares text and value, so an item already bound
                // with the same pair is not added twice.
                if (!DDL.Items.Contains(item))
                    DDL.Items.Add(item);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddafadminInDropDown:" + ex.Message);
        }
        finally
        {
            hdb = null;
        }
    }

    /// <summary>
    /// Adds a search icon that calls openlookupwindow with the hidden field id, the text box id,
    /// the binding, and the PK and pgs_id query values. It is shown outside view mode and always on
    /// dashboard and widget designer pages. Errors are logged and the cell is left as it was.
    /// </summary>
    public void AddSearchLink(ref HtmlTableCell htc, string strActualCtrlId, string hiddenfieldid, string textboxid, string bind_id)
    {
        Label lbl = new Label();

        try
        {
            // Here any VMODE value counts as view mode; the designer pages are exempt so lookups
            // still work there.
            if (HttpContext.Current.Request.QueryString["Vmode"] == null || CheckForDashboards())
            {
                HDDatabase objDb = new HDDatabase();
                // The tooltip names the page whose table is the bind source; without a match a
                // generic tooltip is used.
                string strPageName = objDb.GetColumnValue("select top 1 B.page_name from sy_bnd A, sy_pg B where A.bind_table = B.page_table_name and A.bind_id = '" + bind_id.Replace("'", "''") + "'");
                objDb = null;

                string strPKValue = "";
                if (HttpContext.Current.Request.QueryString["PK"] != null)
                    strPKValue = HttpContext.Current.Request.QueryString["PK"].ToString();

                string strPgsId = "";
                if (HttpContext.Current.Request.QueryString["pgs_id"] != null)
                    strPgsId = HttpContext.Current.Request.QueryString["pgs_id"].ToString();

                lbl.Text = "<img class=\"SearchPopup\" src=Images/search.GIF></img></a>";
                // Query values are JavaScript-encoded because they land inside quoted script
                // arguments.
                lbl.Attributes.Add("onclick", "javascript:openlookupwindow('" + hiddenfieldid + "','" + textboxid + "','" + bind_id + "','" + HttpUtility.JavaScriptStringEncode(strPKValue) + "','" + HttpUtility.JavaScriptStringEncode(strPgsId) + "');");
                lbl.CssClass = "SearchPopup";
                // The id is derived from the hidden field id, so each field may have only one
                // search icon.
                lbl.ID = hiddenfieldid + "_img_search_popup";
                if (strPageName != "")
                {
                    lbl.ToolTip = "Click here for " + strPageName + " Lookup";
                }
                else
                {
                    lbl.ToolTip = "Click here for Lookup window";
                }
                htc.VAlign = "middle";
                htc.Controls.Add(lbl);

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddSearchLink :" + ex.Message);
        }
        finally
        {
            lbl = null;
        }
    }

    /// <summary>
    /// Master-detail form of the search link: it also passes the display attribute and master table
    /// to openlookupwindowForMasterDetail and ignores view mode. The caller passes an empty
    /// bind_id, so the page-name lookup finds nothing and the generic tooltip is used.
    /// </summary>
    public void AddSearchLinkForMasterDetail(ref HtmlTableCell htc, string strActualCtrlId, string hiddenfieldid, string textboxid, string bind_id, string fld, string tablename)
    {
        Label lbl = new Label();

        try
        {
            HDDatabase objDb = new HDDatabase();
            string strPageName = objDb.GetColumnValue("select top 1 B.page_name from sy_bnd A, sy_pg B where A.bind_table = B.page_table_name and A.bind_id = '" + bind_id.Replace("'", "''") + "'");
            objDb = null;

            string strPKValue = "";
            if (HttpContext.Current.Request.QueryString["PK"] != null)
                strPKValue = HttpContext.Current.Request.QueryString["PK"].ToString();

            string strPgsId = "";
            if (HttpContext.Current.Request.QueryString["pgs_id"] != null)
                strPgsId = HttpContext.Current.Request.QueryString["pgs_id"].ToString();

            lbl.Text = "<img class=\"SearchPopup\" src=Images/search.GIF></img></a>";
            lbl.Attributes.Add("onclick", "javascript:openlookupwindowForMasterDetail('" + hiddenfieldid + "','" + textboxid + "','" + bind_id + "','" + HttpUtility.JavaScriptStringEncode(strPKValue) + "','" + HttpUtility.JavaScriptStringEncode(strPgsId) + "','" + fld + "','" + tablename + "');");
            lbl.CssClass = "SearchPopup";
            lbl.ID = hiddenfieldid + "_img_search_popup";
            if (strPageName != "")
            {
                lbl.ToolTip = "Click here for " + strPageName + " Lookup";
            }
            else
            {
                lbl.ToolTip = "Click here for Lookup window";
            }
            htc.VAlign = "middle";
            htc.Controls.Add(lbl);


        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddSearchLink :" + ex.Message);
        }
        finally
        {
            lbl = null;
        }
    }

    /// <summary>
    /// Sets up an extended drop-down: it rebinds the list, adds client-side action wiring and three
    /// hidden fields, and on postback puts the posted choice back at the top of the list and
    /// selects it. Nothing happens when the metadata row or binding id is missing; errors are
    /// logged.
    /// </summary>
    public void ConfigureDDE(ref DropDownList DDL, DataRow drpgctr, string strBindID, ref HtmlTableCell htc, HtmlForm frmobj, string[] BindFields)
    {
        BindControl objBC = new BindControl();
        DataTable dtb = new DataTable();
        GenerateGrid objGG = new GenerateGrid();
        HDDatabase objDB = new HDDatabase();
        HiddenField hfDDE = new HiddenField();
        //Config params
        string strParam1 = "";
        string strParam2 = "";
        string CurrentEditPageID = "";
        string CurrentEditPage = "";
        string DisplayValue = "";

        try
        {
            if (drpgctr != null)
            {
                if (strBindID != "")
                {
                    // Items are cleared before binding, so repeated calls do not pile up duplicate
                    // entries.
                    DDL.Items.Clear();
                    objBC.Bind(strBindID, DDL, ref dtb, drpgctr); //Bind with the current binding id.
                    // Slots follow GetBindFields: 0 and 1 are the page-prefixed value and text
                    // fields, 2 the pageset id, 3 the menu id and 4 the page id.
                    if(BindFields != null && BindFields.Length > 0)
                    {
                        CurrentEditPageID = BindFields[2].ToString();
                        string CurrentMenuID = BindFields[4].ToString();
                        CurrentEditPage = BindFields[3].ToString();
                        strParam1 = BindFields[0].ToString();
                        strParam2 = BindFields[1].ToString();
                    }

                    //Set onchange attribute

                    DDL.Attributes.Add("OnChange", "javascript:ExtendedDropDownAction('" + DDL.ID + "','" + strBindID + "','','" + strParam1 + "','" + strParam2 + "');");

                    //Create Hidden field to hold the lookup window parameters
                    hfDDE.ID = "hf_DDE_" + DDL.ID;
                    // The hidden value joins three parts with "|": getEditPage's result for slot
                    // 3, slot 2, then slot 3 again. The client-side script reads it back by
                    // position.
                    hfDDE.Value = objGG.getEditPage(objDB, CurrentEditPage) + "|" + CurrentEditPageID + "|" + CurrentEditPage;
                    htc.Controls.Add(hfDDE);

                    //Create Row ID hidden field as the whole rowid gets generated in the lookup window.
                    HiddenField hfRowId = new HiddenField();
                    // Left empty here; it is rendered for the lookup window to fill.
                    hfRowId.ID = "hf_RowID_" + DDL.ID;
                    htc.Controls.Add(hfRowId);

                    //Hidden field for Processing existing values in the dropdown
                    HiddenField hfDisplayValues = new HiddenField();
                    // Posted back with the chosen display text; it is read below when the
                    // drop-down's own posted value is empty.
                    hfDisplayValues.ID = "hf_DDE_DV_" + DDL.ID;
                    htc.Controls.Add(hfDisplayValues);                    

                    //Perform post back processing
                    if (frmobj != null)
                    {
                        // On postback the list was just rebound from the database, so a choice
                        // made in the lookup window may be missing from it; the code below puts
                        // that choice back.
                        if (frmobj.Page.IsPostBack)
                        {
                            // The field is read by its form name: the content placeholder's name
                            // prefix joined to the control id with "$".
                            if (frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID] != null)
                            {
                                //Get the current item.
                                objBC = new BindControl();
                                DynamicDisplayI objDisplayI = new DynamicDisplayI();
                                DropDownList objDDL = (DropDownList)objDisplayI.FindControl(frmobj.Controls ,DDL.ID);
                                // The bind query's rows give the val/fld pairs used to turn the
                                // posted value into a proper item.
                                DataTable dTable = objDB.GetDataTable(objBC.GetBindSql(strBindID));
                                if (dTable != null)
                                {
                                    if (frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString().Trim() != "")
                                    {
                                        // The markers ADD, SRH and TYP only select their
                                        // placeholder items and are never inserted as values.
                                        if (!CheckIfDefaultFields(ref DDL, frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString().Trim()))
                                        {
                                            DataRow[] drTemp = null;
                                            try
                                            {
                                                // An apostrophe in the posted value is doubled for
                                                // the filter; a bad filter still throws and leaves
                                                // drTemp null, which falls back to inserting the raw
                                                // text.
                                                drTemp = dTable.Select("val='" + frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString().Replace("'", "''") + "'");
                                            }
                                            catch
                                            {

                                            }
                                            if (drTemp != null)
                                            {
                                                if (drTemp.Length > 0)
                                                {
                                                    // When the bound item exists it is moved to index 0
                                                    // and selected; otherwise a new item built from the
                                                    // row is inserted there.
                                                    if (DDL.Items.Contains(new ListItem(drTemp[0]["fld"].ToString(), drTemp[0]["val"].ToString())))
                                                    {
                                                        ListItem tempItem = DDL.Items.FindByValue(drTemp[0]["val"].ToString());
                                                        DDL.Items.Remove(tempItem);
                                                        DDL.Items.Insert(0, tempItem);
                                                        DDL.SelectedIndex = 0;

                                                    }
                                                    else
                                                    {
                                                        DDL.Items.Insert(0, new ListItem(drTemp[0]["fld"].ToString(), drTemp[0]["val"].ToString()));
                                                        DDL.SelectedIndex = 0;
                                                    }
                                                }
                                                else
                                                {
                                                    // When no bind row has this val, the posted text is
                                                    // tried as an item's text before being inserted raw.
                                                    if (DDL.Items.FindByText(frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString()) != null)
                                                    {
                                                        ListItem tempItem = DDL.Items.FindByText(frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString());
                                                        DDL.Items.Remove(tempItem);
                                                        DDL.Items.Insert(0, tempItem);
                                                        DDL.SelectedIndex = 0;
                                                    }
                                                    else
                                                    {
                                                        DDL.Items.Insert(0, frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString());
                                                        DDL.SelectedIndex = 0;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                DDL.Items.Insert(0, frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString());
                                                DDL.SelectedIndex = 0;
                                            }
                                            // Remembered so SetSelectedIndexonPostBack can
                                            // reselect it after the list changes.
                                            DisplayValue = frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID];
                                        }
                                    }
                                    else if (frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID] != null)
                                    {
                                        // Fallback when the drop-down posted an empty value: the
                                        // display text from hf_DDE_DV_ is matched against fld
                                        // instead of val.
                                        if (!CheckIfDefaultFields(ref DDL, (frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID]).ToString()))
                                        {
                                            DataRow[] drTemp = null;
                                            try
                                            {
                                                drTemp = dTable.Select("fld='" + frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID].ToString().Replace("'", "''") + "'");
                                            }
                                            catch
                                            {
                                            }
                                            if (drTemp != null)
                                            {
                                                if (drTemp.Length > 0)
                                                {
                                                    if (DDL.Items.Contains(new ListItem(drTemp[0]["fld"].ToString(), drTemp[0]["val"].ToString())))
                                                    {
                                                        ListItem tempItem = new ListItem(drTemp[0]["fld"].ToString(), drTemp[0]["val"].ToString());
                                                        // Remove finds items by equal text and value, so a
                                                        // newly built ListItem with the same pair removes
                                                        // the existing item.
                                                        DDL.Items.Remove(tempItem);
                                                        DDL.Items.Insert(0, tempItem);
                                                        DDL.SelectedIndex = 0;
                                                    }
                                                    else
                                                    {
                                                        DDL.Items.Insert(0, new ListItem(drTemp[0]["fld"].ToString(), drTemp[0]["val"].ToString()));
                                                        DDL.SelectedIndex = 0;
                                                    }
                                                }
                                                else
                                                {
                                                    if (DDL.Items.FindByText(frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID].ToString()) != null)
                                                    {
                                                        ListItem tempItem = new ListItem(frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID].ToString());
                                                        DDL.Items.Remove(tempItem);
                                                        DDL.Items.Insert(0, tempItem);
                                                        DDL.SelectedIndex = 0;
                                                    }
                                                    else
                                                    {
                                                        DDL.Items.Insert(0, new ListItem(frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID].ToString()));
                                                        DDL.SelectedIndex = 0;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                DDL.Items.Insert(0, new ListItem(frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID].ToString()));
                                                DDL.SelectedIndex = 0;
                                            }
                                            DisplayValue = frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID];
                                        }
                                    }
                                }
                                else
                                {
                                    // Without bind data the posted text is inserted as is, unless
                                    // it is a marker; index 0 is selected in either case.
                                    if (!CheckIfDefaultFields(ref DDL, frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString().Trim()))
                                    {
                                        DDL.Items.Insert(0, frmobj.Page.Request.Form["ctl00$ContentPlaceHolder3$" + DDL.ID].ToString());
                                    }
                                    DDL.SelectedIndex = 0;
                                }
                                // Runs for every posted value; with an empty DisplayValue it
                                // matches only an item whose text and value are both empty.
                                SetSelectedIndexonPostBack(ref DDL, DisplayValue);
                            }
                        }
                    }
                }                
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : ConfigureDDE : " + ex.Message);
        }
        finally
        {
            objBC = null;
            objGG = null;
            objDB = null;
        }
    }

    /// <summary>
    /// Selects the item whose text equals displayvalue. Contains on a new ListItem(displayvalue)
    /// requires the item's value to equal its text too, so items with a different value are not
    /// matched.
    /// </summary>
    private DropDownList SetSelectedIndexonPostBack(ref DropDownList DDL, string displayvalue)
    {
        try
        {
            if (DDL.Items.Count > 0)
            {
                if (DDL.Items.Contains(new ListItem(displayvalue)))
                {
                    int index = DDL.Items.IndexOf(DDL.Items.FindByText(displayvalue));
                    if (index > -1)
                    {
                        DDL.SelectedIndex = index;
                    }
                }
            }
        }
        catch
        {
        }
        return DDL;
    }

    private void RemoveEmptyValue(ref DropDownList DDL)
    {
        try
        {
            if (DDL.Items.Contains(new ListItem("", "")))
            {
                DDL.Items.Remove(new ListItem("", ""));
                DDL.Items.Insert(0, "");
            }
        }
        catch { }
    }

    /// <summary>
    /// Handles the marker values posted by the extended drop-down: ADD, SRH and TYP select
    /// "--Add--", "--Search--" or "--Type--" when present and return true. Any other value, or a
    /// marker with no matching item, returns false.
    /// </summary>
    private bool CheckIfDefaultFields(ref DropDownList DDL, string value)
    {
        bool ret = false;
        ListItem drDefault = null;
        try
        {
            if (value == "ADD")
            {
                drDefault = new ListItem("--Add--", value);
                if (DDL.Items.Contains(drDefault))
                {
                    // Items are compared by text and value together, so a marker item must have
                    // both the exact text and the marker value.
                    DDL.Items[DDL.Items.IndexOf(drDefault)].Selected = true;
                    ret = true;
                }

            }
            else if (value == "SRH")
            {
                drDefault = new ListItem("--Search--", value);
                if (DDL.Items.Contains(drDefault))
                {
                    DDL.Items[DDL.Items.IndexOf(drDefault)].Selected = true;
                    ret = true;
                }
            }
            else if (value == "TYP")
            {
                drDefault = new ListItem("--Type--", value);
                if (DDL.Items.Contains(drDefault))
                {
                    DDL.Items[DDL.Items.IndexOf(drDefault)].Selected = true;
                    ret = true;
                }
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : CheckIfDefaultFields :" + ex.Message);
        }
        finally
        {
            drDefault = null;
        }
        return ret;
    }

    /// <summary>
    /// Adds an edit icon that calls ExtendedDropDownAction with "EDT". It is shown only outside
    /// view mode and only when BindControl grants edit rights on the binding.
    /// </summary>
    public void AddDDEEditButton(ref HtmlTableCell htc, ref  DropDownList DDL,string control_id,string BindID, string[] BindFields)
    {
        BindControl bc = new BindControl();
        try
        {
            if (HttpContext.Current.Request.QueryString["VMODE"] == null && bc.GetRights(BindID, "edit"))
            {
                string strParam1 = "";
                string strParam2 = "";
                if (BindFields != null && BindFields.Length > 0)
                {
                    strParam1 = BindFields[0].ToString();
                    strParam2 = BindFields[1].ToString();
                }
                Label lbl = new Label();
                lbl.ToolTip = "Edit selected record";
                // The image id ends with the page-prefixed text field from slot 1, so it is unique
                // per bound text field.
                lbl.Text ="&nbsp;<img id=\"img_edit_"+ strParam2 + "\" alt=\"Edit selected record\" src=\"Images/edit_wizard.GIF\" class=\"SearchPopup handCursor\" onclick=\"javascript:ExtendedDropDownAction('" + control_id + "','" + BindID + "','EDT','" + strParam1 + "','" + strParam2 + "');\"></img>";
                htc.Controls.Add(lbl);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddDDEEditButton : " + ex.Message);
        }
    }

    /// <summary>
    /// Returns five slots: 0 and 1 hold the value and text field names (prefixed "&lt;page&gt;_"
    /// when includepageid is true, e.g. page "P1" and field "V" give "P1_V"), 2 the pageset id, 3
    /// the menu id and 4 the page id. Slots 0 and 1 stay null when the binding row is missing.
    /// </summary>
    public string[] GetBindFields(string strBindID, string bindvalue, string bindtext,bool includepageid)
    {
        HDDatabase objDB = new HDDatabase();
        // The array always has five slots, so callers can index up to 4 safely even after an
        // error.
        string[] arrret = new string[5];
        try
        {
            string strSQL = "select * From sy_bnd where bind_id = '" + strBindID.Replace("'", "''") + "'";
            // The pageset is found through the page whose table is the bind source; only the first
            // value returned is used.
            string pageset = objDB.GetColumnValue("select C.pageset_id from sy_bnd A, sy_pg B, sy_pgs C, sy_pgs_mem D where A.bind_table = B.page_table_name and B.page_id = D.page_id and C.af_row_id = D.pageset_id and A.bind_id = '" + strBindID.Replace("'", "''") + "'");
            // The menu is matched only by pageset, with no active flag or role check.
            string menu = objDB.GetColumnValue("select menu_id from sy_mnu where pageset_id = '" + pageset.Replace("'", "''") + "'");
            string page = objDB.GetColumnValue("select B.page_id from sy_pgs A, sy_pgs_mem B where A.af_row_id = B.pageset_id and A.pageset_id = '" + pageset.Replace("'", "''") + "'");

            DataTable dtBind = objDB.GetDataTable(strSQL);
            if (dtBind != null)
            {
                if (dtBind.Rows.Count > 0)
                {
                    // The page prefix keeps field names distinct when several pages share a form.
                    if (includepageid)
                    {
                        arrret[0] = page + "_" + bindvalue;
                        arrret[1] = page + "_" + bindtext;
                    }
                    else
                    {
                        arrret[0] = bindvalue;
                        arrret[1] = bindtext;
                    }
                }
            }
            // Slots 2 to 4 are filled even when the binding row is missing, possibly with empty
            // strings.
            arrret[2] = pageset;
            arrret[3] = menu;
            arrret[4] = page;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetBindFields : " + ex.Message);
        }
        return arrret;
    }

    /// <summary>
    /// Reads a boolean switch from a fixed sy_acr_mem row. An empty value means false, and a value
    /// Convert.ToBoolean cannot parse is logged and also gives false.
    /// </summary>
    private bool UseMaxBloxEmailCompose()
    {
        bool ret = false;
        HDDatabase hdb = null;
        try
        {
            hdb = new HDDatabase();
            string strnn = "select mem_value1 from sy_acr_mem where af_row_id = '62b95ed0102fc1cb'";
            string strE = hdb.GetColumnValue(strnn);
            
            ret = (strE.Trim() == "" ? false : Convert.ToBoolean(strE));
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : UseMaxBloxEmailCompose :" + ex.Message);
        }
        finally
        {
            hdb = null;
        }
        return ret;
    }

    /// <summary>
    /// True when the request URL, lower-cased, contains the dashboard or widget designer page name;
    /// AddSearchLink uses this to show lookups even in view mode.
    /// </summary>
    private bool CheckForDashboards()
    {
        bool ret = false;
        try
        {
            string str = HttpContext.Current.Request.Url.ToString().ToLower();
            if (str.Contains("dashboarddesigner.aspx") || str.Contains("widgetdesigner.aspx"))
                ret = true;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : CheckForDashboards : " + ex.Message);
        }
        return ret;
    } 
}
