using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.EPGU
{
    public class EPGUCertificateIssueStatementDAO : AbstractDAO<EPGUCertificateIssueStatement>
    {
        public EPGUCertificateIssueStatementDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// The statement filed on the portal under pguId, or null.
        /// </summary>
        public EPGUCertificateIssueStatement GetByPguId(string pguId)
        {
            return DbSet.FirstOrDefault(x => x.PguId == pguId);
        }
    }
}
