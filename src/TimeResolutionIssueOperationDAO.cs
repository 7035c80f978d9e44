/*
 * Reads and saves time-resolution issue operations for a person, treating the newest operation by
 * OperationDate as the active one. GetActiveCertificate finds it, IsActiveCertificate compares
 * against it and GetActiveCertificateBefore finds the newest other one, while the raw view queries
 * order by DateIssued and then Id instead. GetById, GetByEPGUStatementId and GetActiveCertificate
 * also have the special-document and paid-action DAOs load the same operation id through the
 * shared unit of work. Save copies the series and number of the attached time-resolution document
 * onto the operation before the base save, and GetCategories turns category flags into a
 * comma-separated list.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace IS.DaldeNia.DAL.Certificate
{
    public class TimeResolutionIssueOperationDAO : AbstractOperationDAO<TimeResolutionIssueOperation>
    {
        public TimeResolutionIssueOperationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Queries built on DbSetView load each operation's Inspector with it.
        /// </summary>
        protected override IQueryable<TimeResolutionIssueOperation> DbSetView
        {
            get
            {
                return this.DbSet.Include(x => x.Inspector);
            }
        }

        public override TimeResolutionIssueOperation GetById(long id)
        {
            // Both related DAOs are called with the same id and unit of work before the base
            // lookup returns the operation.
            new OperationSpecialDocumentDAO(this._unitOfWork).Load(id);
            new PaidActionDAO(this._unitOfWork).Load(id);
            return base.GetById(id);
        }

        public TimeResolutionIssueOperation GetByEPGUStatementId(string EPGUStatement_Id)
        {
            // SingleOrDefault gives null when no operation has this statement id, in which case
            // the related loads are skipped, and throws when more than one matches.
            var result = DbSetView.SingleOrDefault(x => x.EPGUStatement_Id == EPGUStatement_Id);
            if (result != null)
            {
                new OperationSpecialDocumentDAO(this._unitOfWork).Load(result.Id);
                new PaidActionDAO(this._unitOfWork).Load(result.Id);
            }
            return result;
        }

        public TimeResolutionIssueOperation GetActiveCertificate(long personNumber)
        {
            // Newest operation of the person by OperationDate, with special documents, inspector,
            // and paid actions with their payments included; null when the person has none.
            var result = this.DbSet
                .Where(x => x.Person.Number == personNumber)
                .Include(x => x.OperationSpecialDocument.Select(e => e.SpecialDocument))
                .Include(x => x.Inspector)
                .Include(x => x.PaidAction.Select(e => e.Payment.Select(r => r.PaidAction)))
                .OrderByDescending(x => x.OperationDate).FirstOrDefault();
            if (result != null)
            {
                new OperationSpecialDocumentDAO(this._unitOfWork).Load(result.Id);
                new PaidActionDAO(this._unitOfWork).Load(result.Id);
            }
            return result;
        }

        public TimeResolutionOperationView GetActiveCertificateView(long personNumber)
        {
            // Same view and order as GetArchive, so the row returned here is the one GetArchive
            // leaves out. TOP 1 keeps SingleOrDefault from throwing, and an empty result gives
            // null.
            return this._unitOfWork.ExecuteQuery<TimeResolutionOperationView>("SELECT TOP 1 * FROM vwTimeResolution WHERE PersonNumber = {0} ORDER BY DateIssued DESC, Id DESC", personNumber).SingleOrDefault();
        }

        public List<TimeResolutionOperationView> GetArchive(long personNumber)
        {
            var list = this._unitOfWork.ExecuteQuery<TimeResolutionOperationView>("SELECT * FROM vwTimeResolution WHERE PersonNumber = {0} ORDER BY DateIssued DESC, Id DESC", personNumber).ToList();
            if (list.Count >= 1)
            {
                // Dropping the first row removes the current entry, so the archive holds only
                // older ones; an empty result stays empty.
                list.Remove(list[0]);
            }
            return list;
        }

        public string GetCategories(TimeResolutionIssueOperation certificate)
        {
            // Categories are appended in the fixed order A, AI, AII, AIII, AIV, B, C, D, E, F,
            // separated by commas without spaces. For example, flags A and C give "A,C", and with
            // no flag set the result stays null rather than empty.
            string categories = null;

            if (certificate.A)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "A";
                else
                    categories = string.Format("{0},{1}", categories, "A");
            }
            if (certificate.AI)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "AI";
                else
                    categories = string.Format("{0},{1}", categories, "AI");
            }
            if (certificate.AII)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "AII";
                else
                    categories = string.Format("{0},{1}", categories, "AII");
            }
            if (certificate.AIII)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "AIII";
                else
                    categories = string.Format("{0},{1}", categories, "AIII");
            }
            if (certificate.AIV)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "AIV";
                else
                    categories = string.Format("{0},{1}", categories, "AIV");
            }
            if (certificate.B)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "B";
                else
                    categories = string.Format("{0},{1}", categories, "B");
            }
            if (certificate.C)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "C";
                else
                    categories = string.Format("{0},{1}", categories, "C");
            }
            if (certificate.D)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "D";
                else
                    categories = string.Format("{0},{1}", categories, "D");
            }
            if (certificate.E)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "E";
                else
                    categories = string.Format("{0},{1}", categories, "E");
            }
            if (certificate.F)
            {
                if (string.IsNullOrEmpty(categories))
                    categories = "F";
                else
                    categories = string.Format("{0},{1}", categories, "F");
            }

            return categories;
        }

        public TimeResolutionIssueOperation GetActiveCertificateBefore(long Id)
        {
            try
            {
                // Single throws InvalidOperationException when no operation or person has the id,
                // and that case returns null through the catch below.
                var activeCertificate = this.DbSetView.Single(x => x.Id == Id);
                var person = this._unitOfWork.DbSet<Platform.Core.Data.Person>().Single(x => x.Id == activeCertificate.Person_Id);
                // Returns the person's newest operation by OperationDate other than this one,
                // matched by person number, or null when there is none.
                return this.DbSetView.Where(x => x.Person.Number == activeCertificate.Person.Number && x.Id != Id).OrderByDescending(x => x.OperationDate).FirstOrDefault();
            }
            catch (InvalidOperationException)
            {
                return null;

            }
            catch (ArgumentNullException)
            {
                return null;
            }

        }

        public bool IsActiveCertificate(long id)
        {
            // Single throws when no operation has the id, and Value throws when the person has no
            // number; neither is caught here.
            var operation = this._unitOfWork.DbSet<TimeResolutionIssueOperation>().Include(x => x.Person).Single(x => x.Id == id);
            var personNumber = operation.Person.Number;
            TimeResolutionIssueOperation activeIssueOperation = GetActiveCertificate(personNumber.Value);
            // True only when this id is the person's newest operation by OperationDate, as
            // GetActiveCertificate picks it.
            return this._unitOfWork.DbSet<TimeResolutionIssueOperation>().Single(x => x.Id == id).Id == activeIssueOperation.Id;
        }

        public override void Save(TimeResolutionIssueOperation operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            // The type id is read from SpecialDocumentType_Id when set and from the
            // SpecialDocumentType navigation otherwise, so documents with only the navigation set
            // still match.
            var operationSpecialDocument = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id.HasValue ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == Platform.Core.Data.Consts.PlatformSpecialDocumentTypeConsts.TimeResolution).FirstOrDefault();
            if (operationSpecialDocument != null && operationSpecialDocument.SpecialDocument != null && operationSpecialDocument.SpecialDocument.SpecialDocumentBlock != null)
            {
                operation.TimeResolutionSerie = operationSpecialDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.TimeResolutionNumber = operationSpecialDocument.SpecialDocument.Number;
            }
            else
            {
                // Without a complete time-resolution document the copied series and number are
                // cleared, so values from an earlier save do not remain.
                operation.TimeResolutionSerie = null;
                operation.TimeResolutionNumber = null;
            }
            base.Save(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, isTrackerEnabled);
        }

        public Platform.Core.Data.Inspector GetInspectorOnIdOperation(long id)
        {
            // Projects only the inspector of the operation; Single throws when no operation has
            // the id.
            return this.DbSet.Where(x => x.Id == id).Select(x => x.Inspector).Single();
        }
    }
}
