using System;
using System.IO;

namespace VisitPlugin
{
    /// <summary>
    /// Example plug-in of page events: sy_page_events_advanced names it (dll VisitEvents, class
    /// VisitPlugin.VisitEvents, method OnVisit) and the visit form's after-insert and after-delete
    /// events run it (db/seed_events.sql). Each call is written to .data/VisitEvents.log.
    /// </summary>
    public class VisitEvents
    {
        // The form PageInfoLoad and Master call: the company's connection, company id, the user's
        // af_row_id, the record's key, the menu id and the event (LOAD, INSERT, UPDATE, AFTER_INSERT,
        // AFTER_UPDATE, AFTER_DELETE).
        public string OnVisit(object dbcon, object companyId, object userAfRowId, string rowId, string mn, string eventName)
        {
            string strLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".data", "VisitEvents.log");
            File.AppendAllText(strLog, eventName + " " + rowId + " " + userAfRowId + " " + mn + "\n");
            return eventName;
        }
    }
}
