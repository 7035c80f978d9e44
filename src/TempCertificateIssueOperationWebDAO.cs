/*
 * Web-layer data access for temporary certificate issue operations. It provides in-memory
 * filtering and sorting of issue views, and a delete that first removes the operation's charge
 * references.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.DAL.Certificate
{
    #region TempCertificate
    public class TempCertificateIssueOperationWebDAO : TempCertificateIssueOperationDAO
    {
        public TempCertificateIssueOperationWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<CertificateIssueView> GetFilteredData(List<CertificateIssueView> inputList, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            return inputList.WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy).ToList();
        }

        public override void DeleteAndCommit(TempCertificateIssueOperation entity)
        {
            //Убираем ссылки на ГИС ГМП
            base.DeleteGISGMPChargeReference(entity.Id);

            base.DeleteAndCommit(entity);
        }
    }
    #endregion
}
