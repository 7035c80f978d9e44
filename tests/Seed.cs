/*
 * Creates a new database for each instance and fills it through one unit of work with the fixed
 * rows the tests query. Reference rows are saved first, then operations through Issue, which gives
 * each operation a linked document of the right type with the serie and number, copies them onto
 * the operation's own fields where the type has them, applies the caller's settings and saves.
 * Every Add saves at once, so later rows can use keys assigned earlier. Reopen gives a separate
 * unit of work on the same database for reads that must come from storage.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Tests
{
    /// <summary>
    /// A fresh database with one inspectorate and inspector, two persons, Ivanov's two permanent
    /// certificates and one temporary, Petrov's permanent one, and Ivanov's two permits.
    /// </summary>
    public sealed class Seed : IDisposable
    {
        /// <summary>
        /// Runs at field initialisation, before the constructor, so the database exists when Uow is
        /// opened on it.
        /// </summary>
        public readonly string ConnectionString = Database.Create();
        public readonly UnitOfWork Uow;
        /// <summary>
        /// Shared has Code 0 and issues nothing; tests use it to get empty results.
        /// </summary>
        public readonly Inspectorate Inspectorate, Shared;
        public readonly Inspector Inspector;
        public readonly PhysicalPerson Ivanov, Petrov;
        public readonly CertificateIssueOperation First, Second, PetrovCertificate;
        public readonly TempCertificateIssueOperation Temp;
        public readonly TimeResolutionIssueOperation Permit, LaterPermit;

        public Seed()
        {
            Uow = new UnitOfWork(ConnectionString);
            Inspectorate = Add(new Inspectorate { Code = 10, Name = "ГТН района" });
            Shared = Add(new Inspectorate { Code = 0, Name = "Общие" });
            Inspector = Add(new Inspector { Name = "Сидоров", Inspectorate = Inspectorate });
            Ivanov = Add(new PhysicalPerson { Number = 100, Fullname = "ИВАНОВ ИВАН ИВАНОВИЧ", BirthDate = new DateTime(1990, 5, 1) });
            Petrov = Add(new PhysicalPerson { Number = 200, Fullname = "ПЕТРОВ ПЕТР", BirthDate = new DateTime(1985, 2, 3) });
            // Set after Inspectorate has been saved, so its Id is already assigned.
            Current.Inspectorate_Id = Inspectorate.Id;
            // The dates set which certificate each test treats as earlier or later: First
            // (2024-01-15) precedes Second (2025-03-10) for Ivanov, Temp falls on 2025-02-01 and
            // Petrov's certificate on 2025-06-20. Ivanov's two permits fall on 2025-01-10 and
            // 2025-04-05.
            First = Issue<CertificateIssueOperation>(Ivanov, new DateTime(2024, 1, 15), "AA", 1001, x => { x.B = x.C = true; x.ReasonIssued = "ОКОНЧАНИЕ ПОДГОТОВКИ"; x.ExamProtocolNumber = "11"; });
            Temp = Issue<TempCertificateIssueOperation>(Ivanov, new DateTime(2025, 2, 1), "TT", 5001, x => { x.B = true; x.ExamProtocolNumber = "T1"; x.ReasonIssued = "ОКОНЧАНИЕ ПОДГОТОВКИ"; });
            Second = Issue<CertificateIssueOperation>(Ivanov, new DateTime(2025, 3, 10), "AA", 1002, x => { x.B = x.C = x.D = true; x.ReasonIssued = "УТРАТА"; x.ExamProtocolNumber = "12"; x.EPGUStatement_Id = "pgu-2"; });
            PetrovCertificate = Issue<CertificateIssueOperation>(Petrov, new DateTime(2025, 6, 20), "AB", 2001, x => { x.AI = true; x.ReasonIssued = "УТРАТА"; x.ExamProtocolNumber = "13"; });
            Permit = Issue<TimeResolutionIssueOperation>(Ivanov, new DateTime(2025, 1, 10), "PR", 7001, x => x.A = true);
            LaterPermit = Issue<TimeResolutionIssueOperation>(Ivanov, new DateTime(2025, 4, 5), "PR", 7002, x => { x.A = x.F = true; x.EPGUStatement_Id = "pgu-7"; });
        }

        /// <summary>
        /// Saving on every call means the entity has its generated key when it is returned, so
        /// later entities and tests can use it.
        /// </summary>
        public T Add<T>(T entity) where T : class
        {
            Uow.DbSet<T>().Add(entity);
            Uow.SaveChanges();
            return entity;
        }

        /// <summary>
        /// An operation by the inspector for the person, with its form of the given serie and number.
        /// </summary>
        public T Issue<T>(PhysicalPerson person, DateTime date, string serie, int number, Action<T> set) where T : Platform.Core.Data.Operation, new()
        {
            // Every seeded operation gets OperationType_Id 1 and the seed's single inspector.
            var operation = new T { OperationDate = date, Person = person, Inspector = Inspector, OperationType_Id = 1 };
            // The document type follows the runtime type: permits, temporary certificates, and all
            // other operations as certificates.
            var type = operation is TimeResolutionIssueOperation ? PlatformSpecialDocumentTypeConsts.TimeResolution
                : operation is TempCertificateIssueOperation ? PlatformSpecialDocumentTypeConsts.TempCertificateIssueOperation
                : PlatformSpecialDocumentTypeConsts.Certificate;
            operation.OperationSpecialDocument.Add(new OperationSpecialDocument
            {
                SpecialDocumentType_Id = type,
                SpecialDocument = new SpecialDocument { Number = number, SpecialDocumentBlock = new SpecialDocumentBlock { Serie = serie } }
            });
            // Only operations that are CommonCertificateOperation get the serie and number copied
            // onto their certificate fields. Permits get them on their own fields below.
            var certificate = operation as CommonCertificateOperation;
            if (certificate != null)
            {
                certificate.CertificateSerie = serie;
                certificate.CertificateNumber = number;
            }
            var permit = operation as TimeResolutionIssueOperation;
            if (permit != null)
            {
                permit.TimeResolutionSerie = serie;
                permit.TimeResolutionNumber = number;
            }
            set(operation);
            // The callback has already run, so the categories, reasons and statement ids it set
            // are part of this single save.
            return Add(operation);
        }

        /// <summary>
        /// A second unit of work on the same database, which sees only what was saved.
        /// </summary>
        public UnitOfWork Reopen()
        {
            // The caller disposes the returned unit of work; Dispose below closes only Uow.
            return new UnitOfWork(ConnectionString);
        }

        public void Dispose()
        {
            Uow.Dispose();
        }
    }
}
