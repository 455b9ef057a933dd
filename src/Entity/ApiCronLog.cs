/*
 * Maps rows of the apicronlogs table through data-annotation attributes, each row recording one
 * run of a named job with its start, optional end, free-text status and optional message.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PelvoTro.DataAccess.Entity
{
    [Table("apicronlogs")]
    public class ApiCronLog
    {
        [Key]
        [Column("id")]
        public Guid Id { get; set; }

        [Required]
        [Column("cronname", TypeName = "text")]
        public string CronName { get; set; } = string.Empty;

        [Required]
        [Column("starttime")]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Nullable, so a row can be saved while a run has no end time yet.
        /// </summary>
        [Column("endtime")]
        public DateTime? EndTime { get; set; }

        [Column("message", TypeName = "text")]
        public string? Message { get; set; }

        [Required]
        [Column("status", TypeName = "text")]
        public string Status { get; set; } = string.Empty;

        [Column("createdat")]
        public DateTime CreatedAt { get; set; }
    }
}
