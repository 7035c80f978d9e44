/*
 * Builds a new SQLite database for each call, by running schema.sql from the Database folder of
 * the output directory. It returns either the connection string or a UnitOfWork on it. Tests in
 * this assembly run one at a time.
 */
using System;
using System.Data.Entity;
using System.IO;
using IS.DaldeNia.DAL.Common;
using SqlServerStandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IS.DaldeNia.DAL.Tests
{
    /// <summary>
    /// A fresh database file made from the library's schema, through the SQL Server stand-in.
    /// </summary>
    public static class Database
    {
        static Database()
        {
            // Entity Framework takes a code configuration only before its first context is used.
            // The static constructor sets it before Create or Open can run.
            DbConfiguration.SetConfiguration(new SqlServerConfiguration());
        }

        public static string Create()
        {
            // A new GUID in the file name gives every call its own file in the temp folder.
            // Nothing here deletes these files.
            var connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), "dal-test-" + Guid.NewGuid() + ".db");
            SqlServerDatabase.CreateDatabase(connectionString, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "schema.sql")));
            return connectionString;
        }

        public static UnitOfWork Open()
        {
            return new UnitOfWork(Create());
        }
    }
}
