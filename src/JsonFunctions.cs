/*
 * Parses JSON text with JavaScriptSerializer and turns the first array among the top-level
 * object's values into a DataTable of string columns, one row per array element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;

namespace JsonFunctions
{
    public class JsonFunctions
    {
        /// <summary>
        /// Turns {"name":[ {"col":"value",...}, ... ]} into a table with one string column per key
        /// and one row per array element.
        /// </summary>
        public static DataTable JsonToDataTable(string json)
        {
            DataTable dta = new DataTable();
            // A top-level array or scalar is not a dictionary, so it gives an empty table;
            // malformed text throws here and is not caught.
            Dictionary<string, object> root = new JavaScriptSerializer().DeserializeObject(json) as Dictionary<string, object>;
            if (root == null)
            {
                return dta;
            }
            foreach (object list in root.Values)
            {
                if (!(list is IEnumerable) || list is string)
                {
                    continue;
                }
                foreach (object item in (IEnumerable)list)
                {
                    Dictionary<string, object> fields = item as Dictionary<string, object>;
                    if (fields == null)
                    {
                        continue;
                    }
                    DataRow drw = dta.NewRow();
                    foreach (KeyValuePair<string, object> field in fields)
                    {
                        // Columns are added as keys first appear: for [{"a":1},{"a":2,"b":3}] the
                        // table gets a and b, and the first row's b stays DBNull, while a JSON
                        // null value becomes an empty string.
                        if (!dta.Columns.Contains(field.Key))
                        {
                            dta.Columns.Add(field.Key, typeof(string));
                        }
                        drw[field.Key] = Convert.ToString(field.Value);
                    }
                    dta.Rows.Add(drw);
                }
                // Only the first enumerable value is read, even when it held no rows; a nested
                // object is enumerable too, so one placed ahead of the array gives an empty table.
                break;
            }
            return dta;
        }
    }
}
