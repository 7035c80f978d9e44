/*
 * Entities for the training documents a permanent certificate rests on, plus small reference
 * tables. EducationDocument and CertificateIssueOperation are linked many-to-many through
 * EducationDocumentCertificateIssueOperation rows, and each row names one document and one
 * operation. UnitOfWork does not register EducationDocument or the link type directly; EF finds
 * them through CertificateIssueOperation's navigation collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Document of a person's training (diploma, earlier certificate) that an issue rests on.
    /// </summary>
    public class EducationDocument
    {
        public EducationDocument()
        {
            // Starts with an empty list, so links can be added to a new document without a null
            // check.
            EducationDocumentCertificateIssueOperation = new List<EducationDocumentCertificateIssueOperation>();
        }

        public long Id { get; set; }

        public string Number { get; set; }

        public string Type { get; set; }

        public string Issued { get; set; }

        public string Categories { get; set; }

        public string Qualification { get; set; }

        public DateTime? IssueDate { get; set; }

        public long? PhysicalPerson_Id { get; set; }

        /// <summary>
        /// Binds the navigation property to PhysicalPerson_Id. Because the key is nullable, a
        /// document may belong to no person.
        /// </summary>
        [ForeignKey("PhysicalPerson_Id")]
        public PhysicalPerson PhysicalPerson { get; set; }

        public long? Inspectorate_Id { get; set; }

        public ICollection<EducationDocumentCertificateIssueOperation> EducationDocumentCertificateIssueOperation { get; set; }
    }

    public class EducationDocumentCertificateIssueOperation
    {
        public long Id { get; set; }

        /// <summary>
        /// Both keys are non-nullable, so a link row always needs a document and an operation.
        /// </summary>
        public long EducationDocument_Id { get; set; }

        [ForeignKey("EducationDocument_Id")]
        public EducationDocument EducationDocument { get; set; }

        public long CertificateIssueOperation_Id { get; set; }

        [ForeignKey("CertificateIssueOperation_Id")]
        public CertificateIssueOperation CertificateIssueOperation { get; set; }
    }

    public class EducationDocumentType
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    public class ReasonIssued
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    public class Category
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    public class CertificateSpecialMark
    {
        public long Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a special mark may have no inspectorate.
        /// </summary>
        public long? Inspectorate_Id { get; set; }

        [ForeignKey("Inspectorate_Id")]
        public Inspectorate Inspectorate { get; set; }
    }

    public class CertificateFinally
    {
        public long Id { get; set; }
    }

    /// <summary>
    /// Setting of the region, by its id.
    /// </summary>
    public class RegionOption
    {
        public long Id { get; set; }

        /// <summary>
        /// Stored as text; RegionOptionDAO.GetIntOption converts it to a number.
        /// </summary>
        public string Value { get; set; }
    }
}
