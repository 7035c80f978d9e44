/*
 * Checks the certificate builder and the permanent-issue DAO against a seeded database. Each test
 * opens a Seed, adds the rows it needs and asserts on what comes back. Where results must be
 * loaded from storage, the test saves and then reads through a second unit of work from
 * s.Reopen(). Expected values such as person numbers 100 and 200, the inspector "Сидоров" and
 * protocol "13" come from the seed data.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Certificate;
using IS.DaldeNia.Platform.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.Tests
{
    public class CertificateIssueTests
    {
        [Fact]
        public void BuildsAnIssueFromTheExamTheExamineesDocumentsAndThePortalStatement()
        {
            using (var s = new Seed())
            {
                var known = s.Add(new EducationDocument { Number = "D 1", Type = "ДИПЛОМ", Issued = "ПУ-1", Categories = "B", PhysicalPerson_Id = s.Ivanov.Id });
                var institution = Guid.NewGuid();
                s.Add(new ExamineeEducationDocument { Examinee_Id = 5, Institution_Guid = institution, Serie = "D", Number = "1", Type = "ДИПЛОМ", Issued = "ПУ-1", Categories = "B" });
                s.Add(new ExamineeEducationDocument { Examinee_Id = 5, Institution_Guid = institution, Serie = "S", Number = "2", Type = "СВИДЕТЕЛЬСТВО", Issued = "ПУ-1", Categories = "C", IssueDate = new DateTime(1800, 1, 1) });
                s.Add(new ExamineeEducationDocument { Examinee_Id = 5, Institution_Id = 4, Serie = "X", Number = "9" });
                // The statement with PguId "pgu-1" supplies the previous certificate, BB 123, and
                // the national one, NN 77. The national one becomes the third education document.
                s.Add(new EPGUCertificateIssueStatement { PguId = "pgu-1", SerieCertificateBefore = "BB", NumberCertificateBefore = "123", SerieCertificateBeforeNational = "NN", NumberCertificateBeforeNational = "77", IssuedCertificateBeforeNational = "ГОСТЕХНАДЗОР", StateOfExtraditionNational = "КАЗАХСТАН" });
                var examinee = new Examinee { Id = 5, Institution_Guid = institution, MedicalCertificateNumber = "M-1", EducationDocumentCategories = "B,C", EducationDocumentTypeName = "ДИПЛОМ" };

                var builder = new CertificateBuilder(new CertificateIssueOperation { Person_Id = s.Ivanov.Id }, s.Uow);
                // The reason passed in, "ЗАМЕНА", is set at once. SetReasonIssued on the next line
                // then replaces it with "УТРАТА" before Build.
                Assert.Equal("ЗАМЕНА", builder.SetValuesByExamineeExam(new Core.Data.Exam { ProtocolNumber = "2024000123", InstitutionName = "ГТН" }, examinee, false, "ЗАМЕНА", 100, new CertificateCategoryStruct { B = true, C = true }, "pgu-1").ReasonIssued);
                var issue = (CertificateIssueOperation)builder.SetReasonIssued("УТРАТА").Build();

                Assert.Equal((long)DaldeNiaOperationTypeEnum.OperationCertificateIssueIncreaseWithConfirmCourse, issue.OperationType_Id);
                Assert.Equal(("123", "ГТН", "M-1", "УТРАТА"), (issue.ExamProtocolNumber, issue.ExamIssueProtocol, issue.MedicalCertificateNumber, issue.ReasonIssued));
                // B and C come from the CertificateCategoryStruct, and D stays false. IsNational
                // is expected true for this statement.
                Assert.True(issue.B && issue.C && !issue.D && issue.IsNational);
                // The text "123" from NumberCertificateBefore is stored as the number 123.
                Assert.Equal(("BB", 123), (issue.SerieCertificateBefore, issue.NumberCertificateBefore));
                var documents = issue.EducationDocumentCertificateIssueOperation.Select(x => x.EducationDocument).ToList();
                // Expected order: first the matched known document, then the new one from the
                // examinee, then the national one from the statement. Each Number is Serie and
                // Number joined by a space.
                Assert.Equal(new[] { "D 1", "S 2", "NN 77" }, documents.Select(x => x.Number));
                Assert.Same(known, documents[0]);
                Assert.Null(documents[1].IssueDate);
                // The national document takes Issued from the exam's InstitutionName plus
                // StateOfExtraditionNational, not from IssuedCertificateBeforeNational. Its
                // categories are the examinee's "B,C" and its inspectorate is the seeded one.
                Assert.Equal(("ГТН КАЗАХСТАН", "B,C", s.Inspectorate.Id), (documents[2].Issued, documents[2].Categories, documents[2].Inspectorate_Id));
            }
        }

        [Fact]
        public void OperationTypeFollowsTheKindOfIssueAndTheActiveCertificate()
        {
            using (var s = new Seed())
            {
                // With true, the type is Retained whatever the operation is. With false, a
                // permanent issue becomes First and a temporary one becomes Increase. An explicit
                // id, such as 9, overrides both.
                Assert.Equal((long)DaldeNiaOperationTypeEnum.OperationCertificateIssueRetained, new CertificateBuilder(new CertificateIssueOperation(), s.Uow).SetOperationType(true).Build().OperationType_Id);
                Assert.Equal((long)DaldeNiaOperationTypeEnum.OperationCertificateIssueFirst, new CertificateBuilder(new CertificateIssueOperation(), s.Uow).SetOperationType(false).Build().OperationType_Id);
                Assert.Equal((long)DaldeNiaOperationTypeEnum.OperationCertificateIssueIncrease, new CertificateBuilder(new TempCertificateIssueOperation(), s.Uow).SetOperationType(false).Build().OperationType_Id);
                Assert.Equal(9, new CertificateBuilder(new CertificateIssueOperation(), s.Uow).SetOperationType(false, 9).Build().OperationType_Id);
                var exam = new Core.Data.Exam { ProtocolNumber = "2024000123", Institution_Id = 3 };
                // With a null second argument, the protocol number is copied unchanged.
                Assert.Equal("2024000123", new CertificateBuilder(new CertificateIssueOperation(), s.Uow).SetProtocolValues(exam, null).Build().ExamProtocolNumber);
            }
        }

        [Fact]
        public void LooksUpPermanentIssuesWithTheirDocuments()
        {
            using (var s = new Seed())
            {
                // These three rows give Second a linked document, a paid action with one payment
                // and a submitted document. After reopening, GetById must load all of them with
                // the issue.
                s.Add(new EducationDocumentCertificateIssueOperation { EducationDocument = new EducationDocument { Number = "D 1" }, CertificateIssueOperation_Id = s.Second.Id });
                s.Add(new PaidAction { Operation_Id = s.Second.Id, Payment = { new Payment() } });
                s.Add(new SubmittedDocument { Operation_Id = s.Second.Id });
                s.First.OperationSpecialDocument.Single().SpecialDocument.SpecialDocumentBlock.Subtype_Id = 27;
                s.Uow.SaveChanges();
                using (var uow = s.Reopen())
                {
                    var dao = new CertificateIssueOperationDAO(uow);
                    var issue = dao.GetById(s.Second.Id);
                    Assert.Equal(("D 1", "Сидоров"), (issue.EducationDocumentCertificateIssueOperation.Single().EducationDocument.Number, issue.Inspector.Name));
                    Assert.Equal(("AA", 1002), (issue.OperationSpecialDocument.Single().SpecialDocument.SpecialDocumentBlock.Serie, issue.OperationSpecialDocument.Single().SpecialDocument.Number));
                    Assert.Single(issue.PaidAction.Single().Payment);
                    Assert.Single(issue.SubmittedDocument);
                    Assert.Equal("D 1", dao.GetOnlyCertificateIssueWithEducationDocument(s.Second.Id).EducationDocumentCertificateIssueOperation.Single().EducationDocument.Number);
                    // Unlike a lookup that returns null, this method throws when the id does not
                    // exist.
                    Assert.Throws<InvalidOperationException>(() => dao.GetOnlyCertificateIssueWithEducationDocument(999));
                    // GetAll takes a person id and its order is not fixed, so the ids are sorted
                    // before the comparison.
                    Assert.Equal(new[] { s.First.Id, s.Second.Id }, dao.GetAll(s.Ivanov.Id).Select(x => x.Id).OrderBy(x => x));
                    Assert.Equal("ГТН района", dao.GetAllOnPersonNumber(200).Single().Inspector.Inspectorate.Name);
                    Assert.Equal("13", dao.GetLastNumberProtocol());
                    // Two issues by the seeded inspectorate fall between 2025-01-01 and
                    // 2025-06-20.
                    Assert.Equal(2, dao.GetIssueCountOnPeriod(new DateTime(2025, 1, 1), new DateTime(2025, 6, 20), s.Inspectorate.Id));
                    Assert.Equal(s.Second.Id, dao.GetOperationsByPguId("pgu-2").Single().Id);
                    Assert.Equal(27, dao.GetCertificateSubtypeId(s.First.Id));
                    Assert.Equal(13, dao.GetCertificateSubtypeId(s.Second.Id));
                }
            }
        }

        [Fact]
        public void ListsEachPersonsLatestCertificateByItsExpiry()
        {
            using (var s = new Seed())
            {
                var today = DateTime.Today;
                // Issue dates are set relative to today, and a certificate lasts ten years (see
                // the dates checked in the other test class). So "soon" expires in about a month,
                // and "expired" ran out about a month ago.
                var soon = s.Issue<CertificateIssueOperation>(s.Add(new PhysicalPerson { Number = 300, Fullname = "А" }), today.AddYears(-10).AddMonths(1), "GE", 1, x => { });
                var expired = s.Issue<CertificateIssueOperation>(s.Add(new PhysicalPerson { Number = 400, Fullname = "Б" }), today.AddYears(-10).AddMonths(-1), "GE", 2, x => { });
                // This certificate also expires in about a month, but Ivanov already holds later
                // ones. It is not his latest, so it must not be listed.
                s.Issue<CertificateIssueOperation>(s.Ivanov, today.AddYears(-10).AddMonths(1), "GE", 3, x => { });
                var dao = new CertificateIssueOperationDAO(s.Uow);
                Assert.Equal(new[] { soon.Id }, dao.GetForGEPSCertificateBeforeExpire().Select(x => x.Id));
                Assert.Equal(new[] { expired.Id }, dao.GetForGEPSCertificateExpired().Select(x => x.Id));
                // The window of 0 to 40 days covers the roughly one month left on "soon". The
                // window of 40 to 60 days covers nothing.
                Assert.Equal(new[] { soon.Id }, dao.GetForGEPSCertificateNotificationByDays(0, 40).Select(x => x.Id));
                Assert.Empty(dao.GetForGEPSCertificateNotificationByDays(40, 60));
            }
        }
    }
}
