/*
 * Fills a certificate operation object in place from exam, examinee, category and application
 * data, then hands that same object back. SetValuesByExamineeExam chains the fluent setters in a
 * fixed order: operation type first, then protocol, categories, reason, education documents and
 * medical fields. Each setter writes onto the shared _operation and returns the builder, so a
 * later step can overwrite an earlier one. In particular, SetEducationDocuments may replace the
 * operation type that SetOperationType chose. Education documents are looked up through DAOs that
 * share the unit of work passed to the constructor.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Exam;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Certificate
{
    public class CertificateBuilder
    {
        /// <summary>
        /// The operation being filled. Every setter changes this one instance, and both Build and
        /// SetValuesByExamineeExam return it, so the caller's object is modified directly.
        /// </summary>
        private CommonCertificateOperation _operation;
        private UnitOfWorkBase uow;

        public CertificateBuilder(CommonCertificateOperation operation, UnitOfWorkBase unitOfWork)
        {
            _operation = operation;
            uow = unitOfWork;
        }

        /// <summary>
        /// Returns the instance given to the constructor, holding whatever the setters have written
        /// into it so far.
        /// </summary>
        public CommonCertificateOperation Build()
        {
            return _operation;
        }

        public CommonCertificateOperation SetValuesByExamineeExam(IS.DaldeNia.Core.Data.Exam exam, Examinee examinee, bool isHasActiveCertificate, string reasonIssued, long? personNumber, CertificateCategoryStruct categories, string pguId)
        {
            // The order matters. SetOperationType must run before SetEducationDocuments, because
            // the latter can override OperationType_Id with the confirm-course type when an
            // application names a prior certificate. Reversing them would lose that override.
            SetOperationType(isHasActiveCertificate)
                .SetProtocolValues(exam, examinee)
                .SetCategories(categories)
                .SetReasonIssued(reasonIssued)
                .SetEducationDocuments(examinee, pguId, isHasActiveCertificate)
                .SetMedicalValues(examinee);
            return _operation;
        }

        /// <summary>
        /// A non-null typeOperation is used as is. Otherwise an issue operation gets the retained
        /// type when isHasActiveCertificate is true and the first-issue type when it is false. Any
        /// other operation gets the increase type whatever the flag.
        /// </summary>
        public CertificateBuilder SetOperationType(bool isHasActiveCertificate, long? typeOperation = null)
        {
            //получение категории операции, в зависимости от того, есть действующее удостоверение или нет
            if (typeOperation != null)
            {
                _operation.OperationType_Id = typeOperation;
            }
            else
            {
                if (_operation is CertificateIssueOperation)
                {
                    //если операция выдачи, то
                    if (isHasActiveCertificate)
                        //Очередное аттестование (оставление в должности)
                        _operation.OperationType_Id = (long)DaldeNiaOperationTypeEnum.OperationCertificateIssueRetained;
                    else
                        //Первичное аттестование
                        _operation.OperationType_Id = (long)DaldeNiaOperationTypeEnum.OperationCertificateIssueFirst;
                }
                else
                {
                    //Продление, повышение
                    _operation.OperationType_Id = (long)DaldeNiaOperationTypeEnum.OperationCertificateIssueIncrease;
                }
            }

            return this;
        }

        /// <summary>
        /// Copies all nine category values from the struct onto the operation, overwriting any
        /// earlier ones.
        /// </summary>
        public CertificateBuilder SetCategories(CertificateCategoryStruct categories)
        {
            _operation.AI = categories.AI;
            _operation.AII = categories.AII;
            _operation.AIII = categories.AIII;
            _operation.AIV = categories.AIV;
            _operation.B = categories.B;
            _operation.C = categories.C;
            _operation.D = categories.D;
            _operation.E = categories.E;
            _operation.F = categories.F;
            return this;
        }

        public CertificateBuilder SetReasonIssued(string reason)
        {
            _operation.ReasonIssued = reason;
            return this;
        }

        /// <summary>
        /// Устанавливает поля выписки по экзамену
        /// </summary>
        /// <param name="exam">Экзамен</param>
        /// <param name="examinee">Аттестуемый</param>
        /// <returns>CertificateBuilder Текущий построитель выписки</returns>
        public CertificateBuilder SetProtocolValues(IS.DaldeNia.Core.Data.Exam exam, Examinee examinee)
        {
            // A null exam or a null examinee just skips its block and leaves the earlier values on
            // the operation.
            if (exam != null)
            {
                _operation.ExamProtocolDate = exam.ProtocolDate;
                _operation.ExamIssueProtocol = exam.InstitutionName;
                // With an Institution_Id the protocol number is kept as text. Without one it is
                // converted to a long and only its last five digits are kept: 1200345 % 100000 =
                // 345, so leading zeros are lost. Convert.ToInt64 throws on a value it cannot
                // convert.
                _operation.ExamProtocolNumber = exam.Institution_Id != null ? exam.ProtocolNumber.ToString() : (Convert.ToInt64(exam.ProtocolNumber) % 100000).ToString();
            }
            if (examinee != null)
            {
                _operation.MedicalCertificateNumber = examinee.MedicalCertificateNumber;
                _operation.MedicalCertificateIssued = examinee.MedicalCertificateIssued;
                _operation.MedicalCertificateIssueDate = examinee.MedicalCertificateIssueDate;
            }
            return this;
        }

        public CertificateBuilder SetEducationDocuments(Examinee examinee, string pguId, bool isHasActiveCertificate)
        {
            var operation = _operation as CertificateIssueOperation;
            // Only issue operations carry education document links. For any other operation, or
            // for a null examinee, the method returns without touching the operation, so the
            // application data below is not applied either.
            if (operation == null || examinee == null) return this;

         
            var dao = new ExamineeEducationDocumentDAO(uow);
            var docs = dao.Get(examinee.Id, examinee.Institution_Id, examinee.Institution_Guid);
            var educationDocumentDAO = new EducationDocumentDAO(uow);
            foreach (ExamineeEducationDocument doc in docs)
            {
                // Looks up a stored document of this person by a number built as Serie, a space
                // and Number (Serie AB and Number 123 give AB 123), plus type, issuer and
                // categories. Person_Id must already be set on the operation, since .Value throws
                // when it is null.
                var ed = educationDocumentDAO.Get(doc.Serie + " " + doc.Number, doc.Type, doc.Issued, doc.Categories, _operation.Person_Id.Value);
                // A found document is linked only if no existing link matches it on number, type,
                // issuer and categories, so repeated calls do not add it twice. A found document
                // that already matches gets no new link.
                if (ed != null && !operation.EducationDocumentCertificateIssueOperation.Any(x =>
                        x.EducationDocument.Number == doc.Serie + " " + doc.Number
                        && x.EducationDocument.Type == doc.Type
                        && x.EducationDocument.Issued == doc.Issued
                        && x.EducationDocument.Categories == doc.Categories))
                {
                    var newOperationEducationDocument = new EducationDocumentCertificateIssueOperation();
                    newOperationEducationDocument.EducationDocument = ed;
                    operation.EducationDocumentCertificateIssueOperation.Add(newOperationEducationDocument);
                }
                else if (ed == null)
                {
                    ed = new EducationDocument();
                    ed.Categories = doc.Categories;
                    ed.Qualification = doc.Qualification;
                    ed.Number = doc.Serie + " " + doc.Number;
                    // Issue dates before year 1900 are treated as missing and stored as null, so a
                    // default date such as year 1 is not saved.
                    ed.IssueDate = (doc.IssueDate.HasValue && doc.IssueDate.Value.Year >= 1900) ? doc.IssueDate : (DateTime?)null;
                    ed.Issued = doc.Issued;
                    ed.Type = doc.Type;
                    ed.PhysicalPerson_Id = _operation.Person_Id;
                    ed.Inspectorate_Id = Current.Inspectorate_Id;
                    var operationEducationDocument = new EducationDocumentCertificateIssueOperation();
                    operationEducationDocument.EducationDocument = ed;
                    operation.EducationDocumentCertificateIssueOperation.Add(operationEducationDocument);
                }
            }

            // Without an application id the method stops here. The national and prior-certificate
            // fields then stay unset, and the operation type from SetOperationType is kept.
            if (string.IsNullOrEmpty(pguId)) return this;
            else
            {
                var epgudao = new IS.DaldeNia.DAL.EPGU.EPGUCertificateIssueStatementDAO(uow);
                var claim = epgudao.GetByPguId(pguId);

                // Only an application that names a prior national certificate serie marks the
                // operation national. It also adds that certificate as an education document of
                // type УДОСТОВЕРЕНИЕ.
                if (claim != null && !string.IsNullOrEmpty(claim.SerieCertificateBeforeNational))
                {
                    _operation.IsNational = true;

                    // The issuer text is normalized the same way in the lookup, the match and the
                    // new document. When it contains ГОСТЕХНАДЗОР, that word is replaced by ГТН
                    // and the issuing state is appended after a space; otherwise the text is used
                    // unchanged. A null IssuedCertificateBeforeNational makes Contains throw.
                    // Categories are passed as null to the lookup.
                    var eduDocument = educationDocumentDAO.Get(claim.SerieCertificateBeforeNational + " " + claim.NumberCertificateBeforeNational,
                        "УДОСТОВЕРЕНИЕ",
                        claim.IssuedCertificateBeforeNational.Contains("ГОСТЕХНАДЗОР") ? claim.IssuedCertificateBeforeNational.Replace("ГОСТЕХНАДЗОР", "ГТН") + " " + claim.StateOfExtraditionNational : claim.IssuedCertificateBeforeNational,
                        null,
                        operation.Person_Id.Value);
                    // Unlike the loop above, this duplicate check ignores categories and compares
                    // only number, the fixed type and the normalized issuer.
                    if (eduDocument != null && !operation.EducationDocumentCertificateIssueOperation.Any(x =>
                        x.EducationDocument.Number == claim.SerieCertificateBeforeNational + " " + claim.NumberCertificateBeforeNational
                        && x.EducationDocument.Type == "УДОСТОВЕРЕНИЕ"
                        && x.EducationDocument.Issued == (claim.IssuedCertificateBeforeNational.Contains("ГОСТЕХНАДЗОР") ? claim.IssuedCertificateBeforeNational.Replace("ГОСТЕХНАДЗОР", "ГТН") + " " + claim.StateOfExtraditionNational : claim.IssuedCertificateBeforeNational)))
                    {
                        var newOperationEducationDocument = new EducationDocumentCertificateIssueOperation();
                        newOperationEducationDocument.EducationDocument = eduDocument;
                        operation.EducationDocumentCertificateIssueOperation.Add(newOperationEducationDocument);
                    }
                    else if (eduDocument == null)
                    {
                        eduDocument = new EducationDocument();
                        // Categories and qualification for the new document come from the examinee
                        // record rather than from the application.
                        eduDocument.Categories = examinee.EducationDocumentCategories;
                        eduDocument.Qualification = examinee.EducationDocumentQualification;
                        eduDocument.Number = claim.SerieCertificateBeforeNational + " " + claim.NumberCertificateBeforeNational;
                        eduDocument.IssueDate = (claim.IssueDateCertificateBeforeNational.HasValue && claim.IssueDateCertificateBeforeNational.Value.Year >= 1900) ? claim.IssueDateCertificateBeforeNational : (DateTime?)null;
                        eduDocument.Issued = claim.IssuedCertificateBeforeNational.Contains("ГОСТЕХНАДЗОР") ? claim.IssuedCertificateBeforeNational.Replace("ГОСТЕХНАДЗОР", "ГТН") + " " + claim.StateOfExtraditionNational : claim.IssuedCertificateBeforeNational;
                        eduDocument.Type = "УДОСТОВЕРЕНИЕ";
                        eduDocument.PhysicalPerson_Id = _operation.Person_Id;
                        eduDocument.Inspectorate_Id = Current.Inspectorate_Id;

                        var operationEducationDocument = new EducationDocumentCertificateIssueOperation();
                        operationEducationDocument.EducationDocument = eduDocument;
                        operation.EducationDocumentCertificateIssueOperation.Add(operationEducationDocument);

                    }
               
                    // When the examinee has an education document type name and no link holds this
                    // exact eduDocument object, the document is linked as well. After the two
                    // branches above, this can still hold when the found document matched an
                    // existing link only by field values.
                    if (examinee.EducationDocumentTypeName != null && !operation.EducationDocumentCertificateIssueOperation.Any(x => x.EducationDocument == eduDocument))
                    {
                        var newOperationEducationDocument = new EducationDocumentCertificateIssueOperation();
                        newOperationEducationDocument.EducationDocument = eduDocument;
                        operation.EducationDocumentCertificateIssueOperation.Add(newOperationEducationDocument);
                    }
                }



                // Prior certificate fields are copied from any found application, even one without
                // national data.
                if (claim != null)
                {
                    operation.SerieCertificateBefore = claim.SerieCertificateBefore;
                    int num;
                    // The prior number is kept only when it parses as a positive int. For example,
                    // 00123 gives 123, while 0, empty or 12A give null.
                    operation.NumberCertificateBefore = int.TryParse(claim.NumberCertificateBefore, out num) && num > 0 ? num : (int?)null;
                    operation.IssueCertificateBefore = claim.IssuedCertificateBefore;
                    operation.IssueDateCertificateBefore = claim.IssueDateCertificateBefore;
                    operation.CategoryCertificateBefore = claim.CategoryCertificateBefore;
                    //update для проверки подтверждения об обучении
                    if (!isHasActiveCertificate)
                    {
                        if (!string.IsNullOrWhiteSpace(operation.SerieCertificateBefore) || operation.NumberCertificateBefore.HasValue)
                        {
                            //очередная проверка знаний (повышение) с подтверждением об обучении
                            operation.OperationType_Id = (long)DaldeNiaOperationTypeEnum.OperationCertificateIssueIncreaseWithConfirmCourse;
                        }
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Writes the same three medical fields as SetProtocolValues does; a null examinee leaves
        /// them unchanged.
        /// </summary>
        public CertificateBuilder SetMedicalValues(Examinee examinee)
        {
            //медицинские документы
            if (examinee != null)
            {
                _operation.MedicalCertificateNumber = examinee.MedicalCertificateNumber;
                _operation.MedicalCertificateIssued = examinee.MedicalCertificateIssued;
                _operation.MedicalCertificateIssueDate = examinee.MedicalCertificateIssueDate;
            }
            return this;
        }
    }
}
