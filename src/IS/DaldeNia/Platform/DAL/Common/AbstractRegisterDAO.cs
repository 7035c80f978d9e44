/*
 * Reads a register from a database view with raw SQL through the unit of work, not through the
 * DbSet. Subclasses name the view and its default sort. GetAll reads the whole view. Every
 * GetWithPaging overload ends in the full one, which builds one filtered query, counts its rows
 * and then fetches a page through GetPaging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Extensions;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Register read from a database view: all rows in orderBy order, or one page of the rows
    /// that match the filters.
    /// </summary>
    public abstract class AbstractRegisterDAO<T> : AbstractDAO<T> where T : class
    {
        protected AbstractRegisterDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        protected abstract string registerName { get; }

        protected abstract string viewName { get; }

        /// <summary>
        /// Used both as the ORDER BY of GetAll and as the paging sort when none is given.
        /// </summary>
        protected abstract string orderBy { get; }

        public override List<T> GetAll()
        {
            return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " ORDER BY " + orderBy).ToList();
        }

        public List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            // Passes no selected ids, so rows are not narrowed by Id.
            return GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, null);
        }

        public List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            int total;
            var result = GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out total, null);
            // The total is the count of rows that matched before paging.
            count = new TotalCounter(total);
            return result;
        }

        /// <summary>
        /// Each filter applies only when given; search is appended to the WHERE clause as SQL
        /// text. count is the number of matching rows before paging.
        /// </summary>
        public List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            // All three values are always passed at positions 0 to 2, even for absent filters, so
            // each placeholder keeps a fixed number.
            var parameters = new List<object> { Inspectorate_Id, DateHelper.StartOfDay(dateFrom), DateHelper.EndOfDay(dateTo) };
            // The always-true condition lets every later filter begin with AND.
            var query = "SELECT * FROM " + viewName + " WHERE 1 = 1"
                + (Inspectorate_Id.HasValue ? " AND Inspectorate_Id = {0}" : "")
                + (dateFrom.HasValue ? " AND OperationDate >= {1}" : "")
                + (dateTo.HasValue ? " AND OperationDate <= {2}" : "");
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                // Example: ids [7, 9] add " AND Id IN ({3},{4})", and the parameters become the
                // three filters followed by 7 and 9.
                query += " AND Id IN (" + string.Join(",", selectedItemsId.Select((id, i) => "{" + (i + 3) + "}")) + ")";
                parameters.AddRange(selectedItemsId.Cast<object>());
            }
            if (!string.IsNullOrWhiteSpace(search))
                query += " " + search;

            // The count uses the same query and parameters, so it matches the rows the pages are
            // cut from.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", parameters.ToArray()).First();
            // start is zero based: start 20 and limit 10 give rows 21 to 30. An empty sort falls
            // back to orderBy.
            return _unitOfWork.ExecuteQuery<T>(GetPaging(query, start, limit, string.IsNullOrEmpty(sort) ? orderBy : sort), parameters.ToArray()).ToList();
        }
    }
}
