/*
 * Reads the link records that join education documents to certificate issue operations, loading
 * each link's education document in the same query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Certificate
{
  public class EducationDocumentCertificateIssueOperationDAO : AbstractDAO<EducationDocumentCertificateIssueOperation>
  {
    public EducationDocumentCertificateIssueOperationDAO(UnitOfWorkBase context) : base(context) 
    {
    }

    /// <summary>
    /// Получить весь список OLE объектов для Одного свидетельства выдачи прав
    /// </summary>
    /// <returns>Список OLE объектов</returns>
    public List<EducationDocumentCertificateIssueOperation> GetAllByCertificateId(Int64 certificate_Id)
    {
      // The filter compares the linked operation's Id, so an id with no links gives an empty list
      // rather than null.
      return DbSet.Include(x => x.EducationDocument).Where(x => x.CertificateIssueOperation.Id == certificate_Id).ToList();
    }
  }
}
