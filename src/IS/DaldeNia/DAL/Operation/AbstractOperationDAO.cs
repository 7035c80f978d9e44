using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
    /// <summary>
    /// Base DAO of operations: saving with the person, the inspector and the charge link.
    /// </summary>
    public abstract class AbstractOperationDAO<T> : AbstractDAO<T> where T : Platform.Core.Data.Operation
    {
        protected AbstractOperationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Saves the operation for the person with personNumber; errorMessage is null on success,
        /// and nothing is saved when there is no such person. A changed charge replaces the link
        /// to the old one.
        /// </summary>
        public virtual void Save(T operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            errorMessage = null;
            var person = _unitOfWork.DbSet<Person>().FirstOrDefault(x => x.Number == personNumber);
            if (person == null)
            {
                errorMessage = "Не найдено лицо с номером " + personNumber;
                return;
            }

            var autoDetectChanges = _unitOfWork.Configuration.AutoDetectChangesEnabled;
            _unitOfWork.Configuration.AutoDetectChangesEnabled = isTrackerEnabled;
            try
            {
                operation.Inspector_Id = inspector_Id;
                operation.Person_Id = person.Id;
                if (!isEdit)
                    DbSet.Add(operation);
                _unitOfWork.SaveChanges();

                if (charge_Id != oldCharge_Id)
                {
                    var references = _unitOfWork.DbSet<GISGMPChargeReference>();
                    references.RemoveRange(references.Where(x => x.Operation_Id == operation.Id && x.Charge_Id == oldCharge_Id).ToList());
                    if (charge_Id.HasValue)
                        references.Add(new GISGMPChargeReference { Operation_Id = operation.Id, Charge_Id = charge_Id, PaymentDocument_Id = paymentDocument_Id });
                    _unitOfWork.SaveChanges();
                }
            }
            finally
            {
                _unitOfWork.Configuration.AutoDetectChangesEnabled = autoDetectChanges;
            }
        }

        /// <summary>
        /// Stages removal of the operation's charge links; the caller's delete commits it.
        /// </summary>
        protected void DeleteGISGMPChargeReference(long operationId)
        {
            var references = _unitOfWork.DbSet<GISGMPChargeReference>();
            references.RemoveRange(references.Where(x => x.Operation_Id == operationId).ToList());
        }
    }
}
