/*
 * Web-layer access to education documents: fetches a person's documents by person number, then
 * filters and sorts them in memory.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.DAL.Certificate
{
    #region EducationDocument
    public class EducationDocumentWebDAO : EducationDocumentDAO
    {
        public EducationDocumentWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<EducationDocument> GetAll(long personNumber, string defaultSortBy, string sortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            // ToList loads every document of the person before the dynamic search and sort, so
            // those run in memory rather than in the database.
            List<EducationDocument> inputList = DbSetView.Where(x=>x.PhysicalPerson.Number == personNumber).ToList();
            return inputList.WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy).ToList();
        }
    }
    #endregion
}
