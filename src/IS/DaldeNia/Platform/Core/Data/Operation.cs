using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Root of every registered operation: who did it, for whom, when and of what type.
    /// </summary>
    public class Operation
    {
        public Operation()
        {
            OperationSpecialDocument = new List<OperationSpecialDocument>();
            PaidAction = new List<PaidAction>();
            SubmittedDocument = new List<SubmittedDocument>();
        }

        public long Id { get; set; }

        public DateTime OperationDate { get; set; }

        public long? Person_Id { get; set; }

        [ForeignKey("Person_Id")]
        public Person Person { get; set; }

        public long? Inspector_Id { get; set; }

        [ForeignKey("Inspector_Id")]
        public Inspector Inspector { get; set; }

        public long? OperationType_Id { get; set; }

        [ForeignKey("OperationType_Id")]
        public OperationType OperationType { get; set; }

        public string EPGUStatement_Id { get; set; }

        public ICollection<OperationSpecialDocument> OperationSpecialDocument { get; set; }

        public ICollection<PaidAction> PaidAction { get; set; }

        public ICollection<SubmittedDocument> SubmittedDocument { get; set; }
    }

    public class OperationType
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Payment for an operation, with the payments made for it.
    /// </summary>
    public class PaidAction
    {
        public PaidAction()
        {
            Payment = new List<Payment>();
        }

        public long Id { get; set; }

        public long Operation_Id { get; set; }

        public ICollection<Payment> Payment { get; set; }
    }

    public class Payment
    {
        public long Id { get; set; }

        public long? PaidAction_Id { get; set; }

        [ForeignKey("PaidAction_Id")]
        public PaidAction PaidAction { get; set; }
    }

    public class SubmittedDocument
    {
        public long Id { get; set; }

        public long Operation_Id { get; set; }
    }

    /// <summary>
    /// Scanned copy attached to any record, found by the record's id and type name.
    /// </summary>
    public class Photocopy
    {
        public long Id { get; set; }

        public long Object_Id { get; set; }

        public string ObjectType { get; set; }
    }

    /// <summary>
    /// Register entry of a surrendered certificate.
    /// </summary>
    public class SurrenderedGrz
    {
        public long Id { get; set; }

        public long Operation_Id { get; set; }
    }

    /// <summary>
    /// Register entry of a stolen certificate.
    /// </summary>
    public class StealingSpecialDocument
    {
        public long Id { get; set; }

        public long Operation_Id { get; set; }
    }

    /// <summary>
    /// Link of an operation to its charge in the state payment system (ГИС ГМП).
    /// </summary>
    public class GISGMPChargeReference
    {
        public long Id { get; set; }

        public long Operation_Id { get; set; }

        public long? Charge_Id { get; set; }

        public long? PaymentDocument_Id { get; set; }
    }
}
