// Stand-in for AjaxControlToolkit: the extender members PageCommonFunctions.cs, BuildParameters.cs,
// LoadEditPage.cs, RemovePageRow.cs and Dashboards.cs set. The real extenders only add client
// script to their target control, so these keep the settings and render nothing.
using System;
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
    }

    public class ValidatorCalloutExtender : ExtenderControlBase
    {
        public string WarningIconImageUrl { get; set; }
        public string HighlightCssClass { get; set; }
    }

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

    /// <summary>Checks on the client only; on the server every value passes.</summary>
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

        protected override bool EvaluateIsValid()
        {
            return true;
        }
    }
}
