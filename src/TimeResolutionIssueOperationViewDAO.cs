/*
 * Serves the time-resolution register on top of a database view. It names the register, view and
 * default ordering for the base register DAO and builds paged SQL. Deletes are routed through the
 * operation DAO, and per-month and per-year counts are read from table functions.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.DAL.Certificate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IS.DaldeNia.DAL.Certificate
{
    public class TimeResolutionIssueOperationViewDAO : AbstractRegisterDAO<TimeResolutionOperationView>
    {
        public TimeResolutionIssueOperationViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected override string registerName
        {
            get { return Consts.LogReportConsts.RegisterTimeResolution; }
        }

        protected override string viewName
        {
            get { return "vwRegisterTimeResolutionIssueOperation"; }
        }

        protected override string orderBy
        {
            get { return "OperationDate"; }
        }

        public override void DeleteAndCommit(Int64 id)
        {
            // Deletion goes through TimeResolutionIssueOperationDAO, which fetches the operation
            // by id with its GetById loads and deletes the entity rather than a view row.
            TimeResolutionIssueOperationDAO dao = new TimeResolutionIssueOperationDAO(this._unitOfWork);
            dao.DeleteAndCommit(dao.GetById(id));
        }

        /// <summary>
        /// Wraps query in a row_number page; start is zero based, so start 20 and limit 10 give
        /// rows 21 to 30. Id is added as a tie breaker so pages do not overlap on equal sort
        /// values.
        /// </summary>
        public static string GetPaging(string query, int start, int limit, string sort)
        {
            // The sort text is pasted into the SQL, so only letters, digits, underscores,
            // brackets, dots, whitespace and commas are accepted, otherwise ArgumentException; a
            // null sort is not checked.
            if (sort != null && !Regex.IsMatch(sort, @"^[A-Za-z0-9_\[\]\.\s,]*$"))
                throw new ArgumentException("Invalid sort expression.", "sort");
            return string.Format("select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort, query, start + 1, start + limit, sort);
        }

        public List<RegisterCertificateMonthView> GetCountByMonth(DateTime beginDate, DateTime endDate, long? inspectorate_Id)
        {
            // Each row carries year, month and count from the table function, with the date range
            // and optional inspectorate passed as query arguments.
            return this._unitOfWork.ExecuteQuery<RegisterCertificateMonthView>("SELECT YEAR(CurrentMonth) as Year, MONTH(CurrentMonth) as Month, CertificatesCount FROM fnGetRegisterTimeResolutionByMonth({0},{1},{2})", beginDate, endDate, inspectorate_Id).ToList();
        }

        public List<RegisterCertificateMonthView> GetCountByYear(DateTime beginDate, DateTime endDate, long? inspectorate_Id)
        {
            // Year rows reuse the month view type, and Month is taken from MONTH(CurrentYear).
            return this._unitOfWork.ExecuteQuery<RegisterCertificateMonthView>("SELECT YEAR(CurrentYear) as Year, MONTH(CurrentYear) as Month, CertificatesCount FROM fnGetRegisterTimeResolutionByYear({0},{1},{2})", beginDate, endDate, inspectorate_Id).ToList();
        }
    }
}
