// Stand-in for the COM interop assembly of the Windows script control (namespace MSScriptControl),
// a Windows script host these machines lack: the members PageInfoLoad.cs and Master.cs call.
// A VBScript expression is evaluated with System.Data's expression evaluator (DataTable.Compute)
// after its string literals ("a ""b""") and its & operator are written as that evaluator takes
// them; a function added with AddCode is run by evaluating the expression assigned to its name,
// its parameters replaced by the arguments.
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace MSScriptControl
{
    public class Procedure
    {
        public string Name { get; set; }
        public int NumArgs { get; set; }
        internal string[] Parameters { get; set; }
        internal string Body { get; set; }
    }

    public interface ScriptControl
    {
        string Language { get; set; }
        object Eval(string expression);
        void AddCode(string code);
        IEnumerable<Procedure> Procedures { get; }
        object Run(string procedureName, ref object[] parameters);
    }

    public class ScriptControlClass : ScriptControl
    {
        private static readonly Regex FunctionRegex = new Regex(@"\bFunction\s+(\w+)\s*\(([^)]*)\)(.*?)\bEnd\s+Function\b",
                                                                 RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private readonly List<Procedure> procedures = new List<Procedure>();

        public string Language { get; set; }

        public IEnumerable<Procedure> Procedures { get { return procedures; } }

        public object Eval(string expression)
        {
            return new DataTable().Compute(Translate(expression, null), "");
        }

        public void AddCode(string code)
        {
            foreach (Match m in FunctionRegex.Matches(code))
            {
                Procedure p = new Procedure();
                p.Name = m.Groups[1].Value;
                p.Parameters = m.Groups[2].Value.Trim() == "" ? new string[0] : m.Groups[2].Value.Split(',');
                p.NumArgs = p.Parameters.Length;
                p.Body = m.Groups[3].Value;
                procedures.Add(p);
            }
        }

        public object Run(string procedureName, ref object[] parameters)
        {
            Procedure p = procedures.Find(x => string.Equals(x.Name, procedureName, System.StringComparison.OrdinalIgnoreCase));
            if (p == null)
            {
                throw new System.ArgumentException("Procedure not found: " + procedureName);
            }
            Match assign = Regex.Match(p.Body, @"^\s*" + Regex.Escape(p.Name) + @"\s*=(.*)$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (!assign.Success)
            {
                return null;
            }
            Dictionary<string, string> values = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < p.Parameters.Length; i++)
            {
                string value = System.Convert.ToString(parameters[i], CultureInfo.InvariantCulture);
                double number;
                values[p.Parameters[i].Trim()] = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                    ? value : "'" + value.Replace("'", "''") + "'";
            }
            return new DataTable().Compute(Translate(assign.Groups[1].Value.Trim(), values), "");
        }

        // VBScript text as the evaluator takes it: "…" literals become '…', & becomes +, and a name
        // found in values (a function's parameters) becomes its value.
        private static string Translate(string script, Dictionary<string, string> values)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < script.Length)
            {
                char c = script[i];
                if (c == '"')
                {
                    StringBuilder text = new StringBuilder();
                    i++;
                    while (i < script.Length && !(script[i] == '"' && (i + 1 == script.Length || script[i + 1] != '"')))
                    {
                        text.Append(script[i]);
                        i += script[i] == '"' ? 2 : 1;
                    }
                    sb.Append('\'').Append(text.ToString().Replace("'", "''")).Append('\'');
                    i++;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < script.Length && (char.IsLetterOrDigit(script[i]) || script[i] == '_'))
                    {
                        i++;
                    }
                    string name = script.Substring(start, i - start);
                    string value;
                    sb.Append(values != null && values.TryGetValue(name, out value) ? value : name);
                }
                else
                {
                    sb.Append(c == '&' ? '+' : c);
                    i++;
                }
            }
            return sb.ToString();
        }
    }
}
