/*
 * Entity classes for numbered forms. Each SpecialDocument may belong to a block that carries its
 * serie and subtype. OperationSpecialDocument rows link forms to operations, with the kind of form
 * each one is there. Each navigation is tied by ForeignKey to a nullable id beside it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A numbered form (certificate, permit) of a block of one serie.
    /// </summary>
    public class SpecialDocument
    {
        public SpecialDocument()
        {
            // The link list starts empty, so links can be added to a new form without a null
            // check.
            OperationSpecialDocument = new List<OperationSpecialDocument>();
        }

        public long Id { get; set; }

        public int Number { get; set; }

        /// <summary>
        /// Nullable, so a form can be stored without a block, and then SpecialDocumentBlock stays
        /// null.
        /// </summary>
        public long? SpecialDocumentBlock_Id { get; set; }

        [ForeignKey("SpecialDocumentBlock_Id")]
        public SpecialDocumentBlock SpecialDocumentBlock { get; set; }

        public ICollection<OperationSpecialDocument> OperationSpecialDocument { get; set; }
    }

    public class SpecialDocumentBlock
    {
        public long Id { get; set; }

        public string Serie { get; set; }

        public long? Subtype_Id { get; set; }

        [ForeignKey("Subtype_Id")]
        public SpecialDocumentSubtype Subtype { get; set; }
    }

    public class SpecialDocumentType
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    public class SpecialDocumentSubtype
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Form issued by an operation, with the kind of form it is there.
    /// </summary>
    public class OperationSpecialDocument
    {
        public long Id { get; set; }

        /// <summary>
        /// Not nullable, so every link belongs to an operation; the operation holds the collection
        /// of its links.
        /// </summary>
        public long Operation_Id { get; set; }

        /// <summary>
        /// The form and the type ids are both nullable, so a link may lack either one.
        /// </summary>
        public long? SpecialDocument_Id { get; set; }

        [ForeignKey("SpecialDocument_Id")]
        public SpecialDocument SpecialDocument { get; set; }

        public long? SpecialDocumentType_Id { get; set; }

        [ForeignKey("SpecialDocumentType_Id")]
        public SpecialDocumentType SpecialDocumentType { get; set; }
    }
}
