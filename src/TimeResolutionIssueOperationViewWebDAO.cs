/*
 * Serves one person's time-resolution views from vwTimeResolution, with personNumber filled into
 * the {0} placeholder. The newest row is reported as active and all the others form the archive.
 * GetFilteredData then narrows and sorts such a list in memory, without querying again. The
 * GetWithPaging overloads meet IAbstractWebRegisterDAO by handing each call to the inherited
 * paging logic.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Extensions;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.ParamQuery;

namespace IS.DaldeNia.DAL.Certificate
{
    public class TimeResolutionIssueOperationViewWebDAO : TimeResolutionIssueOperationViewDAO,
        IAbstractWebRegisterDAO<TimeResolutionOperationView>
    {
        public TimeResolutionIssueOperationViewWebDAO(UnitOfWorkBase context) : base(context)
        {
        }

        /// <summary>
        /// Picks the newest row for the person, by latest DateIssued with the higher Id breaking
        /// ties. TOP 1 guarantees SingleOrDefault sees at most one row, so it yields the default
        /// value rather than throwing when the person has none.
        /// </summary>
        public TimeResolutionOperationView GetActiveCertificateView(long personNumber)
        {
            return
                this._unitOfWork.ExecuteQuery<TimeResolutionOperationView>(
                    "SELECT TOP 1 * FROM vwTimeResolution WHERE PersonNumber = {0} ORDER BY DateIssued DESC, Id DESC",
                    personNumber).SingleOrDefault();
        }

        /// <summary>
        /// Returns every row for the person except the active one; for example, three rows give the
        /// two older ones, and a single row gives an empty list.
        /// </summary>
        public List<TimeResolutionOperationView> GetArchive(long personNumber)
        {
            List<TimeResolutionOperationView> returnList =
                    _unitOfWork.ExecuteQuery<TimeResolutionOperationView>(
                        "SELECT * FROM vwTimeResolution WHERE PersonNumber = {0} ORDER BY DateIssued DESC, Id DESC",
                        personNumber).ToList();
                // Both queries share the same DateIssued DESC, Id DESC order, so index 0 is exactly the row
                // reported as active.
                if (returnList.Count >= 1)
                {
                    // Remove deletes the first item equal to returnList[0], and the search starts
                    // at index 0, so that same item goes and the remaining order is kept.
                    returnList.Remove(returnList[0]);
                }
            return returnList;
            
        }

        /// <summary>
        /// Filters first and sorts only the matched rows, passing both sortBy and defaultSortBy to
        /// OrderDynamic; ToList copies the result, so inputList itself is left unchanged.
        /// </summary>
        public List<TimeResolutionOperationView> GetFilteredData(List<TimeResolutionOperationView> inputList, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            return inputList.WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy).ToList();
        }

        /// <summary>
        /// These explicit interface implementations are reachable only through an
        /// IAbstractWebRegisterDAO reference, and they pass every argument unchanged to the base
        /// class overload of the same shape.
        /// </summary>
        List<TimeResolutionOperationView> IAbstractWebRegisterDAO<TimeResolutionOperationView>.GetWithPaging(long? Inspectorate_Id, System.DateTime? dateFrom, System.DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, selectedItemsId);
        }

        /// <summary>
        /// Same forwarding, for the overload whose total comes back as an ITotalCounter.
        /// </summary>
        List<TimeResolutionOperationView> IAbstractWebRegisterDAO<TimeResolutionOperationView>.GetWithPaging(long? Inspectorate_Id, System.DateTime? dateFrom, System.DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        /// <summary>
        /// Same forwarding, for the overload whose total comes back as a plain int.
        /// </summary>
        List<TimeResolutionOperationView> IAbstractWebRegisterDAO<TimeResolutionOperationView>.GetWithPaging(long? Inspectorate_Id, System.DateTime? dateFrom, System.DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
