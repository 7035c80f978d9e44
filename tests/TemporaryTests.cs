/*
 * xUnit tests for the temporary certificate and permit data access objects: lookups by id, number,
 * person and statement id, finding the active and archived permit, saving, paging with the SQL
 * paging helper, and deleting. Most lookups run on a unit of work from Seed.Reopen, so results and
 * their related rows are read from the database rather than from what the seed holds in memory.
 * Ivanov is person number 100 and Petrov 200 throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Certificate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Extensions;
using IS.DaldeNia.Platform.DAL.Common.ParamQuery;
using Xunit;

namespace IS.DaldeNia.DAL.Tests
{
    public class TemporaryTests
    {
        [Fact]
        public void LooksUpTemporaryCertificates()
        {
            // Both disposables share one using scope; the reopened unit of work is disposed before
            // the seed.
            using (var s = new Seed())
            using (var uow = s.Reopen())
            {
                var dao = new TempCertificateIssueOperationDAO(uow);
                var byId = dao.GetById(s.Temp.Id);
                // The reopened lookup loads the document link and the inspector along with the
                // operation.
                Assert.Equal((5001, "Сидоров"), (byId.OperationSpecialDocument.Single().SpecialDocument.Number, byId.Inspector.Name));
                Assert.Equal("Сидоров", dao.GetBySerieAndNumber("TT", 5001).Inspector.Name);
                Assert.Null(dao.GetBySerieAndNumber("TT", 5002));
                // Temp is the only temporary certificate, so its protocol "T1" is the last one.
                Assert.Equal("T1", dao.GetLastNumberProtocol());
                // The inspector's inspectorate comes back loaded. Petrov, number 200, has no
                // temporary certificate.
                Assert.Equal("ГТН района", dao.GetAllOnPersonNumber(100).Single().Inspector.Inspectorate.Name);
                Assert.Empty(dao.GetAllOnPersonNumber(200));
            }
        }

        [Fact]
        public void LooksUpAndSavesPermits()
        {
            using (var s = new Seed())
            {
                // Saved before the reopen, so the new unit of work reads the paid action and its
                // one payment from the database.
                s.Add(new PaidAction { Operation_Id = s.LaterPermit.Id, Payment = { new Payment() } });
                using (var uow = s.Reopen())
                {
                    var dao = new TimeResolutionIssueOperationDAO(uow);
                    var byId = dao.GetById(s.Permit.Id);
                    Assert.Equal((7001, "Сидоров"), (byId.OperationSpecialDocument.Single().SpecialDocument.Number, byId.Inspector.Name));
                    Assert.Single(dao.GetByEPGUStatementId("pgu-7").PaidAction);
                    Assert.Null(dao.GetByEPGUStatementId("pgu-0"));
                    // Ivanov's active permit is the later one, LaterPermit, returned with its paid
                    // action and payment.
                    var active = dao.GetActiveCertificate(100);
                    Assert.Equal((s.LaterPermit.Id, "Сидоров"), (active.Id, active.Inspector.Name));
                    Assert.Single(active.PaidAction.Single().Payment);
                    Assert.Null(dao.GetActiveCertificate(200));
                    var view = dao.GetActiveCertificateView(100);
                    Assert.Equal(("PR", 7002, "A,F", "ИВАНОВ ИВАН ИВАНОВИЧ"), (view.Serie, view.Number, view.Categories, view.FullName));
                    Assert.Null(dao.GetActiveCertificateView(200));
                    // The earlier Permit is in the archive. Petrov has no permits.
                    Assert.Equal(new[] { s.Permit.Id }, dao.GetArchive(100).Select(x => x.Id));
                    Assert.Empty(dao.GetArchive(200));
                    // Permit is the active permit before LaterPermit. An id that does not exist
                    // gives null.
                    Assert.Equal(s.Permit.Id, dao.GetActiveCertificateBefore(s.LaterPermit.Id).Id);
                    Assert.Null(dao.GetActiveCertificateBefore(s.Permit.Id + 1000));
                    Assert.True(dao.IsActiveCertificate(s.LaterPermit.Id));
                    Assert.False(dao.IsActiveCertificate(s.Permit.Id));
                    Assert.Equal("Сидоров", dao.GetInspectorOnIdOperation(s.Permit.Id).Name);

                    // The new permit has no document link, only "OLD" on its own serie field.
                    var permit = new TimeResolutionIssueOperation { OperationDate = new DateTime(2025, 8, 1), B = true, TimeResolutionSerie = "OLD" };
                    string error;
                    // Person number 200 is resolved to Petrov's id on the permit. The view's serie
                    // stays null, so the view does not take "OLD" from the operation's field.
                    dao.Save(permit, s.Inspector.Id, false, out error, 200, null, null, null, false);
                    Assert.Null(error);
                    Assert.Equal(s.Petrov.Id, permit.Person_Id);
                    Assert.Null(dao.GetActiveCertificateView(200).Serie);
                    // Once a PR 7003 document is linked and the permit is saved again, the view
                    // shows that serie and number.
                    permit.OperationSpecialDocument.Add(new OperationSpecialDocument { SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.TimeResolution, SpecialDocument = new SpecialDocument { Number = 7003, SpecialDocumentBlock = new SpecialDocumentBlock { Serie = "PR" } } });
                    dao.Save(permit, s.Inspector.Id, true, out error, 200, null, null, null);
                    Assert.Equal(("PR", 7003), (dao.GetActiveCertificateView(200).Serie, dao.GetActiveCertificateView(200).Number));
                }
            }
        }

        [Fact]
        public void PermitRegisterPagesAndDeletes()
        {
            using (var s = new Seed())
            {
                // A third permit, for Petrov on 2025-05-01 with category C, is issued after
                // Ivanov's two.
                var third = s.Issue<TimeResolutionIssueOperation>(s.Petrov, new DateTime(2025, 5, 1), "PR", 7003, x => x.C = true);
                var dao = new TimeResolutionIssueOperationViewWebDAO(s.Uow);
                Assert.Equal(new[] { s.Permit.Id, s.LaterPermit.Id, third.Id }, dao.GetAll().Select(x => x.Id));

                IAbstractWebRegisterDAO<TimeResolutionOperationView> register = dao;
                int count;
                // For the inspectorate from 2025-04-05, LaterPermit and the third permit match
                // (count 2). Start 1 with size 1 returns the third.
                Assert.Equal(new[] { third.Id }, register.GetWithPaging(s.Inspectorate.Id, new DateTime(2025, 4, 5), null, 1, 1, null, null, out count).Select(x => x.Id));
                Assert.Equal(2, count);
                ITotalCounter total;
                // Up to 2025-04-05 with the SQL fragment requiring F, only LaterPermit matches.
                // This overload reports the total through ITotalCounter.
                Assert.Equal(new[] { s.LaterPermit.Id }, register.GetWithPaging(null, null, new DateTime(2025, 4, 5), 0, 5, "Number DESC", "AND Categories LIKE '%F%'", out total).Select(x => x.Id));
                Assert.Equal(1, total.Count);
                // The id list limits the rows to Permit and the third permit. Ordered by FullName,
                // Ivanov's comes before Petrov's.
                Assert.Equal(new[] { s.Permit.Id, third.Id }, register.GetWithPaging(null, null, null, 0, 5, "FullName", null, out count, new List<long> { s.Permit.Id, third.Id }).Select(x => x.Id));
                Assert.Empty(register.GetWithPaging(s.Shared.Id, null, null, 0, 5, null, null, out count));

                // The query is wrapped with row_number ordered by the sort and then Id. Skip 20
                // and take 10 select row numbers 21 to 30.
                Assert.Equal("select * from (select row_number() over(order by Name, Id) as _pagenumber, t.* from (SELECT 1) t) q where _pagenumber between 21 and 30 order by Name", TimeResolutionIssueOperationViewDAO.GetPaging("SELECT 1", 20, 10, "Name"));
                // Sort text containing a semicolon and a second statement is rejected with
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => TimeResolutionIssueOperationViewDAO.GetPaging("SELECT 1", 0, 10, "Name; DROP TABLE OperationSet"));

                Assert.Equal(s.LaterPermit.Id, dao.GetActiveCertificateView(100).Id);
                Assert.Equal(new[] { s.Permit.Id }, dao.GetArchive(100).Select(x => x.Id));
                // Deleting LaterPermit makes Permit Ivanov's active permit and leaves his archive
                // empty.
                dao.DeleteAndCommit(s.LaterPermit.Id);
                Assert.Equal(s.Permit.Id, dao.GetActiveCertificateView(100).Id);
                Assert.Empty(dao.GetArchive(100));
            }
        }
    }
}
