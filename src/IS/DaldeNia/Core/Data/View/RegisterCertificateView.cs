using System;

namespace IS.DaldeNia.Core.Data.View
{
    /// <summary>
    /// Row of the certificate registers (vwRegisterCertificate and the views of its shape).
    /// </summary>
    public class RegisterCertificateView
    {
        public long Id { get; set; }

        public DateTime? OperationDate { get; set; }

        public string FullName { get; set; }

        public DateTime? BirthDate { get; set; }

        public string SerieNumber { get; set; }

        public string SerieNumberPassport { get; set; }

        public string ReasonIssued { get; set; }

        public string Categories { get; set; }

        public long? Inspectorate_Id { get; set; }

        public int? CodeInsp { get; set; }

        public DateTime? EndDate { get; set; }

        public bool IsInvalid { get; set; }
    }

    /// <summary>
    /// Row of vwCertificate and vwTempCertificate: one permanent or temporary certificate.
    /// </summary>
    public class CertificateIssueView
    {
        public string Type { get; set; }

        public bool IsCertificate { get; set; }

        public string Serie { get; set; }

        public int? Number { get; set; }

        public string Categories { get; set; }

        public DateTime? DateIssued { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public long Id { get; set; }

        public string NumberMedical { get; set; }

        public string IssuedMedical { get; set; }

        public DateTime? DateIssuedMedical { get; set; }

        public long? PersonId { get; set; }

        public long? PersonNumber { get; set; }

        public long? Inspectorate_Id { get; set; }

        public string SpecialNotes { get; set; }

        public DateTime? PauseBegin { get; set; }

        public DateTime? PauseEnd { get; set; }

        public string InspectorateName { get; set; }
    }

    /// <summary>
    /// Number of certificates issued in a month or a year.
    /// </summary>
    public class RegisterCertificateMonthView
    {
        public int Month { get; set; }

        public int Year { get; set; }

        public int CertificatesCount { get; set; }
    }

    /// <summary>
    /// Certificate found by a person's normalised name.
    /// </summary>
    public class FoundPersonCertView
    {
        public long Id { get; set; }

        public string Categories { get; set; }

        public string NameNew { get; set; }

        public DateTime? BirthDate { get; set; }
    }
}
