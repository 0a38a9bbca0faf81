using System.Collections.Generic;
using System.Data;
using Xunit;

/// <summary>
/// Job 6 and 7 on the running site: the relation of db/seed_relation.sql carries a team's rename
/// (team form) and delete (team list) over to its members, signed in as "afadmin".
/// </summary>
public class RelationTests
{
    private const string Field = "ctl00$ContentPlaceHolder3$";

    private static SiteClient signIn()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        return site;
    }

    private static DataTable members(string team)
    {
        return SiteClient.Query("select member_name from ap_team_member where team_name = @value order by member_name", team);
    }

    [Fact]
    public void RenamingATeam_RenamesItInItsMembers()
    {
        SiteClient site = signIn();
        site.Get("DynamicScreen.aspx?pgs_id=ps_team&mn=240&PK=240000000000a001");
        site.PostBack(new Dictionary<string, string> { { Field + "p_team_team_name", "Late Shift" }, { Field + "btnSave", "Save" } }, null);
        Assert.Empty(members("Night Shift").Rows);
        DataTable renamed = members("Late Shift");
        Assert.Equal(2, renamed.Rows.Count);
        Assert.Equal("Nora", renamed.Rows[0][0]);
        Assert.Equal("Owen", renamed.Rows[1][0]);
    }

    [Fact]
    public void DeletingATeam_DeletesItsMembers()
    {
        SiteClient site = signIn();
        Assert.Equal(2, members("Day Shift").Rows.Count);
        site.Get("DisplayGrid.aspx?mn=240&pgs_id=ps_team");
        site.PostBack(new Dictionary<string, string> { { "DPK", "240000000000a002" } }, null);
        Assert.Contains("Deleted Successfully", site.Html);
        Assert.Empty(SiteClient.Query("select * from ap_team where af_row_id = @value", "240000000000a002").Rows);
        Assert.Empty(members("Day Shift").Rows);
    }
}
