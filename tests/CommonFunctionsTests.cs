using Xunit;

public class CommonFunctionsTests
{
    [Fact]
    public void SafeEncodeDisarmsScriptTagsInAnyCase()
    {
        // Only script tags are encoded, in any case, and come out uppercased; other markup stays
        // as typed.
        Assert.Equal("&lt;SCRIPT&gt;alert(1)&lt;/SCRIPT&gt; ok", CommonFunctions.SafeEncode("<script>alert(1)</Script> ok"));
        Assert.Equal("a < b <b>bold</b>", CommonFunctions.SafeEncode("a < b <b>bold</b>"));
    }
}
