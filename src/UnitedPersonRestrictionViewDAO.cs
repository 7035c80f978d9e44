/*
 * Lists restriction records from vwUnitedPersonRestriction for one person, matched on exact name
 * plus a second key.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.View;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Certificate
{
    public class UnitedPersonRestrictionViewDAO : AbstractDAO<UnitedPersonRestrictionView>
    {
        public UnitedPersonRestrictionViewDAO(UnitOfWork uow) : base(uow)
        {
        }

        public List<UnitedPersonRestrictionView> GetPersonRestrictions(PersonView person)
        {
            string query;
            object[] param;
            // A physical person is matched by name and birth date, and any other person by name
            // and INN. Both conditions use placeholders {0} and {1}, which the param array fills
            // in that order. A null person throws here.
            if (person.IsPhysical)
            {
                query = "PersonName = {0} AND BirthDate = {1}";
                param = new object[] {person.Name, person.BirthDate};
            }
            else
            {
                query = "PersonName = {0} AND INN = {1}";
                param = new object[] {person.Name, person.Inn};
            }

            return _unitOfWork.ExecuteQuery<UnitedPersonRestrictionView>(
                "SELECT * FROM vwUnitedPersonRestriction WHERE " + query,
                param)
                .ToList();
        }
    }
}
