/*
 * Gives data access to CertificateFinally records; it adds no members, so every operation comes
 * from AbstractDAO over the given unit of work.
 */
using System.Linq.Expressions;
using System.Data.Entity;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Certificate
{
  /// <summary>
  /// Журнал выдачи прав тракториста машиниста
  /// </summary>
  public class CertificateFinallyDAO : AbstractDAO<CertificateFinally>
  {
    public CertificateFinallyDAO(UnitOfWorkBase context)
      : base(context)
    {
    }
  }
}
