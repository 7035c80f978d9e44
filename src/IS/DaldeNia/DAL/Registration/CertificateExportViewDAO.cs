/*
 * Reads rows from the vwCertificateExport view through the unit of work. It can return every row,
 * or only rows updated after a given timestamp, and both queries sort by UpdateTimestamp so
 * results come back in update order.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Extensions;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CertificateExportViewDAO : AbstractRegisterDAO<CertificateExportView>
    {
        public CertificateExportViewDAO(UnitOfWorkBase context) : base(context)
        {
        }

        protected override string registerName => LogReportConsts.RegisterCar;

        protected override string viewName => "vwCertificateExport";

        protected override string orderBy => "UpdateTimestamp";
        public override List<CertificateExportView> GetAll()
        {
            return this._unitOfWork.ExecuteQuery<CertificateExportView>("SELECT * FROM " + viewName + " ORDER BY " + orderBy).ToList();
        }

        public List<CertificateExportView> GetCurrent(long minTimestamp)
        {
            // Only rows with UpdateTimestamp strictly greater than minTimestamp are returned; for
            // example, passing 500 skips a row stamped 500 and returns one stamped 501.
            return this._unitOfWork.ExecuteQuery<CertificateExportView>("SELECT * FROM " + viewName + " WHERE UpdateTimestamp>" + minTimestamp + " ORDER BY " + orderBy).ToList();
        }
    }
}
