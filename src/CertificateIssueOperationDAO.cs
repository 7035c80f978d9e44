/*
 * Reads certificate-issue operations: by id, person, person number or EPGUStatement_Id, the newest
 * protocol number and a period count per inspectorate, and three expiry-window lists taken by raw
 * SQL from the view vwCertificateActualForGeps. Entity queries use DbSet or the DbSetView
 * override, and the two month-based windows are sized by integer region options. GetById passes
 * its shared unit of work to the related DAOs it calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.Platform.Core.Data;
using System.Data.Entity;
using IS.DaldeNia.DAL.Exam;

namespace IS.DaldeNia.DAL.Certificate
{
    public class CertificateIssueOperationDAO : AbstractOperationDAO<CertificateIssueOperation>
    {
        public CertificateIssueOperationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Narrows the set to CertificateIssueOperation and eagerly loads Inspector;
        /// GetAll(personId) reads through it, while the other queries here use DbSet and declare
        /// their own includes.
        /// </summary>
        protected override IQueryable<CertificateIssueOperation> DbSetView
        {
            get { return DbSet.OfType<CertificateIssueOperation>().Include(x=> x.Inspector); }
        }

        public override CertificateIssueOperation GetById(long id)
        {
            // The four DAO calls after this pass the same id and unit of work, and their return
            // values are not used here; the operation returned is the one from base.GetById.
            var operation = base.GetById(id);
            (new EducationDocumentCertificateIssueOperationDAO(_unitOfWork)).GetAllByCertificateId(id);
            (new OperationSpecialDocumentDAO(_unitOfWork)).Load(id);
            (new PaidActionDAO(_unitOfWork)).Load(id);
            (new SubmittedDocumentDAO(_unitOfWork)).Load(id);
            return operation;
        }

        public CertificateIssueOperation GetOnlyCertificateIssueWithEducationDocument(long id)
        {
            // Single throws when no operation has this id; only the education-document links and
            // their documents are included, not Inspector.
            return
                DbSet.Include(x => x.EducationDocumentCertificateIssueOperation.Select(e => e.EducationDocument))
                    .Single(x => x.Id == id);
        }

        public List<CertificateIssueOperation> GetAll(long personId)
        {
            return DbSetView.Where(x => x.Person_Id == personId).ToList();
        }

        public List<CertificateIssueOperation> GetAllOnPersonNumber(long personNumber)
        {
            return DbSet.Where(x => x.Person.Number == personNumber).Include(x => x.Inspector.Inspectorate).ToList();
        }


        public string GetLastNumberProtocol()
        {
            // Takes the protocol number of the newest operation by OperationDate within the
            // current inspectorate; with no operations it returns null.
            return
                DbSet.OfType<CertificateIssueOperation>().Where(x => x.Inspector.Inspectorate_Id == Current.Inspectorate_Id)
                    .OrderByDescending(x => x.OperationDate)
                    .Select(x => x.ExamProtocolNumber)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Получение количества свидетельств за период
        /// </summary>
        public int GetIssueCountOnPeriod(DateTime beginDate, DateTime endDate, long inspectorate_Id)
        {
            // Both bounds are inclusive and compared as passed, with no day rounding: an endDate
            // of midnight on 31 March leaves out operations later that day.
            return
                DbSet.Where(x => x.Inspector.Inspectorate_Id == inspectorate_Id && 
                                    x.OperationDate >= beginDate && x.OperationDate <= endDate).Count();
        }

        public List<CertificateIssueOperation> GetOperationsByPguId(string pguId)
        {
            return DbSet.Include(x => x.OperationType).Include(x => x.Inspector).Where(x => x.EPGUStatement_Id == pguId).ToList();
        }

        /// <summary>
        /// Список свидетельств, срок действия которых скоро закончится
        /// </summary>
        public List<RegisterCertificateView> GetForGEPSCertificateBeforeExpire()
        {
            // The option value is a number of months, so 3 gives a window from today to the end
            // of the day three months ahead.
            var monthsBeforeEnd = (new Common.RegionOptionDAO(_unitOfWork)).GetIntOption(293);
            var beginDate = DateTime.Now;
            var endDate = beginDate.AddMonths(monthsBeforeEnd);

            return
                _unitOfWork.ExecuteQuery<RegisterCertificateView>("SELECT * FROM vwCertificateActualForGeps " +
                                         "WHERE EndDate >= {0} AND EndDate <= {1} " +
                                         "ORDER BY EndDate", beginDate.StartOfDay(), endDate.EndOfDay()).ToList();

        }

        /// <summary>
        /// Список свидетельств, срок действия которых заканчивается в заданном интервале дней
        /// </summary>
        public List<RegisterCertificateView> GetForGEPSCertificateNotificationByDays(int fromDays, int toDays)
        {
            var today = DateTime.Today;
            // Adding one moves the lower bound to the day after fromDays, and BETWEEN keeps both
            // ends: with 0 and 30, EndDate from tomorrow 00:00 to day 30 at 00:00 matches.
            var fromDate = today.AddDays(fromDays + 1);
            var toDate = today.AddDays(toDays);

            return
                _unitOfWork.ExecuteQuery<RegisterCertificateView>("SELECT * FROM vwCertificateActualForGeps " +
                                         "WHERE EndDate BETWEEN {0} AND {1} " +
                                         "ORDER BY EndDate", fromDate, toDate).ToList();

        }

        /// <summary>
        /// Список свидетельств, срок действия которых истек
        /// </summary>
        public List<RegisterCertificateView> GetForGEPSCertificateExpired()
        {
            // With option 292 at 2 and now 15 May, the window runs from the start of 15 March up
            // to, but not including, the end-of-day value for today.
            var monthAfterEnd = (new Common.RegionOptionDAO(_unitOfWork)).GetIntOption(292);
            var endDate = DateTime.Now;
            var beginDate = endDate.AddMonths(-monthAfterEnd);

            return
                _unitOfWork.ExecuteQuery<RegisterCertificateView>("SELECT * FROM vwCertificateActualForGeps " +
                                         "WHERE EndDate >= {0} AND EndDate < {1} " +
                                         "ORDER BY EndDate", beginDate.StartOfDay(), endDate.EndOfDay()).ToList();

        }

        /// <summary>
        /// Получить идентификатор подтипа свидетельства
        /// </summary>
        public long GetCertificateSubtypeId(long operationId)
        {
            try
            {
                var subtypeId = _unitOfWork.DbSet<OperationSpecialDocument>()
                    .Where(x => x.Operation_Id == operationId &&
                                (x.SpecialDocument.SpecialDocumentBlock.Subtype_Id == 13 ||
                                x.SpecialDocument.SpecialDocumentBlock.Subtype_Id == 27)).Select(x => x.SpecialDocument.SpecialDocumentBlock.Subtype_Id).FirstOrDefault();

                // Subtype_Id is nullable, so when no special document of subtype 13 or 27 is
                // attached, FirstOrDefault yields null and 13 is returned.
                return subtypeId ?? 13;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as ApplicationException carrying the method name, with
                // the original as inner exception.
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

    }
}
