/*
 * Reads the posted value of one page control, described by a metadata row, and turns it into the
 * string that is stored for that attribute. CaptureCtrlData builds the control's id from the page
 * id, the attribute id and, on multi-row pages, the row index. It then branches on visibility and
 * on the control's HTML type. Bound text controls are resolved against bind data to a stored
 * value, and key attributes are resolved against a master object. Date, date-time and currency
 * values are normalised through Localization and manageCurrencyInput. Validation failures are not
 * thrown; they are written to the public errormessage field, which callers read after the call.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class ControlReader {

    private PageCommonFunctions PCF = new PageCommonFunctions();
    /// <summary>
    /// Used for every control lookup by id within the form and for reading the user's time-zone
    /// setting.
    /// </summary>
    private DynamicDisplayI DDI = new DynamicDisplayI();

    /// <summary>
    /// Holds the last validation message. It is only ever assigned a message in this class, so a
    /// message from an earlier call stays until the caller resets it.
    /// </summary>
    public String errormessage = "";

    public ControlReader() {

    }

    /// <summary>
    /// Returns the stored string for the control in droPageCtrl, or "" when no matching control is
    /// found. When the input cannot be matched, it records a message in errormessage. It may also
    /// rewrite the posted text box and hidden field so that they show a resolved display value and
    /// stored value. The requiredfield flag only changes the outcome when bound input finds no
    /// match.
    /// </summary>
    public string CaptureCtrlData(DataRow droPageCtrl, DataTable dtaPage, DataTable dtaPageKeys, HtmlForm frmObj, DataSet dsePageInputInfo, DataTable dtaPageCtrl, int intPageSeq, bool blnMultiplePage, int intCurrentRow, bool requiredfield) {
        String strCtrlData = "";
        string ctrlId = droPageCtrl["control_attrib_id"].ToString();
        string page_id = droPageCtrl["page_id"].ToString();
        // The control row's page_id is looked up as an af_row_id in dtaPage. If a row matches,
        // that row's page_id replaces it; otherwise the raw value is used in the id.
        DataRow[] droPage = dtaPage.Select("af_row_id='" + page_id + "'");
        if (droPage.Length > 0) {
            page_id = droPage[0]["page_id"].ToString();
        }

        string ctrlType = droPageCtrl["control_html"].ToString();
        string ctrlAttrID = droPageCtrl["control_attrib_id"].ToString();
        string ctrlAttrName = droPageCtrl["control_attrib_id"].ToString();
        string bind_id = droPageCtrl["control_bind_id"].ToString();
        ctrlId = ctrlAttrID;
        // Example: page "P1" with attribute "status" gives "P1_status". With blnMultiplePage and
        // row 3, it becomes "P1_status_3".
        ctrlId = page_id + "_" + ctrlId;

        if (blnMultiplePage) {
            ctrlId = ctrlId + "_" + intCurrentRow.ToString();
        }


        // An empty control_visible counts as false, so the control is treated as hidden.
        // Convert.ToBoolean accepts only "True" or "False" (in any case) and throws on any other
        // text.
        if (!Convert.ToBoolean((droPageCtrl["control_visible"].ToString() == "") ? "false" : droPageCtrl["control_visible"].ToString())) {
            // A non-visible control is expected to be a HiddenField under the same id, and its
            // value is returned as is.
            HiddenField hfdControl = (HiddenField)(DDI.FindControl(frmObj.Controls, ctrlId));

            if (hfdControl != null) {
                if (hfdControl == null) {
                    strCtrlData = "";
                } else {
                    strCtrlData = hfdControl.Value;
                }
            }

            return strCtrlData;
        } else {
            switch (ctrlType.ToUpper()) {
                case "DA":
                case "DT":
                case "AN":
                case "TB":
                case "EM":
                    // Bound text-like controls come as a pair: a hidden field under ctrlId that
                    // carries the stored value, and a text box prefixed "txt_" that carries the
                    // display text.
                    if (droPageCtrl["control_bind_id"].ToString() != "") {
                        HiddenField hfdControl = (HiddenField)DDI.FindControl(frmObj.Controls, ctrlId);
                        TextBox textBox = (TextBox)DDI.FindControl(frmObj.Controls, "txt_" + ctrlId);
                        if (hfdControl != null) {
                            BindControl bndCtrl = new BindControl();
                            HDDatabase hddDatabase = new HDDatabase();
                            DataSet dseBindData = new DataSet();

                            string inputValue = textBox.Text;

                            // The bind query's rows are filtered below on two columns: fld, which
                            // holds the display text, and val, which holds the stored value.
                            String strSql = bndCtrl.GetBindSql(droPageCtrl["control_bind_id"].ToString());
                            dseBindData = hddDatabase.GetDataset(strSql);
                            string BindTable = hddDatabase.GetColumnValue("select af_row_id from sy_bnd where bind_id ='" + droPageCtrl["control_bind_id"].ToString().Replace("'", "''") + "'");
                            // The special user handling runs only for the bind whose sy_bnd row id
                            // is the fixed user-object value, and only when the text is empty or
                            // equals the session userid. Any other text goes through the general
                            // lookup below.
                            if (BindTable == "f496930dfe0b690f" /*user object*/ && (textBox.Text.Trim() == "" || textBox.Text.Trim() == HttpContext.Current.Session["userid"].ToString())) {
                                if (textBox.Text.Trim() == "") {

                                    //keep default userid
                                    if (!textBox.Enabled && hfdControl.Value == HttpContext.Current.Session["user_afrowid"].ToString()) {
                                        textBox.Text = HttpContext.Current.Session["userid"].ToString();
                                        hfdControl.Value = HttpContext.Current.Session["user_afrowid"].ToString();
                                        strCtrlData = textBox.Text;
                                    } else {
                                        if (!textBox.Enabled) {
                                            // For a disabled box with some other hidden value, the
                                            // display text is rebuilt from the bind row whose val
                                            // matches. The hidden value is left as the stored
                                            // value.
                                            if (dseBindData != null && dseBindData.Tables.Count > 0 && dseBindData.Tables[0].Rows.Count > 0 && hfdControl.Value != "") {
                                                DataRow[] droBindData = dseBindData.Tables[0].Select("val = '" + hfdControl.Value.Replace("'", "''") + "'");
                                                if (droBindData.Length > 0) {
                                                    string original_field = droBindData[0]["fld"].ToString();
                                                    textBox.Text = original_field;
                                                    hfdControl.Value = droBindData[0]["val"].ToString();
                                                }
                                            }

                                        } else {
                                            // Clearing the hidden field for an enabled, empty box
                                            // means the value rebuilt further down is "".
                                            strCtrlData = textBox.Text;
                                            hfdControl.Value = "";
                                        }
                                    }
                                } else if (textBox.Text.Trim() == HttpContext.Current.Session["userid"].ToString()) {
                                    strCtrlData = textBox.Text;
                                    // Typing your own userid maps to your user row id without a
                                    // bind lookup.
                                    hfdControl.Value = HttpContext.Current.Session["user_afrowid"].ToString();
                                }
                            } else
                                if (dseBindData != null && dseBindData.Tables.Count > 0) {
                                    if (dseBindData.Tables[0].Rows.Count > 0) {
                                        DataRow[] droBindData = null;
                                        // Numeric attribute types are parsed first so that the
                                        // filter can compare fld unquoted as a number.
                                        if (droPageCtrl["control_attrib_type"].ToString() == "NU" || droPageCtrl["control_attrib_type"].ToString() == "AN" || droPageCtrl["control_attrib_type"].ToString() == "FL") {

                                            if (inputValue.Trim() != "") {
                                                String ValidValue = "";
                                                try {
                                                    switch (droPageCtrl["control_attrib_type"].ToString()) {
                                                        case "NU":
                                                        case "AN":
                                                            // Example: input "007" becomes 7 through
                                                            // Convert.ToInt32, which gives the filter "fld = 7".
                                                            // Input "abc" throws, is caught, and leaves
                                                            // ValidValue empty.
                                                            ValidValue = Convert.ToInt32(inputValue).ToString();
                                                            break;
                                                        case "FL":
                                                        case "DC":
                                                        case "CU":
                                                            ValidValue = Convert.ToDouble(inputValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
                                                            break;
                                                    }
                                                } catch {
                                                    ValidValue = "";
                                                }

                                                if (ValidValue != "") {
                                                    // The parsed value, in invariant form, is used in
                                                    // the filter.
                                                    droBindData = dseBindData.Tables[0].Select("fld = " + ValidValue);
                                                } else {
                                                    // After a parse failure droBindData stays null, so
                                                    // the null branch below also clears the hidden
                                                    // field.
                                                    errormessage = "Invalid data for " + droPageCtrl["control_name"].ToString() + ": " + inputValue;
                                                    strCtrlData = hfdControl == null ? "" : hfdControl.Value;
                                                }
                                            }
                                        } else {
                                            if (inputValue.Trim() != "") {
                                                try {
                                                    // Text input is quoted, with each apostrophe
                                                    // doubled. Example: O'Neil becomes 'O''Neil'. A
                                                    // filter that DataTable.Select cannot parse is
                                                    // caught and reported as invalid data.
                                                    droBindData = dseBindData.Tables[0].Select("fld = '" + inputValue.Replace("'", "''") + "'");
                                                } catch {
                                                    errormessage = "Invalid data for " + droPageCtrl["control_name"].ToString() + ": " + inputValue;
                                                }
                                            }
                                        }
                                        // A null result means no lookup ran, either because the
                                        // input was empty or because parsing failed. The hidden
                                        // value is then cleared.
                                        if (droBindData != null) {
                                            // When nothing matches, a required field reports an
                                            // error and keeps its old hidden value. A non-required
                                            // field reports an error only if text was typed;
                                            // otherwise it clears the hidden value.
                                            if (droBindData.Length == 0) {

                                                if (requiredfield) {
                                                    errormessage = "Invalid data for " + droPageCtrl["control_name"].ToString() + ": " + inputValue;
                                                } else {
                                                    if (textBox.Text != "") {
                                                        errormessage = "Invalid data for " + droPageCtrl["control_name"].ToString() + ": " + inputValue;
                                                    } else {
                                                        hfdControl.Value = "";
                                                    }
                                                    strCtrlData = hfdControl == null ? "" : hfdControl.Value;
                                                }

                                            } else {
                                                // When several bind rows share the same display
                                                // text, the first one's val is stored.
                                                hfdControl.Value = droBindData[0]["val"].ToString();
                                                strCtrlData = hfdControl == null ? "" : droBindData[0]["val"].ToString();
                                            }
                                        } else {
                                            hfdControl.Value = "";
                                            strCtrlData = "";
                                        }
                                    } else {
                                        // When the bind query returns no rows at all, any typed
                                        // input is invalid, and empty input clears the value.
                                        if (inputValue != "") {
                                            errormessage = "Invalid data for " + droPageCtrl["control_name"].ToString() + ": " + inputValue;
                                        } else {
                                            hfdControl.Value = "";
                                            strCtrlData = "";
                                        }

                                    }
                                }

                            // The modified_date attribute is always overwritten with the current
                            // UTC time in the thread culture's format, whatever was posted.
                            if (droPageCtrl["control_attrib_id"].ToString() == "modified_date") {
                                hfdControl.Value = DateTime.Now.ToUniversalTime().ToString();
                            }
                            // From here the result is rebuilt from the hidden field, so any
                            // strCtrlData assigned in the branches above is replaced. The
                            // conversion is chosen by control_attrib_type, not by the HTML type.
                            if (droPageCtrl["control_attrib_type"].ToString() == "DA") {
                                if (hfdControl.Value.Trim() == "") {
                                    strCtrlData = hfdControl.Value;
                                } else {
                                    Localization lc = new Localization();
                                    strCtrlData = lc.getInvariantDate(hfdControl.Value);
                                    lc = null;
                                }
                            } else if (droPageCtrl["control_attrib_type"].ToString() == "DT") {
                                if (hfdControl.Value.Trim() == "") {
                                    strCtrlData = hfdControl.Value;
                                } else {
                                    Localization lc = new Localization();
                                    // Date-times are converted using the user's time_zone setting,
                                    // which DDI reads through the sy_usr and sy_timezone tables.
                                    strCtrlData = lc.getDateTime4TimeZone(hfdControl.Value, DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id"), true, false);
                                    lc = null;
                                }
                            } else if (droPageCtrl["control_attrib_type"].ToString() == "CU") {
                                if (hfdControl.Value.Trim() == "") {
                                    strCtrlData = hfdControl.Value;
                                } else {
                                    strCtrlData = manageCurrencyInput(hfdControl.Value);
                                }
                            } else {
                                strCtrlData = hfdControl == null ? "" : hfdControl.Value;
                            }
                        } else {
                            // When no hidden field exists, the text box's raw text is returned
                            // without any bind lookup.
                            strCtrlData = textBox == null ? "" : textBox.Text;
                        }
                    } else {
                        String keyAttribID = "";
                        DataRow[] droPageKey = null;
                        // This checks whether the attribute is one of the page's key attributes.
                        // If no key row matches, keyAttribID stays "" and the plain text box path
                        // is taken.
                        if (dtaPageKeys.Rows.Count > 0) {
                            droPageKey = dtaPageKeys.Select("attrib_id = '" + ctrlAttrID + "'");
                            if (droPageKey.Length > 0) {
                                keyAttribID = droPageKey[0]["attrib_id"].ToString().ToLower();
                            }
                        }

                        if (ctrlAttrID.ToLower() == keyAttribID.ToLower()) {
                            //Key attribute dropdown data are in a hiden field 
                            Control keyControl = DDI.FindControl(frmObj.Controls, ctrlId);
                            // The key's stored value lives in a hidden field. If the control found
                            // under ctrlId is not a HiddenField, the result stays "".
                            if (keyControl is HiddenField) {
                                HiddenField hfdControl = (HiddenField)keyControl;
                                TextBox textBox = (TextBox)DDI.FindControl(frmObj.Controls, "txt_" + ctrlId);
                                // An empty display text skips the master lookup and returns "".
                                if (textBox.Text != "") {
                                    String objTable = "";
                                    String masterAttribID = "";
                                    if (dtaPageKeys != null && dtaPageKeys.Rows.Count > 0) {
                                        HDDatabase objHDD = new HDDatabase();
                                        // The matched page-key row supplies the master object
                                        // and its display attribute.
                                        DataRow droKey = (droPageKey != null && droPageKey.Length > 0) ? droPageKey[0] : dtaPageKeys.Rows[0];
                                        string masterObjID = droKey["master_obj"].ToString();
                                        masterAttribID = droKey["display_att"].ToString();
                                        // The master object's id is resolved to its table name
                                        // through sy_obj. If no table is found, the lookup is
                                        // skipped and the current hidden value is returned.
                                        objTable = objHDD.GetColumnValue("sy_obj", "object_table", "object_id='" + masterObjID.Replace("'", "''") + "'");
                                        objHDD = null;
                                    }
                                    if (objTable != "") {
                                        MasterDetail objMaster = new MasterDetail();
                                        // Master rows are fetched whose display attribute matches
                                        // the typed text.
                                        DataTable masterTable = objMaster.GetMasterDataFromValue(objTable, textBox.Text, masterAttribID);
                                        if (masterTable != null) {
                                            if (masterTable.Rows.Count > 0) {
                                                // When several master rows share the typed text, the
                                                // row already chosen in the hidden field wins.
                                                // Otherwise the first row is used. Example: two
                                                // records show "Smith", and the hidden field holds
                                                // the second one's af_row_id, so that row is kept.
                                                if (hfdControl.Value != "") {
                                                    DataRow[] aRow = masterTable.Select("af_row_id='" + hfdControl.Value.Replace("'", "''") + "'");

                                                    if (aRow.Length > 0) {
                                                        textBox.Text = aRow[0][masterAttribID].ToString();
                                                        hfdControl.Value = aRow[0]["af_row_id"].ToString();
                                                    } else {
                                                        textBox.Text = masterTable.Rows[0][masterAttribID].ToString();
                                                        hfdControl.Value = masterTable.Rows[0]["af_row_id"].ToString();
                                                    }
                                                } else {
                                                    textBox.Text = masterTable.Rows[0][masterAttribID].ToString();
                                                    hfdControl.Value = masterTable.Rows[0]["af_row_id"].ToString();
                                                }
                                            } else {
                                                // An unmatched display text reports an error and
                                                // clears the key value. The message puts the space
                                                // before the colon, unlike the other messages.
                                                errormessage = "Invalid data for " + droPageCtrl["control_name"].ToString() + " :" + textBox.Text;
                                                hfdControl.Value = "";
                                            }
                                        }
                                    }

                                    // The returned key is the af_row_id from the hidden field. It
                                    // is unchanged when the master table came back null.
                                    strCtrlData = hfdControl.Value;
                                }
                            }
                        } else {

                            // An unbound, non-key control is a single text box found directly by
                            // ctrlId, with no "txt_" prefix.
                            TextBox textBox = (TextBox)DDI.FindControl(frmObj.Controls, ctrlId);
                            if (textBox != null) {
                                if (droPageCtrl["control_attrib_id"].ToString() == "modified_date") {
                                    textBox.Text = DateTime.Now.ToUniversalTime().ToString();
                                }
                                // The same date, date-time and currency conversions as in the
                                // bound path are applied, here to the text box's text.
                                if (droPageCtrl["control_attrib_type"].ToString() == "DA") {
                                    if (textBox.Text.Trim() == "") {
                                        strCtrlData = textBox.Text;
                                    } else {
                                        Localization lc = new Localization();
                                        strCtrlData = lc.getInvariantDate(textBox.Text);
                                        lc = null;
                                    }
                                } else if (droPageCtrl["control_attrib_type"].ToString() == "DT") {
                                    if (textBox.Text.Trim() == "") {
                                        strCtrlData = textBox.Text;
                                    } else {
                                        Localization lc = new Localization();
                                        strCtrlData = lc.getDateTime4TimeZone(textBox.Text, DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id"), true, false);
                                        lc = null;
                                    }
                                } else if (droPageCtrl["control_attrib_type"].ToString() == "CU") {
                                    if (textBox.Text.Trim() == "") {
                                        strCtrlData = textBox.Text;
                                    } else {
                                        strCtrlData = manageCurrencyInput(textBox.Text);
                                    }
                                } else {
                                    strCtrlData = textBox == null ? "" : textBox.Text;
                                }
                            }
                        }
                    }

                    break;
                case "PW":
                    TextBox txtPwd = (TextBox)DDI.FindControl(frmObj.Controls, ctrlId);
                    if (txtPwd != null) {
                        if (droPageCtrl["control_attrib_id"].ToString() == "modified_date") {
                            txtPwd.Text = DateTime.Now.ToUniversalTime().ToString();
                        }
                        // The password is never returned in plain text; the result is the output
                        // of security.encrypt applied to the posted text.
                        strCtrlData = txtPwd == null ? "" : security.encrypt(txtPwd.Text);
                    }
                    break;
                case "TA":
                    TextBox txtMemo = (TextBox)DDI.FindControl(frmObj.Controls, ctrlId);
                    if (txtMemo != null) {
                        if (droPageCtrl["control_attrib_id"].ToString() == "modified_date") {
                            // This stamps local time, while the other modified_date branches stamp
                            // UTC.
                            txtMemo.Text = DateTime.Now.ToString();
                        }
                        strCtrlData = txtMemo == null ? "" : txtMemo.Text;
                    }
                    break;
                case "CB":
                    CheckBox checkBox = (CheckBox)DDI.FindControl(frmObj.Controls, ctrlId);
                    if (checkBox != null) {
                        if (checkBox == null) {
                            strCtrlData = "False";
                        } else {
                            // Gives "True" or "False" from bool.ToString. Returns "" when no check
                            // box is found.
                            strCtrlData = checkBox.Checked.ToString();
                        }
                    }
                    break;
                case "DD":
                case "DDE":
                    Control control = DDI.FindControl(frmObj.Controls, ctrlId);
                    if (control != null) {
                        // A dropdown may be rendered as a hidden field instead. In that case its
                        // value is returned directly.
                        if (control is HiddenField) {
                            HiddenField hfdData = (HiddenField)control;
                            strCtrlData = hfdData.Value;
                        } else {
                            DropDownList drpLst = (DropDownList)DDI.FindControl(frmObj.Controls, ctrlId);
                            if (drpLst != null) {
                                // An editable dropdown (DDE) with a bind is validated: its display
                                // text must match a bind row's fld, and that row's val is
                                // returned. A DDE without a bind id, or whose bind SQL is blank,
                                // returns "".
                                if (ctrlType.ToUpper() == "DDE") {
                                    if (bind_id != "") {

                                        BindControl bndCtrl = new BindControl();
                                        HDDatabase hddDatabase = new HDDatabase();

                                        String strSql = bndCtrl.GetBindSql(bind_id);
                                        if (strSql.Trim() != "") {
                                            DataTable dtaBindData = hddDatabase.GetDataTable(strSql);
                                            if (dtaBindData != null) {
                                                // The display text comes from GetDisplayText, which
                                                // can read a separate hidden field when the selected
                                                // item carries no value.
                                                string strSelectedText = GetDisplayText(drpLst);
                                                if (strSelectedText.Trim() != "") {
                                                    DataRow[] droBindData = null;
                                                    try {
                                                        droBindData = dtaBindData.Select("fld = '" + strSelectedText.Trim().Replace("'", "''") + "'");
                                                    } catch {
                                                        // If the text-based filter cannot be parsed, the
                                                        // lookup falls back to matching val against the
                                                        // selected value.
                                                        droBindData = dtaBindData.Select("val = '" + drpLst.SelectedValue.Replace("'", "''") + "'");
                                                    }
                                                    if (droBindData != null) {
                                                        if (droBindData.Length > 0) {
                                                            strCtrlData = droBindData[0]["val"].ToString();
                                                        } else {
                                                            // When no bind row matches, the item is reselected
                                                            // by its text. IndexOf gives -1 when FindByText
                                                            // finds nothing. The result is then "" and an error
                                                            // is recorded.
                                                            int selindex = drpLst.Items.IndexOf(drpLst.Items.FindByText(strSelectedText));
                                                            drpLst.SelectedIndex = selindex;
                                                            errormessage = "Invalid data for " + droPageCtrl["control_name"].ToString() + ": " + strSelectedText;
                                                            strCtrlData = "";
                                                        }
                                                    }
                                                } else {
                                                    // An empty display text skips validation and returns
                                                    // the selected value.
                                                    strCtrlData = drpLst == null ? "" : drpLst.SelectedValue;
                                                }
                                            }
                                        }
                                        bndCtrl = null;
                                        hddDatabase = null;
                                    }
                                } else {
                                    // A plain DD returns its SelectedValue without any lookup.
                                    strCtrlData = drpLst == null ? "" : drpLst.SelectedValue;
                                }
                            }
                        } 
                    }
                    break;
            }
        }
        return strCtrlData;
    }

    //returns a formated currency with the current culture 
    private string manageCurrencyInput(string input) {
        // The input is parsed first with the thread's culture, then with the user's culture. If
        // both fail, the input is returned unchanged. A parsed value is written back with the
        // thread culture's default number format, not the invariant one.
        if (input == "") {
            return "";
        }

        string strRetValue = "";
        Localization lc = new Localization();

        double currencyValue = 0;
        try {
            //no internationalization value
            currencyValue = Convert.ToDouble(input);
            // Example: "1234.50" parsed under a culture that uses "." for decimals gives 1234.5,
            // which becomes "1234.5".
            strRetValue = currencyValue.ToString();
        } catch (Exception) {

            try {
                //Value tainted by internationalization
                currencyValue = Double.Parse(input, lc.getUserCulture());
                strRetValue = currencyValue.ToString();
            } catch (Exception) {
                //all failed
                strRetValue = input;
            }
        }


        lc = null;
        return strRetValue;
    }


    //We don't use the value set in dropdownlist, because it could come from an encrypted field.
    private string GetDisplayText(DropDownList DDL) {
        // The selected item's text is the default result. It is read before the try, so it is
        // returned whenever no override is found.
        string strSelectedText = DDL.SelectedItem.Text;

        // handle encrypted fields
        try {
            // An item with a non-blank value already shows the right text, so no lookup is needed.
            if (DDL.SelectedItem.Value.Trim() != "") {
                return strSelectedText;
            }

            if (DDL.Page != null && DDL.Page.Request != null && DDL.Page.Request.Form != null) {
                // Posted field name for the display value, with the content placeholder prefix. It
                // is used only when no hidden field control is found.
                String strDisplayTextField = "ctl00$ContentPlaceHolder3$hf_DDE_DV_" + DDL.ID;
                HiddenField hfObj = (HiddenField)DDI.FindControl(DDL.Page.Form.Controls, "hf_DDE_DV_" + DDL.ID);
                if (hfObj != null)
                {
                    strSelectedText = hfObj.Value;
                } else if (DDL.Page.Request.Form[strDisplayTextField].ToString() != "") {
                    strSelectedText = DDL.Page.Request.Form[strDisplayTextField].ToString();
                }
            }
        } catch (Exception exc) {
            // Any failure is logged rather than thrown, so callers always get some text back.
            LogWriter.WriteLog("Error : GetDisplayText: " + exc.Message);
        }

        return strSelectedText;
    }
}
