/*
 * Covers the DAO shared by permanent and temporary certificates: lookups, active and archived
 * certificates, the order of categories, saving, rollback, deletion, the surrender and theft
 * check, and the exam protocol print. The assertions expect person number 100 to hold First and
 * then Second as permanent certificates and Temp as a temporary one. Tests that check stored state
 * read through s.Reopen().
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Certificate;
using IS.DaldeNia.Platform.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.Tests
{
    public class CommonCertificateOperationTests
    {
        [Fact]
        public void FindsACertificateOperation()
        {
            using (var s = new Seed())
            using (var uow = s.Reopen())
            {
                var dao = new CommonCertificateOperationDAO(uow);
                // GetById returns the concrete subtype with its special document, and null for an
                // unknown id.
                var temp = dao.GetById(s.Temp.Id);
                Assert.IsType<TempCertificateIssueOperation>(temp);
                Assert.Equal(5001, temp.OperationSpecialDocument.Single().SpecialDocument.Number);
                Assert.Null(dao.GetById(999));
                Assert.Equal(s.Second.Id, dao.GetByEPGUStatementId("pgu-2").Id);
                Assert.Null(dao.GetByEPGUStatementId("pgu-0"));
                Assert.Equal(s.Second.Id, dao.GetBySerieAndNumber("AA", 1002).Id);
                Assert.Equal(s.First.Id, dao.GetCertificateView(s.First.Id).Id);
                Assert.Equal("Сидоров", dao.GetInspectorOnIdOperation(s.First.Id).Name);
                // Ids come as one comma-separated string, and the text "x" between them is
                // skipped. The result keeps First before Temp, each with date, categories, serie
                // and person. A string of only whitespace gives an empty list.
                var rows = dao.GetForExamineeExam(s.First.Id + ", x," + s.Temp.Id);
                Assert.Equal(new[] { s.First.Id, s.Temp.Id }, rows.Select(x => x.Id));
                Assert.Equal((s.First.OperationDate, true, "AA", s.Ivanov.Id), (rows[0].OperationDate, rows[0].C, rows[0].CertificateSerie, rows[0].Person_Id.Value));
                Assert.Empty(dao.GetForExamineeExam(" "));
                // The result is an object array of serie then number, and it is empty for an
                // unknown id.
                Assert.Equal(new object[] { "AA", 1001 }, dao.GetSerieAndNumber(s.First.Id));
                Assert.Empty(dao.GetSerieAndNumber(999));
            }
        }

        [Fact]
        public void FindsTheActiveAndThePreviousCertificate()
        {
            using (var s = new Seed())
            using (var uow = s.Reopen())
            {
                var dao = new CommonCertificateOperationDAO(uow);
                // The flag picks the kind of certificate: true means permanent (Second) and false
                // means temporary (Temp).
                Assert.Equal(s.Second.Id, dao.GetActiveCertificate(100, true).Id);
                Assert.Equal(s.Temp.Id, dao.GetActiveCertificate(100, false).Id);
                Assert.Null(dao.GetActiveCertificate(999, true));
                // First is the active certificate before Second. First has none before it, and
                // neither does an unknown id.
                Assert.Equal(s.First.Id, dao.GetActiveCertificateBefore(s.Second.Id).Id);
                Assert.Null(dao.GetActiveCertificateBefore(s.First.Id));
                Assert.Null(dao.GetActiveCertificateBefore(999));
                Assert.Equal(s.First.Id, dao.GetBeforeActiveCertificate(100, true).Id);
                Assert.Null(dao.GetBeforeActiveCertificate(100, false));

                var active = dao.GetActiveCertificateView(100, true);
                // Categories are joined as text. The view shows a ten-year term: issued
                // 2025-03-10, ends 2035-03-10.
                Assert.Equal((s.Second.Id, "AA", 1002, "B,C,D", true), (active.Id, active.Serie, active.Number, active.Categories, active.IsCertificate));
                Assert.Equal((new DateTime(2025, 3, 10), new DateTime(2035, 3, 10)), (active.DateIssued.Value, active.EndDate.Value));
                var temp = dao.GetActiveCertificateView(100, false);
                // The temporary certificate runs two months, from 2025-02-01 to 2025-04-01.
                Assert.Equal((s.Temp.Id, new DateTime(2025, 2, 1), new DateTime(2025, 4, 1)), (temp.Id, temp.StartDate.Value, temp.EndDate.Value));
                Assert.Null(dao.GetActiveCertificateView(999, true));
                // With the third flag false and Second's date, the earlier certificate First is
                // returned with its inspectorate name. With the flag true and a null date, the
                // active one itself is returned.
                var before = dao.GetActiveCertificateBeforeView(100, true, false, s.Second.OperationDate);
                Assert.Equal((s.First.Id, "ГТН района"), (before.Id, before.InspectorateName));
                Assert.Equal(s.Second.Id, dao.GetActiveCertificateBeforeView(100, true, true, null).Id);
                Assert.Equal(s.Temp.Id, dao.GetActiveCertificateBeforeView(100, false, true, null).Id);
                Assert.Null(dao.GetActiveCertificateBeforeView(100, false, false, s.Temp.OperationDate));
            }
        }

        [Fact]
        public void ArchiveHoldsAllButTheActiveCertificate()
        {
            using (var s = new Seed())
            {
                var dao = new CommonCertificateOperationDAO(s.Uow);
                // The archive holds every permanent certificate except the active one. The single
                // temporary one is active, so its archive is empty.
                Assert.Equal(new[] { s.First.Id }, dao.GetArchive(100, true).Select(x => x.Id));
                Assert.Empty(dao.GetArchive(100, false));
                Assert.Empty(dao.GetArchive(999, true));
                var archived = dao.GetArchiveView(100, true).Single();
                Assert.Equal((s.First.Id, "B,C", new DateTime(2034, 1, 15), s.Ivanov.Id), (archived.Id, archived.Categories, archived.EndDate.Value, archived.PersonId.Value));
                Assert.Empty(dao.GetArchiveView(100, false));
            }
        }

        [Fact]
        public void CategoriesAreJoinedInFixedOrder()
        {
            using (var s = new Seed())
            {
                Assert.Equal("B,C,D", new CommonCertificateOperationDAO(s.Uow).GetCategories(s.Second));
                Assert.Null(new CommonCertificateOperationDAO(s.Uow).GetCategories(new TempCertificateIssueOperation()));
                // The properties are set in reverse, yet the text follows a fixed order. With no
                // category set, the result is null, not an empty string.
                Assert.Equal("A,AI,AIV,E,F", new TimeResolutionIssueOperationDAO(s.Uow).GetCategories(new TimeResolutionIssueOperation { F = true, E = true, AIV = true, AI = true, A = true }));
                Assert.Null(new TimeResolutionIssueOperationDAO(s.Uow).GetCategories(new TimeResolutionIssueOperation()));
            }
        }

        [Fact]
        public void SavesACertificateOperationAndMovesItsRowversionOnEdit()
        {
            using (var s = new Seed())
            {
                var dao = new CommonCertificateOperationDAO(s.Uow);
                var operation = new CertificateIssueOperation { OperationDate = new DateTime(2026, 1, 5), Inspector_Id = s.Inspector.Id, OperationType_Id = 2, B = true };
                operation.OperationSpecialDocument.Add(new OperationSpecialDocument
                {
                    SpecialDocumentType = s.Uow.DbSet<SpecialDocumentType>().Find(1L),
                    SpecialDocument = new SpecialDocument { Number = 42, SpecialDocumentBlock = new SpecialDocumentBlock { Serie = "NEW" } }
                });
                string error;
                // Person number 999 does not exist, so an error comes back and nothing is stored;
                // the Id stays 0.
                dao.SaveCertificateOperation(operation, 999, false, out error, true, null, 5, null);
                Assert.NotNull(error);
                Assert.Equal(0, operation.Id);

                // Person number 100 resolves to Ivanov. The last three numeric arguments are 7, 5
                // and null.
                dao.SaveCertificateOperation(operation, 100, false, out error, true, 7, 5, null);
                Assert.Null(error);
                Func<long> stamp = () => s.Uow.ExecuteQuery<long>("SELECT UpdateTimestamp FROM OperationSet_CertificateIssueOperation WHERE Id = {0}", operation.Id).Single();
                var saved = stamp();
                operation.ReasonIssued = "УТРАТА";
                // Editing with 8 and 6 leaves a single charge reference, with PaymentDocument_Id 8
                // and Charge_Id 6. In the last place this call passes 5, the charge of the first
                // save.
                dao.SaveCertificateOperation(operation, 100, true, out error, true, 8, 6, 5);
                Assert.True(stamp() > saved);

                using (var uow = s.Reopen())
                {
                    var stored = new CommonCertificateOperationDAO(uow).GetById(operation.Id);
                    // Serie and number are expected to come from the attached special document,
                    // and the reason from the edit.
                    Assert.Equal(("NEW", 42, "УТРАТА"), (stored.CertificateSerie, stored.CertificateNumber, stored.ReasonIssued));
                    Assert.Equal((s.Ivanov.Id, s.Inspector.Id, 2L), (stored.Person_Id.Value, stored.Inspector_Id.Value, stored.OperationType_Id.Value));
                    var charge = uow.DbSet<GISGMPChargeReference>().Single();
                    Assert.Equal((operation.Id, 6L, 8L), (charge.Operation_Id, charge.Charge_Id.Value, charge.PaymentDocument_Id.Value));
                }
            }
        }

        [Fact]
        public void RollsBackAndDeletesCertificates()
        {
            using (var s = new Seed())
            {
                var exam = s.Add(new ExamineeExam { Operation_Id = s.Second.Id });
                s.Add(new GISGMPChargeReference { Operation_Id = s.Second.Id, Charge_Id = 1 });
                s.Add(new SurrenderedGrz { Operation_Id = s.Second.Id });
                s.Add(new ExamineeExam { Operation_Id = s.First.Id });
                s.Add(new GISGMPChargeReference { Operation_Id = s.First.Id, Charge_Id = 2 });
                var otherTemp = s.Issue<TempCertificateIssueOperation>(s.Petrov, new DateTime(2025, 7, 1), "TT", 5002, x => { });
                s.Add(new GISGMPChargeReference { Operation_Id = otherTemp.Id, Charge_Id = 3 });
                using (var uow = s.Reopen())
                {
                    var dao = new CommonCertificateOperationDAO(uow);
                    // Rollback removes the active permanent certificate, Second, so First becomes
                    // active.
                    dao.Rollback(100, true);
                    Assert.Equal(s.First.Id, dao.GetActiveCertificate(100, true).Id);
                    dao.DeleteAndCommit(s.Temp.Id);
                    new CertificateIssueOperationWebDAO(uow).DeleteAndCommit(new CertificateIssueOperationDAO(uow).GetById(s.First.Id));
                    new TempCertificateIssueOperationWebDAO(uow).DeleteAndCommit(new TempCertificateIssueOperationDAO(uow).GetById(otherTemp.Id));
                }
                using (var uow = s.Reopen())
                {
                    // After the deletes, only Petrov's seeded certificate is left.
                    Assert.Equal(new[] { s.PetrovCertificate.Id }, uow.DbSet<CommonCertificateOperation>().Select(x => x.Id));
                    // Exams linked to deleted operations stay in the table but lose their
                    // Operation_Id.
                    Assert.All(uow.DbSet<ExamineeExam>(), x => Assert.Null(x.Operation_Id));
                    // Charge references and surrendered plates of deleted operations are removed
                    // with them, including the one on the other temporary certificate.
                    Assert.Empty(uow.DbSet<GISGMPChargeReference>());
                    Assert.Empty(uow.DbSet<SurrenderedGrz>());
                    Assert.Equal(3, uow.DbSet<OperationSpecialDocument>().Count());
                }
            }
        }

        [Fact]
        public void ChecksWhetherTheActiveCertificateWasSurrenderedOrStolen()
        {
            using (var s = new Seed())
            {
                var dao = new CommonCertificateOperationDAO(s.Uow);
                // The result adds up flags: 1 when the plate was surrendered and 2 when the
                // document was stolen. Both together give 3. The temporary certificate with only a
                // theft gives 2.
                Assert.Equal(0, dao.CheckCertificate(100, true));
                s.Add(new SurrenderedGrz { Operation_Id = s.Second.Id });
                Assert.Equal(1, dao.CheckCertificate(100, true));
                s.Add(new StealingSpecialDocument { Operation_Id = s.Second.Id });
                Assert.Equal(3, dao.CheckCertificate(100, true));
                s.Add(new StealingSpecialDocument { Operation_Id = s.Temp.Id });
                Assert.Equal(2, dao.CheckCertificate(100, false));
            }
        }

        [Fact]
        public void PrintsTheExamProtocolOfTheInspectorate()
        {
            using (var s = new Seed())
            {
                s.Add(new EducationDocumentCertificateIssueOperation { EducationDocument = new EducationDocument { Number = "D 1", Issued = "ПУ-5" }, CertificateIssueOperation_Id = s.First.Id });
                using (var uow = s.Reopen())
                {
                    var dao = new CommonCertificateOperationDAO(uow);
                    // The protocol is chosen by its number and year. Line numbering starts at 1,
                    // and the full name is expected in upper case.
                    var line = dao.PrintProtocolExam("11", 2024).Single();
                    Assert.Equal((1, "ИВАНОВ ИВАН ИВАНОВИЧ", new DateTime(1990, 5, 1), "ПУ-5", "B,C"), (line.Number, line.Fullname, line.BirthDate, line.EducationDocumentIssued, line.Categories));
                    // For a protocol whose issue has no education document, the issuer is an empty
                    // string, not null.
                    Assert.Equal("", dao.PrintProtocolExam("12", 2025).Single().EducationDocumentIssued);
                    Assert.Empty(dao.PrintProtocolExam("11", 2025));
                    // An inspectorate id as the third argument limits the lines to that
                    // inspectorate, and the shared one has none here.
                    Assert.Empty(dao.PrintProtocolExam("11", 2024, s.Shared.Id));
                }
            }
        }
    }
}
