using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PelvoTro.DataAccess.Entity
{
    /// <summary>
    /// User looked up by email address; a user is live only when active and not deleted.
    /// </summary>
    [Table("users")]
    public class User
    {
        [Key]
        [Column("userid")]
        public Guid UserId { get; set; }

        [Required]
        [StringLength(255)]
        [Column("emailaddress")]
        public string EmailAddress { get; set; } = null!;

        [Column("isactive")]
        public bool IsActive { get; set; }

        [Column("isdeleted")]
        public bool IsDeleted { get; set; }
    }
}
