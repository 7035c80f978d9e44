using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>
    /// DAO over a database view read with the SQL that GetMainQueryString builds.
    /// </summary>
    public abstract class AbstractViewDAO<T> : AbstractDAO
    {
        protected AbstractViewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        protected abstract string GetMainQueryString(BaseQueryParam param);

        public List<T> GetAll(BaseQueryParam param)
        {
            return _unitOfWork.ExecuteQuery<T>(GetMainQueryString(param)).ToList();
        }
    }
}
