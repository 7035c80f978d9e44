/*
 * EF6 context shared by the DAOs, with a raw SQL reader that maps each row to a scalar or to an
 * object by column name. ExecuteQuery opens the connection only when it is closed and closes it
 * again afterwards. It joins the current transaction and runs the command through EF's
 * interception dispatcher. ConvertValue adapts each database value to the target type.
 * ExecuteCommand passes straight to Database.ExecuteSqlCommand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Unit of work over one database: the EF6 context the DAOs share. Lazy loading and proxies
    /// are off, so entities keep their exact types and navigations are filled by fix-up only.
    /// </summary>
    public class UnitOfWorkBase : DbContext
    {
        public UnitOfWorkBase(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;
        }

        public DbSet<T> DbSet<T>() where T : class
        {
            return Set<T>();
        }

        /// <summary>
        /// Runs raw SQL as EF's SqlQuery does: {n} becomes parameter @pn. A scalar type takes the
        /// first column; a class gets each column in the property of the same name.
        /// </summary>
        public IEnumerable<T> ExecuteQuery<T>(string sql, params object[] parameters)
        {
            var connection = Database.Connection;
            // The connection is closed in finally only if this call opened it, so a connection EF
            // holds open for a transaction stays open.
            var wasClosed = connection.State != ConnectionState.Open;
            if (wasClosed)
                connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    // Example: "Id = {0} OR Id = {12}" becomes "Id = @p0 OR Id = @p12", so each
                    // placeholder needs a value at that index.
                    command.CommandText = Regex.Replace(sql, @"\{(\d+)\}", m => "@p" + m.Groups[1].Value);
                    // The command joins a transaction begun with Database.BeginTransaction, so it
                    // sees that transaction's uncommitted changes.
                    if (Database.CurrentTransaction != null)
                        command.Transaction = Database.CurrentTransaction.UnderlyingTransaction;
                    // A null array counts as empty. Values are named @p0, @p1 and so on in order,
                    // and null is sent as DBNull.
                    for (var i = 0; i < (parameters ?? new object[0]).Length; i++)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        parameter.Value = parameters[i] ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }
                    var result = new List<T>();
                    // Dispatching through DbInterception lets the command interceptors registered
                    // with EF see the command before it runs.
                    using (var reader = DbInterception.Dispatch.Command.Reader(command, new DbCommandInterceptionContext()))
                    {
                        // String and value types, including nullable types and enums, take only
                        // the value of column 0.
                        var isScalar = typeof(T) == typeof(string) || typeof(T).IsValueType;
                        // Columns are matched to properties once per reader, ignoring case. A
                        // column with no matching property maps to null and is skipped, and
                        // unmatched properties keep their defaults.
                        var properties = Enumerable.Range(0, reader.FieldCount)
                            .Select(i => isScalar ? null : typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                            .ToArray();
                        while (reader.Read())
                        {
                            if (isScalar)
                            {
                                result.Add((T)ConvertValue(reader.GetValue(0), typeof(T)));
                                continue;
                            }
                            // T needs a public parameterless constructor, or this throws.
                            var item = Activator.CreateInstance<T>();
                            for (var i = 0; i < properties.Length; i++)
                            {
                                if (properties[i] != null && properties[i].CanWrite)
                                    properties[i].SetValue(item, ConvertValue(reader.GetValue(i), properties[i].PropertyType));
                            }
                            result.Add(item);
                        }
                    }
                    // Rows are fully buffered, so the caller can enumerate them after the reader
                    // and the connection close.
                    return result;
                }
            }
            finally
            {
                if (wasClosed)
                    connection.Close();
            }
        }

        public int ExecuteCommand(string sql, params object[] parameters)
        {
            return Database.ExecuteSqlCommand(sql, parameters);
        }

        private static object ConvertValue(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            // Example: NULL into an int gives 0, and into an int? or a string gives null.
            if (value == null || value is DBNull)
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            // A value that already has the target type, such as a long into a long, is returned as
            // it is.
            if (target.IsInstanceOfType(value))
                return value;
            // A Guid is read from a byte array or from its text.
            if (target == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
            // Dates that the store returns as text are parsed with the invariant culture.
            if (target == typeof(DateTime))
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            // An enum is built from its underlying number.
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            // Example: a long 5 goes into an int property here. A value that cannot convert or is
            // out of range throws.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
