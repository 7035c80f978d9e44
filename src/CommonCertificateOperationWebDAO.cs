/*
 * Web-layer subclass of the common certificate operation DAO that only passes the unit of work to
 * its base.
 */
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Certificate
{
    public class CommonCertificateOperationWebDAO : CommonCertificateOperationDAO
    {
        public CommonCertificateOperationWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }
    }
}
