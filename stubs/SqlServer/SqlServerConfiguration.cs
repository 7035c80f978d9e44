// Stand-in for Microsoft SQL Server, which can't be had here: EF6 and the library's T-SQL run on
// SQLite (System.Data.SQLite and its EF6 provider), in process. This file registers the provider,
// the connection factory and the interceptor that makes the T-SQL run.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// EF6 configuration of the stand-in; call DbConfiguration.SetConfiguration with it once,
    /// before the first unit of work. Then new UnitOfWork("Data Source=file.db") opens that file.
    /// </summary>
    public class SqlServerConfiguration : DbConfiguration
    {
        public SqlServerConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            var services = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            SetDefaultConnectionFactory(new ConnectionFactory());
            AddInterceptor(new SqlServerCommandInterceptor());
            SQLiteFunction.RegisterFunction(typeof(MonthFunction));
            SQLiteFunction.RegisterFunction(typeof(YearFunction));
            SQLiteFunction.RegisterFunction(typeof(UpperFunction));
            SQLiteFunction.RegisterFunction(typeof(LikeFunction));
            SQLiteFunction.RegisterFunction(typeof(CyrillicGeneralCiAsCollation));
        }

        /// <summary>
        /// Opens the file with Guids stored as text, as the EF6 provider sends them in queries.
        /// </summary>
        private class ConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                return new SQLiteConnection(new SQLiteConnectionStringBuilder(nameOrConnectionString) { BinaryGUID = false }.ConnectionString);
            }
        }
    }

    /// <summary>
    /// SQL Server's MONTH(date).
    /// </summary>
    [SQLiteFunction(Name = "MONTH", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class MonthFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] is System.DBNull ? null : (object)System.Convert.ToDateTime(args[0], System.Globalization.CultureInfo.InvariantCulture).Month;
        }
    }

    /// <summary>
    /// SQL Server's YEAR(date).
    /// </summary>
    [SQLiteFunction(Name = "YEAR", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class YearFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] is System.DBNull ? null : (object)System.Convert.ToDateTime(args[0], System.Globalization.CultureInfo.InvariantCulture).Year;
        }
    }

    /// <summary>
    /// SQL Server's UPPER(text) for all letters, not ASCII only.
    /// </summary>
    [SQLiteFunction(Name = "UPPER", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class UpperFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] is System.DBNull ? null : System.Convert.ToString(args[0], CultureInfo.InvariantCulture).ToUpperInvariant();
        }
    }

    /// <summary>
    /// T-SQL's text LIKE pattern under a case-insensitive collation: like(pattern, text), % and _
    /// matched ignoring case for all letters.
    /// </summary>
    [SQLiteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class LikeFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is System.DBNull || args[1] is System.DBNull)
                return null;
            var pattern = Regex.Escape(System.Convert.ToString(args[0], CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".");
            return Regex.IsMatch(System.Convert.ToString(args[1], CultureInfo.InvariantCulture), "^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }

    /// <summary>
    /// The collation of a Russian SQL Server database: text compared and sorted by Russian rules,
    /// ignoring case. The schema declares it on its text columns.
    /// </summary>
    [SQLiteFunction(Name = "Cyrillic_General_CI_AS", FuncType = FunctionType.Collation)]
    public class CyrillicGeneralCiAsCollation : SQLiteFunction
    {
        private static readonly CompareInfo Russian = CultureInfo.GetCultureInfo("ru-RU").CompareInfo;

        public override int Compare(string param1, string param2)
        {
            return Russian.Compare(param1, param2, CompareOptions.IgnoreCase);
        }
    }
}
