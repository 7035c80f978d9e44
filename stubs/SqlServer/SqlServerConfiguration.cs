// Stand-in for Microsoft SQL Server, which can't be had here: EF6 and the library's T-SQL run on
// SQLite (System.Data.SQLite and its EF6 provider), in process. This file registers the provider,
// the connection factory and the interceptor that makes the T-SQL run.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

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
        }

        private class ConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                return new SQLiteConnection(nameOrConnectionString);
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
}
