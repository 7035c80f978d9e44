/*
 * xUnit tests that run the certificate register, overdue, count, search, report, export and
 * list-filter queries against seeded data and check which operation ids come back and in what
 * order. Each test builds its own Seed inside a using block, so it starts from the same rows and
 * disposes its unit of work at the end. Some tests first change the seed through that shared unit
 * of work and save before querying. The data access objects are built over the same unit of work,
 * so they read what the seed saved. Expected id arrays are in the order the queries are asserted
 * to return them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.DAL.Certificate;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace IS.DaldeNia.DAL.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void RegisterOfCertificatesAppliesEachFilter()
        {
            using (var s = new Seed())
            {
                // Writes Ivanov's passport straight into the person table so that the passport
                // filter "123456" used below has something to match.
                s.Uow.ExecuteCommand("UPDATE PersonSet_PhysicalPerson SET SerieNumberPassport = {0} WHERE Id = {1}", "4510 123456", s.Ivanov.Id);
                // Giving First category A as well as B and C lets the category patterns below be
                // told apart: "%A%" is expected to return First alone, and "%AI%" only Petrov's AI
                // certificate.
                s.First.A = true;
                s.Uow.SaveChanges();
                var dao = new CommonCertificateOperationDAO(s.Uow);
                // Projecting rows to ids makes each Assert.Equal check both which certificates
                // came back and their order.
                Func<List<RegisterCertificateView>, IEnumerable<long>> ids = rows => rows.Select(x => x.Id);
                // With every filter null or false, the permanent register holds the three
                // permanent certificates in seed order; the temporary one appears only when the
                // first argument is true.
                Assert.Equal(new[] { s.First.Id, s.Second.Id, s.PetrovCertificate.Id }, ids(dao.GetRegisterCertificate(false, null, null, null, null, null, false, null, null, null)));
                // Every filter at once: the date range runs from 2025-03-10 12:00 to 2025-03-10,
                // yet Second, issued at midnight that day, is still expected, so the bounds are
                // taken as whole days. The name is padded and mixed case, and only Second has
                // category D for "%B%%D%".
                Assert.Equal(new[] { s.Second.Id }, ids(dao.GetRegisterCertificate(false, new DateTime(2025, 3, 10, 12, 0, 0), new DateTime(2025, 3, 10), " Иванов ", "1002", 10, false, "123456", "УТРАТА", "%B%%D%")));
                Assert.Equal(new[] { s.PetrovCertificate.Id }, ids(dao.GetRegisterCertificate(false, null, null, null, null, null, false, null, null, "%AI%")));
                Assert.Empty(dao.GetRegisterCertificate(false, null, null, null, null, null, false, null, null, "%AII%"));
                // "%A%" leaves out Petrov's AI certificate, so the pattern is expected to select
                // category A itself rather than any text containing A.
                Assert.Equal(new[] { s.First.Id }, ids(dao.GetRegisterCertificate(false, null, null, null, null, null, false, null, null, "%A%")));
                // Setting the seventh argument to true drops First and leaves the same two
                // certificates that GetAllRegisterCertificateActual returns at the end of this
                // test. First is followed by Ivanov's later Second.
                Assert.Equal(new[] { s.Second.Id, s.PetrovCertificate.Id }, ids(dao.GetRegisterCertificate(false, null, null, null, null, 10, true, null, null, null)));
                // 10 and 0 are the Code values the seed gives the issuing inspectorate and Shared;
                // Shared issued nothing, so the result is empty.
                Assert.Empty(dao.GetRegisterCertificate(false, null, null, null, null, 0, false, null, null, null));
                // The overload with two more arguments, here false and 1, is expected to leave
                // only First.
                Assert.Equal(new[] { s.First.Id }, ids(dao.GetRegisterCertificate(false, null, null, null, null, null, false, null, null, null, false, 1)));
                // A true first argument searches the temporary register: the upper-case name and
                // "%B%" find Temp, whose only category is B.
                Assert.Equal(new[] { s.Temp.Id }, ids(dao.GetRegisterCertificate(true, null, null, "ИВАНОВ", null, null, false, null, null, "%B%")));
                Assert.Equal(new[] { s.Second.Id, s.PetrovCertificate.Id }, ids(dao.GetAllRegisterCertificateActual()));
            }
        }

        /// <summary>
        /// Single-row lookups and the paged register queries. Each paged call reports the total
        /// number of matches through its out parameter.
        /// </summary>
        [Fact]
        public void RegisterRowsAndPages()
        {
            using (var s = new Seed())
            {
                var dao = new CommonCertificateOperationDAO(s.Uow);
                var row = dao.GetView(false, s.First.Id);
                // The view joins serie and number with a space and categories with commas. Its end
                // date, 2034-01-15, is ten years after First's issue on 2024-01-15.
                Assert.Equal(("AA 1001", "ИВАНОВ ИВАН ИВАНОВИЧ", "B,C", 10, new DateTime(2034, 1, 15)), (row.SerieNumber, row.FullName, row.Categories, row.CodeInsp.Value, row.EndDate.Value));
                Assert.Equal("TT 5001", dao.GetView(true, s.Temp.Id).SerieNumber);
                // Asking the permanent register for a temporary id throws, while the one-argument
                // GetView returns null for an unknown id such as 999.
                Assert.Throws<InvalidOperationException>(() => dao.GetView(false, s.Temp.Id));
                Assert.Equal(s.First.Id, dao.GetView(s.First.Id).Id);
                Assert.Null(dao.GetView(999));

                int count;
                // Inspectorate id plus serie "AA" match First and Second, so count is 2. Ordered
                // by OperationDate with start 1 and size 1, the page holds the second of them,
                // Second.
                Assert.Equal(new[] { s.Second.Id }, dao.GetWithPaging(false, s.Inspectorate.Id, null, null, null, "AA", 1, 1, "OperationDate", out count).Select(x => x.Id));
                Assert.Equal(2, count);
                // Only a from-date of 2024-01-15 keeps all three certificates (count 3). "FullName
                // DESC" puts Petrov before Ivanov, and the first page of two holds Petrov's
                // certificate and First.
                Assert.Equal(new[] { s.PetrovCertificate.Id, s.First.Id }, dao.GetWithPaging(false, null, new DateTime(2024, 1, 15), null, null, null, 0, 2, "FullName DESC", out count).Select(x => x.Id));
                Assert.Equal(3, count);
                Assert.Equal(new[] { s.Temp.Id }, dao.GetWithPaging(true, null, null, null, "ИВАНОВ", null, 0, 5, "Id", out count).Select(x => x.Id));

                var web = new RegisterCertificateViewWebDAO(s.Uow);
                // The last argument is SQL text appended to the filter. "AND Categories LIKE
                // '%C%'" keeps First and Second (count 2). Start 1 with size 5 returns only
                // Second, so start counts rows, not pages.
                Assert.Equal(new[] { s.Second.Id }, web.GetAllWithPaging(false, null, null, "ИВАНОВ", null, null, false, null, null, null, 1, 5, null, out count, "AND Categories LIKE '%C%'").Select(x => x.Id));
                Assert.Equal(2, count);
                // Flag, reason and category "D" select Second. With the trailing false, count is
                // expected to stay 0 although a row is returned.
                Assert.Equal(new[] { s.Second.Id }, web.GetAllWithPaging(false, null, null, null, null, s.Inspectorate.Id, true, null, "УТРАТА", "D", 0, 5, "OperationDate", out count, null, false).Select(x => x.Id));
                Assert.Equal(0, count);
                // The temporary register with a one-day range on Temp's issue date, its number as
                // text and the inspectorate id finds Temp.
                Assert.Equal(new[] { s.Temp.Id }, web.GetAllWithPaging(true, new DateTime(2025, 2, 1), new DateTime(2025, 2, 1), null, "5001", s.Inspectorate.Id, false, null, null, null, 0, 5, null, out count, null).Select(x => x.Id));
            }
        }

        [Fact]
        public void OverdueRegisterHoldsExpiredSurrenderedStolenAndReplacedCertificates()
        {
            using (var s = new Seed())
            {
                // A stealing record for Petrov's certificate is what puts it in the overdue
                // register, although it was issued only in 2025.
                s.Add(new Platform.Core.Data.StealingSpecialDocument { Operation_Id = s.PetrovCertificate.Id });
                var common = new CommonCertificateOperationDAO(s.Uow);
                var web = new RegisterCertificateViewWebDAO(s.Uow);
                // At 2030-01-01 the rows are First, which Second follows, and the stolen Petrov
                // certificate, and each row is flagged invalid.
                var rows = common.GetRegisterCertificateOverdue(new DateTime(2030, 1, 1), null, null, null);
                Assert.Equal(new[] { s.First.Id, s.PetrovCertificate.Id }, rows.Select(x => x.Id));
                Assert.All(rows, x => Assert.True(x.IsInvalid));
                // By 2035-06-01 Second also shows up, with serie "AA" and the name filter. It is
                // not flagged invalid, so the flag marks only the replaced and stolen rows, not
                // the expired ones.
                Assert.Equal(new[] { s.First.Id, s.Second.Id }, web.GetRegisterCertificateOverdue(new DateTime(2035, 6, 1), "ИВАНОВ", "AA", null).Select(x => x.Id));
                Assert.False(web.GetRegisterCertificateOverdue(new DateTime(2035, 6, 1), null, null, 10).Single(x => x.Id == s.Second.Id).IsInvalid);
                Assert.Equal(new[] { s.First.Id }, common.GetRegisterCertificateOverdue(new DateTime(2030, 1, 1), "ИВАНОВ", "1001", 10).Select(x => x.Id));
                // Code 0 belongs to Shared, which issued nothing.
                Assert.Empty(web.GetRegisterCertificateOverdue(new DateTime(2030, 1, 1), null, null, 0));
            }
        }

        [Fact]
        public void CountsIssuesByMonthAndYear()
        {
            using (var s = new Seed())
            {
                var dao = new CommonCertificateOperationDAO(s.Uow);
                // One row per calendar month from January to June 2025, including empty months and
                // a January cut at the 20th. Second counts in March and Petrov's certificate in
                // June.
                var months = dao.GetCountRegisterCertificateByMonth(false, new DateTime(2025, 1, 20), new DateTime(2025, 6, 30), null);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, months.Select(x => x.Month));
                Assert.All(months, x => Assert.Equal(2025, x.Year));
                Assert.Equal(new[] { 0, 0, 1, 0, 0, 1 }, months.Select(x => x.CertificatesCount));
                // An inspectorate with no issues still gets a zero row for each month in the
                // range, here March and April.
                Assert.Equal(new[] { 0, 0 }, dao.GetCountRegisterCertificateByMonth(false, new DateTime(2025, 3, 1), new DateTime(2025, 4, 1), s.Shared.Id).Select(x => x.CertificatesCount));
                // True switches to temporary certificates: Temp, issued 2025-02-01, is the single
                // February issue.
                Assert.Equal(new[] { 1 }, dao.GetCountRegisterCertificateByMonth(true, new DateTime(2025, 2, 1), new DateTime(2025, 2, 28), s.Inspectorate.Id).Select(x => x.CertificatesCount));
                // Yearly rows carry Month 1: 2024 has First, and 2025 has Second and Petrov's
                // certificate.
                Assert.Equal(new[] { (2024, 1, 1), (2025, 1, 2) }, dao.GetCountRegisterCertificateByYear(false, new DateTime(2024, 1, 1), new DateTime(2025, 12, 31), s.Inspectorate.Id).Select(x => (x.Year, x.Month, x.CertificatesCount)));
                Assert.Equal(new[] { 0, 1 }, dao.GetCountRegisterCertificateByYear(true, new DateTime(2024, 1, 1), new DateTime(2025, 12, 31), null).Select(x => x.CertificatesCount));

                var permits = new TimeResolutionIssueOperationViewDAO(s.Uow);
                // Permits January to April 2025: Permit in January and LaterPermit in April, with
                // zero rows between them.
                Assert.Equal(new[] { 1, 0, 0, 1 }, permits.GetCountByMonth(new DateTime(2025, 1, 1), new DateTime(2025, 4, 30), null).Select(x => x.CertificatesCount));
                Assert.Equal(new[] { (2025, 2) }, permits.GetCountByYear(new DateTime(2025, 1, 1), new DateTime(2025, 4, 30), s.Inspectorate.Id).Select(x => (x.Year, x.CertificatesCount)));
            }
        }

        [Fact]
        public void FindsAPersonsCertificates()
        {
            using (var s = new Seed())
            {
                // The stored name becomes mixed case, so the lookups below that pass upper-case
                // text must match regardless of case.
                s.Ivanov.Fullname = "Иванов Иван Иванович";
                s.Uow.SaveChanges();
                var dao = new CommonCertificateOperationDAO(s.Uow);
                // The search text is the upper-case full name with its spaces removed. It still
                // finds both of Ivanov's permanent certificates, so case and spaces are expected
                // to be ignored.
                var found = dao.GetPersonCategories("ИВАНОВИВАНИВАНОВИЧ");
                Assert.Equal(new[] { "B,C", "B,C,D" }, found.OrderBy(x => x.Id).Select(x => x.Categories));
                Assert.Equal(new DateTime(1990, 5, 1), found[0].BirthDate);
                // Name and exact birth date give Ivanov's latest certificate, Second. A birth date
                // one day later gives null.
                Assert.Equal(s.Second.Id, dao.FindDriverForMpgu("ИВАНОВ ИВАН ИВАНОВИЧ", new DateTime(1990, 5, 1)).Id);
                Assert.Null(dao.FindDriverForMpgu("ИВАНОВ ИВАН ИВАНОВИЧ", new DateTime(1990, 5, 2)));

                var info = new CertificateWithPersonInfoViewDAO(s.Uow);
                // The order is not asserted, so ids are sorted. First is absent from this view for
                // the issuing inspectorate, and an empty parameter also yields two rows.
                Assert.Equal(new[] { s.Second.Id, s.PetrovCertificate.Id }, info.GetAll(new BaseQueryParam { inspectorate_Id = s.Inspectorate.Id }).Select(x => x.Id).OrderBy(x => x));
                Assert.Empty(info.GetAll(new BaseQueryParam { inspectorate_Id = s.Shared.Id }));
                Assert.Equal(2, info.GetAll(new BaseQueryParam()).Count);
                // Person number 100 is Ivanov, whose latest permanent certificate is AA 1002.
                Assert.Equal(("AA", 1002), (info.GetLastCertificateForPerson(100).Serie, info.GetLastCertificateForPerson(100).Number));
                Assert.Equal(s.Second.Id, info.GetActualByFio("ИВАНОВ", "ИВАН", "ИВАНОВИЧ", new DateTime(1990, 5, 1)).Id);
                // Petrov's seeded birth date is 1985-02-03, so this query finds no certificate.
                Assert.Null(info.GetActualByFio("ПЕТРОВ", "ПЕТР", "", new DateTime(1990, 5, 1)));
                var byNumber = info.GetActualByNumber("AB", 2001);
                // Lookup by serie and number brings the person's name and number and the issuing
                // inspectorate's name into one row.
                Assert.Equal((s.PetrovCertificate.Id, "ПЕТРОВ ПЕТР", 200L, "ГТН района"), (byNumber.Id, byNumber.PersonName, byNumber.PersonNumber.Value, byNumber.InspectorateName));
            }
        }

        [Fact]
        public void ReadsRestrictionsOfPhysicalAndLegalPersons()
        {
            using (var s = new Seed())
            {
                // Three restriction rows: Ivanov with his birth date, the same name with a
                // different birth date, and a legal person identified by INN with no birth date.
                s.Uow.ExecuteCommand("INSERT INTO PersonRestrictionSet (PersonName, BirthDate, INN, Restriction) VALUES ({0}, {1}, NULL, {2}), ({0}, {3}, NULL, {4}), ({5}, NULL, {6}, {7})",
                    "ИВАНОВ ИВАН ИВАНОВИЧ", new DateTime(1990, 5, 1), "ЛИШЕН ПРАВ", new DateTime(1991, 5, 1), "ДРУГОЙ", "ООО РОМАШКА", "7701234567", "АРЕСТ");
                var dao = new UnitedPersonRestrictionViewDAO(s.Uow);
                // A physical person is matched by name, ignoring case, and by birth date, so only
                // the 1990-05-01 row comes back.
                Assert.Equal(new[] { "ЛИШЕН ПРАВ" }, dao.GetPersonRestrictions(new PersonView { IsPhysical = true, Name = "Иванов Иван Иванович", BirthDate = new DateTime(1990, 5, 1) }).Select(x => x.Restriction));
                // A legal person is matched by name and INN. A different INN returns nothing.
                Assert.Equal(new[] { "АРЕСТ" }, dao.GetPersonRestrictions(new PersonView { Name = "ООО РОМАШКА", Inn = "7701234567" }).Select(x => x.Restriction));
                Assert.Empty(dao.GetPersonRestrictions(new PersonView { Name = "ООО РОМАШКА", Inn = "1" }));
            }
        }

        [Fact]
        public void ReportsIssuesByReason()
        {
            using (var s = new Seed())
            {
                var dao = new CertificateReportDAO(s.Uow);
                // From 2025-02-01 12:00 to 2025-06-20, Temp, issued at midnight on 2025-02-01,
                // still counts under ОКОНЧАНИЕ ПОДГОТОВКИ, and Second and Petrov's certificate
                // count under УТРАТА. So whole days are used and the report includes temporary
                // certificates.
                Assert.Equal(new[] { ("ОКОНЧАНИЕ ПОДГОТОВКИ", 1), ("УТРАТА", 2) }, dao.ReportByReasonIssued(s.Inspectorate.Id, new DateTime(2025, 2, 1, 12, 0, 0), new DateTime(2025, 6, 20)).Select(x => (x.ReasonIssued, x.Count)));
                // Without filters, First joins Temp under ОКОНЧАНИЕ ПОДГОТОВКИ. Rows come sorted
                // by reason.
                Assert.Equal(new[] { ("ОКОНЧАНИЕ ПОДГОТОВКИ", 2), ("УТРАТА", 2) }, dao.ReportByReasonIssued(null, null, null).Select(x => (x.ReasonIssued, x.Count)));
                Assert.Empty(dao.ReportByReasonIssued(s.Shared.Id, null, null));
            }
        }

        [Fact]
        public void ExportsCertificatesChangedSinceATimestamp()
        {
            using (var s = new Seed())
            {
                var export = new CertificateExportViewDAO(s.Uow);
                var all = export.GetAll();
                // The export lists the three permanent certificates in seed order.
                Assert.Equal(new[] { s.First.Id, s.Second.Id, s.PetrovCertificate.Id }, all.Select(x => x.Id));
                Assert.Equal(("AA", 1001, "ИВАНОВ ИВАН ИВАНОВИЧ", new DateTime(2024, 1, 15)), (all[0].Serie, all[0].Number, all[0].PersonName, all[0].DateIssued.Value));
                // Petrov's certificate was saved last, so its timestamp marks the point after
                // which nothing has changed yet.
                var last = all[2].UpdateTimestamp;
                // GetCurrent returns rows changed strictly after the given timestamp, so First,
                // whose own timestamp is passed, is excluded.
                Assert.Equal(new[] { s.Second.Id, s.PetrovCertificate.Id }, export.GetCurrent(all[0].UpdateTimestamp).Select(x => x.Id));
                Assert.Empty(export.GetCurrent(last));

                // Deleting Petrov's certificate and re-saving First changes the data after the
                // last timestamp. Afterwards only First is exported, and the deleted row is not.
                new CommonCertificateOperationDAO(s.Uow).DeleteAndCommit(s.PetrovCertificate.Id);
                string error;
                new CommonCertificateOperationDAO(s.Uow).SaveCertificateOperation(s.First, 100, true, out error, true, null, null, null);
                Assert.Equal(new[] { s.First.Id }, export.GetCurrent(last).Select(x => x.Id));
            }
        }

        [Fact]
        public void FiltersAndSortsALoadedList()
        {
            using (var s = new Seed())
            {
                // The permanent register is loaded once, and every filter below runs in memory on
                // this list.
                var rows = new CommonCertificateOperationDAO(s.Uow).GetRegisterCertificate(false, null, null, null, null, null, false, null, null, null);
                var web = new RegisterCertificateViewWebDAO(s.Uow);
                // The second and third arguments are the requested sort and the fallback sort,
                // here "OperationDate DESC".
                Func<Dictionary<string, SearchItem>, Dictionary<string, string>, string, IEnumerable<long>> filter =
                    (by, type, sort) => web.GetFilteredAndOrderData(rows, sort, "OperationDate DESC", by, type).Select(x => x.Id);
                var name = new Dictionary<string, SearchItem> { { "FullName", new SearchItem { Value = "иванов" } } };
                var stringType = new Dictionary<string, string> { { "FullName", "string" } };
                // A lower-case "иванов" on a string column matches Ivanov's two rows. With no sort
                // given, the fallback newest-first order puts Second before First.
                Assert.Equal(new[] { s.Second.Id, s.First.Id }, filter(name, stringType, null));
                Assert.Equal(new[] { s.First.Id, s.Second.Id }, filter(name, stringType, "OperationDate"));
                // An unknown sort column falls back to the default order: Petrov (2025-06-20),
                // Second (2025-03-10), First (2024-01-15).
                Assert.Equal(new[] { s.PetrovCertificate.Id, s.Second.Id, s.First.Id }, filter(null, null, "Unknown"));
                // Numeric equality on code 10 and a date "lt" 2035-01-01 keep only First, whose
                // end date is 2034-01-15.
                Assert.Equal(new[] { s.First.Id }, filter(new Dictionary<string, SearchItem> { { "CodeInsp", new SearchItem { Value = "10", Comparison = "eq" } }, { "EndDate", new SearchItem { Value = "2035-01-01", Comparison = "lt" } } },
                    new Dictionary<string, string> { { "CodeInsp", "numeric" }, { "EndDate", "date" } }, null));
                // "gt" is strict: Second, issued on 2025-03-10 itself, is left out and only
                // Petrov's certificate remains.
                Assert.Equal(new[] { s.PetrovCertificate.Id }, filter(new Dictionary<string, SearchItem> { { "OperationDate", new SearchItem { Value = "2025-03-10", Comparison = "gt" } } }, new Dictionary<string, string> { { "OperationDate", "date" } }, null));
                // No row of this list is flagged invalid, so a true boolean filter returns
                // nothing.
                Assert.Empty(filter(new Dictionary<string, SearchItem> { { "IsInvalid", new SearchItem { Value = "true" } } }, new Dictionary<string, string> { { "IsInvalid", "boolean" } }, null));

                // Ivanov's archive (First) plus his active certificate view (Second) make a
                // two-row list.
                var views = new CommonCertificateOperationDAO(s.Uow).GetArchiveView(100, true);
                views.Add(new CommonCertificateOperationDAO(s.Uow).GetActiveCertificateView(100, true));
                var byNumber = new Dictionary<string, SearchItem> { { "Number", new SearchItem { Value = "1001", Comparison = "gt" } } };
                var numeric = new Dictionary<string, string> { { "Number", "numeric" } };
                // Number greater than 1001 keeps Second. The sort argument "Id" leaves the single
                // row in place.
                Assert.Equal(new[] { s.Second.Id }, new CertificateIssueOperationWebDAO(s.Uow).GetFilteredData(views, "Id", null, byNumber, numeric).Select(x => x.Id));
                // With no search items, "Id DESC" reverses the list.
                Assert.Equal(new[] { s.Second.Id, s.First.Id }, new TempCertificateIssueOperationWebDAO(s.Uow).GetFilteredData(views, "Id DESC", null, null, numeric).Select(x => x.Id));
                // The same number key with "eq" 1001 keeps only First; here the sort comes through
                // the fallback argument.
                Assert.Equal(new[] { s.First.Id }, new CertificateIssueViewWebDAO(s.Uow).GetFilteredData(views, null, "Id", byNumber.ToDictionary(x => x.Key, x => new SearchItem { Value = "1001", Comparison = "eq" }), numeric).Select(x => x.Id));

                var permits = new TimeResolutionIssueOperationViewDAO(s.Uow).GetAll();
                var categories = new Dictionary<string, SearchItem> { { "Categories", new SearchItem { Value = "f" } } };
                var categoriesType = new Dictionary<string, string> { { "Categories", "string" } };
                // A lower-case "f" matches LaterPermit's categories A,F and not Permit's A.
                Assert.Equal(new[] { s.LaterPermit.Id }, new TimeResolutionIssueOperationWebDAO(s.Uow).GetFilteredData(permits, null, "Id", categories, categoriesType).Select(x => x.Id));
                // "Number DESC" puts 7002 before 7001.
                Assert.Equal(new[] { s.LaterPermit.Id, s.Permit.Id }, new TimeResolutionIssueOperationViewWebDAO(s.Uow).GetFilteredData(permits, "Number DESC", "Id", null, categoriesType).Select(x => x.Id));
            }
        }
    }
}
