using System;

namespace IS.DaldeNia.Core.Data.View
{
    /// <summary>
    /// Restriction put on a person or organisation (vwUnitedPersonRestriction).
    /// </summary>
    public class UnitedPersonRestrictionView
    {
        public string PersonName { get; set; }

        public DateTime? BirthDate { get; set; }

        public string INN { get; set; }

        public string Restriction { get; set; }
    }

    /// <summary>
    /// Person searched for: a physical person by name and birth date, a legal one by name and INN.
    /// </summary>
    public class PersonView
    {
        public bool IsPhysical { get; set; }

        public string Name { get; set; }

        public DateTime? BirthDate { get; set; }

        public string Inn { get; set; }
    }

    /// <summary>
    /// Line of the printed exam protocol.
    /// </summary>
    public class PrintProtocolView
    {
        public PrintProtocolView(int number, string fullname, DateTime birthDate, string educationDocumentIssued, string categories)
        {
            Number = number;
            Fullname = fullname;
            BirthDate = birthDate;
            EducationDocumentIssued = educationDocumentIssued;
            Categories = categories;
        }

        public int Number { get; set; }

        public string Fullname { get; set; }

        public DateTime BirthDate { get; set; }

        public string EducationDocumentIssued { get; set; }

        public string Categories { get; set; }
    }
}
