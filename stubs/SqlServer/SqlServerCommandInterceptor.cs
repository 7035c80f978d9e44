// Stand-in for Microsoft SQL Server (see SqlServerConfiguration.cs): rewrites each command's
// T-SQL into SQLite's dialect before it runs, and expands calls of the inline table functions
// that CreateDatabase stored in the database.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public class SqlServerCommandInterceptor : IDbCommandInterceptor
    {
        private static readonly ConcurrentDictionary<string, Dictionary<string, InlineFunction>> Functions =
            new ConcurrentDictionary<string, Dictionary<string, InlineFunction>>();

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            Rewrite(command);
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Rewrite(command);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            Rewrite(command);
        }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
        }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
        }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
        }

        /// <summary>
        /// Forgets the functions read from a database file, once CreateDatabase has made it anew.
        /// </summary>
        internal static void Forget(string fileName)
        {
            Dictionary<string, InlineFunction> removed;
            Functions.TryRemove(fileName, out removed);
        }

        private static void Rewrite(DbCommand command)
        {
            var connection = (SQLiteConnection)command.Connection;
            var functions = Functions.GetOrAdd(connection.FileName, _ => ReadFunctions(command));
            command.CommandText = Translate(command.CommandText, functions);
        }

        private static Dictionary<string, InlineFunction> ReadFunctions(DbCommand command)
        {
            var functions = new Dictionary<string, InlineFunction>(StringComparer.OrdinalIgnoreCase);
            using (var read = command.Connection.CreateCommand())
            {
                read.Transaction = command.Transaction;
                read.CommandText = "SELECT name FROM sqlite_master WHERE name = @name";
                read.Parameters.Add(new SQLiteParameter("@name", SqlServerDatabase.FunctionTable));
                if (read.ExecuteScalar() == null)
                    return functions;
                read.CommandText = "SELECT Name, Parameters, Body FROM " + SqlServerDatabase.FunctionTable;
                using (var reader = read.ExecuteReader())
                {
                    while (reader.Read())
                        functions[reader.GetString(0)] = new InlineFunction(reader.GetString(1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), reader.GetString(2));
                }
            }
            return functions;
        }

        /// <summary>
        /// T-SQL to SQLite: TOP n becomes LIMIT n at the end of its SELECT, ISNULL becomes IFNULL,
        /// + beside a quoted string becomes ||, dbo. goes, and a stored function's call becomes
        /// its body with the arguments in place of its parameters. Quoted strings stay as they are.
        /// </summary>
        public static string Translate(string sql, IDictionary<string, InlineFunction> functions)
        {
            sql = ReplaceAll(sql, @"\bdbo\.", m => "");
            sql = ReplaceAll(sql, @"\bISNULL(?=\s*\()", m => "IFNULL");
            sql = ReplaceAll(sql, @"(?<='\s*)\+|\+(?=\s*')", m => "||");
            Match top;
            string masked;
            while ((top = Regex.Match(masked = Mask(sql), @"\bTOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", RegexOptions.IgnoreCase)).Success)
            {
                var end = ClosingParenthesis(masked, top.Index);
                sql = sql.Substring(0, top.Index) + sql.Substring(top.Index + top.Length, end - top.Index - top.Length)
                    + " LIMIT " + top.Groups[1].Value + top.Groups[2].Value + sql.Substring(end);
            }
            if (functions.Count == 0)
                return sql;
            Match call;
            var pattern = @"\b(" + string.Join("|", functions.Keys.Select(Regex.Escape)) + @")\s*\(";
            while ((call = Regex.Match(masked = Mask(sql), pattern, RegexOptions.IgnoreCase)).Success)
            {
                var open = call.Index + call.Length - 1;
                var close = ClosingParenthesis(masked, open + 1);
                var arguments = new List<string>();
                for (int start = open + 1, depth = 0, i = start; i <= close; i++)
                {
                    depth += masked[i] == '(' ? 1 : masked[i] == ')' && i < close ? -1 : 0;
                    if (i == close || (masked[i] == ',' && depth == 0))
                    {
                        arguments.Add(sql.Substring(start, i - start).Trim());
                        start = i + 1;
                    }
                }
                sql = sql.Substring(0, call.Index) + "(" + functions[call.Groups[1].Value].Expand(arguments) + ")" + sql.Substring(close + 1);
            }
            return sql;
        }

        /// <summary>
        /// The text with the inside of every quoted string blanked, so that patterns see code only.
        /// </summary>
        private static string Mask(string sql)
        {
            return Regex.Replace(sql, @"'(?:[^']|'')*'", m => "'" + new string('_', m.Length - 2) + "'");
        }

        private static string ReplaceAll(string sql, string pattern, Func<Match, string> replacement)
        {
            var masked = Mask(sql);
            foreach (Match match in Regex.Matches(masked, pattern, RegexOptions.IgnoreCase).Cast<Match>().Reverse())
                sql = sql.Substring(0, match.Index) + replacement(match) + sql.Substring(match.Index + match.Length);
            return sql;
        }

        /// <summary>
        /// Position of the parenthesis that closes the level that position start is in, or the
        /// end of the text.
        /// </summary>
        private static int ClosingParenthesis(string masked, int start)
        {
            for (int i = start, depth = 0; i < masked.Length; i++)
            {
                if (masked[i] == '(')
                    depth++;
                else if (masked[i] == ')' && depth-- == 0)
                    return i;
            }
            return masked.Length;
        }
    }

    /// <summary>
    /// An inline table function: its parameter names and the SELECT it returns.
    /// </summary>
    public class InlineFunction
    {
        private readonly string[] _parameters;
        private readonly string _body;

        public InlineFunction(string[] parameters, string body)
        {
            _parameters = parameters;
            _body = body;
        }

        public string Expand(IList<string> arguments)
        {
            return Regex.Replace(_body, @"@\w+", m =>
            {
                var index = Array.FindIndex(_parameters, p => p.Equals(m.Value, StringComparison.OrdinalIgnoreCase));
                return index >= 0 && index < arguments.Count ? "(" + arguments[index] + ")" : m.Value;
            });
        }
    }
}
