/*
 * Maps rows of the filterconfiguration table: three integer selectors, four boolean switches and
 * an active flag.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace PelvoTro.DataAccess.Entity
{
    [Table("filterconfiguration")]
    public class FilterConfiguration
    {
        /// <summary>
        /// Has no [Key]; Entity Framework treats a property named Id as the key by convention.
        /// </summary>
        public int Id { get; set; }
        public int RouteOfAdministration { get; set; }
        public int Application { get; set; }
        public int Process { get; set; }
        public bool LaserDiffraction { get; set; }
        public bool BulkDensity { get; set; }
        public bool PowderFlow { get; set; }
        public bool Compaction { get; set; }
        public bool IsActive { get; set; }
    }
}
