/*
 * Maps one row of the subcategory table; CategoryId is the foreign key behind the Category
 * navigation, so each subcategory belongs to one category.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PelvoTro.DataAccess.Entity
{
    /// <summary>
    /// Product finder subcategory under one category; products list its id in
    /// ProductFinderSubcategory.
    /// </summary>
    [Table("subcategory")]
    public class Subcategory
    {
        [Key]
        [Column("subcategoryid")]
        public Guid SubcategoryId { get; set; }

        [Column("categoryid")]
        public Guid CategoryId { get; set; }

        [Required]
        [StringLength(255)]
        [Column("subcategoryname")]
        public string SubcategoryName { get; set; } = null!;

        [Column("createddate")]
        public DateTime CreatedDate { get; set; }

        [Column("updateddate")]
        public DateTime? UpdatedDate { get; set; }

        [Column("isactive")]
        public bool IsActive { get; set; }

        [Column("isdeleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Lower values sort first; GetOrCreateSubcategoryAsync gives a new subcategory one more
        /// than the highest order present, so 4 gives 5.
        /// </summary>
        [Column("subcategoryorder")]
        public int SubcategoryOrder { get; set; }

        public virtual Category Category { get; set; } = null!;
    }
}
