/*
 * Queries that fetch exam data by key. Each method filters in the database and returns a list,
 * which is empty when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Exam
{
    public class ExamineeExamDAO : AbstractDAO<ExamineeExam>
    {
        public ExamineeExamDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<ExamineeExam> GetExamineeExamByOperationId(long operationId)
        {
            // Operation_Id is nullable, so exams not yet linked to an operation never match.
            return DbSet.Where(x => x.Operation_Id == operationId).ToList();
        }
    }

    /// <summary>
    /// Education documents of an examinee of one institution, known by its id or its guid.
    /// </summary>
    public class ExamineeEducationDocumentDAO : AbstractDAO<ExamineeEducationDocument>
    {
        public ExamineeEducationDocumentDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<ExamineeEducationDocument> Get(long examineeId, long? institution_Id, Guid? institution_Guid)
        {
            // All three keys must match. With EF's default null handling, a null argument matches
            // only rows where that column is null, so id 5 with a null guid finds rows with
            // Institution_Id 5 and no guid.
            return DbSet.Where(x => x.Examinee_Id == examineeId && x.Institution_Id == institution_Id && x.Institution_Guid == institution_Guid).ToList();
        }
    }
}
