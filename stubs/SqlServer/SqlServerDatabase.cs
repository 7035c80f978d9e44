// Stand-in for Microsoft SQL Server (see SqlServerConfiguration.cs): makes a database file from a
// script of batches split by GO lines, as SQL Server's tools run it.
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlServerDatabase
    {
        internal const string FunctionTable = "__InlineFunction";

        /// <summary>
        /// Runs the script batch by batch on the database of connectionString. SQLite has no
        /// functions of its own, so each CREATE FUNCTION … RETURNS TABLE AS RETURN (…) is stored
        /// in the database, where the interceptor finds it, in this process or another.
        /// </summary>
        public static void CreateDatabase(string connectionString, string script)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                Execute(connection, "CREATE TABLE IF NOT EXISTS " + FunctionTable + " (Name TEXT PRIMARY KEY, Parameters TEXT, Body TEXT)");
                foreach (var batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    var function = Regex.Match(batch, @"\bCREATE\s+FUNCTION\s+(?:dbo\.)?(\w+)\s*\((.*?)\)\s*RETURNS\s+TABLE\s+AS\s+RETURN\s*\((.*)\)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (function.Success)
                    {
                        var parameters = string.Join(",", Regex.Matches(function.Groups[2].Value, @"@\w+").Cast<Match>().Select(m => m.Value));
                        Execute(connection, "INSERT OR REPLACE INTO " + FunctionTable + " VALUES (?, ?, ?)",
                            function.Groups[1].Value, parameters, function.Groups[3].Value);
                    }
                    else if (!string.IsNullOrWhiteSpace(batch))
                    {
                        Execute(connection, batch);
                    }
                }
                SqlServerCommandInterceptor.Forget(connection.FileName);
            }
        }

        private static void Execute(SQLiteConnection connection, string sql, params string[] values)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                foreach (var value in values)
                    command.Parameters.Add(new SQLiteParameter { Value = value });
                command.ExecuteNonQuery();
            }
        }
    }
}
