/*
 * Reads certificate rows with person data from the vwCertificateWithPersonInfo view. It supplies a
 * base query for the generic view DAO, optionally limited to one inspectorate, plus single-row
 * lookups by person number, by full name with birth date, and by certificate serie and number.
 * Each lookup returns the first row it gets, or null when none matches.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;


namespace IS.DaldeNia.DAL.Certificate
{
    public class CertificateWithPersonInfoViewDAO : AbstractViewDAO<CertificateWithPersonInfoView>
    {
        public CertificateWithPersonInfoViewDAO(UnitOfWorkBase uow) : base(uow)
        {
        }

        protected override string GetMainQueryString(BaseQueryParam param)
         {
             var sql = "SELECT * FROM vwCertificateWithPersonInfo";
             // With no inspectorate, the base query covers the whole view.
             if (param.inspectorate_Id.HasValue)
             {
                 sql += string.Format(" WHERE Inspectorate_Id = {0}", param.inspectorate_Id);
             }
             return sql;
         }

        public CertificateWithPersonInfoView GetLastCertificateForPerson(long personNumber)
        {
            return
                _unitOfWork.ExecuteQuery<CertificateWithPersonInfoView>(
                    "SELECT * FROM vwCertificateWithPersonInfo WHERE PersonNumber = {0}", new object[] { personNumber }).FirstOrDefault();
        }

        public CertificateWithPersonInfoView GetActualByFio(string surname, string firstname, string middlename, DateTime birthDate)
        {
            // The full name is the three parts joined by spaces and trimmed, so a null or empty
            // middle name gives just surname and first name. The result must equal PersonName
            // exactly.
            var fio = $"{surname} {firstname} {middlename}".Trim();
            var sql = "SELECT TOP(1) * FROM vwCertificateWithPersonInfo WHERE PersonName = {0} AND BirthDate = {1}";
            return _unitOfWork.ExecuteQuery<CertificateWithPersonInfoView>(sql, new object[] { fio, birthDate }).FirstOrDefault();
        }

        public CertificateWithPersonInfoView GetActualByNumber(string serie, int number)
        {
            // The left join adds InspectorateName without dropping certificates whose inspectorate
            // has no row in InspectorateSet; for those the name is null.
            var sql = "SELECT TOP(1) c.*, i.Name AS InspectorateName" +
                     " FROM vwCertificateWithPersonInfo c" +
                     " LEFT JOIN InspectorateSet i ON i.Id = c.Inspectorate_Id" +
                     " WHERE c.Serie = {0} AND c.Number = {1}";

            return _unitOfWork.ExecuteQuery<CertificateWithPersonInfoView>(sql, new object[] { serie, number }).FirstOrDefault();
        }
    }

    /// <summary>
    /// Класс некорректный, так как это вьюха и CRUD операций быть не должно. Но класс нужен для generic abstract классов
    /// Класс нужен для генериковых методов с абстрактным типом DAO
    /// </summary>
    [Obsolete("Класс некорректный, так как это вьюха и CRUD операций быть не должно. Но класс нужен для generic abstract классов", false)]
    public class CertificateWithPersonInfoViewDAOFake : AbstractDAO<CertificateWithPersonInfoView>
    {
        public CertificateWithPersonInfoViewDAOFake(UnitOfWorkBase uow) : base(uow)
        {
        }
    }
}
