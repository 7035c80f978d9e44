// The library's example: a fresh database on the SQL Server stand-in, a person's certificates and
// permit saved through the DAOs, then the certificate jobs that read them.
using System;
using System.Data.Entity;
using System.IO;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Certificate;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using SqlServerStandIn;

// Registers the SqlServerConfiguration before any UnitOfWork is built, since EF reads its
// DbConfiguration once, when a context is first used.
DbConfiguration.SetConfiguration(new SqlServerConfiguration());
var file = Path.Combine(Path.GetTempPath(), "dal-example.db");
// File.Delete does nothing when the file is missing, so every run starts from an empty database
// without failing on the first run.
File.Delete(file);
var connectionString = "Data Source=" + file;
// Builds the tables from Database/schema.sql next to the executable; UnitOfWork turns off EF's
// initializer, so the tables must exist before the first context opens.
SqlServerDatabase.CreateDatabase(connectionString, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "schema.sql")));

using (var unitOfWork = new UnitOfWork(connectionString))
{
    var inspectorate = new Inspectorate { Code = 10, Name = "Гостехнадзор района" };
    var inspector = new Inspector { Name = "Сидоров С. С.", Inspectorate = inspectorate };
    // Adding the inspector also adds the new inspectorate reached through its navigation property,
    // so one SaveChanges inserts both.
    unitOfWork.DbSet<Inspector>().Add(inspector);
    // Number 100 is the person number that every save and query below passes to find this person.
    unitOfWork.DbSet<Person>().Add(new PhysicalPerson { Number = 100, Fullname = "ИВАНОВ ИВАН ИВАНОВИЧ", BirthDate = new DateTime(1990, 5, 1) });
    unitOfWork.SaveChanges();
    // Set only after SaveChanges, because the inspectorate's Id is filled in by the insert.
    Current.Inspectorate_Id = inspectorate.Id;

    var certificates = new CommonCertificateOperationDAO(unitOfWork);
    string error;
    // Three issues: two permanent certificates on serie AA and one temporary certificate on serie
    // TT, each paired with the serie and number of its form.
    foreach (var (operation, serie, number) in new (CommonCertificateOperation, string, int)[]
    {
        (new CertificateIssueOperation { OperationDate = new DateTime(2024, 1, 15), B = true, C = true, ReasonIssued = "ОКОНЧАНИЕ ПОДГОТОВКИ" }, "AA", 1001),
        (new TempCertificateIssueOperation { OperationDate = new DateTime(2025, 2, 1), B = true }, "TT", 5001),
        (new CertificateIssueOperation { OperationDate = new DateTime(2025, 3, 10), B = true, C = true, D = true, ReasonIssued = "УТРАТА" }, "AA", 1002)
    })
    {
        operation.Inspector_Id = inspector.Id;
        // All three use type id 1, OperationCertificateIssueFirst.
        operation.OperationType_Id = (long)DaldeNiaOperationTypeEnum.OperationCertificateIssueFirst;
        // A temporary issue gets form type 2 (TempCertificateIssueOperation); a permanent one gets
        // type 1 (Certificate).
        operation.OperationSpecialDocument.Add(Form(operation is TempCertificateIssueOperation ? PlatformSpecialDocumentTypeConsts.TempCertificateIssueOperation : PlatformSpecialDocumentTypeConsts.Certificate, serie, number));
        certificates.SaveCertificateOperation(operation, 100, false, out error, true, null, null, null);
        // The error out value is null on success, so "ok" is printed in its place.
        Console.WriteLine($"Saved {operation.GetType().Name} {operation.CertificateSerie} {operation.CertificateNumber}: {error ?? "ok"}");
    }
    var permit = new TimeResolutionIssueOperation { OperationDate = new DateTime(2025, 4, 5), A = true, F = true };
    permit.OperationSpecialDocument.Add(Form(PlatformSpecialDocumentTypeConsts.TimeResolution, "PR", 7001));
    // Passes the inspector id, false for not an edit, person number 100 and null payment and
    // charge ids.
    new TimeResolutionIssueOperationDAO(unitOfWork).Save(permit, inspector.Id, false, out error, 100, null, null, null);
    Console.WriteLine($"Saved permit {permit.TimeResolutionSerie} {permit.TimeResolutionNumber}: {error ?? "ok"}");

    // true asks for the permanent certificate and false for the temporary one, as the two printed
    // labels show.
    var active = certificates.GetActiveCertificateView(100, true);
    Console.WriteLine($"Active certificate: {active.Serie} {active.Number}, categories {active.Categories}, valid until {active.EndDate:yyyy-MM-dd}");
    var temp = certificates.GetActiveCertificateView(100, false);
    Console.WriteLine($"Active temporary certificate: {temp.Serie} {temp.Number}, valid until {temp.EndDate:yyyy-MM-dd}");
    foreach (var archived in certificates.GetArchiveView(100, true))
        Console.WriteLine($"Archived certificate: {archived.Serie} {archived.Number}, issued {archived.DateIssued:yyyy-MM-dd}");
    Console.WriteLine("Register of certificates with category D:");
    // The last argument "%D%" is an SQL LIKE pattern; the heading reads it as categories that
    // contain D, which only the 2025 permanent issue has.
    foreach (var row in certificates.GetRegisterCertificate(false, null, null, null, null, null, false, null, null, "%D%"))
        Console.WriteLine($"  {row.SerieNumber} {row.FullName} {row.Categories} {row.ReasonIssued}");
    Console.WriteLine("Certificates issued by month, January to June 2025:");
    // The range runs from 1 January to 30 June 2025, so the issue dated 15 January 2024 is outside
    // it.
    foreach (var month in certificates.GetCountRegisterCertificateByMonth(false, new DateTime(2025, 1, 1), new DateTime(2025, 6, 30), null))
        Console.WriteLine($"  {month.Year}-{month.Month:00}: {month.CertificatesCount}");
    Console.WriteLine("Export:");
    foreach (var row in new CertificateExportViewDAO(unitOfWork).GetAll())
        Console.WriteLine($"  #{row.UpdateTimestamp} {row.Serie} {row.Number} {row.PersonName} {row.DateIssued:yyyy-MM-dd}");
}

// Builds one form link: a new SpecialDocument with the number, inside a new block with the serie.
// Added to an operation's OperationSpecialDocument collection, the whole graph is inserted when
// the operation is saved.
static OperationSpecialDocument Form(long type, string serie, int number)
{
    return new OperationSpecialDocument { SpecialDocumentType_Id = type, SpecialDocument = new SpecialDocument { Number = number, SpecialDocumentBlock = new SpecialDocumentBlock { Serie = serie } } };
}
