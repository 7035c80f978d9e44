using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Issue of a tractor-driver certificate, permanent or temporary: categories, exam protocol,
    /// medical certificate and the serie and number of the form.
    /// </summary>
    public class CommonCertificateOperation : Platform.Core.Data.Operation
    {
        public bool A { get; set; }
        public bool AI { get; set; }
        public bool AII { get; set; }
        public bool AIII { get; set; }
        public bool AIV { get; set; }
        public bool B { get; set; }
        public bool C { get; set; }
        public bool D { get; set; }
        public bool E { get; set; }
        public bool F { get; set; }

        public string ReasonIssued { get; set; }

        public DateTime? ExamProtocolDate { get; set; }

        public string ExamIssueProtocol { get; set; }

        public string ExamProtocolNumber { get; set; }

        public string MedicalCertificateNumber { get; set; }

        public string MedicalCertificateIssued { get; set; }

        public DateTime? MedicalCertificateIssueDate { get; set; }

        public bool IsNational { get; set; }

        public string CertificateSerie { get; set; }

        public int? CertificateNumber { get; set; }
    }

    /// <summary>
    /// Permanent certificate, with the education documents it rests on and the certificate held
    /// before.
    /// </summary>
    public class CertificateIssueOperation : CommonCertificateOperation
    {
        public CertificateIssueOperation()
        {
            EducationDocumentCertificateIssueOperation = new List<EducationDocumentCertificateIssueOperation>();
        }

        public ICollection<EducationDocumentCertificateIssueOperation> EducationDocumentCertificateIssueOperation { get; set; }

        public string SerieCertificateBefore { get; set; }

        public int? NumberCertificateBefore { get; set; }

        public string IssueCertificateBefore { get; set; }

        public DateTime? IssueDateCertificateBefore { get; set; }

        public string CategoryCertificateBefore { get; set; }
    }

    public class TempCertificateIssueOperation : CommonCertificateOperation
    {
    }

    /// <summary>
    /// Temporary permit to drive, with its categories and the serie and number of the form.
    /// </summary>
    public class TimeResolutionIssueOperation : Platform.Core.Data.Operation
    {
        public bool A { get; set; }
        public bool AI { get; set; }
        public bool AII { get; set; }
        public bool AIII { get; set; }
        public bool AIV { get; set; }
        public bool B { get; set; }
        public bool C { get; set; }
        public bool D { get; set; }
        public bool E { get; set; }
        public bool F { get; set; }

        public string TimeResolutionSerie { get; set; }

        public int? TimeResolutionNumber { get; set; }
    }
}
