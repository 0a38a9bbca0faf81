using System;
using System.Collections;
using System.Data;

/// <summary>
/// Adds the commands that carry an update or delete of a page's record over to the related tables
/// in sy_relation; they run in the caller's transaction.
/// </summary>
public class RelationOperation
{
    public RelationOperation()
    {
    }

    public void ApplyRelationOperation(ref ArrayList commands, string key, DataTable dtaPage, DataTable dtaInputInfo, string operation)
    {
        try
        {
            if (operation == "UPDATE")
            {
                new UpdateInput().getRelationUpdateCommands(ref dtaPage, ref dtaInputInfo, ref commands);
            }
            else if (operation == "DELETE")
            {
                HDDatabase HDD = new HDDatabase();
                new DeleteInput().DeleteRelationRecords(ref commands, dtaPage.Rows[0], key, ref HDD, null);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in ApplyRelationOperation: " + ex.Message);
        }
    }
}
