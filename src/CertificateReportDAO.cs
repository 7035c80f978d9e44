/*
 * Fetches the certificate report grouped by issue reason from the database function
 * fnReportReasonIssued for an optional inspectorate and date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data.Domain.Certificate;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Certificate
{
    public class CertificateReportDAO : AbstractDAO
    {
        public CertificateReportDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        public List<ReasonIssuedReportItem> ReportByReasonIssued(long? inspectorate_Id, DateTime? beginDate,
                                                                 DateTime? endDate)
        {
            // Begin is moved to the start of its day and end to the end of its day, so passing the
            // same date for both covers that whole day.
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();

            return
                _unitOfWork.ExecuteQuery<ReasonIssuedReportItem>("SELECT * FROM dbo.fnReportReasonIssued ({0}, {1}, {2}) ORDER BY ReasonIssued",
                                           inspectorate_Id, beginDate, endDate).
                    ToList();
        }
    }
}
