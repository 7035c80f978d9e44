/*
 * Maps the entity classes onto tables made by the schema script. OnModelCreating registers the
 * types, gives each type a table name from its class chain, and ties Operation's three child
 * collections to Operation_Id.
 */
using System;
using System.Data.Entity;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// Unit of work of the program's database. The database is made from Database/schema.sql, so
    /// EF creates and checks nothing; each entity maps to its table, a subtype to its own table
    /// (&lt;Root&gt;Set and &lt;Root&gt;Set_&lt;Type&gt;).
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        static UnitOfWork()
        {
            // A null initializer turns off creating or checking the database for every UnitOfWork
            // in the process; the static constructor runs once, before the first instance is
            // created.
            Database.SetInitializer<UnitOfWork>(null);
        }

        public UnitOfWork(string connectionString)
            : base(connectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            foreach (var type in new[]
            {
                typeof(CertificateIssueOperation), typeof(TempCertificateIssueOperation), typeof(TimeResolutionIssueOperation),
                typeof(PhysicalPerson), typeof(Photocopy), typeof(SurrenderedGrz), typeof(StealingSpecialDocument),
                typeof(GISGMPChargeReference), typeof(EducationDocumentType), typeof(ReasonIssued), typeof(Category),
                typeof(CertificateSpecialMark), typeof(CertificateFinally), typeof(RegionOption), typeof(ExamineeEducationDocument),
                typeof(ExamineeExam), typeof(EPGUCertificateIssueStatement)
            })
            {
                modelBuilder.RegisterEntityType(type);
            }
            // Applies to every entity type, including those EF found by navigation. Giving each
            // class its own table makes a subtype's columns live apart from its root's.
            modelBuilder.Types().Configure(c => c.ToTable(TableName(c.ClrType)));
            // WithRequired means each form link must belong to an operation; Operation_Id is the
            // column that joins them.
            modelBuilder.Entity<Platform.Core.Data.Operation>().HasMany(x => x.OperationSpecialDocument).WithRequired().HasForeignKey(x => x.Operation_Id);
            modelBuilder.Entity<Platform.Core.Data.Operation>().HasMany(x => x.PaidAction).WithRequired().HasForeignKey(x => x.Operation_Id);
            modelBuilder.Entity<Platform.Core.Data.Operation>().HasMany(x => x.SubmittedDocument).WithRequired().HasForeignKey(x => x.Operation_Id);
        }

        private static string TableName(Type type)
        {
            var root = type;
            while (root.BaseType != typeof(object))
                root = root.BaseType;
            // Only the root and the class itself make up the name, so intermediate classes are
            // skipped: RegionOption, whose base is object, gives RegionOptionSet, and
            // TempCertificateIssueOperation's name leaves out CommonCertificateOperation.
            return root.Name + "Set" + (root == type ? "" : "_" + type.Name);
        }
    }
}
