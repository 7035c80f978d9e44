using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Examinee's education document as the exam records it.
    /// </summary>
    public class ExamineeEducationDocument
    {
        public long Id { get; set; }

        public long Examinee_Id { get; set; }

        public long? Institution_Id { get; set; }

        public Guid? Institution_Guid { get; set; }

        public string Serie { get; set; }

        public string Number { get; set; }

        public string Type { get; set; }

        public string Issued { get; set; }

        public string Categories { get; set; }

        public string Qualification { get; set; }

        public DateTime? IssueDate { get; set; }
    }

    /// <summary>
    /// Exam of one examinee, linked to the certificate operation it led to.
    /// </summary>
    public class ExamineeExam
    {
        public long Id { get; set; }

        public long? Operation_Id { get; set; }
    }

    /// <summary>
    /// Statement for a certificate filed through the state services portal (ЕПГУ).
    /// </summary>
    public class EPGUCertificateIssueStatement
    {
        public long Id { get; set; }

        public string PguId { get; set; }

        public string SerieCertificateBefore { get; set; }

        public string NumberCertificateBefore { get; set; }

        public string IssuedCertificateBefore { get; set; }

        public DateTime? IssueDateCertificateBefore { get; set; }

        public string CategoryCertificateBefore { get; set; }

        public string SerieCertificateBeforeNational { get; set; }

        public string NumberCertificateBeforeNational { get; set; }

        public string IssuedCertificateBeforeNational { get; set; }

        public DateTime? IssueDateCertificateBeforeNational { get; set; }

        public string StateOfExtraditionNational { get; set; }
    }

    /// <summary>
    /// Exam passed, as the exam module hands it to the certificate builder.
    /// </summary>
    public class Exam
    {
        public DateTime? ProtocolDate { get; set; }

        public string InstitutionName { get; set; }

        public long? Institution_Id { get; set; }

        public string ProtocolNumber { get; set; }
    }

    /// <summary>
    /// Examinee, as the exam module hands it to the certificate builder.
    /// </summary>
    public class Examinee
    {
        public long Id { get; set; }

        public long? Institution_Id { get; set; }

        public Guid? Institution_Guid { get; set; }

        public string MedicalCertificateNumber { get; set; }

        public string MedicalCertificateIssued { get; set; }

        public DateTime? MedicalCertificateIssueDate { get; set; }

        public string EducationDocumentCategories { get; set; }

        public string EducationDocumentQualification { get; set; }

        public string EducationDocumentTypeName { get; set; }
    }

    /// <summary>
    /// Categories passed at the exam.
    /// </summary>
    public class CertificateCategoryStruct
    {
        public bool AI { get; set; }
        public bool AII { get; set; }
        public bool AIII { get; set; }
        public bool AIV { get; set; }
        public bool B { get; set; }
        public bool C { get; set; }
        public bool D { get; set; }
        public bool E { get; set; }
        public bool F { get; set; }
    }

    /// <summary>
    /// Ids of the OperationTypeSet rows of certificate issues.
    /// </summary>
    public enum DaldeNiaOperationTypeEnum : long
    {
        OperationCertificateIssueFirst = 1,
        OperationCertificateIssueRetained = 2,
        OperationCertificateIssueIncrease = 3,
        OperationCertificateIssueIncreaseWithConfirmCourse = 4
    }

    /// <summary>
    /// Statement forms of the portal, each with its own list of reasons.
    /// </summary>
    public enum EPGUCertificateReasonIssuedType
    {
        Certificate,
        Category,
        TT,
        Dep31_007,
        Dep31_008,
        Dublicate,
        Temp,
        Dtt_30_1_ot_09_09_2013,
        Dtt_30_2_ot_09_09_2013,
        Dtt_30_3_ot_09_09_2013,
        Dtt_30_4_ot_09_09_2013,
        Dtt_30_5_ot_09_09_2013,
        Dh_5_1_ot_09_09__2013
    }
}
