/*
 * Checks that SafeEncode escapes script tags in any letter case, and tags carrying event
 * attributes, while plain text and other tags pass unchanged.
 */
using Xunit;

public class CommonFunctionsTests
{
    [Fact]
    public void SafeEncodeDisarmsScriptTagsInAnyCase()
    {
        Assert.Equal("&lt;SCRIPT&gt;alert(1)&lt;/SCRIPT&gt; ok", CommonFunctions.SafeEncode("<script>alert(1)</Script> ok"));
        Assert.Equal("a < b <b>bold</b>", CommonFunctions.SafeEncode("a < b <b>bold</b>"));
        // Quotes inside an escaped tag become &quot; as well.
        Assert.Equal("&lt;script src=&quot;x.js&quot;&gt;&lt;/SCRIPT&gt; &lt;img src=x onerror=&quot;alert(1)&quot;&gt;",
            CommonFunctions.SafeEncode("<script src=\"x.js\"></script> <img src=x onerror=\"alert(1)\">"));
    }
}
