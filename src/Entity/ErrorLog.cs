/*
 * Maps a row of the errorlog table describing one logged error: a required message, optional
 * exception text and stack trace, request details such as path, query string, method, user agent,
 * IP address and user id, plus a level, log time and free-text properties.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace PelvoTro.DataAccess.Entity
{
    [Table("errorlog")]
    public class ErrorLog
    {
        [Key]
        [Column("errorlogid")]
        public Guid ErrorLogId { get; set; }

        [Required]
        [Column("message", TypeName = "text")]
        public string Message { get; set; } = string.Empty;

        [Column("exception", TypeName = "text")]
        public string? Exception { get; set; }

        [Column("stacktrace", TypeName = "text")]
        public string? StackTrace { get; set; }

        /// <summary>
        /// Length limits here live only in the column types, so an over-long value is caught by the
        /// database, not by a [StringLength] check.
        /// </summary>
        [Column("source", TypeName = "varchar(255)")]
        public string? Source { get; set; }

        [Column("path", TypeName = "text")]
        public string? Path { get; set; }

        [Column("querystring", TypeName = "text")]
        public string? QueryString { get; set; }

        [Column("method", TypeName = "varchar(20)")]
        public string? Method { get; set; }

        [Column("useragent", TypeName = "text")]
        public string? UserAgent { get; set; }

        [Column("ipaddress", TypeName = "varchar(50)")]
        public string? IpAddress { get; set; }

        [Column("userid", TypeName = "varchar(255)")]
        public string? UserId { get; set; }

        /// <summary>
        /// Defaults to "Error", so a row built without setting a level still meets [Required].
        /// </summary>
        [Required]
        [Column("level", TypeName = "varchar(20)")]
        public string Level { get; set; } = "Error";

        [Column("loggedat")]
        public DateTime LoggedAt { get; set; }

        [Column("properties", TypeName = "text")]
        public string? Properties { get; set; }
    }
}
