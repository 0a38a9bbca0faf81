/*
 * Runs HDDatabase against a running SQL Server database through xUnit. Every test first calls
 * Connect, which opens a site request whose session HDDatabase fills from the INI file. The tests
 * then read a bit column, run a two-statement batch, commit or roll back transactions of
 * SqlCommands, store values through commands that InsertInput builds from page metadata, or run a
 * failing query. Rows written carry keys from NewKey, so each run matches only its own rows.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web.SessionState;
using Xunit;

/// <summary>
/// HDDatabase against the SQL Server stand-in that scripts/start-db.sh starts, connected through the
/// INI file in web/ as a page request is.
/// </summary>
public class DatabaseTests
{
    [Fact]
    public void ConnectsFromTheIniFileAndReadsBitAsBoolean()
    {
        HDDatabase hdd = Connect();
        DataTable dta = hdd.GetDataTable("select active from sy_usr where user_id='afadmin'");

        // The constructor put the catalog and connection string from the INI file into the
        // session; the data source address in that string is checked.
        Assert.Equal("ngmodel", System.Web.HttpContext.Current.Session["ServerCatalog"]);
        Assert.Contains("Data Source=127.0.0.1,14330;", System.Web.HttpContext.Current.Session["servercon"].ToString());
        Assert.Equal(typeof(bool), dta.Columns[0].DataType);
        // The bit column arrives typed as bool, so its text "True" converts back to true.
        Assert.True(Convert.ToBoolean(dta.Rows[0][0].ToString()));
    }

    [Fact]
    public void BatchGivesOneTablePerStatement()
    {
        DataSet dse = Connect().GetDataset("select user_id from sy_usr where af_row_id='e51e0327224a2eb9'; "
            + "select role_id from sy_rol where af_row_id='e7029dafbe379f85';");

        Assert.Equal(2, dse.Tables.Count);
        Assert.Equal("afadmin", dse.Tables[0].Rows[0][0]);
        Assert.Equal("afadmin:accessrights", dse.Tables[1].Rows[0][0]);
    }

    [Fact]
    public void TransactionCommitsEveryCommand()
    {
        HDDatabase hdd = Connect();
        string key = NewKey();
        ArrayList arlCmdObj = new ArrayList();
        // The 15 characters of NewKey plus one digit give 16, the length of seeded keys such as
        // e51e0327224a2eb9; the like 'key%' count then sees only these two rows.
        arlCmdObj.Add(new SqlCommand("insert into sy_notes (af_row_id, title) values ('" + key + "1', 'first')"));
        arlCmdObj.Add(new SqlCommand("insert into sy_notes (af_row_id, title) values ('" + key + "2', 'second')"));

        Assert.True(hdd.ExecuteTransaction(arlCmdObj));
        Assert.Equal("2", hdd.GetColumnValue("select count(*) from sy_notes where af_row_id like '" + key + "%'"));
        hdd.ExecuteCmdObj(new SqlCommand("delete from sy_notes where af_row_id like '" + key + "%'"));
    }

    [Fact]
    public void TransactionRollsBackEveryCommandWhenOneFails()
    {
        HDDatabase hdd = Connect();
        string key = NewKey();
        ArrayList arlCmdObj = new ArrayList();
        arlCmdObj.Add(new SqlCommand("insert into sy_notes (af_row_id, title) values ('" + key + "1', 'first')"));
        // The missing table makes the second command fail, so a count of 0 afterwards proves the
        // first insert was undone too.
        arlCmdObj.Add(new SqlCommand("insert into sy_no_such_table (af_row_id) values ('" + key + "2')"));

        Assert.False(hdd.ExecuteTransaction(arlCmdObj));
        Assert.Equal("0", hdd.GetColumnValue("select count(*) from sy_notes where af_row_id like '" + key + "%'"));
    }

    [Fact]
    public void InsertInputCommandStoresTypedValues()
    {
        HDDatabase hdd = Connect();
        string key = NewKey() + "0";
        DataTable dtaPage = Table("page_table_name");
        dtaPage.Rows.Add("sy_currency");
        DataTable dtaPageCtrl = Table("control_attrib_id", "control_attrib_type");
        dtaPageCtrl.Rows.Add("af_row_id", "TX");
        dtaPageCtrl.Rows.Add("c_rate", "FL");
        dtaPageCtrl.Rows.Add("c_iscorporate", "BO");
        dtaPageCtrl.Rows.Add("created_at", "DT");
        dtaPageCtrl.Rows.Add("owner_id", "TX");
        DataTable dtaInput = Table("af_row_id", "c_rate", "c_iscorporate", "created_at", "owner_id");
        // Every input column is text, as from a posted form; the control rows give each column a
        // type code, and the stored row shows each value converted by it: FL "0.5" to 0.5, BO "0"
        // to false, DT text to a DateTime, empty TX to DBNull.
        dtaInput.Rows.Add(key, "0.5", "0", "2024-01-02 10:30:00", "");

        ArrayList arlCmdObj = new InsertInput().InsertPage(dtaPage.Rows[0], dtaPageCtrl.Select(), dtaInput);
        Assert.True(hdd.ExecuteTransaction(arlCmdObj));

        DataRow drw = hdd.GetTableRow("select c_rate, c_iscorporate, created_at, owner_id from sy_currency where af_row_id='" + key + "'");
        // The row is deleted before the asserts, so a failing assert leaves nothing behind.
        hdd.ExecuteCmdObj(new SqlCommand("delete from sy_currency where af_row_id='" + key + "'"));
        Assert.Equal(0.5, drw["c_rate"]);
        Assert.Equal(false, drw["c_iscorporate"]);
        Assert.Equal(new DateTime(2024, 1, 2, 10, 30, 0), drw["created_at"]);
        Assert.Equal(DBNull.Value, drw["owner_id"]);
    }

    [Fact]
    public void FailingQueryGivesEmptyDataSetAndLogsIt()
    {
        HDDatabase hdd = Connect();
        string strSql = "select * from sy_no_such_table where af_row_id='" + NewKey() + "'";

        DataSet dse = hdd.GetDataset(strSql);

        // A failing query gives a DataSet with no tables instead of throwing, keeps SQL Server's
        // message in ErrorMessage, and writes the statement to a .log file somewhere under the
        // site root.
        Assert.Empty(dse.Tables);
        Assert.Contains("Invalid object name", hdd.ErrorMessage);
        Assert.Contains(Directory.GetFiles(WebContext.SiteRoot, "*.log", SearchOption.AllDirectories),
            file => File.ReadAllText(file).Contains("Error SQL : " + strSql));
    }

    // A site request whose session holds no connection yet, so HDDatabase reads the INI file.
    private static HDDatabase Connect()
    {
        HttpSessionState session = WebContext.StartInSite();
        HDDatabase hdd = new HDDatabase();
        // An unread INI file fails here, with its likely cause, instead of in a later query.
        Assert.True(session["ServerCatalog"] != null, "the INI file in web/ was not read (the test run needs MONO_IOMAP=all)");
        return hdd;
    }

    private static string NewKey()
    {
        // The "N" format gives 32 hex digits without dashes; taking 15 leaves room for a one-digit
        // suffix.
        return Guid.NewGuid().ToString("N").Substring(0, 15);
    }

    private static DataTable Table(params string[] columns)
    {
        // Columns added by name alone are string columns, so rows hold text as a form post would.
        DataTable dta = new DataTable();
        foreach (string column in columns)
        {
            dta.Columns.Add(column);
        }
        return dta;
    }
}
