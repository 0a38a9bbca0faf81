// Stand-in for AjaxControlToolkit: the extender members PageCommonFunctions.cs, BuildParameters.cs,
// LoadEditPage.cs, RemovePageRow.cs and Dashboards.cs set. The real extenders only add client
// script to their target control, so these keep the settings; the calendar writes its selected
// date into its target box, the callout shows its validator's message when the server found the
// value invalid and, by a small script around the validator's own check, when the browser finds it
// invalid, and the masked-edit validator checks the value on the server.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public enum MaskedEditShowSymbol { None, Left, Right }
    public enum MaskedEditType { None, Date, Number, Time, DateTime }

    public abstract class ExtenderControlBase : Control
    {
        protected ExtenderControlBase()
        {
            Enabled = true;
        }

        public string TargetControlID { get; set; }
        public bool Enabled { get; set; }
    }

    public class CalendarExtender : ExtenderControlBase
    {
        public string Format { get; set; }
        public string OnClientShowing { get; set; }
        public string OnClientHiding { get; set; }
        public DateTime? SelectedDate { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            TextBox target = NamingContainer.FindControl(TargetControlID ?? "") as TextBox;
            if (target != null && SelectedDate.HasValue)
            {
                target.Text = SelectedDate.Value.ToString(string.IsNullOrEmpty(Format) ? "d" : Format);
            }
        }
    }

    public class ValidatorCalloutExtender : ExtenderControlBase
    {
        public string WarningIconImageUrl { get; set; }
        public string HighlightCssClass { get; set; }

        private BaseValidator Validator
        {
            get { return NamingContainer.FindControl(TargetControlID ?? "") as BaseValidator; }
        }

        // The validator's check in the browser is wrapped so that its result shows or hides the message.
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            BaseValidator validator = Validator;
            if (validator != null && Enabled && validator.EnableClientScript && validator.Visible)
            {
                Page.ClientScript.RegisterStartupScript(typeof(ValidatorCalloutExtender), ClientID,
                    "(function () { var val = document.getElementById('" + validator.ClientID + "'), callout = document.getElementById('" + ClientID + "');\n"
                    + "var check = typeof val.evaluationfunction == 'string' ? window[val.evaluationfunction] : val.evaluationfunction;\n"
                    + "if (check) val.evaluationfunction = function (v) { var valid = check.call(this, v); callout.style.display = valid ? 'none' : 'inline'; return valid; };\n"
                    + "})();\n", true);
            }
        }

        /// <summary>
        /// Drawn inline as a span and hidden while the validator is valid; the toolkit's callout is
        /// a popup bubble that client script builds beside the validated control.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            BaseValidator validator = Validator;
            if (validator != null && Enabled)
            {
                writer.Write("<span id=\"" + ClientID + "\" class=\"" + HttpUtility.HtmlAttributeEncode(HighlightCssClass) + "\"" + (validator.IsValid ? " style=\"display:none\"" : "") + "><img src=\""
                    + HttpUtility.HtmlAttributeEncode(WarningIconImageUrl) + "\" alt=\"\" />&nbsp;" + HttpUtility.HtmlEncode(validator.ErrorMessage) + "</span>");
            }
        }
    }

    /// <summary>
    /// Holds the mask settings only: no mask, prompt or sign handling reaches the page, whereas the
    /// toolkit's extender enforces the mask in the browser as the user types.
    /// </summary>
    public class MaskedEditExtender : ExtenderControlBase
    {
        public string Mask { get; set; }
        public string PromptCharacter { get; set; }
        public string OnInvalidCssClass { get; set; }
        public MaskedEditType MaskType { get; set; }
        public MaskedEditShowSymbol AcceptNegative { get; set; }
        public bool ErrorTooltipEnabled { get; set; }
        public bool AutoComplete { get; set; }
        public bool MessageValidatorTip { get; set; }
        public bool ClearMaskOnLostFocus { get; set; }
    }

    /// <summary>Checks the value on the server: empty, expression, minimum and maximum.</summary>
    public class MaskedEditValidator : BaseValidator
    {
        public string ControlExtender { get; set; }
        public string TooltipMessage { get; set; }
        public string MaximumValue { get; set; }
        public string MaximumValueMessage { get; set; }
        public string MaximumValueBlurredMessage { get; set; }
        public string MinimumValue { get; set; }
        public string MinimumValueMessage { get; set; }
        public string MinimumValueBlurredText { get; set; }
        public string EmptyValueMessage { get; set; }
        public string EmptyValueBlurredText { get; set; }
        public string InvalidValueMessage { get; set; }
        public string InvalidValueBlurredMessage { get; set; }
        public string ValidationExpression { get; set; }
        public bool IsValidEmpty { get; set; }

        // No client-side evaluation function: the check runs on the server only.
        protected override bool DetermineRenderUplevel()
        {
            return false;
        }

        /// <summary>
        /// Minimum and maximum are compared as numbers whatever MaskType says, so date limits are
        /// not range-checked here, while the toolkit's validator compares dates and times by the
        /// mask type.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            string value = GetControlValidationValue(ControlToValidate) ?? "";
            double number, limit;
            string message = null;
            if (value.Trim() == "")
            {
                message = IsValidEmpty ? null : EmptyValueMessage ?? "";
            }
            else if (!string.IsNullOrEmpty(ValidationExpression) && !Regex.IsMatch(value, "^(?:" + ValidationExpression + ")$"))
            {
                message = InvalidValueMessage ?? "";
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
            {
                if (double.TryParse(MinimumValue, NumberStyles.Any, CultureInfo.CurrentCulture, out limit) && number < limit)
                {
                    message = MinimumValueMessage ?? "";
                }
                else if (double.TryParse(MaximumValue, NumberStyles.Any, CultureInfo.CurrentCulture, out limit) && number > limit)
                {
                    message = MaximumValueMessage ?? "";
                }
            }
            if (message == null)
            {
                return true;
            }
            ErrorMessage = message;
            return false;
        }
    }
}
