/*
 * Caches education document types in memory: Load fills the list sorted by name, and DbSetView
 * exposes that cached list as a queryable instead of the table.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Common.Interface;

namespace IS.DaldeNia.DAL.Certificate
{
  /// <summary>
  /// Кэширование типов полученных образовательных локументов
  /// </summary>
  public class EducationDocumentTypeDAO : AbstractDAO<EducationDocumentType>, IChacheDAO
  {

    public EducationDocumentTypeDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    protected override IQueryable<EducationDocumentType> DbSetView
    {
      get
      {
        // Load must have run first, because this property only wraps _list.
        return _list.AsQueryable();
      }
    }

    public void Load()
    {
      _list = DbSet.OrderBy(x=>x.Name).ToList();
    }
  }
}
