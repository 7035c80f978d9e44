/*
 * Covers the reference DAOs: education documents and their links to certificates, cached reasons
 * and document types, special marks chosen by inspectorate, and plain records. Each test seeds
 * rows through Seed and asserts on what comes back. Deletes are checked through a unit of work
 * reopened with s.Reopen().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Certificate;
using IS.DaldeNia.DAL.Certificate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace IS.DaldeNia.DAL.Tests
{
    public class ReferenceTests
    {
        [Fact]
        public void ReadsAndDeletesEducationDocuments()
        {
            using (var s = new Seed())
            {
                var diploma = s.Add(new EducationDocument { Number = "D 1", Type = "ДИПЛОМ", Issued = "ПУ-1", Categories = "B", PhysicalPerson_Id = s.Ivanov.Id, IssueDate = new DateTime(2010, 1, 1) });
                var newer = s.Add(new EducationDocument { Number = "D 1", Type = "ДИПЛОМ", Issued = "ПУ-1", Categories = "B", PhysicalPerson_Id = s.Ivanov.Id, IssueDate = new DateTime(2012, 1, 1) });
                var other = s.Add(new EducationDocument { Number = "S 2", Type = "СВИДЕТЕЛЬСТВО", PhysicalPerson_Id = s.Petrov.Id });
                s.Add(new EducationDocumentCertificateIssueOperation { EducationDocument = diploma, CertificateIssueOperation_Id = s.First.Id });
                // The diploma is linked to First twice. GetAllByCertificateId on documents returns
                // it once, while the link DAO returns both links.
                s.Add(new EducationDocumentCertificateIssueOperation { EducationDocument = diploma, CertificateIssueOperation_Id = s.First.Id });
                s.Add(new Photocopy { Object_Id = other.Id, ObjectType = "EducationDocument" });
                var kept = s.Add(new Photocopy { Object_Id = other.Id, ObjectType = "Person" });

                var dao = new EducationDocumentDAO(s.Uow);
                Assert.Equal(new[] { diploma.Id, newer.Id }, dao.GetAll(100).Select(x => x.Id));
                Assert.Equal(new[] { diploma.Id }, dao.GetAllByCertificateId(s.First.Id).Select(x => x.Id));
                Assert.Equal(2, new EducationDocumentCertificateIssueOperationDAO(s.Uow).GetAllByCertificateId(s.First.Id).Count(x => x.EducationDocument == diploma));
                Assert.Same(newer, dao.Get("D 1", "ДИПЛОМ", "ПУ-1", "B", s.Ivanov.Id));
                Assert.Null(dao.Get("D 1", "ДИПЛОМ", "ПУ-1", "B", s.Petrov.Id));
                var unsaved = new EducationDocument { Number = "N 3", Type = "ДИПЛОМ", PhysicalPerson_Id = s.Petrov.Id };
                s.Uow.DbSet<EducationDocument>().Add(unsaved);
                // Get also finds a document that was only added to the set and not saved. Null
                // issued and categories match it. The document is removed again so it is never
                // stored.
                Assert.Same(unsaved, dao.Get("N 3", "ДИПЛОМ", null, null, s.Petrov.Id));
                s.Uow.DbSet<EducationDocument>().Remove(unsaved);

                var byType = new Dictionary<string, SearchItem> { { "Type", new SearchItem { Value = "дип" } } };
                // The text "дип" matches the type "ДИПЛОМ" regardless of case. Sorting by
                // IssueDate DESC puts newer before diploma.
                Assert.Equal(new[] { newer.Id, diploma.Id }, new EducationDocumentWebDAO(s.Uow).GetAll(100, "Id", "IssueDate DESC", byType, new Dictionary<string, string> { { "Type", "string" } }).Select(x => x.Id));

                // Deleting the document removes its photocopy of ObjectType "EducationDocument".
                // The photocopy of ObjectType "Person" with the same Object_Id stays.
                dao.DeleteAndCommit(other.Id);
                using (var uow = s.Reopen())
                {
                    Assert.Empty(new EducationDocumentDAO(uow).GetAll(200));
                    Assert.Equal(new[] { kept.Id }, uow.DbSet<Photocopy>().Select(x => x.Id));
                }
            }
        }

        [Fact]
        public void ReasonsAndDocumentTypesAreCached()
        {
            using (var s = new Seed())
            {
                s.Add(new ReasonIssued { Name = "УТРАТА" });
                s.Add(new ReasonIssued { Name = "замена" });
                s.Add(new EducationDocumentType { Name = "СВИДЕТЕЛЬСТВО" });
                s.Add(new EducationDocumentType { Name = "диплом" });
                var reasons = new ReasonIssuedDAO(s.Uow);
                // The DAO serves a cache, so GetAll stays empty until Load reads the table.
                Assert.Empty(reasons.GetAll());
                reasons.Load();
                Assert.Equal(2, reasons.GetAll().Count);
                Assert.Equal(new[] { "замена", "УТРАТА" }, reasons.GetAllName());
                foreach (EPGUCertificateReasonIssuedType type in Enum.GetValues(typeof(EPGUCertificateReasonIssuedType)))
                    Assert.NotEmpty(reasons.GetForEPGUCertificateIssue(type));
                Assert.Equal(new[] { "замена", "УТРАТА" }, reasons.GetForEPGUCertificateIssue(EPGUCertificateReasonIssuedType.Certificate));
                // For this type the list is fixed and does not come from the table. An unknown
                // enum value throws a plain Exception.
                Assert.Equal(new[] { "САМОПОДГОТОВКА", "ПРОХОЖДЕНИЕ ПОДГОТОВКИ В ОБРАЗОВАТЕЛЬНОМ УЧРЕЖДЕНИИ" }, reasons.GetForEPGUCertificateIssue(EPGUCertificateReasonIssuedType.Dtt_30_1_ot_09_09_2013));
                Assert.Throws<Exception>(() => reasons.GetForEPGUCertificateIssue((EPGUCertificateReasonIssuedType)99));

                var types = new EducationDocumentTypeDAO(s.Uow);
                types.Load();
                Assert.Equal(new[] { "диплом", "СВИДЕТЕЛЬСТВО" }, types.GetAll().Select(x => x.Name));
            }
        }

        [Fact]
        public void SpecialMarksFollowTheInspectoratesKind()
        {
            using (var s = new Seed())
            {
                s.Add(new CertificateSpecialMark { Name = "Свой", Inspectorate = s.Inspectorate });
                s.Add(new CertificateSpecialMark { Name = "Общий", Inspectorate = s.Shared });
                var dao = new CertificateSpecialMarkDAO(s.Uow);
                dao.Load();
                Func<List<CertificateSpecialMark>, IEnumerable<string>> names = marks => marks.Select(x => x.Name);
                // With both flags false, own and shared marks are returned. The third flag keeps
                // only shared ones and the second only the inspectorate's own. With a null
                // inspectorate, only shared ones remain.
                Assert.Equal(new[] { "Общий", "Свой" }, names(dao.Get(s.Inspectorate, false, false)));
                Assert.Equal(new[] { "Общий" }, names(dao.Get(s.Inspectorate, false, true)));
                Assert.Equal(new[] { "Свой" }, names(dao.Get(s.Inspectorate, true, false)));
                Assert.Equal(new[] { "Общий" }, names(dao.Get(null, true, false)));
                Assert.Equal(new[] { "Общий", "Свой" }, names(dao.GetAll(new CertificateSpecialMarkQueryParam { inspectorate_Id = s.Inspectorate.Id, InspectorateCode = 10 })));
                Assert.Equal(new[] { "Свой" }, names(dao.GetAll(new CertificateSpecialMarkQueryParam { inspectorate_Id = s.Inspectorate.Id, IsMain = true })));
                // Only a CertificateSpecialMarkQueryParam is accepted; the base query type throws.
                Assert.Throws<Exception>(() => dao.GetAll(new BaseQueryParam { inspectorate_Id = s.Inspectorate.Id }));
            }
        }

        [Fact]
        public void KeepsPlainRecords()
        {
            using (var s = new Seed())
            {
                var first = s.Add(new CertificateFinally());
                var second = s.Add(new CertificateFinally());
                var dao = new CertificateFinallyDAO(s.Uow);
                // GetById returns the instance already tracked, and null for an unknown id.
                // DeleteAndCommit saves the delete, as the reopened read shows.
                Assert.Same(first, dao.GetById(first.Id));
                Assert.Null(dao.GetById(999));
                dao.DeleteAndCommit(first.Id);
                using (var uow = s.Reopen())
                    Assert.Equal(new[] { second.Id }, new CertificateFinallyDAO(uow).GetAll().Select(x => x.Id));
            }
        }
    }
}
