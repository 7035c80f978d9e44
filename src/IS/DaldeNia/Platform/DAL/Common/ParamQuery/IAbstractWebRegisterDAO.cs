/*
 * Paged register reads in three forms that differ only in how the total is returned and whether
 * chosen ids narrow the rows.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data.Extensions;

namespace IS.DaldeNia.Platform.DAL.Common.ParamQuery
{
    /// <summary>
    /// Paged register as the web pages read it.
    /// </summary>
    public interface IAbstractWebRegisterDAO<T>
    {
        /// <summary>
        /// A non-empty selectedItemsId keeps only rows with those ids.
        /// </summary>
        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId);

        /// <summary>
        /// The total comes back wrapped as an ITotalCounter.
        /// </summary>
        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count);

        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count);
    }
}
