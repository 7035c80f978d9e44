/*
 * Entity classes for people and inspection staff; an Inspector points to its Inspectorate through
 * the nullable Inspectorate_Id.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    public class Person
    {
        public long Id { get; set; }

        public long? Number { get; set; }

        public string Fullname { get; set; }
    }

    public class PhysicalPerson : Person
    {
        public DateTime? BirthDate { get; set; }
    }

    public class Inspector
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public long? Inspectorate_Id { get; set; }

        /// <summary>
        /// The Inspectorate navigation is filled only when that row is loaded into the same
        /// context.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("Inspectorate_Id")]
        public Inspectorate Inspectorate { get; set; }
    }

    public class Inspectorate
    {
        public long Id { get; set; }

        public int Code { get; set; }

        public string Name { get; set; }
    }
}
