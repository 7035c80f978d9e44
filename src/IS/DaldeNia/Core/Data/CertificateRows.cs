/*
 * Plain row classes that hold results of the certificate and permit views. They carry no
 * behaviour. Nullable members stand for columns that may be empty; Id is never null.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of vwCertificateWithPersonInfo: a person's latest permanent certificate.
    /// </summary>
    public class CertificateWithPersonInfoView
    {
        public long Id { get; set; }

        /// <summary>
        /// The person's Number, which is the key the DAOs use to look a person up, not the person's
        /// Id.
        /// </summary>
        public long? PersonNumber { get; set; }

        public string PersonName { get; set; }

        public DateTime? BirthDate { get; set; }

        public string Serie { get; set; }

        public int? Number { get; set; }

        public long? Inspectorate_Id { get; set; }

        public string InspectorateName { get; set; }
    }

    /// <summary>
    /// Row of vwCertificateExport; UpdateTimestamp is the row's rowversion.
    /// </summary>
    public class CertificateExportView
    {
        public long Id { get; set; }

        public string Serie { get; set; }

        public int? Number { get; set; }

        public string PersonName { get; set; }

        public DateTime? DateIssued { get; set; }

        /// <summary>
        /// The rowversion held as a long, so rows compare as numbers; the example prints it after
        /// "#".
        /// </summary>
        public long UpdateTimestamp { get; set; }
    }

    /// <summary>
    /// Row of vwTimeResolution and vwRegisterTimeResolutionIssueOperation: one permit.
    /// </summary>
    public class TimeResolutionOperationView
    {
        public long Id { get; set; }

        public long? PersonNumber { get; set; }

        public string FullName { get; set; }

        public string Serie { get; set; }

        public int? Number { get; set; }

        public string Categories { get; set; }

        public DateTime? DateIssued { get; set; }

        public DateTime? OperationDate { get; set; }

        public long? Inspectorate_Id { get; set; }
    }
}
