using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Text area of a form. Mono's TextBox writes a line break after the opening textarea tag, and the
/// writer then puts the indentation of the enclosing tables before the text; the browser keeps those
/// tabs as part of the text, so each save added them again. The box is drawn with no indentation.
/// </summary>
public class MultiLineTextBox : TextBox
{
    protected override void Render(HtmlTextWriter writer)
    {
        int intIndent = writer.Indent;
        writer.Indent = 0;
        base.Render(writer);
        writer.Indent = intIndent;
    }
}
