using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

/// <summary>
/// On the running site: the relation of db/seed_relation.sql carries a team's rename
/// (team form) and delete (team list) over to its members, signed in as "afadmin"; each test adds
/// its own team.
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

    // A new team of the given name with the members Nora and Owen; its key.
    private static string addTeam(string team)
    {
        string key = Guid.NewGuid().ToString("N").Substring(0, 16);
        SiteClient.Query("insert into ap_team (af_row_id, team_name) values ('" + key + "', @value)", team);
        SiteClient.Query("insert into ap_team_member (af_row_id, member_name, team_name) values ('" + key.Substring(0, 15) + "1', 'Nora', @value), ('"
            + key.Substring(0, 15) + "2', 'Owen', @value)", team);
        return key;
    }

    [Fact]
    public void RenamingATeam_RenamesItInItsMembers()
    {
        string team = "Night " + Guid.NewGuid().ToString("N").Substring(0, 8);
        string key = addTeam(team);
        SiteClient site = signIn();
        site.Get("DynamicScreen.aspx?pgs_id=ps_team&mn=240&PK=" + key);
        site.PostBack(new Dictionary<string, string> { { Field + "p_team_team_name", "Late " + team }, { Field + "btnSave", "Save" } }, null);
        Assert.Empty(members(team).Rows);
        DataTable renamed = members("Late " + team);
        Assert.Equal(2, renamed.Rows.Count);
        Assert.Equal("Nora", renamed.Rows[0][0]);
        Assert.Equal("Owen", renamed.Rows[1][0]);
    }

    [Fact]
    public void DeletingATeam_DeletesItsMembers()
    {
        string team = "Day " + Guid.NewGuid().ToString("N").Substring(0, 8);
        string key = addTeam(team);
        SiteClient site = signIn();
        Assert.Equal(2, members(team).Rows.Count);
        site.Get("DisplayGrid.aspx?mn=240&pgs_id=ps_team");
        site.PostBack(new Dictionary<string, string> { { "DPK", key } }, null);
        Assert.Contains("Deleted Successfully", site.Html);
        Assert.Empty(SiteClient.Query("select * from ap_team where af_row_id = @value", key).Rows);
        Assert.Empty(members(team).Rows);
    }
}
