// Stand-in for the COM interop assembly of the Windows script control (namespace MSScriptControl):
// the members PageInfoLoad.cs and Master.cs call. Expressions are evaluated with System.Data's
// expression evaluator (DataTable.Compute); a function added with AddCode is run by evaluating the
// expression assigned to its name, its parameters replaced by the arguments.
using System.Collections.Generic;
using System.Data;
using System.Globalization;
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
            return new DataTable().Compute(expression, "");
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
            string expression = assign.Groups[1].Value.Trim();
            for (int i = 0; i < p.Parameters.Length; i++)
            {
                string value = System.Convert.ToString(parameters[i], CultureInfo.InvariantCulture);
                double number;
                string literal = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                    ? value : "'" + value.Replace("'", "''") + "'";
                expression = Regex.Replace(expression, @"\b" + Regex.Escape(p.Parameters[i].Trim()) + @"\b", literal, RegexOptions.IgnoreCase);
            }
            return Eval(expression);
        }
    }
}
