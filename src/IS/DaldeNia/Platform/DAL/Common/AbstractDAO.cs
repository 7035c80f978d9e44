using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Base of every DAO: holds the unit of work that the DAOs of one request share.
    /// </summary>
    public abstract class AbstractDAO
    {
        protected UnitOfWorkBase _unitOfWork;

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Wraps query s in a row_number page; start is zero based. Id breaks ties between equal
        /// sort values.
        /// </summary>
        protected string GetPaging(string query, int start, int limit, string sort)
        {
            if (sort != null && !Regex.IsMatch(sort, @"^[A-Za-z0-9_\[\]\.\s,]*$"))
                throw new ArgumentException("Invalid sort expression.", "sort");
            return string.Format("select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort, query, start + 1, start + limit);
        }
    }

    /// <summary>
    /// Base DAO over one entity set; reads go through DbSetView, which a DAO narrows or replaces
    /// with its cached list.
    /// </summary>
    public abstract class AbstractDAO<T> : AbstractDAO where T : class
    {
        protected List<T> _list = new List<T>();

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        protected DbSet<T> DbSet
        {
            get { return _unitOfWork.DbSet<T>(); }
        }

        protected virtual IQueryable<T> DbSetView
        {
            get { return DbSet; }
        }

        /// <summary>
        /// The row of DbSetView whose Id is id (a query parameter); null when there is none.
        /// </summary>
        public virtual T GetById(long id)
        {
            Expression<Func<long>> value = () => id;
            var x = Expression.Parameter(typeof(T), "x");
            return DbSetView.SingleOrDefault(Expression.Lambda<Func<T, bool>>(Expression.Equal(Expression.Property(x, "Id"), value.Body), x));
        }

        public virtual List<T> GetAll()
        {
            return DbSetView.ToList();
        }

        public virtual List<T> GetAll(BaseQueryParam param)
        {
            return GetAllQueryMain(param).ToList();
        }

        protected virtual IQueryable<T> GetAllQueryMain(BaseQueryParam param)
        {
            return DbSetView;
        }

        public virtual void DeleteAndCommit(long id)
        {
            DeleteAndCommit(GetById(id));
        }

        public virtual void DeleteAndCommit(T item)
        {
            DbSet.Remove(item);
            _unitOfWork.SaveChanges();
        }
    }
}
