/*
 * Turns each table of a DataSet into a list of column-name-to-value dictionaries under the table's
 * name, ready for a JSON serializer.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JsonFunctions
{
    public class JsonMethods
    {
        /// <summary>
        /// The DataSet as JavaScriptSerializer input: table name -> list of rows, each row column name -> value
        /// (DBNull as null).
        /// </summary>
        public static Dictionary<string, object> ToJson(DataSet dse)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (DataTable dta in dse.Tables)
            {
                // A table with no rows still gets an entry, holding an empty list.
                List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                foreach (DataRow drw in dta.Rows)
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    foreach (DataColumn col in dta.Columns)
                    {
                        // DBNull becomes null so serializers write JSON null; other values keep
                        // their own types.
                        row[col.ColumnName] = drw[col] == DBNull.Value ? null : drw[col];
                    }
                    rows.Add(row);
                }
                result[dta.TableName] = rows;
            }
            return result;
        }
    }
}
