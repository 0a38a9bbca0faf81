/*
 * Tests the password cipher in security and the row-ownership filter in SecurityFilter against a
 * web session from WebContext.Start. The filter tests build a three-row table owned by the
 * session's user, another user and nobody. They then compare the surviving names after sorting, so
 * the filter's row order does not matter.
 */
using System.Data;
using Xunit;

public class SecurityTests
{
    [Fact]
    public void PasswordEncryptionIsDeterministicAndReversible()
    {
        WebContext.Start();
        string cipher = security.encrypt("pa'ss wörd");

        Assert.NotEqual("pa'ss wörd", cipher);
        // The same input gives the same cipher, and a change of one character (ö against o) gives
        // a different one.
        Assert.Equal(cipher, security.encrypt("pa'ss wörd"));
        Assert.NotEqual(cipher, security.encrypt("pa'ss word"));
        Assert.Equal("pa'ss wörd", security.decrypt(cipher));
        // Text that is not a cipher decrypts to an empty string rather than throwing.
        Assert.Equal("", security.decrypt("not a cipher text"));
        // Input of only spaces encrypts to an empty string.
        Assert.Equal("", security.encrypt("  "));
    }

    [Fact]
    public void UserSeesOwnAndUnownedRowsOnly()
    {
        DataTable dta = OwnedRows("0000000000000001");
        DataTable filtered = new SecurityFilter().ApplySecurityforDataTable(dta);

        // With this role the row owned by u2 is dropped, while the row with no owner is kept along
        // with u1's own.
        Assert.Equal(new[] { "mine", "unowned" }, Names(filtered));
    }

    [Fact]
    public void AdministratorSeesEveryRow()
    {
        DataTable dta = OwnedRows("e7029dafbe379f85");
        DataTable filtered = new SecurityFilter().ApplySecurityforDataTable(dta);

        Assert.Equal(new[] { "mine", "other", "unowned" }, Names(filtered));
        // With this role, applysecurity also returns the SQL text unchanged.
        Assert.Equal("select * from t order by a", new SecurityFilter().applysecurity("select * from t order by a"));
    }

    // A session of user u1 with the given role, and rows owned by u1, by u2 and by no one.
    private static DataTable OwnedRows(string roleid)
    {
        System.Web.SessionState.HttpSessionState session = WebContext.Start();
        session["roleid"] = roleid;
        session["user_afrowid"] = "u1";
        DataTable dta = new DataTable();
        dta.Columns.Add("name");
        dta.Columns.Add("owner_id");
        dta.Rows.Add("mine", "u1");
        dta.Rows.Add("other", "u2");
        // The null owner is stored as DBNull, which is the "unowned" case the filter must keep.
        dta.Rows.Add("unowned", null);
        return dta;
    }

    private static string[] Names(DataTable dta)
    {
        string[] names = new string[dta.Rows.Count];
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = dta.Rows[i]["name"].ToString();
        }
        // Sorting makes the comparison independent of the order in which the filter leaves the
        // rows.
        System.Array.Sort(names);
        return names;
    }
}
