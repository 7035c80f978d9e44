/*
 * Reads temporary certificate issue operations. DbSetView narrows the operation set to this type
 * and includes the inspector. GetById fetches the operation and then has three helper DAOs, all on
 * the same unit of work, load data for that operation id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Certificate
{
  /// <summary>
  /// Журнал выдачи временных свидетельств выдачи прав
  /// </summary>
  public class TempCertificateIssueOperationDAO : AbstractOperationDAO<TempCertificateIssueOperation>
  {
    public TempCertificateIssueOperationDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    protected override IQueryable<TempCertificateIssueOperation> DbSetView
    {
      get
      {
        // OfType keeps the TempCertificateIssueOperation rows, and Include loads each row's
        // Inspector in the same query.
        return this.DbSet.OfType<TempCertificateIssueOperation>().Include(x => x.Inspector);
      }
    }

    public CommonCertificateOperation GetBySerieAndNumber(string serie, int number)
    {
      // SingleOrDefault gives null when nothing matches and throws if more than one operation has
      // the same series and number.
      return this.DbSetView.SingleOrDefault(x => x.CertificateSerie == serie && x.CertificateNumber == number);
    }

    public override TempCertificateIssueOperation GetById(Int64 id)
    {
      TempCertificateIssueOperation tempCertificateIssueOperation = base.GetById(id);
      // Each helper DAO is built on the same _unitOfWork and given the operation id; the fetched
      // operation is returned after these calls.
      new Operation.OperationSpecialDocumentDAO(_unitOfWork).Load(id);
      new PaidActionDAO(_unitOfWork).Load(id);
      new SubmittedDocumentDAO(_unitOfWork).Load(id);
      return tempCertificateIssueOperation;
    }

    public String GetLastNumberProtocol()
    {
      // Takes the exam protocol number of the latest operation by OperationDate whose inspector
      // belongs to Current.Inspectorate_Id, or null if there is none.
      return this.DbSet.OfType<TempCertificateIssueOperation>().Where(x => x.Inspector.Inspectorate_Id == Current.Inspectorate_Id).OrderByDescending(x => x.OperationDate).Select(x => x.ExamProtocolNumber).FirstOrDefault();
    }

    public List<TempCertificateIssueOperation> GetAllOnPersonNumber(Int64 personNumber)
    {
      // Matches on Person.Number and includes each inspector together with its inspectorate.
      return this.DbSet.Where(x => x.Person.Number == personNumber).Include(x => x.Inspector.Inspectorate).ToList();
    }
  }
}
