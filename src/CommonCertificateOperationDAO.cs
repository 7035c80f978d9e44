/*
 * Reads, writes and reports on certificate issue operations, and keeps two kinds apart:
 * CertificateIssueOperation and TempCertificateIssueOperation, chosen by a boolean on most
 * methods. Entity queries go through DbSetView or DbSet from the base DAO. Register and report
 * queries send raw SQL to database views and functions through the shared unit of work. Several
 * methods create sibling DAOs on that same unit of work, so everything they load, change or delete
 * lives in one context. Operations such as Rollback therefore rely on a fixed order of changes and
 * commits.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.DAL.Exam;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;
using System.Linq;
using System.Text;
using IS.DaldeNia.Core.Data.Domain.Certificate;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Certificate
{
    /// <summary>
    /// Typed to the common base of both certificate kinds, so one DAO serves both; deletes are sent
    /// on to the kind-specific DAO.
    /// </summary>
    public class CommonCertificateOperationDAO : AbstractOperationDAO<CommonCertificateOperation>
    {
        /// <summary>
        /// The unit of work is handed to the base class and exposed to this class as _unitOfWork,
        /// which every helper DAO created here also receives.
        /// </summary>
        public CommonCertificateOperationDAO(UnitOfWorkBase context)
            : base(context)
        { }

        /// <summary>
        /// Base query for the lookups in this class that use it. It eagerly includes special
        /// documents, the submitted document and the inspector, so callers can read those
        /// navigations without further loading.
        /// </summary>
        protected override IQueryable<CommonCertificateOperation> DbSetView
        {
            get
            {
                // OfType narrows the operation set to common certificate operations, so other
                // operation types never come back from DbSetView.
                return DbSet.OfType<CommonCertificateOperation>().Include(x => x.OperationSpecialDocument)
                                                        .Include(x => x.SubmittedDocument)
                                                        .Include(x => x.Inspector);
            }
        }

        /// <summary>
        /// Calls Load on two helper DAOs that share this unit of work before the base lookup, so
        /// whatever they bring into the context is there when the operation is returned.
        /// </summary>
        public override CommonCertificateOperation GetById(long id)
        {
            // Must run before base.GetById; reordering these calls changes what is already in the
            // context when the entity comes back.
            var specialDocumentDAL = new OperationSpecialDocumentDAO(_unitOfWork);
            specialDocumentDAL.Load(id);

            var paidActionDAL = new PaidActionDAO(_unitOfWork);
            paidActionDAL.Load(id);

            // Returns whatever the base lookup yields for this id once both loads are done.
            return base.GetById(id);
        }

        /// <summary>
        /// Looks up the operation tied to an external statement id and, when found, runs the same
        /// two helper loads as GetById.
        /// </summary>
        public CommonCertificateOperation GetByEPGUStatementId(string EPGUStatement_Id)
        {
            // SingleOrDefault gives null when nothing matches and throws InvalidOperationException
            // if two or more operations carry the same statement id.
            CommonCertificateOperation result = DbSetView.SingleOrDefault(x => x.EPGUStatement_Id == EPGUStatement_Id);

            // The helper loads need the operation's Id, so they are skipped when nothing was found
            // and null is returned as is.
            if (result != null)
            {
                var specialDocumentDAL = new OperationSpecialDocumentDAO(_unitOfWork);
                var paidActionDAL = new PaidActionDAO(_unitOfWork);

                specialDocumentDAL.Load(result.Id);
                paidActionDAL.Load(result.Id);
            }
            return result;
        }    

        /// <summary>
        /// Several operations can share a serie and number, so the newest by OperationDate wins;
        /// null when none match.
        /// </summary>
        public CommonCertificateOperation GetBySerieAndNumber(string serie, int number)
        {
            return DbSetView.OrderByDescending(x => x.OperationDate).FirstOrDefault(x => x.CertificateSerie == serie && x.CertificateNumber == number);
        }

        /// <summary>
        /// Finds the certificate of the same kind that came before the given one for the same
        /// person. Returns null when the given id or its Person row is missing.
        /// </summary>
        public CommonCertificateOperation GetActiveCertificateBefore(long Id)
        {
                // Single throws InvalidOperationException on zero or several matches; the catch
                // blocks below turn those cases into a null result.
                try
                {
                    // Loaded through DbSetView, so this operation's special documents, submitted
                    // document and inspector come with it.
                    var activeCertificate = DbSetView.Single(x => x.Id == Id);

                    // Fails with InvalidOperationException, and so yields null, when no Person row
                    // matches the certificate's Person_Id.
                    var person = _unitOfWork.DbSet<Person>().Single(x => x.Id == activeCertificate.Person_Id);

                    // Compares the exact runtime type, not `is`. Only CertificateIssueOperation
                    // takes the first branch; every other type searches
                    // TempCertificateIssueOperation. Both queries exclude the given Id and keep
                    // operations dated on or before it, newest first. For dates 2020, 2021 and
                    // 2022 with the given one at 2022, the 2021 operation is returned.
                    if (activeCertificate.GetType() == typeof(CertificateIssueOperation))

                        return DbSet.OfType<CertificateIssueOperation>().Where(x => x.Person.Number == activeCertificate.Person.Number && x.Id != Id && x.OperationDate <= activeCertificate.OperationDate)
                                                                 .OrderByDescending(x => x.OperationDate)
                                                                 .Include(x => x.OperationSpecialDocument.Select(e => e.SpecialDocument.SpecialDocumentBlock.Subtype))
                                                                 .Include(x => x.SubmittedDocument)
                                                                 .Include(x => x.Inspector)
                                                                 .FirstOrDefault();
                    else
                        return DbSet.OfType<TempCertificateIssueOperation>().Where(x => x.Person.Number == activeCertificate.Person.Number && x.Id != Id && x.OperationDate <= activeCertificate.OperationDate)
                                                                 .OrderByDescending(x => x.OperationDate)
                                                                 .Include(x => x.OperationSpecialDocument.Select(e => e.SpecialDocument.SpecialDocumentBlock.Subtype))
                                                                 .Include(x => x.SubmittedDocument)
                                                                 .Include(x => x.Inspector)
                                                                 .FirstOrDefault();
                }
                catch (InvalidOperationException)
                {
                    // No match or more than one match from Single ends here.
                    return null;
                }
                catch (ArgumentNullException)
                {
                    // An ArgumentNullException from any of the calls in the try block is also
                    // reported as no previous certificate.
                    return null;
                }
        }
        
        /// <summary>
        /// Joins the set flags with commas in a fixed order: A, AI, AII, AIII, AIV, B, C, D, E, F.
        /// </summary>
        public string GetCategories(CommonCertificateOperation certificate)
        {
            // Stays null when no flag is set, so callers get null rather than an empty string.
            string retVal = null;

            // Each block below appends its code, or starts the string if it is still empty. With A
            // and C set, the result is "A,C"; with only B set, it is "B".
            if (certificate.A)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "A";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "A");
                }
            }
            if (certificate.AI)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "AI";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "AI");
                }
            }
            if (certificate.AII)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "AII";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "AII");
                }
            }
            if (certificate.AIII)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "AIII";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "AIII");
                }
            }
            if (certificate.AIV)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "AIV";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "AIV");
                }
            }
            if (certificate.B)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "B";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "B");
                }
            }
            if (certificate.C)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "C";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "C");
                }
            }
            if (certificate.D)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "D";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "D");
                }
            }
            if (certificate.E)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "E";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "E");
                }
            }
            if (certificate.F)
            {
                if (string.IsNullOrEmpty(retVal))
                {
                    retVal = "F";
                }
                else
                {
                    retVal = string.Format("{0},{1}", retVal, "F");
                }
            }
            // Order follows the checks above, not the order in which the flags were set.
            return retVal;
        }

        /// <summary>
        /// Returns a two-element list holding the block's serie, then the document number, or an
        /// empty list when no special document is linked to the operation.
        /// </summary>
        public List<object> GetSerieAndNumber(long id)
        {
            var result = new List<object>();
            // All links for the operation are read, but only the first one the query returns is
            // used; no ordering is applied.
            var operationSpecialDocuments = _unitOfWork.DbSet<OperationSpecialDocument>().Where(x => x.Operation_Id == id).ToList();
            SpecialDocument specialDocument = null;
            if (operationSpecialDocuments.Count > 0)
            {
                // The link's own Id, not the document's, is used to find the special document that
                // owns it.
                var operationSpecialDocumentId = operationSpecialDocuments.FirstOrDefault().Id;
                // Includes SpecialDocumentBlock because the serie is read from it below.
                specialDocument = _unitOfWork.DbSet<SpecialDocument>()
                                                   .Include(x => x.SpecialDocumentBlock)
                                                   .FirstOrDefault(x => x.OperationSpecialDocument.Where(e => e.Id == operationSpecialDocumentId).Count() > 0);
            }
            // Also covers the case where the link exists but no owning document is found; the list
            // then stays empty.
            if (specialDocument != null)
            {
                result.Add(specialDocument.SpecialDocumentBlock.Serie);
                result.Add(specialDocument.Number);
            }
            return result;
        }

        /// <summary>
        /// History of one person's certificates of the chosen kind, newest first, without the
        /// current one.
        /// </summary>
        public List<CommonCertificateOperation> GetArchive(long personNumber, bool isCertificate)
        {
            List<CommonCertificateOperation> list;
            // isCertificate chooses the permanent kind; false chooses the temporary kind.
            if (isCertificate)
            {
                list = DbSet.OfType<CertificateIssueOperation>().Where(x => x.Person.Number == personNumber)
                                                            .Include(x => x.Inspector)
                                                            .OrderByDescending(x => x.OperationDate).ToList<CommonCertificateOperation>();
            }
            else
            {
                list = DbSet.OfType<TempCertificateIssueOperation>().Where(x => x.Person.Number == personNumber)
                                                            .Include(x => x.Inspector)
                                                            .OrderByDescending(x => x.OperationDate).ToList<CommonCertificateOperation>();
            }
            // The first element is the newest, i.e. the one GetActiveCertificate returns, so
            // dropping it leaves only past certificates. An empty list is returned unchanged.
            if (list.Count >= 1)
            {
                list.Remove(list[0]);
            }
            return list;
        }

        /// <summary>
        /// Same history as GetArchive, but read as flat rows from the certificate views rather than
        /// as entities.
        /// </summary>
        public List<CertificateIssueView> GetArchiveView(long personNumber, bool isCertificate)
        {
            List<CertificateIssueView> list;
            if (isCertificate)
            {
                // Placeholder {0} is filled from personNumber. The temporary view's query also
                // selects StartDate.
                list = _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT [Type],[IsCertificate],[Serie],[Number],[Categories],[DateIssued],[EndDate],[Id] ,[NumberMedical],[IssuedMedical],[DateIssuedMedical] ,[PersonId] ,[PersonNumber],[Inspectorate_Id] FROM vwCertificate WHERE PersonNumber = {0} ORDER BY DateIssued DESC", personNumber).ToList();
            }
            else
            {
                list = _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT [Type], [IsCertificate], [Serie], [Number], [Categories], [DateIssued], [StartDate], [EndDate], [Id], [NumberMedical], [IssuedMedical], [DateIssuedMedical], [PersonId], [PersonNumber], [Inspectorate_Id] FROM vwTempCertificate WHERE PersonNumber = {0} ORDER BY DateIssued DESC", personNumber).ToList();
            }
            // As in GetArchive, the newest row is removed so only older certificates remain.
            if (list.Count >= 1)
            {
                list.Remove(list[0]);
            }
            return list;
        }

        /// <summary>
        /// Newest certificate of the chosen kind for a person by OperationDate, with inspector and
        /// special documents included; null when the person has none.
        /// </summary>
        public CommonCertificateOperation GetActiveCertificate(long personNumber, bool isCertificate)
        {
            // Reads every Category row into the unit of work before the certificate query; the
            // returned list itself is discarded.
            _unitOfWork.DbSet<Category>().ToList();
            // isCertificate true selects permanent certificates, false selects temporary ones.
            if (isCertificate)
            {
                return DbSet.OfType<CertificateIssueOperation>().Where(x => x.Person.Number == personNumber)
                                                            .Include(x => x.Inspector)
                                                            .OrderByDescending(x => x.OperationDate)
                                                            .Include(x => x.OperationSpecialDocument.Select(e => e.SpecialDocument.SpecialDocumentBlock.Subtype))
                                                            .FirstOrDefault();
            }
            else
            {
                return DbSet.OfType<TempCertificateIssueOperation>().Where(x => x.Person.Number == personNumber)
                                                            .Include(x => x.Inspector)
                                                            .OrderByDescending(x => x.OperationDate)
                                                            .Include(x => x.OperationSpecialDocument.Select(e => e.SpecialDocument.SpecialDocumentBlock.Subtype))
                                                            .FirstOrDefault();
            }
        }

        /// <summary>
        /// View-based form of GetActiveCertificate that also returns special notes and pause dates.
        /// </summary>
        public CertificateIssueView GetActiveCertificateView(long personNumber, bool isCertificate)
        {
            // TOP 1 caps the result at one row, so SingleOrDefault returns that row or null and
            // never throws for too many rows.
            if (isCertificate)
            {
                return _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT TOP 1 [Type],[IsCertificate],[Serie],[Number],[Categories],[DateIssued],[EndDate],[Id] ,[NumberMedical],[IssuedMedical],[DateIssuedMedical] ,[PersonId] ,[PersonNumber],[Inspectorate_Id],[SpecialNotes],[PauseBegin],[PauseEnd] FROM vwCertificate WHERE PersonNumber = {0} ORDER BY DateIssued DESC", personNumber).SingleOrDefault();
            }
            else
            {
                return _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT TOP 1 [Type],[IsCertificate],[Serie],[Number],[Categories],[DateIssued],[StartDate],[EndDate],[Id] ,[NumberMedical],[IssuedMedical],[DateIssuedMedical] ,[PersonId] ,[PersonNumber],[Inspectorate_Id],[SpecialNotes],[PauseBegin],[PauseEnd] FROM vwTempCertificate WHERE PersonNumber = {0} ORDER BY DateIssued DESC", personNumber).SingleOrDefault();
            }
        }

        /// <summary>
        /// Reads straight from DbSet, so none of the includes from DbSetView are applied.
        /// </summary>
        public CommonCertificateOperation  GetCertificateView(long id)
        {
            return DbSet.OfType<CommonCertificateOperation>().Where(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Picks one certificate row of the chosen kind, joined with the inspectorate name.
        /// </summary>
        public CertificateIssueView GetActiveCertificateBeforeView(long personNumber, bool isCertificate, bool isActive, DateTime? operationDate)
        {
            CertificateIssueView result = null;
                // When isActive is false, the newest certificate issued strictly before
                // operationDate is taken. A certificate issued at exactly operationDate is
                // excluded.
                if (!isActive)
                {
                    if (isCertificate)
                    {
                        result = _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT TOP 1 c.*,i.Name AS InspectorateName FROM vwCertificate c JOIN InspectorateSet i ON i.Id = c.Inspectorate_Id WHERE c.PersonNumber = {0} AND DateIssued < {1} ORDER BY DateIssued DESC", personNumber, operationDate).SingleOrDefault();
                    }
                    else
                    {
                        result = _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT TOP 1 c.*,i.Name AS InspectorateName FROM vwTempCertificate c JOIN InspectorateSet i ON i.Id = c.Inspectorate_Id WHERE c.PersonNumber = {0} AND DateIssued < {1} ORDER BY DateIssued DESC", personNumber, operationDate).SingleOrDefault();
                    }
                }
                else
                {
                    // When isActive is true, operationDate is ignored and the newest certificate
                    // overall is taken.
                    if (isCertificate)
                    {
                        result = _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT TOP 1 c.*,i.Name AS InspectorateName FROM vwCertificate c JOIN InspectorateSet i ON i.Id = c.Inspectorate_Id WHERE c.PersonNumber = {0} ORDER BY c.DateIssued DESC", personNumber).SingleOrDefault();
                    }
                    else
                    {
                        result = _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT TOP 1 * FROM vwTempCertificate WHERE PersonNumber = {0} ORDER BY DateIssued DESC", personNumber).SingleOrDefault();
                    }
                }
            return result;

        }

        /// <summary>
        /// The isActive flag is passed as GetActiveCertificate's isCertificate argument, so true
        /// means the permanent kind.
        /// </summary>
        public CommonCertificateOperation GetBeforeActiveCertificate(long personNumber, bool isActive)
        {
            // Requires the person to have at least one certificate of that kind; a null from
            // GetActiveCertificate would be dereferenced here.
            return GetActiveCertificateBefore(GetActiveCertificate(personNumber, isActive).Id);
        }

        /// <summary>
        /// Removes the person's newest certificate of the chosen kind and its register entries. The
        /// isActive flag again acts as isCertificate.
        /// </summary>
        public void Rollback(long personNumber, bool isActive)
        {
            // No null check follows, so the person must have a certificate of this kind.
            var activeCertificate = GetActiveCertificate(personNumber, isActive);

            var examineeExamDAL = new ExamineeExamDAO(_unitOfWork);

            // Exam results linked to the certificate are unlinked, not deleted, so they stay on
            // record once the operation is gone.
            var examineeExamList = examineeExamDAL.GetExamineeExamByOperationId(activeCertificate.Id);

            foreach (var examineeExam in examineeExamList)
            {
                examineeExam.Operation_Id = null;
            }

            // Removals here are only tracked; the SaveChanges below commits them together with the
            // unlinked exams.
            DeleteCertificateFromSpecialDocumentRegister(activeCertificate);
            // Commits the unlinking and register removals before the charge reference and the
            // operation itself are deleted.
            _unitOfWork.SaveChanges();

            // Runs after the commit above and before the operation row is deleted.
            DeleteGISGMPChargeReference(activeCertificate.Id);

            // Unlike GetActiveCertificateBefore, this uses `is`, so subclasses of
            // CertificateIssueOperation also go to its DAO.
            if (activeCertificate is CertificateIssueOperation)
            {
                new CertificateIssueOperationDAO(_unitOfWork).DeleteAndCommit((CertificateIssueOperation)activeCertificate);
            }
            else
            {
                new TempCertificateIssueOperationDAO(_unitOfWork).DeleteAndCommit((TempCertificateIssueOperation)activeCertificate);
            }

        }
        /// <summary>
        /// Loads the operation first, with its special documents and paid actions, so the right
        /// kind-specific DAO can be chosen. Anything that is not a CertificateIssueOperation goes
        /// to the temporary DAO.
        /// </summary>
        public override void DeleteAndCommit(long id)
        {
            if (GetById(id) is CertificateIssueOperation)
            {
                new CertificateIssueOperationDAO(_unitOfWork).DeleteAndCommit(id);
            }
            else
            {
                new TempCertificateIssueOperationDAO(_unitOfWork).DeleteAndCommit(id);
            }
        }

        /// <summary>
        /// Fills the certificate serie and number from the linked special documents, then saves
        /// through the base Save. errorMessage is set by that call.
        /// </summary>
        public void SaveCertificateOperation(CommonCertificateOperation operation, long personNumber, bool isEdit, out string errorMessage, bool isActive, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id)
        {
            // For each link the type id is read from SpecialDocumentType_Id when set, else from
            // the loaded SpecialDocumentType. Of the links whose type is a certificate or a
            // temporary certificate, only the first is used.
            var serieAndNumber = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id.HasValue ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id)
                    == PlatformSpecialDocumentTypeConsts.Certificate || (x.SpecialDocumentType_Id.HasValue ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.TempCertificateIssueOperation).FirstOrDefault();


            // The serie comes from the document's block and the number from the document, so both
            // navigations must be loaded on the matching link.
            if (serieAndNumber != null)
            {
                operation.CertificateSerie = serieAndNumber.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.CertificateNumber = serieAndNumber.SpecialDocument.Number;
            }
            else
            {
                // With no matching document, both fields are cleared, so editing away the document
                // also removes the serie and number.
                operation.CertificateSerie = null;
                operation.CertificateNumber = null;
            }

            // On create, OperationType_Id must have a value, or .Value throws
            // InvalidOperationException.
            if (!isEdit)
            {
                // Attaches the full OperationType entity read through OperationTypeDAO on the same
                // unit of work.
                operation.OperationType = new OperationTypeDAO(_unitOfWork).GetById(operation.OperationType_Id.Value);
            }

            // Captured before Save, which can assign the new Id; afterwards a new operation could
            // no longer be told apart.
            var isNew = operation.Id == 0;

            // Inspector_Id must be set, since .Value is read. The final true is passed through to
            // the base Save.
            Save(operation, operation.Inspector_Id.Value, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, true);

            // Only for operations that already existed and still have a positive Id after saving.
            if (!isNew && operation.Id > 0)
            {
                // Sets Id to itself, so no data changes, but the row in
                // OperationSet_CertificateIssueOperation is still written by an UPDATE.
                _unitOfWork.ExecuteCommand("UPDATE OperationSet_CertificateIssueOperation SET Id = Id WHERE Id = {0}", operation.Id);
            }
        }

        /// <summary>
        /// Reads one register row by Id from the permanent or temporary register view.
        /// </summary>
        public RegisterCertificateView GetView(bool IsTempCertificate, long Id)
        {
            // Single throws when the Id is missing from the chosen view or appears more than once.
            if (!IsTempCertificate)
                return _unitOfWork.ExecuteQuery<RegisterCertificateView>("Select * From vwRegisterCertificate  where Id ={0}", Id).Single();
            else
                return _unitOfWork.ExecuteQuery<RegisterCertificateView>("Select * From vwRegisterTempCertificate  where Id ={0}", Id).Single();
        }

        /// <summary>
        /// Every row of the actual-certificate register view, with no filter.
        /// </summary>
        public List<RegisterCertificateView> GetAllRegisterCertificateActual()
        {
            return _unitOfWork.ExecuteQuery<RegisterCertificateView>("Select * From vwRegisterCertificateActual").ToList();
        }

        /// <summary>
        /// Builds a register search over the chosen view from optional filters. A null or empty
        /// filter is left out of the WHERE clause. searchResults of -1 means no row limit.
        /// </summary>
        public List<RegisterCertificateView> GetRegisterCertificate(bool IsTempCertificate, DateTime? startDate, DateTime? endDate,
            string name,
             string serNum, int? currentInsp, bool isLastCertificate, string serNumPerson, string issueReason, string categories, bool isCalledForRegister = false, int searchResults = -1)
        {
            // Passed through DateHelper's StartOfDay and EndOfDay before use; the SQL below treats
            // a null bound as open.
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);
            var result = new List<RegisterCertificateView>();
            // Gathers the category conditions; only these fixed fragments, not the caller's
            // string, end up in the SQL.
            var strbCat = new StringBuilder();

            // categories is only searched for tokens wrapped in percent signs, such as "%B%".
            // Because of the closing percent, "%A%" does not match inside "%AI%".
            if (categories != null)
            {
                // Each condition matches a code at the end of the stored list or followed by a
                // comma. For example '%A' matches "B,A" and '%A,%' matches "A,C".
                if (categories.Contains("%A%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%A' OR Categories LIKE '%A,%')");
                }
                if (categories.Contains("%AI%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%AI' OR Categories LIKE '%AI,%')");
                }
                if (categories.Contains("%AII%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%AII' OR Categories LIKE '%AII,%')");
                }
                if (categories.Contains("%AIII%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%AIII' OR Categories LIKE '%AIII,%')");
                }
                if (categories.Contains("%AIV%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%AIV' OR Categories LIKE '%AIV,%')");
                }
                if (categories.Contains("%B%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%B' OR Categories LIKE '%B,%')");
                }
                if (categories.Contains("%C%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%C' OR Categories LIKE '%C,%')");
                }
                if (categories.Contains("%D%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%D' OR Categories LIKE '%D,%')");
                }
                if (categories.Contains("%E%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%E' OR Categories LIKE '%E,%')");
                }
                if (categories.Contains("%F%"))
                {
                    strbCat.Append(" AND (Categories LIKE '%F' OR Categories LIKE '%F,%')");
                }
            }
            // Each fragment starts with " AND ", exactly five characters, so removing them from
            // the front leaves a condition list that starts with "(". With "%B%" and "%C%" the
            // text becomes "(Categories LIKE '%B' …) AND (Categories LIKE '%C' …)".
            if (strbCat.Length >= 5)
            {
                strbCat.Remove(0, 5);
            }
            // categories now holds the SQL fragment, or an empty string when no token was found,
            // which drops the category clause below.
            categories = strbCat.ToString();

            // Without an inspector code, placeholders run {0} start, {1} end, {2} name, {3}
            // serNum, {4} serNumPerson, {5} issueReason. With one, {2} is currentInsp and the rest
            // shift by one.
            if (!currentInsp.HasValue)
            {
                // BETWEEN ISNULL({0}, OperationDate) makes a null bound fall back to the row's own
                // date, so that side always passes; with both null every date matches.
                // isLastCertificate picks the actual-certificate view only for permanent
                // certificates.
                if (!IsTempCertificate)

                    result.AddRange(_unitOfWork.ExecuteQuery<RegisterCertificateView>("SELECT " +
                                                                                (searchResults != -1 ? ("TOP(" + searchResults + ")") : "")
                                                                    + " *  FROM " + (isLastCertificate ? "vwRegisterCertificateActual" : "vwRegisterCertificate") + " where OperationDate " +
                                                                    "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate)"
                                                                    + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({2}))+'%'")
                                                                    + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                                    + (string.IsNullOrWhiteSpace(serNumPerson) ? "" : " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({4}))+'%' ")
                                                                    + (string.IsNullOrWhiteSpace(issueReason) ? "" : " AND ReasonIssued LIKE  '%'+LTRIM(RTRIM({5}))+'%' ")
                                                                    + (!string.IsNullOrWhiteSpace(categories) ? " AND (" + categories + ")" : string.Empty)
                                                                    + " order by OperationDate,SerieNumber", startDate, endDate, name, serNum, serNumPerson, issueReason).ToList());
                else

                    result.AddRange(_unitOfWork.ExecuteQuery<RegisterCertificateView>("SELECT " +
                                                    (searchResults != -1 ? ("TOP(" + searchResults + ")") : "")
                                                    + " * FROM vwRegisterTempCertificate  where OperationDate " +
                                                 "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate)"
                                                 + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({2}))+'%'")
                                                 + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                 + (string.IsNullOrWhiteSpace(serNumPerson) ? "" : " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({4}))+'%' ")
                                                 + (string.IsNullOrWhiteSpace(issueReason) ? "" : " AND ReasonIssued LIKE  '%'+LTRIM(RTRIM({5}))+'%' ")
                                                 + (!string.IsNullOrWhiteSpace(categories) ? " AND (" + categories + ")" : string.Empty)
                                                                    + "  order by OperationDate,SerieNumber", startDate, endDate, name, serNum, serNumPerson, issueReason).ToList());
            }
            else
            {
                // Same query as above plus CodeInsp = currentInsp. The argument list puts
                // currentInsp third, matching {2}.
                if (!IsTempCertificate)

                    result.AddRange(_unitOfWork.ExecuteQuery<RegisterCertificateView>("SELECT  "

                                                 + (searchResults != -1 ? ("TOP(" + searchResults + ")") : "")
                                                                                    + " * FROM " + (isLastCertificate ? "vwRegisterCertificateActual" : "vwRegisterCertificate") + "  where OperationDate " +
                                                                              "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate) AND CodeInsp= {2} "
                                                                              + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                                              + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'")
                                                                              + (string.IsNullOrWhiteSpace(serNumPerson) ? "" : " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({5}))+'%' ")
                                                                              + (string.IsNullOrWhiteSpace(issueReason) ? "" : " AND ReasonIssued LIKE  '%'+LTRIM(RTRIM({6}))+'%' ")
                                                                              + (!string.IsNullOrWhiteSpace(categories) ? " AND (" + categories + ")" : string.Empty)
                                                                    + " order by OperationDate,SerieNumber", startDate, endDate, currentInsp, name, serNum, serNumPerson, issueReason).ToList());
                else

                    result.AddRange(_unitOfWork.ExecuteQuery<RegisterCertificateView>("SELECT " +

                                                 (searchResults != -1 ? ("TOP(" + searchResults + ")") : "")
                                                                                    + " * FROM vwRegisterTempCertificate  where OperationDate " +
                                                 "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate) AND CodeInsp={2} "
                                                 + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                 + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'")
                                                 + (string.IsNullOrWhiteSpace(serNumPerson) ? "" : " AND SerieNumberPassport LIKE '%'+LTRIM(RTRIM({5}))+'%' ")
                                                 + (string.IsNullOrWhiteSpace(issueReason) ? "" : " AND ReasonIssued LIKE  '%'+LTRIM(RTRIM({6}))+'%' ")
                                                 + (!string.IsNullOrWhiteSpace(categories) ? " AND (" + categories + ")" : string.Empty)
                                                                    + " order by OperationDate,SerieNumber", startDate, endDate, currentInsp, name, serNum, serNumPerson, issueReason).ToList());
            }

            return result;
        }

        /// <summary>
        /// Per-month certificate counts from a database table function. Start date, end date and
        /// inspectorate id are passed in that order, and the inspectorate id may be null.
        /// </summary>
        public List<RegisterCertificateMonthView> GetCountRegisterCertificateByMonth(bool IsTempCertificate, DateTime startDate, DateTime endDate, long? inspectorate_Id)
        {
            // Here true selects the temporary function; GetCountRegisterCertificateByYear tests
            // the flag the other way round to reach the same mapping.
            if (IsTempCertificate)
            {
                return _unitOfWork.ExecuteQuery<RegisterCertificateMonthView>(@"SELECT MONTH(CurrentMonth) as Month, YEAR(CurrentMonth) as Year, CertificatesCount
                            from fnGetRegisterTempCertificateByMonth({0},{1},{2})", startDate, endDate, inspectorate_Id).ToList();
            }
            else
            {
                return _unitOfWork.ExecuteQuery<RegisterCertificateMonthView>(@"SELECT MONTH(CurrentMonth) as Month, YEAR(CurrentMonth) as Year, CertificatesCount
                            from fnGetRegisterCertificateByMonth({0},{1},{2})", startDate, endDate, inspectorate_Id).ToList();
            }
        }

        /// <summary>
        /// Per-year counts from the yearly table functions. Month is still projected from
        /// CurrentYear into the same view type.
        /// </summary>
        public List<RegisterCertificateMonthView> GetCountRegisterCertificateByYear(bool IsTempCertificate, DateTime startDate, DateTime endDate, long? inspectorate_Id)
        {
            if (!IsTempCertificate)
            {
                // OrderBy runs after ExecuteQuery, so rows are sorted by Year in memory.
                return _unitOfWork.ExecuteQuery<RegisterCertificateMonthView>(@"SELECT MONTH(CurrentYear) as Month, YEAR(CurrentYear) as Year, CertificatesCount
                            from fnGetRegisterCertificateByYear({0},{1}, {2})", startDate, endDate, inspectorate_Id).OrderBy(x => x.Year).ToList();
            }
            else
            {
                return _unitOfWork.ExecuteQuery<RegisterCertificateMonthView>(@"SELECT MONTH(CurrentYear) as Month, YEAR(CurrentYear) as Year, CertificatesCount
                            from fnGetRegisterTempCertificateByYear({0},{1},{2})", startDate, endDate, inspectorate_Id).OrderBy(x => x.Year).ToList();
            }
        }

        /// <summary>
        /// Register rows of certificates that have no end date, ended before foundDate, or are
        /// marked invalid; name and serNum filters are optional.
        /// </summary>
        public List<RegisterCertificateView> GetRegisterCertificateOverdue(
            DateTime foundDate,
            string name,
            string serNum, int? currentInsp)
        {
            var result = new List<RegisterCertificateView>();

            // Without an inspector, placeholders are {0} foundDate, {1} name, {2} serNum. With
            // one, currentInsp becomes {1} and the others shift.
            if (!currentInsp.HasValue)
            {
                // IsNotValid is selected again under the alias IsInvalid for the view type, and
                // EndDate < {0} is a strict comparison, so a certificate ending at foundDate
                // counts as still valid.
                result.AddRange(_unitOfWork.ExecuteQuery<RegisterCertificateView>("Select *,IsNotValid AS IsInvalid  From vwInvalidCertificate  where (EndDate IS NULL OR EndDate< {0} OR IsNotValid=1) "
                                                                + (string.IsNullOrEmpty(name) ? "" : " AND FullName LIKE '%'+LTRIM(RTRIM({1}))+'%'")
                                                                + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({2}))+'%'")
                                                                + " order by OperationDate,SerieNumber", foundDate, name, serNum).ToList());
            }
            else
            {
                // The argument order foundDate, currentInsp, name, serNum matches the placeholders
                // {0} to {3} used here.
                result.AddRange(_unitOfWork.ExecuteQuery<RegisterCertificateView>("Select *,IsNotValid AS IsInvalid From vwInvalidCertificate  where (EndDate IS NULL OR EndDate< {0} OR IsNotValid=1)  AND  CodeInsp={1} "
                    + (string.IsNullOrEmpty(name) ? "" : " AND FullName LIKE '%'+LTRIM(RTRIM({2}))+'%'")
                                                                                 + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                                + " order by OperationDate,SerieNumber", foundDate, currentInsp, name, serNum).ToList());
            }
            return result;
        }

        /// <summary>
        /// One row from the invalid-certificate view, or null when the Id is not there.
        /// </summary>
        public RegisterCertificateView GetView(long Id)
        {
            return _unitOfWork.ExecuteQuery<RegisterCertificateView>("Select * From vwInvalidCertificate  where Id ={0}", Id).SingleOrDefault();
        }

        /// <summary>
        /// One page of register rows and, through count, the total number of rows matching the same
        /// filters before paging.
        /// </summary>
        public List<RegisterCertificateView> GetWithPaging(bool IsTempCertificate, long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, string name, string serNum, int start, int limit, string sort, out int count)
        {
            // Bounds go through DateHelper and may be null; a null bound is open, as in
            // GetRegisterCertificate.
            dateFrom = DateHelper.StartOfDay(dateFrom);
            dateTo = DateHelper.EndOfDay(dateTo);
            string query;
            // Without an inspectorate, the query uses {0} to {3}; with one, Inspectorate_Id is {2}
            // and name and serNum move to {3} and {4}.
            if (!Inspectorate_Id.HasValue)
            {
                // The query holds no ORDER BY, so it can be wrapped as a subquery for COUNT and
                // handed to GetPaging with the sort.
                if (!IsTempCertificate)
                    query = "Select * From vwRegisterCertificate  where OperationDate " +
                                                                              "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate)"
                                                                              + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({2}))+'%'")
                                                                              + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                                              ;
                else
                    query = "Select * From vwRegisterTempCertificate  where OperationDate " +
                                                "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate)"
                                                + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({2}))+'%'")
                                                + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                ;

                // The argument list must line up with the placeholders in query. Unused trailing
                // arguments are passed but not referenced.
                count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", dateFrom, dateTo, name, serNum).First();
                return _unitOfWork.ExecuteQuery<RegisterCertificateView>(GetPaging(query, start, limit, sort), dateFrom, dateTo, name, serNum).ToList();
            }
            else
            {
                // This branch only builds the query; the count and the page are run after the if,
                // with Inspectorate_Id third in the arguments.
                if (!IsTempCertificate)
                    query = "Select * From vwRegisterCertificate  where OperationDate " +
                                                                             "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate) and Inspectorate_Id={2} "
                                                                             + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                                             + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'")
                                                                             ;
                else
                    query = "Select * From vwRegisterTempCertificate  where OperationDate " +
                                                "BETWEEN ISNULL({0}, OperationDate) AND ISNULL({1}, OperationDate) and Inspectorate_Id={2} "
                                                + (string.IsNullOrEmpty(name) ? "" : " AND Fullname LIKE '%'+LTRIM(RTRIM({3}))+'%'")
                                                + (string.IsNullOrEmpty(serNum) ? "" : " AND SerieNumber LIKE '%'+LTRIM(RTRIM({4}))+'%'")
                                                ;
            }
            // Counting the wrapped query first means count reflects all matches, not just the rows
            // on the returned page.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", dateFrom, dateTo, Inspectorate_Id, name, serNum).First();
            return _unitOfWork.ExecuteQuery<RegisterCertificateView>(GetPaging(query, start, limit, sort), dateFrom, dateTo, Inspectorate_Id, name, serNum).ToList();
        }

        /// <summary>
        /// Lists permanent certificate issues of one calendar year that share an exam protocol
        /// number and belong to one inspectorate, as numbered printable rows.
        /// </summary>
        public List<PrintProtocolView> PrintProtocolExam(string number, int year, long? inspectorate_Id = null)
        {
            var list = new List<PrintProtocolView>();
            // The window runs from 1 January 00:00:00 to 31 December 23:59:00; an operation later
            // in that last minute is not included.
            var startDate = new DateTime(year, 1, 1, 0, 0, 0);
            var endDate = new DateTime(year, 12, 31, 23, 59, 0);

            // A null inspectorate_Id falls back to Current.Inspectorate_Id.
            var inspId = inspectorate_Id ?? Current.Inspectorate_Id;

            // Person, inspector and education documents are included because each row below reads
            // all three.
            var operations = _unitOfWork.DbSet<CertificateIssueOperation>()
                .Include(x => x.Person)
                .Include(x => x.Inspector)
                .Include(x => x.EducationDocumentCertificateIssueOperation
                    .Select(e => e.EducationDocument))
                .Where(x => x.OperationDate >= startDate && x.OperationDate <= endDate && x.ExamProtocolNumber == number && x.Inspector.Inspectorate_Id == inspId).ToList();

            // Rows are numbered from 1 in the order the query returns them; no sort is applied.
            var rowNumber = 1;

            foreach (var operation in operations)
            {
                var categories = GetCategories(operation);
                var issueDate = "";
                // The issue date of the first education document is shown, or an empty string when
                // there is none.
                if (operation.EducationDocumentCertificateIssueOperation.FirstOrDefault() != null)
                {
                    issueDate = operation.EducationDocumentCertificateIssueOperation.First().EducationDocument.Issued;
                }

                // Each Person must be a PhysicalPerson with a BirthDate; otherwise the cast or
                // .Value throws.
                list.Add(new PrintProtocolView(rowNumber, operation.Person.Fullname, ((PhysicalPerson)operation.Person).BirthDate.Value, issueDate, categories));

                rowNumber += 1;
            }

            return list;
        }

        /// <summary>
        /// Single throws InvalidOperationException when no operation has this id.
        /// </summary>
        public Inspector GetInspectorOnIdOperation(long id)
        {
            return DbSet.Where(x => x.Id == id).Select(x => x.Inspector).Single();
        }

        /// <summary>
        /// Reads operations whose ids are given as a comma-separated string, going by raw SQL over
        /// the common table joined with OperationSet.
        /// </summary>
        public List<CommonCertificateOperation> GetForExamineeExam(string operationId)
        {
            // Null, empty or blank input returns an empty list without querying.
            if (string.IsNullOrWhiteSpace(operationId))
            {
                return new List<CommonCertificateOperation>();
            }

            var ids = new List<long>();
            // Parts that do not parse as long are skipped. For example "12, x,15" gives the ids 12
            // and 15.
            foreach (var part in operationId.Split(','))
            {
                long value;
                // Trim allows spaces around each id.
                if (long.TryParse(part.Trim(), out value))
                {
                    ids.Add(value);
                }
            }
            // If no part parsed, the SQL would get an empty IN list, so an empty list is returned
            // instead.
            if (ids.Count == 0)
            {
                return new List<CommonCertificateOperation>();
            }

            // Only parsed long values are joined into the IN list, so for 12 and 15 the clause
            // reads "in(12,15)". OperationDate is read from the joined OperationSet row.
            var query = "SELECT *, o.OperationDate FROM OperationSet_CommonCertificateOperation as c join OperationSet o on o.Id = c.Id where c.id in(" + string.Join(",", ids) + ")";
            
            return _unitOfWork.ExecuteQuery<CommonCertificateOperation>(query).ToList();
        }

        /// <summary>
        /// Finds certificate rows whose normalised full name equals newName, returning id,
        /// categories, that name and birth date.
        /// </summary>
        public List<FoundPersonCertView> GetPersonCategories(string newName)
        {
            // The name is stripped of spaces and the characters # _ - ) ( * " and ' and then
            // upper-cased, so "Ab-Cd (E)" becomes "ABCDE"; newName must already be in that form to
            // match. {1} is passed null, so ISNULL falls back to the row's own Inspectorate_Id.
            return _unitOfWork.ExecuteQuery<FoundPersonCertView>(@"Select id, Categories, NameNew, BirthDate from (
                            Select id, Categories,UPPER(
                            REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(Fullname,' ',''),'#',''),'_',''),'-',''),')',''),'(',''),'*',''),'""',''),'''','')) as NameNew,
                            BirthDate
                            from vwRegisterCertificate where Inspectorate_Id=ISNULL({1},Inspectorate_Id)) p
                            where p.NameNew={0}", newName, null).ToList();
        }



        /// <summary>
        /// Returns a bit set for the person's newest certificate of the chosen kind: 1 when it is
        /// in the surrendered register, 2 when it is in the stolen register, 3 for both, 0 for
        /// neither.
        /// </summary>
        public int CheckCertificate(long personNumber, bool isActive)
        {
            // isActive is passed as isCertificate, and the person must have such a certificate,
            // since its Id is read without a null check.
            var certificate = GetActiveCertificate(personNumber, isActive);

            var result = 0;

            // Any number of matching rows sets the bit only once.
            if (_unitOfWork.DbSet<SurrenderedGrz>().Any(x => x.Operation_Id == certificate.Id))
            {
                result++;
            }

            // Adds 2 rather than 1, so the two registers stay distinguishable in the sum.
            if (_unitOfWork.DbSet<StealingSpecialDocument>().Any(x => x.Operation_Id == certificate.Id))
            {
                result += 2;
            }

            return result;
        }



        /// <summary>
        /// Marks the certificate's surrendered and stolen register entries for removal. Nothing is
        /// saved here; Rollback commits with its SaveChanges.
        /// </summary>
        private void DeleteCertificateFromSpecialDocumentRegister(CommonCertificateOperation commonCertificateOperation)
        {
            // SingleOrDefault expects at most one entry per operation and throws
            // InvalidOperationException when there are more.
            var surrendered = _unitOfWork.DbSet<SurrenderedGrz>().Where(x => x.Operation_Id == commonCertificateOperation.Id).SingleOrDefault();

            if (surrendered != null)
            {
                _unitOfWork.DbSet<SurrenderedGrz>().Remove(surrendered);
            }

            // The stolen register is handled independently, so either, both or neither entry may
            // be removed.
            var stolen = _unitOfWork.DbSet<StealingSpecialDocument>().Where(x => x.Operation_Id == commonCertificateOperation.Id).SingleOrDefault();

            if (stolen != null)
            {
                _unitOfWork.DbSet<StealingSpecialDocument>().Remove(stolen);
            }
        }

        /// <summary>
        /// Newest permanent certificate of the person whose name and birth date in vwPersonLight
        /// equal the given values exactly; null when none match.
        /// </summary>
        public CertificateIssueView FindDriverForMpgu(string personFio, DateTime birthDate)
        {
            // TOP(1) with DateIssued DESC keeps only the latest row, so SingleOrDefault cannot
            // meet several rows.
            return _unitOfWork.ExecuteQuery<CertificateIssueView>("SELECT TOP(1) c.* FROM vwCertificate c JOIN vwPersonLight p ON p.Id = c.PersonId WHERE p.Name = {0} AND p.BirthDate = {1} ORDER BY c.DateIssued DESC", personFio, birthDate).SingleOrDefault();
        }
    }
}
