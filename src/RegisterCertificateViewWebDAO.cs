/*
 * Builds raw SQL over the certificate register views and maps the rows to RegisterCertificateView.
 * GetAllWithPaging picks one of three views and adds optional filters. It can count all matching
 * rows and then fetches one page through the base GetPaging helper. GetRegisterCertificateOverdue
 * lists expired or invalid certificates. Filters use numbered placeholders whose positions must
 * match the parameter arrays passed with them. GetFilteredAndOrderData instead works on a list
 * already in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.DAL.Common;


namespace IS.DaldeNia.DAL.Certificate
{
    public class RegisterCertificateViewWebDAO : AbstractDAO<RegisterCertificateView>
    {

        /// <summary>
        /// конструктор, принимает контекст, передает его базисному конструктору
        /// </summary>
        /// <param name="context">контекст</param>
        public RegisterCertificateViewWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }



        /// <summary>
        /// Получить все записи с учетом пейджинга
        /// </summary>
        /// <param name="IsTempCertificate">признак временного удостоверения</param>
        /// <param name="startDate">начальная дата поиска</param>
        /// <param name="endDate">конечная дата поиска</param>
        /// <param name="name">ФИО</param>
        /// <param name="serNum">серия и номер удостоверения</param>
        /// <param name="inspectorate_Id">инспекция</param>
        /// <param name="page">номер страницы</param>
        /// <param name="limit">лимит на страницу</param>
        /// <param name="sort">сортировка</param>
        /// <param name="count">Количество записей(для отображения в саппорт)</param>
        /// <returns></returns>
        public List<RegisterCertificateView> GetAllWithPaging(bool IsTempCertificate, DateTime? startDate, DateTime? endDate, string name, string serNum, long? inspectorate_Id, bool isLastCertificate, string serNumPerson, string issueReason, string categories, int page, int limit, string sort, out int count, string search, bool countRecord = true)
        {

            string query;

            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);

            // There are four query shapes: with or without the inspectorate filter, each for the
            // permanent views or the temporary one. A temporary register always reads
            // vwRegisterTempCertificate, so isLastCertificate only matters for permanent
            // certificates, where it picks the actual view over the full one.
            if (!inspectorate_Id.HasValue)
            {
                if (!IsTempCertificate)
                {
                    // ISNULL(param, OperationDate) turns a null bound into the row's own date, so
                    // a null start or end drops that side of the range. Each text filter is added
                    // only when its value is given, and it matches as a trimmed substring: serNum
                    // ' 123 ' finds SerieNumber containing 123. A whitespace-only name still adds
                    // its filter, which trims to '%%'. Placeholders keep fixed positions {3} to
                    // {7} even when earlier filters are left out.
                    query = "SELECT * FROM " + (isLastCertificate ? "vwRegisterCertificateActual" : "vwRegisterCertificate") + " WHERE OperationDate BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate)" +
                        (!string.IsNullOrEmpty(name) ? " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'" : "") +
                        (!string.IsNullOrEmpty(serNum) ? " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'" : "") +
                        (!string.IsNullOrWhiteSpace(serNumPerson) ? " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({5}))+'%' " : "") +
                        (!string.IsNullOrWhiteSpace(issueReason) ? " AND ReasonIssued LIKE  '%'+LTRIM(RTRIM({6}))+'%' " : "") + (!string.IsNullOrWhiteSpace(categories) ? " AND Categories LIKE  '%'+LTRIM(RTRIM({7}))+'%' " : "");
                }
                else
                {
                    query = "SELECT * FROM vwRegisterTempCertificate WHERE OperationDate BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate)" +
                        (!string.IsNullOrEmpty(name) ? " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'" : "") +
                        (!string.IsNullOrEmpty(serNum) ? " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'" : "") +
                        (!string.IsNullOrWhiteSpace(serNumPerson) ? " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({5}))+'%' " : "") +
                        (!string.IsNullOrWhiteSpace(issueReason) ? " AND ReasonIssued LIKE '%'+LTRIM(RTRIM({6}))+'%' " : "") + (!string.IsNullOrWhiteSpace(categories) ? " AND Categories LIKE '%'+LTRIM(RTRIM({7}))+'%' " : "");
                }
            }
            else
            {
                if (!IsTempCertificate)
                {
                    // These are the same filters plus Inspectorate_Id = {2}. That is why the
                    // inspectorate id keeps position 2 in the parameter array even when it is not
                    // referenced.
                    query = "SELECT * FROM " + (isLastCertificate ? "vwRegisterCertificateActual" : "vwRegisterCertificate") + "  WHERE OperationDate BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate) AND Inspectorate_Id = {2} " +
                         (!string.IsNullOrEmpty(name) ? " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'" : "") +
                        (!string.IsNullOrEmpty(serNum) ? " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'" : "") +
                        (!string.IsNullOrWhiteSpace(serNumPerson) ? " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({5}))+'%' " : "") +
                        (!string.IsNullOrWhiteSpace(issueReason) ? " AND ReasonIssued LIKE  '%'+LTRIM(RTRIM({6}))+'%' " : "") + (!string.IsNullOrWhiteSpace(categories) ? " AND Categories LIKE  '%'+LTRIM(RTRIM({7}))+'%' " : "");
                }
                else
                {
                    query = "SELECT * FROM vwRegisterTempCertificate WHERE OperationDate BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate) AND Inspectorate_Id = {2} " +
                        (!string.IsNullOrEmpty(name) ? " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'" : "") +
                        (!string.IsNullOrEmpty(serNum) ? " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'" : "") +
                        (!string.IsNullOrWhiteSpace(serNumPerson) ? " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({5}))+'%' " : "") +
                        (!string.IsNullOrWhiteSpace(issueReason) ? " AND ReasonIssued LIKE  '%'+LTRIM(RTRIM({6}))+'%' " : "") + (!string.IsNullOrWhiteSpace(categories) ? " AND Categories LIKE  '%'+LTRIM(RTRIM({7}))+'%' " : "");

                }
            }

            // FullName is the sort passed to GetPaging when none is given.
            if (string.IsNullOrEmpty(sort))
            {
                sort = "FullName";
            }

            // вставляем условия фильтрации
            if (!String.IsNullOrWhiteSpace(search))
            {
                // The search text is appended verbatim after the built conditions. It therefore
                // has to supply its own connective, such as a leading AND, for the SQL to stay
                // valid.
                query += " " + search;
            }

            // One array serves every query shape. Positions 0 to 7 match the placeholders, and
            // values for filters not in the query are simply not referenced.
            var parameters = new object[] { startDate, endDate, inspectorate_Id, name, serNum, serNumPerson, issueReason, categories };

            if (countRecord)
            {
                // The count wraps the unpaged query in a subquery, so it is the total across all
                // pages. With countRecord false, count is 0 and this extra query is skipped.
                count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", parameters).First();
            }
            else
            {
                count = 0;
            }

            // GetPaging from the base class applies page, limit and sort to the same query, which
            // runs with the same parameters.
            return
                _unitOfWork.ExecuteQuery<RegisterCertificateView>(
                    GetPaging(query,
                    page, limit, sort), parameters).ToList();
        }

        /// <summary>
        /// Получить все аттестаты у которых не заполнена дата окончания действия - просроченные аттестаты
        /// </summary>
        /// <param name="foundDate">дата на которую расчитывается действительность аттестата</param>
        /// <param name="currentInsp">текущаяя организация</param>
        /// <returns>список аттестатов</returns>
        public List<RegisterCertificateView> GetRegisterCertificateOverdue(DateTime foundDate, string name, string serNum, int? currentInsp)
        {
            List<RegisterCertificateView> result = new List<RegisterCertificateView>();
            // Rows with no end date, an end date before foundDate, or IsNotValid set count as
            // overdue, and IsNotValid is also returned as IsInvalid. With currentInsp, the
            // CodeInsp filter takes {1} and shifts name and serNum to {2} and {3}, so each branch
            // has its own parameter array.
            if (!currentInsp.HasValue)
            {

                // Results are ordered by operation date, then by serie and number.
                result.AddRange(
                             _unitOfWork.ExecuteQuery<RegisterCertificateView>("Select *,IsNotValid AS IsInvalid  From vwInvalidCertificate  where (EndDate IS NULL OR EndDate< {0} OR IsNotValid=1) " + (!string.IsNullOrEmpty(name) ? " AND FullName LIKE '%'+LTRIM(RTRIM({1}))+'%'" : "") +
                        (!string.IsNullOrEmpty(serNum) ? " AND SerieNumber LIKE '%'+LTRIM(RTRIM({2}))+'%'" : "") +
                         " order by OperationDate,SerieNumber", new object[] { foundDate, name, serNum }).ToList()
                 );
            }
            else
            {
                result.AddRange(
                    _unitOfWork.ExecuteQuery<RegisterCertificateView>("Select *,IsNotValid AS IsInvalid From vwInvalidCertificate  where (EndDate IS NULL OR EndDate< {0} OR IsNotValid=1)  AND  CodeInsp={1} " +
                        (!string.IsNullOrEmpty(name) ? " AND FullName LIKE '%'+LTRIM(RTRIM({2}))+'%'" : "") +
                        (!string.IsNullOrEmpty(serNum) ? " AND SerieNumber LIKE '%'+LTRIM(RTRIM({3}))+'%'" : "") +
                        " order by OperationDate,SerieNumber", new object[] { foundDate, currentInsp, name, serNum }).ToList()
                );
            }
            return result;
        }

        public List<RegisterCertificateView> GetFilteredAndOrderData(List<RegisterCertificateView> inputList, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            // This is the same in-memory filtering and sorting as in CertificateIssueViewWebDAO:
            // filter first, then sort, returned as a list.
            return inputList
               .WhereDynamic(searchBy, searchByType)
               .OrderDynamic(sortBy, defaultSortBy)
               .ToList();
        }
    }
}
