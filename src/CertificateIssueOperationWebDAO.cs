/*
 * Web-layer data access for certificate issue operations. It filters and sorts an already loaded
 * list of issue views in memory. It also extends deletion so that rows pointing at the operation
 * are detached before the base delete commits.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.DAL.Certificate
{
    #region Certificate
    public class CertificateIssueOperationWebDAO : CertificateIssueOperationDAO
    {
        public CertificateIssueOperationWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<CertificateIssueView> GetFilteredData(List<CertificateIssueView> inputList, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            return inputList.WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy).ToList();
        }

        public override void DeleteAndCommit(CertificateIssueOperation item)
        {
            //Убираем экзамен
            foreach (var exam in new Exam.ExamineeExamDAO(this._unitOfWork).GetExamineeExamByOperationId(item.Id))
            {
                exam.Operation_Id = null;
            }
            //Убираем ссылки на ГИС ГМП
            base.DeleteGISGMPChargeReference(item.Id);

            base.DeleteAndCommit(item);
        }
    }
    #endregion
}
