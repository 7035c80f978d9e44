/*
 * Filters and sorts a list that is already in memory, using the WhereDynamic and OrderDynamic
 * extensions; nothing here queries the database.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Certificate
{
    public class CertificateIssueViewWebDAO:AbstractDAO<CertificateIssueView>
    {

        public CertificateIssueViewWebDAO(UnitOfWork unitOfWork)
            :base(unitOfWork)
        {
        }

        public List<CertificateIssueView> GetFilteredData(List<CertificateIssueView> inputList, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
             // Filtering runs before sorting, and ToList returns the result as its own list.
             return inputList
                .WhereDynamic(searchBy, searchByType)
                .OrderDynamic(sortBy, defaultSortBy)
                .ToList();        
        }
    }
}
