/*
 * Reads and deletes the education documents of physical persons. Deleting also removes the
 * photocopies tied to the document before the base delete commits. The lookup by field values
 * falls back to entities added to the context but not yet saved.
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
  public class EducationDocumentDAO : AbstractDAO<EducationDocument>
  {
    public EducationDocumentDAO( UnitOfWorkBase context ) : base(context)
    {
    }

    public List<EducationDocument> GetAll(long personNumber)
    {
      return _unitOfWork.DbSet<EducationDocument>().Where(x => x.PhysicalPerson.Number == personNumber).ToList();

    }

    public override void DeleteAndCommit(long id)
    {

      // Photocopies point to their owner by Object_Id plus the type tag "EducationDocument", so
      // only this document's copies are removed, and they are marked for removal before the base
      // call commits.
      foreach(Photocopy photocopy in _unitOfWork.DbSet<Photocopy>().Where(x => x.Object_Id == id
                                                                        &&x.ObjectType == "EducationDocument").ToList())
      {
        _unitOfWork.DbSet<Photocopy>().Remove(photocopy);
      }

      base.DeleteAndCommit(id);
    }

    public List<EducationDocument> GetAllByCertificateId(Int64 certificate_Id)
    {
      // Keeps the documents that have at least one link to the operation with this id.
      return DbSet.Where(x=>x.EducationDocumentCertificateIssueOperation.Count(e=>e.CertificateIssueOperation.Id == certificate_Id)>0).ToList();
    }

    public EducationDocument Get(String number, String type, String issued, String categories, Int64 person_Id) 
    {
      var response = DbSet.OrderByDescending(x => x.IssueDate).FirstOrDefault(x => x.Number == number && x.Type == type && x.Issued == issued && x.Categories == categories && x.PhysicalPerson_Id == person_Id);
      // The database query does not see entities that are added but not yet saved, so DbSet.Local
      // is searched next; the newest IssueDate wins, and the result is null if neither source
      // matches.
      if (response == null)
        response = DbSet.Local.OrderByDescending(x => x.IssueDate).FirstOrDefault(x => x.Number == number && x.Type == type && x.Issued == issued && x.Categories == categories && x.PhysicalPerson_Id == person_Id);
      return response;
    }
  }
}
