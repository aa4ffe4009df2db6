// Stand-in for SQL Server's command: turns the T-SQL this project sends into SQLite's dialect
// (INSERT without INTO, SELECT TOP n, ISNULL, GETDATE(), DATEADD(D,n,date), N'' strings,
// INT IDENTITY(1,1) PRIMARY KEY, and batches such as "SELECT @COUNT = COUNT(0) FROM t SELECT ..."
// whose assignment fills an output parameter) and runs it statement by statement.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection mParameters = new StandInParameterCollection();

        public override string CommandText { get; set; }
        /// <summary>
        /// CommandTimeout defaults to 0 here and is never handed to SQLite, unlike SqlCommand,
        /// which defaults to 30 seconds and applies it.
        /// </summary>
        public override int CommandTimeout { get; set; }
        /// <summary>
        /// CommandType is ignored and all text runs as SQL, so StoredProcedure does not call a
        /// procedure as it would in SqlCommand.
        /// </summary>
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return mParameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Cancel and Prepare do nothing here, unlike SqlCommand, which tries to cancel a running
        /// command or prepare it on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new StandInParameter(); }

        public override int ExecuteNonQuery()
        {
            int count = 0;
            foreach (string statement in Statements())
            {
                count += Run(statement, c => c.ExecuteNonQuery());
            }
            return count;
        }

        public override object ExecuteScalar()
        {
            return RunLast(c => c.ExecuteScalar());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return RunLast(c => c.ExecuteReader(behavior));
        }

        private T RunLast<T>(Func<SqliteCommand, T> last)
        {
            List<string> statements = Statements();
            for (int i = 0; i < statements.Count - 1; i++)
            {
                Run(statements[i], c => c.ExecuteNonQuery());
            }
            return Run(statements[statements.Count - 1], last);
        }

        private static readonly Regex Assignment = new Regex(@"^\s*SELECT\s+(@\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Runs one statement; "SELECT @p = expr ..." runs as "SELECT expr ..." and fills @p.
        /// </summary>
        private T Run<T>(string statement, Func<SqliteCommand, T> execute)
        {
            Match assignment = Assignment.Match(statement);
            string sql = Translate(assignment.Success ? "SELECT " + assignment.Groups[2].Value : statement);
            StandInConnection connection = (StandInConnection)Connection;
            using (SqliteCommand command = new SqliteCommand(sql, connection.Inner))
            {
                if (Transaction != null)
                {
                    command.Transaction = ((StandInTransaction)Transaction).Inner;
                }
                foreach (DbParameter parameter in mParameters)
                {
                    // Only non-output parameters named in the statement are bound. An output
                    // parameter gets a value only from a SELECT @p = assignment, whereas
                    // SqlCommand sends every parameter and fills the output ones.
                    if (parameter.Direction != ParameterDirection.Output && Regex.IsMatch(sql, Regex.Escape(parameter.ParameterName) + @"\b", RegexOptions.IgnoreCase))
                    {
                        command.Parameters.Add(new SqliteParameter(parameter.ParameterName, ToSqlite(parameter.Value)));
                    }
                }
                if (assignment.Success)
                {
                    mParameters[assignment.Groups[1].Value].Value = command.ExecuteScalar();
                    return default(T);
                }
                return execute(command);
            }
        }

        private static object ToSqlite(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            if (value is Enum) return Convert.ToInt64(value);
            return value;
        }

        /// <summary>
        /// Splits the batch at top-level ';' (outside strings, [names] and -- comments) and, after an assignment, at the next top-level SELECT.
        /// </summary>
        private List<string> Statements()
        {
            List<string> statements = new List<string>();
            string text = CommandText;
            StringBuilder current = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '[') quote = c == '[' ? ']' : c;
                else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-') quote = '\n';
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (depth == 0 && (c == ';' || (IsWordAt(text, i, "SELECT") && Assignment.IsMatch(current.ToString()))))
                {
                    Add(statements, current);
                    if (c == ';') continue;
                }
                current.Append(c);
            }
            Add(statements, current);
            return statements;
        }

        private static bool IsWordAt(string text, int i, string word)
        {
            return string.Compare(text, i, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0
                && (i == 0 || !char.IsLetterOrDigit(text[i - 1]))
                && (i + word.Length >= text.Length || !char.IsLetterOrDigit(text[i + word.Length]));
        }

        private static void Add(List<string> statements, StringBuilder current)
        {
            if (current.ToString().Trim().Length > 0) statements.Add(current.ToString());
            current.Clear();
        }

        private static readonly RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bN'", "'", Options);
            sql = Regex.Replace(sql, @"DATEADD\s*\(\s*D(?:AY)?\s*,\s*(-?\d+)\s*,\s*([^()]*(?:\([^()]*\))?)\s*\)", "datetime($2, '$1 days')", Options);
            sql = Regex.Replace(sql, @"GETDATE\s*\(\s*\)", "(datetime('now','localtime'))", Options);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", Options);
            sql = Regex.Replace(sql, @"^\s*INSERT\s+(?!INTO\b)", "INSERT INTO ", Options);
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
            Match top = Regex.Match(sql, @"\bSELECT\s+TOP\s+(\d+)\s+", Options);
            if (top.Success)
            {
                sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "SELECT ") + " LIMIT " + top.Groups[1].Value;
            }
            return sql;
        }
    }
}
