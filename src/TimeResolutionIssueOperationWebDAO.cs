/*
 * Extends the time-resolution issue DAO with an in-memory filter-and-sort helper for lists of
 * TimeResolutionOperationView, matching the helper on the view web DAO.
 */
namespace IS.DaldeNia.DAL.Certificate
{
    using System.Linq;
    using IS.DaldeNia.Core.Data;
    using IS.DaldeNia.Platform.Core.Data.Extensions;
    using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
    using IS.DaldeNia.Platform.DAL.Common;
    using IS.DaldeNia.Platform.DAL.Common.ParamQuery;

    using System.Collections.Generic;

    public class TimeResolutionIssueOperationWebDAO : TimeResolutionIssueOperationDAO
    {
        public TimeResolutionIssueOperationWebDAO(UnitOfWorkBase context) : base(context)
        {
        }

        /// <summary>
        /// Applies WhereDynamic with the search values and their types, then OrderDynamic, and
        /// returns a new list without querying the database.
        /// </summary>
        public List<TimeResolutionOperationView> GetFilteredData(List<TimeResolutionOperationView> inputList, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            return inputList.WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy).ToList();
        }
    }
}
