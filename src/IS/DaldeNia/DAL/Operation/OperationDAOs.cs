/*
 * Loaders that bring an operation's child rows into the unit of work without returning them. Each
 * Load filters by Operation_Id. EF then fills the matching collection of the Operation already
 * tracked, which UnitOfWork ties to Operation_Id.
 */
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
    /// <summary>
    /// Forms issued by operations; Load brings an operation's forms, with their block, subtype
    /// and type, into the unit of work.
    /// </summary>
    public class OperationSpecialDocumentDAO : AbstractDAO<OperationSpecialDocument>
    {
        public OperationSpecialDocumentDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public void Load(long operationId)
        {
            // The Include path also loads the intermediate SpecialDocument and
            // SpecialDocumentBlock, not only Subtype.
            DbSet.Where(x => x.Operation_Id == operationId)
                .Include(x => x.SpecialDocument.SpecialDocumentBlock.Subtype)
                .Include(x => x.SpecialDocumentType)
                .Load();
        }
    }

    public class PaidActionDAO : AbstractDAO<PaidAction>
    {
        public PaidActionDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public void Load(long operationId)
        {
            // Loads each paid action together with its Payment in one query.
            DbSet.Where(x => x.Operation_Id == operationId).Include(x => x.Payment).Load();
        }
    }

    public class SubmittedDocumentDAO : AbstractDAO<SubmittedDocument>
    {
        public SubmittedDocumentDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public void Load(long operationId)
        {
            DbSet.Where(x => x.Operation_Id == operationId).Load();
        }
    }

    public class OperationTypeDAO : AbstractDAO<OperationType>
    {
        public OperationTypeDAO(UnitOfWorkBase context)
            : base(context)
        {
        }
    }
}
