/*
 * Builds the input form for a report query's parameters and later turns the user's entries back
 * into SQL text. createParameters works out the parameter names and default literals in one of two
 * ways: from a separate comma-separated declaration list, or by scanning the query for $…$ and #…#
 * tokens. It resolves system and application variable placeholders, then renders an HtmlTable of
 * label and input rows whose control IDs are a fixed prefix plus the key plus widgetAfRowId. On
 * postback, updateParameters repeats the same parsing, finds those controls by the same IDs and
 * collects quoted values. makeSQL then substitutes them into the query and finishes with
 * ReplaceVariablesinQueries, which draws on a system-variable table cached in Session["sysvar"].
 * Nearly every method logs exceptions through LogWriter and returns whatever it has, so callers
 * see partial or default results instead of errors.
 */
using System;
using System.Data;
using System.Collections;
using AjaxControlToolkit;

/// <summary>
/// Holds no fields; each method creates its own HDDatabase, DynamicDisplayI or helper objects, so
/// one instance can serve any number of calls.
/// </summary>
public class BuildParameters
{
    public BuildParameters()
    {
    }

    /// <summary>
    ///  To create parameters for the Query.
    /// </summary>
    /// <param name="sqlQry"></param>
    /// <param name="ctrlPage"></param>
    /// <param name="widgetAfRowId"></param>
    /// <returns></returns>
    public System.Web.UI.HtmlControls.HtmlTable createParameters(string sqlQry, string sqlParam,
                                            System.Web.UI.Control ctrlPage, string widgetAfRowId,
                                            bool bClose)
    {
        // The table returned to the caller; rows are only attached at the very end, so an
        // exception anywhere in the parsing or building leaves it as a bare empty table.
        System.Web.UI.HtmlControls.HtmlTable htcResult = new System.Web.UI.HtmlControls.HtmlTable();
        htcResult.Border = 0;
        htcResult.CellPadding = 0;
        htcResult.CellSpacing = 0;

        // bClose selects the closable layout: full width, a header with a close button,
        // Grid_Row_actions cell classes, calendar extenders without the client show and hide
        // handlers, and different client ID prefixes for lookup scripts.
        if (bClose)
        {
            htcResult.CellPadding = 0;
            htcResult.CellSpacing = 0;
            htcResult.Border = 0;
            htcResult.Width = "100%";
        }

        try
        {
            DynamicDisplayI objDyn = new DynamicDisplayI();
            // Maps each parameter key to its SQL literal text; keys are either $name$ or #name#
            // tokens, or declared names such as Amount[orders.amt], and values are strings like
            // "''", "0" or "'abc'".
            System.Collections.Hashtable hsParam = new System.Collections.Hashtable();

            // List to get original variable names.
            System.Collections.ArrayList Variables = new System.Collections.ArrayList();

            // With no declaration list the query itself is the source: every $…$ and #…# token
            // becomes a key with a default value, and Variables stays empty, so only the first
            // rendering block produces rows.
            if (sqlParam.Trim() == "")
            {
                if (sqlQry.Contains("$") || sqlQry.Contains("#"))
                {
                    // The $ scan runs before the # scan; getParameters never overwrites a key that
                    // is already present, so a token caught by both scans keeps the value from the
                    // first.
                    this.getParameters("$", ref hsParam, sqlQry);
                    this.getParameters("#", ref hsParam, sqlQry);
                }
            }
            else
            {
                // The check lowercases a trimmed copy, but Substring cuts the untrimmed original,
                // dropping the keyword plus one following character; "Parameters A[t.x],B[t.y]"
                // becomes "A[t.x],B[t.y]".
                if (sqlParam.Trim().ToLower().StartsWith("parameters"))
                {
                    sqlParam = sqlParam.Substring("parameters".Length + 1).Trim();
                }

                // Entries are split on every comma with no quoting, so a default value cannot
                // contain a comma; blank entries such as those left by a trailing comma are
                // skipped.
                foreach (string Variable in sqlParam.Split(','))
                {
                    if (Variable.Trim() == "")
                    {
                        continue;
                    }

                    // Without '=', the key is the whole trimmed entry and the default comes from
                    // the text after the last '['; "Amount[orders.amt]" passes "orders.amt]" to
                    // getDefaultValue.
                    if (Variable.IndexOf("=") == -1)
                    {
                        // Hashtable.Add throws on a duplicate key, so a name declared twice sends
                        // control to the outer catch and the method returns the empty table.
                        hsParam.Add(Variable.Trim(),
                            getDefaultValue(Variable.Substring(Variable.LastIndexOf("[") + 1).Trim()));
                        Variables.Add(Variable.Trim());
                    }
                    else
                    {
                        // With '=', the split is at the first '=': "Qty[orders.qty]=5" gives key
                        // "Qty[orders.qty]" and value "5"; the value is kept as literal text, and
                        // any quotes are part of it.
                        hsParam.Add(Variable.Substring(0, Variable.IndexOf("=")).Trim(),
                            Variable.Substring(Variable.IndexOf("=") + 1).Trim());
                        Variables.Add(Variable.Substring(0, Variable.IndexOf("=")).Trim());
                    }
                }
            }

            // With no parameters at all, nothing is rendered and the empty result table is
            // returned.
            if (hsParam.Count > 0)
            {
                //replace system variable from hash table and if prefixed with @ then take value from session otherwise from database.
                this.ReplaceSysVariables(ref hsParam);

                // htr and htc form the single outer row and cell that hold the optional header and
                // then innerTable.
                System.Web.UI.HtmlControls.HtmlTableRow htr = new System.Web.UI.HtmlControls.HtmlTableRow();
                System.Web.UI.HtmlControls.HtmlTableCell htc = new System.Web.UI.HtmlControls.HtmlTableCell();
                System.Web.UI.HtmlControls.HtmlTable innerTable = new System.Web.UI.HtmlControls.HtmlTable();
                innerTable.Border = 0;
                innerTable.CellPadding = 3;
                innerTable.CellSpacing = 0;
                System.Web.UI.HtmlControls.HtmlTableRow innertr;
                System.Web.UI.HtmlControls.HtmlTableCell innerhtc1, innerhtc2;
                System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();

                if (bClose)
                {
                    // The header is added to htc before innerTable, so it renders above the
                    // parameter rows.
                    this.CreateParameterHeader(ref htc, widgetAfRowId);
                }
                {
                    // i numbers only the token-style text boxes from 1; updateParameters counts
                    // keys in the same way to find txt_param_N, so both loops must see the same
                    // keys.
                    int i = 1;
                    foreach (string curr_var in hsParam.Keys)
                    {
                        // This first block renders only $ and # token keys; declared names with
                        // qualifiers are rendered from Variables in the block below.
                        if (curr_var.Trim().StartsWith("$") || curr_var.Trim().StartsWith("#"))
                        {
                            string tabchar = curr_var.StartsWith("$") ? "$" : "#";
                            lbl = new System.Web.UI.WebControls.Label();
                            // Replace removes every occurrence of the marker, so "$Region$" is
                            // labelled "Region".
                            lbl.Text = curr_var.Replace(tabchar, "");
                            lbl.CssClass = "controllabelfont";
                            // The label ID keeps the raw key, markers included, to stay unique per
                            // key and widget.
                            lbl.ID = "lbl_" + curr_var + widgetAfRowId;
                            innertr = new System.Web.UI.HtmlControls.HtmlTableRow();
                            innerhtc1 = new System.Web.UI.HtmlControls.HtmlTableCell();
                            innerhtc1.Align = "left";
                            innerhtc1.NoWrap = true;
                            innerhtc1.Controls.Add(lbl);
                            if (bClose)
                            {
                                innerhtc1.Attributes.Add("class", "Grid_Row_actions");
                            }
                            innertr.Cells.Add(innerhtc1);

                            System.Web.UI.WebControls.TextBox txtParam = new System.Web.UI.WebControls.TextBox();

                            // For example, the second token rendered with widgetAfRowId "W7" gets
                            // ID "txt_param_2W7"; the box is left empty and no default is shown.
                            txtParam.ID = "txt_param_" + i.ToString() + widgetAfRowId;
                            txtParam.CssClass = "controlFont controlWidth";

                            innerhtc2 = new System.Web.UI.HtmlControls.HtmlTableCell();
                            if (bClose)
                            {
                                innerhtc2.Attributes.Add("class", "Grid_Row_actions");
                            }
                            innerhtc2.Controls.Add(txtParam);
                            innertr.Cells.Add(innerhtc2);

                            innerTable.Rows.Add(innertr);

                            // # tokens are treated as dates and get a calendar popup; the bool
                            // overload is used in closable mode and leaves out the client show and
                            // hide handlers.
                            if (curr_var.StartsWith("#"))
                            {
                                if (!bClose)
                                {
                                    this.addAjaxCalendarDate(txtParam.ID, ref innerhtc2);
                                }
                                else
                                {
                                    this.addAjaxCalendarDate(txtParam.ID, ref innerhtc2, true);
                                }
                            }
                            // The counter advances only for token keys, keeping numbering dense:
                            // 1, 2, 3 and so on, regardless of other keys in between.
                            i = i + 1;
                        }

                    }
                }
                {
                    // Walks the declarations in their written order, which Hashtable key
                    // enumeration does not guarantee, so rows appear as declared.
                    foreach (string Param in Variables)
                    {
                        // A declaration without '[' has no page and attribute to look up, so it
                        // gets no input row here.
                        if (Param.LastIndexOf("[") == -1)
                        {
                            continue;
                        }
                        // To get the original variable domain name without qualifier.
                        string strVarName = Param.Substring(0, Param.LastIndexOf("["));
                        // For "Amount[orders.amt]": strVarName is "Amount", strParamID is
                        // "orders.amt", and the split gives page table "orders" and attribute
                        // "amt".
                        string strParamID = Param.Replace(strVarName, "").Replace("[", "").Replace("]", "");
                        string[] arrParams = strParamID.Split('.');

                        //To get other details about the variable to be used.
                        HDDatabase hDBase = new HDDatabase();
                        // Reads the control metadata for that attribute on the page whose table
                        // name matches; single quotes in both parts are doubled before being
                        // embedded in the SQL text.
                        System.Data.DataTable dtResult = hDBase.GetDataTable("select * from sy_pg_ctr where page_id=(select af_row_id from sy_pg where [page_table_name]='" + arrParams[0].Replace("'", "''") + "') and control_attrib_id='" + arrParams[1].Replace("'", "''") + "'");

                        // With no metadata row, no input is rendered, and updateParameters
                        // likewise adds no value for this key.
                        if (dtResult.Rows.Count > 0)
                        {
                            lbl = new System.Web.UI.WebControls.Label();
                            // The label shows the bare name with brackets removed, e.g. "Amount".
                            lbl.Text = strVarName.Replace("[", "").Replace("]", "");
                            lbl.CssClass = "controllabelfont";
                            // Control IDs embed the full declaration, brackets included, so
                            // updateParameters must build the same string to find them.
                            lbl.ID = "lbl_" + Param + widgetAfRowId;
                            innertr = new System.Web.UI.HtmlControls.HtmlTableRow();
                            innerhtc1 = new System.Web.UI.HtmlControls.HtmlTableCell();
                            innerhtc1.Align = "left";
                            innerhtc1.NoWrap = true;
                            innerhtc1.Controls.Add(lbl);
                            if (bClose)
                            {
                                innerhtc1.Attributes.Add("class", "Grid_Row_actions");
                            }
                            innertr.Cells.Add(innerhtc1);

                            innerhtc2 = new System.Web.UI.HtmlControls.HtmlTableCell();
                            innerhtc2.NoWrap = true;


                            // control_html selects the input widget; codes outside the listed
                            // cases fall to default, so the label row is still added but with an
                            // empty input cell.
                            switch (dtResult.Rows[0]["control_html"].ToString().ToUpper())
                            {
                                // All of these codes share one TextBox; TA switches it to
                                // multi-line and PW to password mode with a key icon.
                                case "AN":
                                case "EM":
                                case "PW":
                                case "TA":
                                case "TB":

                                    System.Web.UI.WebControls.TextBox txtParam = new System.Web.UI.WebControls.TextBox();

                                    // For example "txt_Amount[orders.amt]W7"; updateParameters
                                    // reads the text back under this exact ID.
                                    txtParam.ID = "txt_" + Param + widgetAfRowId;
                                    txtParam.CssClass = "controlFont controlWidth";
                                    bool bBind = dtResult.Rows[0]["control_bind_id"].ToString().Trim() != "";

                                    if (dtResult.Rows[0]["control_html"].ToString().ToUpper() == "TA")
                                    {
                                        txtParam.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
                                    }

                                    // The neutral defaults "''" and "0" are shown as blank; any
                                    // other value has doubled quotes undone, so "'O''Neil'"
                                    // displays as "'O'Neil'".
                                    if (hsParam[Param].ToString().Trim() == "''" || hsParam[Param].ToString().Trim() == "0")
                                    {
                                        txtParam.Text = "";
                                    }
                                    else
                                    {
                                        txtParam.Text = hsParam[Param].ToString().Replace("''", "'");
                                    }

                                    innerhtc2.Controls.Add(txtParam);

                                    if (dtResult.Rows[0]["control_html"].ToString().ToUpper() == "PW")
                                    {
                                        txtParam.TextMode = System.Web.UI.WebControls.TextBoxMode.Password;
                                        System.Web.UI.WebControls.Literal literal1 = new System.Web.UI.WebControls.Literal();
                                        literal1.Text = "&nbsp;<img src=\"Images/key.gif\" alt=\"Password Field\" border=\"0\" />";
                                        innerhtc2.Controls.Add(literal1);
                                    }

                                    // A bind ID with a matching sy_bnd row adds a lookup icon and
                                    // a hidden field; the script stores the chosen value in the
                                    // hidden field, and updateParameters prefers it over the typed
                                    // text.
                                    if (dtResult.Rows[0]["control_bind_id"].ToString() != "")
                                    {
                                        System.Data.DataTable dtResults = hDBase.GetDataTable("select * from sy_bnd where bind_id=" + dtResult.Rows[0]["control_bind_id"].ToString());
                                        if (dtResults.Rows.Count > 0)
                                        {
                                            System.Web.UI.WebControls.Image imglookup = new System.Web.UI.WebControls.Image();
                                            imglookup.ID = "imglookup_" + Param + widgetAfRowId;
                                            imglookup.ImageUrl = "~/Images/search.gif";
                                            imglookup.ToolTip = "Click here for Lookup Window";
                                            imglookup.CssClass = "searchPopup";
                                            innerhtc2.Controls.Add(imglookup);

                                            System.Web.UI.WebControls.HiddenField hf = new System.Web.UI.WebControls.HiddenField();
                                            innerhtc2.Controls.Add(hf);
                                            hf.ID = "hf_" + Param + widgetAfRowId;
                                            if (bClose)
                                            {
                                                // The two layouts pass element IDs with different
                                                // fixed prefixes, which must match the naming
                                                // container the table is rendered in for the scripts
                                                // to find the hidden field and text box.
                                                imglookup.Attributes.Add("onclick", "javascript:openlookupwindow('" + hf.ID + "','" + txtParam.ID + "','" + dtResult.Rows[0]["control_bind_id"].ToString() + "','','');");
                                                txtParam.Attributes.Add("onchange", "javascript:GetBindValue('" + dtResult.Rows[0]["control_bind_id"].ToString() + "','ctl00_ContentPlaceHolder3_" + hf.ID + "','ctl00_ContentPlaceHolder3_" + txtParam.ID + "')");
                                            }
                                            else
                                            {
                                                imglookup.Attributes.Add("onclick", "javascript:openlookupwindow('wz_Report_" + hf.ID + "','wz_Report_" + txtParam.ID + "','" + dtResult.Rows[0]["control_bind_id"].ToString() + "','','');");
                                            }

                                        }
                                    }

                                    // Date-typed attributes drop surrounding quotes from the
                                    // default, so "'x'" shows as "x"; TrimStart and TrimEnd remove
                                    // every leading and trailing quote, not just one.
                                    if (dtResult.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DA")
                                    {
                                        char[] trim_char1 = new char[1] { '\'' };

                                        if (txtParam.Text.StartsWith("'") && txtParam.Text.EndsWith("'"))
                                            txtParam.Text = txtParam.Text.TrimStart(trim_char1).TrimEnd(trim_char1);

                                        if (!bClose)
                                        {
                                            this.addAjaxCalendarDate(txtParam.ID, ref innerhtc2);
                                        }
                                        else
                                        {
                                            this.addAjaxCalendarDate(txtParam.ID, ref innerhtc2, true);
                                        }
                                    }
                                    else if (dtResult.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DT")
                                    {
                                        char[] trim_char2 = new char[1] { '\'' };

                                        if (txtParam.Text.StartsWith("'") && txtParam.Text.EndsWith("'"))
                                            txtParam.Text = txtParam.Text.TrimStart(trim_char2).TrimEnd(trim_char2);
                                        if (!bClose)
                                        {
                                            this.addAjaxCalendarDateTime(txtParam.ID, ref innerhtc2);
                                        }
                                        else
                                        {
                                            this.addAjaxCalendarDateTime(txtParam.ID, ref innerhtc2, true);
                                        }
                                    }
                                    break;
                                // The stored value is compared with all quotes removed: "1" or
                                // "true" in any case checks the box, so the "'false'" default from
                                // getDefaultValue leaves it unchecked.
                                case "CB":
                                    System.Web.UI.WebControls.CheckBox chkBox = new System.Web.UI.WebControls.CheckBox();
                                    chkBox.ID = "cb_" + Param + widgetAfRowId;
                                    chkBox.CssClass = "controlFont controlWidth";

                                    string strChecked = hsParam[Param].ToString().Replace("'", "").Trim();
                                    chkBox.Checked = strChecked == "1" || strChecked.ToLower() == "true";

                                    innerhtc2.Controls.Add(chkBox);
                                    break;
                                // Drop-down lists are filled through BindControl only when a
                                // sy_bnd row exists for the bind ID; otherwise the list renders
                                // with no items.
                                case "DD":
                                case "DDE":
                                    System.Web.UI.WebControls.DropDownList listCntrl = new System.Web.UI.WebControls.DropDownList();

                                    listCntrl.CssClass = "controlFont controlWidth";
                                    listCntrl.ID = "dd_" + Param + widgetAfRowId;

                                    listCntrl.Text = hsParam[Param].ToString();
                                    innerhtc2.Controls.Add(listCntrl);

                                    if (dtResult.Rows[0]["control_bind_id"].ToString() != "")
                                    {
                                        System.Data.DataTable dtResults = hDBase.GetDataTable("select * from sy_bnd where bind_id=" + dtResult.Rows[0]["control_bind_id"].ToString());
                                        if (dtResults.Rows.Count > 0)
                                        {
                                            //To bind controls.
                                            BindControl objBindCtrl = new BindControl();
                                            objBindCtrl.Bind(dtResult.Rows[0]["control_bind_id"].ToString(), listCntrl, ref dtResults,dtResult.Rows[0]);
                                        }

                                    }
                                    break;
                                // These codes render a plain TextBox with the raw stored value,
                                // quotes included; the html code then picks the date or the
                                // date-time calendar extender.
                                case "DT":
                                case "DA":

                                    System.Web.UI.WebControls.TextBox dateParam = new System.Web.UI.WebControls.TextBox();
                                    dateParam.CssClass = "controlFont controlWidth";

                                    dateParam.Text = hsParam[Param].ToString();
                                    dateParam.ID = "dt_" + Param + widgetAfRowId;
                                    innerhtc2.Controls.Add(dateParam);
                                    if (dtResult.Rows[0]["control_html"].ToString().ToUpper() == "DA")
                                    {
                                        if (!bClose)
                                        {
                                            this.addAjaxCalendarDate(dateParam.ID, ref innerhtc2);
                                        }
                                        else
                                        {
                                            this.addAjaxCalendarDate(dateParam.ID, ref innerhtc2, true);
                                        }
                                    }
                                    else
                                    {
                                        if (!bClose)
                                        {
                                            this.addAjaxCalendarDateTime(dateParam.ID, ref innerhtc2);
                                        }
                                        else
                                        {
                                            this.addAjaxCalendarDateTime(dateParam.ID, ref innerhtc2);
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                            if (bClose)
                            {
                                innerhtc2.Attributes.Add("class", "Grid_Row_actions");
                            }
                            innertr.Cells.Add(innerhtc2);
                            innerTable.Rows.Add(innertr);
                        }
                        dtResult = null;
                    }
                }
                innerhtc1 = null;
                innerhtc2 = null;
                innertr = null;
                // Nesting order: innerTable goes into the outer cell after any header, that cell
                // into the single row, and the row into the result table.
                htc.Controls.Add(innerTable);
                htr.Cells.Add(htc);
                htcResult.Rows.Add(htr);
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed; because rows are attached only at the end, the
            // caller receives the empty table in that case.
            LogWriter.WriteLog("BuildParameters: createParameters : Error : " + e.Message);
        }
        return htcResult;
    }

    /// <summary>
    /// Attaches an AJAX Control Toolkit CalendarExtender to the text box with the given ID; its own
    /// ID is "ce_ajax_" plus the target ID, and it calls the client functions hideC1Report and
    /// showC1Report as the calendar opens and closes.
    /// </summary>
    private void addAjaxCalendarDate(string id, ref System.Web.UI.HtmlControls.HtmlTableCell htc)
    {
        // An empty target ID adds nothing, since an extender needs a TargetControlID.
        if (id.Length < 1)
            return;

        try
        {
            CalendarExtender objCalendarDate = new CalendarExtender();
            objCalendarDate.ID = "ce_ajax_" + id;
            objCalendarDate.TargetControlID = id;
            objCalendarDate.OnClientShowing = "hideC1Report";
            objCalendarDate.OnClientHiding = "showC1Report";
            htc.Controls.Add(objCalendarDate);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters: addAjaxCalendarDate: Error : " + e.Message);
        }
    }

    /// <summary>
    /// Same extender, but without client show and hide handlers; bDashboard is not read and only
    /// selects this overload.
    /// </summary>
    private void addAjaxCalendarDate(string id, ref System.Web.UI.HtmlControls.HtmlTableCell htc, bool bDashboard)
    {
        if (id.Length < 1)
            return;

        try
        {
            CalendarExtender objCalendarDate = new CalendarExtender();
            objCalendarDate.ID = "ce_ajax_" + id;
            objCalendarDate.TargetControlID = id;
            htc.Controls.Add(objCalendarDate);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters: addAjaxCalendarDate: Error : " + e.Message);
        }
    }

    /// <summary>
    /// Configured the same way as the date extender with client handlers; no time-specific settings
    /// are applied here.
    /// </summary>
    private void addAjaxCalendarDateTime(string id, ref System.Web.UI.HtmlControls.HtmlTableCell htc)
    {
        if (id.Length < 1)
            return;

        try
        {
            CalendarExtender objCalendarDate = new CalendarExtender();
            objCalendarDate.ID = "ce_ajax_" + id;
            objCalendarDate.OnClientShowing = "hideC1Report";
            objCalendarDate.OnClientHiding = "showC1Report";
            objCalendarDate.TargetControlID = id;
            htc.Controls.Add(objCalendarDate);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters: addAjaxCalendarDateTime: Error : " + e.Message);
        }
    }

    /// <summary>
    /// Same as the date overload without handlers; bDashboard only selects this overload.
    /// </summary>
    private void addAjaxCalendarDateTime(string id, ref System.Web.UI.HtmlControls.HtmlTableCell htc, bool bDashboard)
    {
        if (id.Length < 1)
            return;

        try
        {
            CalendarExtender objCalendarDate = new CalendarExtender();
            objCalendarDate.ID = "ce_ajax_" + id;
            objCalendarDate.TargetControlID = id;
            htc.Controls.Add(objCalendarDate);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters: addAjaxCalendarDateTime: Error : " + e.Message);
        }
    }

    /// <summary>
    ///     To set a default value as per the setup in attributes.
    /// </summary>
    /// <param name="object_field_id"></param>
    /// <returns></returns>
    private string getDefaultValue(string object_field_id)
    {
        // "''" is the fallback, returned when no metadata row exists or when parsing or the query
        // fails.
        string default_value = "''";
        try
        {
            // Input looks like "orders.amt]": page is the text before the first '.', "orders", and
            // the attribute ID is the text after it with ']' removed, "amt"; without a '.' the
            // Substring call throws and the fallback is returned.
            string page = object_field_id.Replace("[", "").Substring(0,
                                            object_field_id.Replace("[", "").IndexOf("."));

            string control_attrib_id = object_field_id.Substring(object_field_id.IndexOf(".") + 1).Replace("]", "");

            HDDatabase hDBase = new HDDatabase();
            System.Data.DataTable dtResult;

            // Embedded values have single quotes doubled; the attribute type of the first matching
            // row decides the default.
            dtResult = hDBase.GetDataTable("select control_attrib_type from sy_pg_ctr where control_id='" +
                                            control_attrib_id.Replace("'", "''") + "' and page_id=(select af_row_id from sy_pg where page_table_name='" +
                                            page.Replace("'", "''") + "')");

            if (dtResult.Rows.Count > 0)
            {
                // Type mapping: TX gives "''", DA or DT gives today's quoted short date, BO gives
                // "'false'", and any other type gives the unquoted "0".
                if (dtResult.Rows[0]["control_attrib_type"].ToString().ToUpper() == "TX")
                {
                    default_value = "''";
                }
                else if (dtResult.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DA" ||
                                dtResult.Rows[0]["control_attrib_type"].ToString().ToUpper() == "DT")
                {
                    // ToShortDateString follows the server thread's culture, so the date format
                    // depends on that setting.
                    default_value = "'" + System.DateTime.Now.ToShortDateString() + "'";
                }
                else if (dtResult.Rows[0]["control_attrib_type"].ToString().ToUpper() == "BO")
                {
                    default_value = "'false'";
                }
                else
                {
                    default_value = "0";
                }
            }
            dtResult = null;
            hDBase = null;
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters: getDefaultValue: Error : " + e.Message);
        }
        return default_value;
    }

    /// <summary>
    /// To get parameters from the given SQL string.
    /// </summary>
    /// <param name="sChar"></param>
    /// <param name="hsParam"></param>
    /// <param name="sSql"></param>
    /// <returns></returns>
    private System.Collections.Hashtable getParameters(string sChar, ref System.Collections.Hashtable hsParam, string sSql)
    {
        try
        {

            // Markers are paired in order: for "x=$Reg$", i finds '$' at 2, the next '$' is at 6,
            // the length is 6-(2-1)=5 and the token is "$Reg$"; an unpaired final marker takes the
            // rest of the string as its token.
            for (int i = 0; (i < sSql.Length) && (i != -1);)
            {
                string strparam = "";
                i = sSql.IndexOf(sChar, i);
                if (i != -1)
                {
                    int intparamlen = sSql.IndexOf(sChar, i + 1);
                    if (intparamlen == -1)
                    {
                        intparamlen = sSql.Length - i;
                    }
                    else
                    {
                        intparamlen = intparamlen - (i - 1);
                    }
                    // get the parameter
                    strparam = sSql.Substring(i, intparamlen);
                    // Only matters when the token runs to the end of the string, such as an
                    // unclosed token ending in a quote; a closed token ends with its marker.
                    strparam = strparam.TrimEnd('\'');

                    // check if the parameter already exists in the hash table
                    if (!hsParam.Contains(strparam))
                    {
                        // get the default value and put it into the hashtable
                        if (sChar == "$")
                        {
                            // $ tokens default to "'0'" and # tokens to today's quoted short date;
                            // existing keys are left as they are.
                            hsParam.Add(strparam, "'0'");
                        }
                        else if (sChar == "#")
                        {
                            hsParam.Add(strparam, "'" + System.DateTime.Now.ToShortDateString() + "'");
                        }
                    }
                    // Jumps past the closing marker, so the same marker is never used as the start
                    // of the next token.
                    i = i + intparamlen;
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters: getParameters : Error : " + e.Message);
        }
        // Returns the same table the caller passed in by ref; callers here ignore the return
        // value.
        return hsParam;
    }

    /// <summary>
    /// updateParameters with user defined values from the HTML table.
    /// </summary>
    /// <param name="sqlQry"></param>
    /// <param name="ctrlPage"></param>
    /// <param name="widgetAfRowId"></param>
    /// <returns></returns>
    public System.Collections.Hashtable updateParameters(string sqlQry, string sqlParam,
                                System.Web.UI.Control ctrlPage, string widgetAfRowId)
    {
        // ht receives the values read back from the page; it is a separate table from the parsed
        // defaults in hsParam.
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        try
        {
            System.Collections.Hashtable hsParam = new System.Collections.Hashtable();
            // This parsing mirrors createParameters step for step; if the two diverge, keys,
            // numbering or control IDs stop matching and values are silently skipped.
            if (sqlParam.Trim() == "")
            {
                getParameters("$", ref hsParam, sqlQry);
                getParameters("#", ref hsParam, sqlQry);
            }
            else
            {
                if (sqlParam.Trim().ToLower().StartsWith("parameters"))
                {
                    sqlParam = sqlParam.Substring("parameters".Length + 1).Trim();
                }

                foreach (string Variable in sqlParam.Split(','))
                {
                    if (Variable.Trim() == "")
                    {
                        continue;
                    }

                    if (Variable.IndexOf("=") == -1)
                    {
                        hsParam.Add(Variable.Trim(), getDefaultValue(Variable.Substring(Variable.LastIndexOf("[") + 1).Trim()));
                    }
                    else
                    {
                        hsParam.Add(Variable.Substring(0, Variable.IndexOf("=")).Trim(), Variable.Substring(Variable.IndexOf("=") + 1).Trim());
                    }
                }
            }

            // Resolves {!…}, {@…} and CurrentDate() defaults; these resolved defaults reach the
            // result only through the ht.Count == 0 fallback.
            this.ReplaceSysVariables(ref hsParam);

            // get the user defined values in the table.
            int i = 1;
            // Counting depends on hsParam yielding its keys in the same order as during rendering;
            // both build the table from the same entries.
            foreach (string curr_param in hsParam.Keys)
            {
                // FindControl searches ctrlPage.Controls for the given ID; a missing control
                // yields null, and that key is then skipped.
                DynamicDisplayI objDyn = new DynamicDisplayI();
                // For custom parameters.
                if (sqlParam.Trim() != "")
                {
                    // Token keys from a declaration list: blank text becomes "'0'" and other text
                    // is stored as typed, without added quotes.
                    if (curr_param.StartsWith("$") || curr_param.StartsWith("#"))
                    {
                        System.Web.UI.WebControls.TextBox txtParam = (System.Web.UI.WebControls.TextBox)objDyn.FindControl(ctrlPage.Controls, "txt_param_" + i.ToString() + widgetAfRowId);
                        if (txtParam != null)
                        {
                            if (txtParam.Text.Trim() == "")
                            {
                                ht.Add(curr_param, "'0'");
                            }
                            else
                            {
                                ht.Add(curr_param, txtParam.Text);
                            }
                        }
                        // Advances whether or not the box was found, matching the unconditional
                        // increment during rendering.
                        i = i + 1;
                    }
                    else
                    {
                        // to handle variables with qualifiers.
                        string strVarName = curr_param.Substring(0, curr_param.LastIndexOf("["));
                        // For "Amount[orders.amt]" the lookup uses page table "orders" and
                        // attribute "amt", exactly as in createParameters.
                        string strParamID = curr_param.Replace(strVarName, "").Replace("[", "").Replace("]", "");
                        string[] arrParams = strParamID.Split('.');

                        //To get other details about the variable to be used.
                        HDDatabase hDBase = new HDDatabase();
                        System.Data.DataTable dtResult = hDBase.GetDataTable("select * from sy_pg_ctr where page_id=(select af_row_id from sy_pg where [page_table_name]='" + arrParams[0].Replace("'", "''") + "') and control_attrib_id='" + arrParams[1].Replace("'", "''") + "'");

                        // With no metadata row the key is left out of ht.
                        if (dtResult.Rows.Count > 0)
                        {
                            switch (dtResult.Rows[0]["control_html"].ToString().ToUpper())
                            {
                                case "AN":
                                case "EM":
                                case "PW":
                                case "TA":
                                case "TB":

                                    // Looks up the text box under the same "txt_" ID that
                                    // createParameters assigned.
                                    System.Web.UI.WebControls.TextBox txtParam = (System.Web.UI.WebControls.TextBox)objDyn.FindControl(ctrlPage.Controls, "txt_" + curr_param + widgetAfRowId);

                                    if (txtParam != null)
                                    {
                                        // Without a lookup hidden field, text already wrapped in
                                        // quotes is kept, other non-blank text is wrapped, so
                                        // "abc" becomes "'abc'", and blank becomes "'0'".
                                        System.Web.UI.WebControls.HiddenField hDF = (System.Web.UI.WebControls.HiddenField)objDyn.FindControl(ctrlPage.Controls, "hf_" + curr_param + widgetAfRowId);
                                        if (hDF == null)
                                        {
                                            if (txtParam.Text.Trim().StartsWith("'") && txtParam.Text.Trim().EndsWith("'"))
                                                ht.Add(curr_param, txtParam.Text.Trim());
                                            else if (txtParam.Text.Trim() != "")
                                                ht.Add(curr_param, "'" + txtParam.Text.Trim() + "'");
                                            else
                                                ht.Add(curr_param, "'0'");
                                            break;
                                        }

                                        // A value chosen through the lookup window takes
                                        // precedence over whatever is in the text box.
                                        if (hDF.Value.Trim() != "")
                                        {
                                            ht.Add(curr_param, "'" + hDF.Value + "'");
                                            break;
                                        }

                                        // From here the lookup exists but nothing was chosen; the
                                        // text box is used with the same quoting rules.
                                        if (txtParam.Text.Trim() == "")
                                        {
                                            ht.Add(curr_param, "'0'");
                                            break;
                                        }

                                        // The already-quoted check trims, but the wrapping branch
                                        // below keeps the untrimmed text, so surrounding spaces
                                        // stay inside the quotes.
                                        if (txtParam.Text.Trim().StartsWith("'") && txtParam.Text.Trim().EndsWith("'"))
                                            ht.Add(curr_param, txtParam.Text.Trim());
                                        else
                                            ht.Add(curr_param, "'" + txtParam.Text + "'");

                                    }
                                    break;
                                case "CB":
                                    // Stores the bool's string form in quotes, "'True'" or
                                    // "'False'".
                                    System.Web.UI.WebControls.CheckBox chkParam = (System.Web.UI.WebControls.CheckBox)objDyn.FindControl(ctrlPage.Controls, "cb_" + curr_param + widgetAfRowId);
                                    if (chkParam != null)
                                    {
                                        ht.Add(curr_param, "'" + chkParam.Checked.ToString() + "'");
                                    }
                                    break;
                                case "DD":
                                case "DDE":
                                    // DropDownList.Text returns the selected value; an empty
                                    // selection becomes "'0'".
                                    System.Web.UI.WebControls.DropDownList ddlParam = (System.Web.UI.WebControls.DropDownList)objDyn.FindControl(ctrlPage.Controls, "dd_" + curr_param + widgetAfRowId);
                                    if (ddlParam != null)
                                    {
                                        if (ddlParam.Text.Trim() == "")
                                        {
                                            ht.Add(curr_param, "'0'");
                                            break;
                                        }

                                        ht.Add(curr_param, "'" + ddlParam.Text + "'");
                                    }
                                    break;
                                case "DT":
                                case "DA":
                                    // A blank date falls back to today's quoted short date; other
                                    // text is wrapped in quotes as typed.
                                    System.Web.UI.WebControls.TextBox dateParam = (System.Web.UI.WebControls.TextBox)objDyn.FindControl(ctrlPage.Controls, "dt_" + curr_param + widgetAfRowId);
                                    if (dateParam != null)
                                    {
                                        if (dateParam.Text.Trim() == "")
                                        {
                                            ht.Add(curr_param, "'" + System.DateTime.Now.ToShortDateString() + "'");
                                            break;
                                        }

                                        ht.Add(curr_param, "'" + dateParam.Text + "'");
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Without a declaration list every key is a scanned token; blank $ becomes the
                    // unquoted "0", blank # becomes today's unquoted date, and other text is
                    // wrapped in quotes.
                    System.Web.UI.WebControls.TextBox txtParam = (System.Web.UI.WebControls.TextBox)objDyn.FindControl(ctrlPage.Controls, "txt_param_" + i.ToString() + widgetAfRowId);
                    if (txtParam != null)
                    {
                        if (txtParam.Text.Trim() == "")
                        {
                            if (curr_param.StartsWith("$"))
                            {
                                ht.Add(curr_param, "0");
                            }
                            else if (curr_param.StartsWith("#"))
                            {
                                ht.Add(curr_param, System.DateTime.Now.ToShortDateString());
                            }
                        }
                        else
                        {
                            ht.Add(curr_param, "'" + (txtParam.Text == null ? "" : txtParam.Text) + "'");
                        }

                        // Here the counter advances only when the box was found.
                        i = i + 1;
                    }
                }
            }

            // When no controls were found, such as on a first load before the form exists, the
            // parsed and resolved defaults are returned so the query can still run.
            if (ht.Count == 0)
            {
                ht = hsParam;
            }

        }
        catch (Exception Exp)
        {
            // On failure the values collected so far are returned.
            LogWriter.WriteLog("BuildParameters: updateParameters : Error : " + Exp.Message);
        }
        return ht;
    }



    /// <summary>
    /// To build SQL Query for the report
    /// </summary>
    /// <param name="hsParam"></param>
    /// <param name="sqlQry"></param>
    /// <returns></returns>
    public string makeSQL(System.Collections.Hashtable hsParam, string sqlQry)
    {
        // The query text is returned unchanged if substitution fails before any replacement.
        string sql = sqlQry;
        try
        {
            string parName, paramval, newval, paramval1, parNameN;

            // make query - replace the variable with its value
            foreach (string key in hsParam.Keys)
            {
                // A blank key would make Replace match nothing useful, or throw on an empty search
                // string, so it is skipped.
                if (key.Trim() == "")
                {
                    continue;
                }

                // if the variables have no prefixes i.e., they are custom.

                if (key.IndexOf("[") == -1)
                {
                    // Token keys such as "$Reg$" are replaced directly: for value "'North'" in "r
                    // = '$Reg$'", checkSingleQuote sees a quote just before the token and strips
                    // the value to "North", giving "r = 'North'"; for "r = $Reg$" the value keeps
                    // its quotes.
                    parName = key;
                    paramval = this.checkSingleQuote(parName, hsParam[key].ToString(), sql);
                    // Doubles quotes inside the value while keeping its outer pair, so embedded
                    // apostrophes cannot end the SQL literal early.
                    paramval = this.escapeLiteralValue(paramval);
                    sql = sql.Replace(parName, paramval);

                    parName = key;
                    paramval1 = this.checkSingleQuote(parName, hsParam[key].ToString(), sql);
                    paramval1 = this.escapeLiteralValue(paramval1);
                    sql = sql.Replace(parName, paramval1);
                }
                else
                {
                    // Declared keys are matched by their bare name in both marker forms:
                    // "Amount[orders.amt]" replaces "$Amount$" and then "#Amount#" in the query.
                    parNameN = "$" + key.Substring(0, key.LastIndexOf("[")).Replace("[", "").Replace("]", "") + "$";
                    newval = checkSingleQuote(parNameN, hsParam[key].ToString(), sql);
                    newval = escapeLiteralValue(newval);
                    sql = sql.Replace(parNameN, newval);


                    parNameN = "#" + key.Substring(0, key.LastIndexOf("[")).Replace("[", "").Replace("]", "") + "#";
                    newval = checkSingleQuote(parNameN, hsParam[key].ToString(), sql);
                    newval = escapeLiteralValue(newval);
                    sql = sql.Replace(parNameN, newval);
                }

            }

            // System and application variables are replaced last, after all user parameters.
            sql = ReplaceVariablesinQueries(sql);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters : makeSQL : Error : " + e.Message);
        }
        return sql;
    }

    /// <summary>
    /// Doubles single quotes inside a value, keeping its enclosing quotes.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private string escapeLiteralValue(string value)
    {
        // "'O'Neil'" becomes "'O''Neil'", keeping the outer pair; an unquoted "a'b" becomes
        // "a''b"; the length check sends a lone "'" to the plain branch, where it becomes "''".
        if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
        {
            return "'" + value.Substring(1, value.Length - 2).Replace("'", "''") + "'";
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Check for Single Quote in SQL.
    /// </summary>
    /// <param name="parName"></param>
    /// <param name="inputVal"></param>
    /// <param name="qry"></param>
    /// <returns></returns>
    private string checkSingleQuote(string parName, string inputVal, string qry)
    {
        string stValue = inputVal;
        try
        {
            // Only the first occurrence of the token is inspected; the window is the three
            // characters before it plus the token itself.
            if (qry.IndexOf(parName) != -1)
            {
                // A token starting within the first three characters makes the start index
                // negative; Substring then throws, and the catch returns the value unchanged.
                string substr = qry.Substring(qry.IndexOf(parName) - 3, 3 + parName.Length);
                // A quote or % just before the token means the query already provides the quotes,
                // as in LIKE '%$x$%', so the value's own quotes are dropped.
                if (substr.Contains("%") || substr.Contains("'"))
                {
                    // TrimStart and TrimEnd remove every leading and trailing quote, not just one
                    // pair.
                    stValue = inputVal.TrimStart('\'').TrimEnd('\'');
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters: checkSingleQuote: Error:" + e.Message);
        }
        return stValue;
    }

    /// <summary>
    /// To get a Parameter List as in a Hash Table
    /// </summary>
    /// <param name="hsParam"></param>
    /// <param name="sqlQry"></param>
    /// <returns></returns>
    public void GetParametersInHashTable(string sqlQry, string sqlParam, ref System.Collections.Hashtable hsParam)
    {
        // Fills the caller's table with the same parsing as createParameters but resolves no
        // system variables; a duplicate declaration throws inside Add, and the table keeps the
        // entries added before it.
        try
        {
            if (sqlParam.Trim() == "")
            {
                getParameters("$", ref hsParam, sqlQry);
                getParameters("#", ref hsParam, sqlQry);
            }
            else
            {
                if (sqlParam.Trim().ToLower().StartsWith("parameters"))
                {
                    sqlParam = sqlParam.Substring("parameters".Length + 1).Trim();
                }

                foreach (string Variable in sqlParam.Split(','))
                {
                    if (Variable.Trim() == "" || Variable.Trim() == "")
                    {
                        continue;
                    }

                    if (Variable.IndexOf("=") == -1)
                    {
                        hsParam.Add(Variable.Trim(),
                            getDefaultValue(Variable.Substring(Variable.LastIndexOf("[") + 1).Trim()));
                    }
                    else
                    {
                        hsParam.Add(Variable.Substring(0, Variable.IndexOf("=")).Trim(),
                            Variable.Substring(Variable.IndexOf("=") + 1).Trim());
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameter : GetParametersInHashTable :" + e.Message);
        }
    }

    /// <summary>
    /// Add Close Button
    /// </summary>
    /// <param name="af_row_id"></param>
    /// <param name="htcresult"></param>
    private void AddCloseButton(string af_row_id, ref System.Web.UI.HtmlControls.HtmlTableCell htcresult)
    {
        try
        {
            // Wraps the close image in its own one-cell table; clicking it calls HideDivForActions
            // with "Param_" plus the row ID, so the page's container element must use that ID.
            System.Web.UI.HtmlControls.HtmlTable htctable = new System.Web.UI.HtmlControls.HtmlTable();
            System.Web.UI.HtmlControls.HtmlTableRow htcrow = new System.Web.UI.HtmlControls.HtmlTableRow();
            System.Web.UI.HtmlControls.HtmlTableCell htccell = new System.Web.UI.HtmlControls.HtmlTableCell();
            System.Web.UI.WebControls.Image imgClose = new System.Web.UI.WebControls.Image();
            imgClose.ImageUrl = "Images/close_15.GIF";
            imgClose.Attributes.Add("onclick", "javascript:HideDivForActions('Param_" + af_row_id + "');");
            htccell.Controls.Add(imgClose);
            htcrow.Controls.Add(htccell);
            htctable.Controls.Add(htcrow);
            htcresult.Controls.Add(htctable);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters : AddCloseButton :" + e.Message);
        }
    }

    /// <summary>
    /// Create paramter header.
    /// </summary>
    /// <param name="htcresult"></param>
    /// <param name="widgetAfRowId"></param>
    private void CreateParameterHeader(ref System.Web.UI.HtmlControls.HtmlTableCell htcresult, string widgetAfRowId)
    {
        try
        {
            // Builds a three-cell header row: the "Parameters" label, an empty label cell and a
            // right-aligned cell holding the close button.
            System.Web.UI.HtmlControls.HtmlTable htctable = new System.Web.UI.HtmlControls.HtmlTable();
            System.Web.UI.HtmlControls.HtmlTableRow htcrow = new System.Web.UI.HtmlControls.HtmlTableRow();
            System.Web.UI.HtmlControls.HtmlTableCell htccell = new System.Web.UI.HtmlControls.HtmlTableCell();

            htctable.CellPadding = 3;
            htctable.CellSpacing = 0;
            htctable.Border = 0;
            htctable.Width = "100%";

            System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
            lbl.Text = "Parameters";
            lbl.CssClass = "controllabelfont";
            htccell = new System.Web.UI.HtmlControls.HtmlTableCell();
            htccell.Attributes.Add("class", "displaygridbottom");
            htccell.Controls.Add(lbl);
            htcrow.Controls.Add(htccell);
            htccell = new System.Web.UI.HtmlControls.HtmlTableCell();
            htccell.Attributes.Add("class", "displaygridbottom");
            lbl = new System.Web.UI.WebControls.Label();
            lbl.Text = "";
            lbl.CssClass = "controllabelfont";
            htccell.Controls.Add(lbl);
            htcrow.Controls.Add(htccell);
            htccell = new System.Web.UI.HtmlControls.HtmlTableCell();
            htccell.Align = "right";
            htccell.Attributes.Add("class", "displaygridbottom");
            AddCloseButton(widgetAfRowId, ref htccell);
            htcrow.Controls.Add(htccell);
            htctable.Controls.Add(htcrow);
            htcresult.Controls.Add(htctable);
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("BuildParameters : CreateParameterHeader :" + e.Message);
        }
    }

    /// <summary>
    /// replace system variable from sql string.
    /// </summary>
    /// <param name="sql"></param>
    /// <returns>sql string after replacing sys variables.</returns>
    public string ReplaceVariablesinQueries(string sql)
    {

        try
        {

            // The system-variable table is cached in session; on the first call it is loaded,
            // stored and the method calls itself once, and that call takes this branch because the
            // session entry now exists.
            if (System.Web.HttpContext.Current.Session["sysvar"] != null)
            {
                System.Collections.Hashtable sysVar = (System.Collections.Hashtable)System.Web.HttpContext.Current.Session["sysvar"];
                // Nothing is substituted unless the query contains $, @ or !.
                if (sysVar != null && (sql.Trim().Contains("$") || sql.Trim().Contains("@") || sql.Trim().Contains("!")))
                {
                    System.Collections.Hashtable App_Var = new System.Collections.Hashtable();
                    string newsql = sql;
                    foreach (string key in sysVar.Keys)
                    {
                        // Dotted keys are reduced to their last segment in $ markers, so
                        // "a.b.User" becomes "$User$"; other keys, like "{!Name}", are kept as-is;
                        // two keys that reduce to the same token make Add throw, and the catch
                        // returns the original text.
                        if (key.Contains("."))
                        {
                            string[] val = key.Split('.');
                            if (val.Length > 0)
                            {
                                int len = val.Length;
                                App_Var.Add("$"+val[len - 1].Trim()+"$", sysVar[key].ToString());
                            }
                        }
                        else
                        {
                            App_Var.Add(key, sysVar[key].ToString());
                        }
                    }

                    security appVar = new security();
                    // App_Var is handed to security.loadAppVariables before substitution, so
                    // whatever entries it holds afterwards are replaced too.
                    appVar.loadAppVariables(ref App_Var);


                    foreach (string key in App_Var.Keys)
                    {
                        // Plain text replacement of every occurrence; where keys overlap, the
                        // Hashtable's enumeration order decides which is applied first.
                        if (newsql.Contains(key))
                        {
                            newsql = newsql.Replace(key, App_Var[key].ToString());
                        }
                    }

                    // A blank result is discarded and the original text is returned.
                    if (newsql.Trim() != "")
                    { 
                        sql = newsql; 
                    }
                }
            }
            else // Load app variable in session
            {
                System.Collections.Hashtable SysVar = new System.Collections.Hashtable();
                loadSystemVariables(ref SysVar);
                System.Web.HttpContext.Current.Session["sysvar"] = SysVar;
                sql = ReplaceVariablesinQueries(sql);
            }

        }
        catch (Exception e)
        {
        }
        // The empty catch above means any failure returns the query with whatever replacements had
        // been made before it.
        return sql;
    }

    /// <summary>
    /// add system variables from the sql-server to session at the time of login.
    /// </summary>
    /// <param name="sysVar">hashtable</param>
    private void loadSystemVariables(ref System.Collections.Hashtable sysVar)
    {
        // Reads every sy_var row and stores values under "{!name}"; rows are processed in the
        // order the query returns them.
        Master objCustomFunction = new Master();
        try
        {


            DataSet dsSysVar = new DataSet();

            string value = ""; // value of the variable.
            HDDatabase hdb = new HDDatabase();
            dsSysVar = hdb.GetDataset("select * from sy_var");

            if (dsSysVar.Tables.Count > 0)
            {
                foreach (DataRow drSysVar in dsSysVar.Tables[0].Rows)
                {
                    switch (drSysVar["sy_var_type"].ToString())
                    {
                        // DQ rows hold a query: its variables are resolved against the entries
                        // loaded so far, and the first column of the result becomes the value, so
                        // a query can only refer to variables from earlier rows.
                        case "DQ":
                            // need to get output based on the query.
                            value = hdb.GetColumnValue(objCustomFunction.ReplaceVariables(drSysVar["sy_var_value"].ToString(), ref sysVar));
                            // An existing entry is overwritten only by a non-blank value that
                            // differs from it; the new value is lowercased for the comparison but
                            // stored as returned.
                            if (sysVar.Contains("{!" + drSysVar["sy_var_name"].ToString() + "}"))
                            {
                                if (value.ToLower() != sysVar["{!" + drSysVar["sy_var_name"].ToString() + "}"].ToString().Trim() &&
                                    value.ToString().Trim() != "")
                                {
                                    sysVar["{!" + drSysVar["sy_var_name"].ToString() + "}"] = value;
                                }
                            }
                            else
                            {
                                sysVar.Add("{!" + drSysVar["sy_var_name"].ToString() + "}", value);
                            }
                            break;

                        // CO rows are constants: the stored value, or the default value when it is
                        // empty; a name already in the table makes Add throw, and the remaining
                        // rows are not loaded.
                        case "CO":
                            if (drSysVar["sy_var_value"].ToString().Length > 0)
                                sysVar.Add("{!" + drSysVar["sy_var_name"].ToString() + "}", drSysVar["sy_var_value"]);
                            else
                                sysVar.Add("{!" + drSysVar["sy_var_name"].ToString() + "}", drSysVar["sy_var_defaultvalue"]);
                            break;

                        default:
                            break;

                    }

                }
            }

            dsSysVar = null;
            hdb = null;
        }
        catch (Exception e)
        {
            // On failure the caller's table keeps the rows loaded before the error.
            LogWriter.WriteLog("Error in loadSystemVariables function: " + e.Message);
        }
        finally
        {
            objCustomFunction = null;
        }
    }

    /// <summary>
    /// replace system variable from hash table and if prefixed with @ then take value from session otherwise from database.
    /// </summary>
    /// <param name="hsParam"></param>
    private void ReplaceSysVariables(ref Hashtable hsParam)
    {

        //replace system variable from hash table and if prefixed with @ then take value from session otherwise from database.
        try
        {
            // Keys are copied first because assigning through the indexer while enumerating a
            // Hashtable's Keys invalidates the enumerator.
            System.Collections.ArrayList syskeys = new System.Collections.ArrayList();
            foreach (string key in hsParam.Keys)
            {
                syskeys.Add(key);
            }

            foreach (string key in syskeys)
            {
                // A value like "{!Name}" is replaced from the session cache, which is loaded and
                // stored when absent; a placeholder with no match stays as literal text.
                if (hsParam[key].ToString().StartsWith("{!") && hsParam[key].ToString().EndsWith("}"))
                {
                    System.Collections.Hashtable SysVar = new System.Collections.Hashtable();
                    if (System.Web.HttpContext.Current.Session["sysvar"] == null)
                    {
                        this.loadSystemVariables(ref SysVar);
                        System.Web.HttpContext.Current.Session["sysvar"] = SysVar;
                    }
                    else
                    {
                        SysVar = (System.Collections.Hashtable)System.Web.HttpContext.Current.Session["SysVar"];
                    }

                    if (SysVar.Contains(hsParam[key].ToString()))
                        hsParam[key] = SysVar[hsParam[key].ToString()].ToString();
                }
                else if (hsParam[key].ToString().StartsWith("{@") && hsParam[key].ToString().EndsWith("}"))
                {
                    // "{@name}" values are looked up in application variables, which are loaded
                    // fresh for each such key.
                    security appVar = new security();
                    System.Collections.Hashtable App_Var = new System.Collections.Hashtable();
                    appVar.loadAppVariables(ref App_Var);
                    appVar = null;
                    if (App_Var.Contains(hsParam[key].ToString()))
                        hsParam[key] = App_Var[hsParam[key].ToString()].ToString();
                }
                else if (hsParam[key].ToString() == "CurrentDate()")
                {
                    // CurrentDate() becomes today's short date without quotes, unlike the quoted
                    // dates from getParameters and getDefaultValue.
                    hsParam[key] = System.DateTime.Now.ToShortDateString();
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error in ReportSQL:ReplaceSysVariables: " + e.Message);
        }


    }
}
