/*
 * Maps a row of the category table: a required name of at most 255 characters, an optional text
 * description, dates, active and deleted flags, an ordering number, and the Subcategory rows that
 * belong to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PelvoTro.DataAccess.Entity
{
    [Table("category")]
    public class Category
    {
        [Key]
        [Column("categoryid")]
        public Guid CategoryId { get; set; }

        [Required]
        [StringLength(255)]
        [Column("categoryname")]
        public string CategoryName { get; set; } = null!;

        [Column("description", TypeName = "text")]
        public string? Description { get; set; }

        [Column("createddate")]
        public DateTime CreatedDate { get; set; }

        [Column("updateddate")]
        public DateTime? UpdatedDate { get; set; }

        [Column("isactive")]
        public bool IsActive { get; set; }

        [Column("isdeleted")]
        public bool IsDeleted { get; set; }

        [Column("categoryorder")]
        public int CategoryOrder { get; set; }

        /// <summary>
        /// Starts as an empty list so callers can enumerate or add without a null check.
        /// </summary>
        public virtual ICollection<Subcategory> Subcategories { get; set; } = new List<Subcategory>();
    }
}
