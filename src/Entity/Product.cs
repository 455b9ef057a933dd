/*
 * Maps a row of the product table describing one product with its finder fields and facet
 * measurements. Multi-valued finder fields use text[] columns exposed as string arrays, and
 * measured properties are nullable decimals with five decimal places, so an absent measurement
 * stays null instead of becoming zero. Bookkeeping columns hold creation and update dates, active
 * and deleted flags and a sort order. Only the last four properties lack attribute mappings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PelvoTro.DataAccess.Entity
{
    [Table("product")]
    public class Product
    {
        [Key]
        [Column("productid")]
        public Guid ProductId { get; set; }

        /// <summary>
        /// Required and capped at 255 characters; null! only quiets the nullable warning, so the
        /// name must be assigned before saving.
        /// </summary>
        [Required]
        [StringLength(255)]
        [Column("productname")]
        public string ProductName { get; set; } = null!;

        /// <summary>
        /// A single category string, while the subcategory and other finder fields below hold
        /// several values each.
        /// </summary>
        [StringLength(100)]
        [Column("productfindercategory")]
        public string? ProductFinderCategory { get; set; }

        [Column("image", TypeName = "text")]
        public string? Image { get; set; }

        /// <summary>
        /// text[] is a PostgreSQL array column, read and written as a string array; null and an
        /// empty array are distinct values.
        /// </summary>
        [Column("productfindersubcategory", TypeName = "text[]")]
        public string[]? ProductFinderSubcategory { get; set; }

        [Column("productfinderprocess", TypeName = "text[]")]
        public string[]? ProductFinderProcess { get; set; }

        [Column("productfinderbatchorcontinuous", TypeName = "text")]
        public string? ProductFinderBatchOrContinuous { get; set; }

        [Column("productfinderadministration", TypeName = "text[]")]
        public string[]? ProductFinderAdministration { get; set; }

        [Column("productfinderapplication", TypeName = "text[]")]
        public string[]? ProductFinderApplication { get; set; }

        /// <summary>
        /// decimal(18,5) keeps five decimal places and up to thirteen integer digits; for example
        /// PostgreSQL stores 1.234567 as 1.23457.
        /// </summary>
        [Column("bulkdensityfacet", TypeName = "decimal(18,5)")]
        public decimal? BulkDensityFacet { get; set; }

        [Column("powderflow", TypeName = "decimal(18,5)")]
        public decimal? PowderFlow { get; set; }

        [Column("compactability", TypeName = "decimal(18,5)")]
        public decimal? Compactability { get; set; }

        [Column("ttsfacet", TypeName = "decimal(18,5)")]
        public decimal? TtsFacet { get; set; }

        [Column("ffcfacet", TypeName = "decimal(18,5)")]
        public decimal? FfcFacet { get; set; }

        [Column("d10max", TypeName = "decimal(18,5)")]
        public decimal? D10Max { get; set; }

        [Column("d50max", TypeName = "decimal(18,5)")]
        public decimal? D50Max { get; set; }

        [Column("d90max", TypeName = "decimal(18,5)")]
        public decimal? D90Max { get; set; }

        [Column("x10facet", TypeName = "decimal(18,5)")]
        public decimal? X10Facet { get; set; }

        [Column("x50facet", TypeName = "decimal(18,5)")]
        public decimal? X50Facet { get; set; }

        [Column("x90facet", TypeName = "decimal(18,5)")]
        public decimal? X90Facet { get; set; }

        [Column("hausnerratiofacet", TypeName = "decimal(18,5)")]
        public decimal? HausnerRatioFacet { get; set; }

        [Column("tappeddensityfacet", TypeName = "decimal(18,5)")]
        public decimal? TappedDensityFacet { get; set; }

        [Column("lodfacet", TypeName = "decimal(18,5)")]
        public decimal? LodFacet { get; set; }

        [Column("kffacet", TypeName = "decimal(18,5)")]
        public decimal? KfFacet { get; set; }

        /// <summary>
        /// Stored as text rather than decimal, so it can hold values that are not numbers.
        /// </summary>
        [Column("nitritefacet", TypeName = "text")]
        public string? NitriteFacet { get; set; }

        [Column("swellingfacet", TypeName = "decimal(18,5)")]
        public decimal? SwellingFacet { get; set; }

        [Column("wickingfacet", TypeName = "decimal(18,5)")]
        public decimal? WickingFacet { get; set; }

        [Column("phfacet", TypeName = "decimal(18,5)")]
        public decimal? PhFacet { get; set; }

        [Column("bacterialendotoxinsfacet", TypeName = "decimal(18,5)")]
        public decimal? BacterialEndotoxinsFacet { get; set; }

        /// <summary>
        /// Text, like NitriteFacet, unlike the decimal facets around it.
        /// </summary>
        [Column("tgfacet", TypeName = "text")]
        public string? TgFacet { get; set; }

        [Column("sourcerawmaterial", TypeName = "text")]
        public string? SourceRawMaterial { get; set; }

        [Column("psdproperties", TypeName = "text")]
        public string? PsdProperties { get; set; }

        [Column("subtitle", TypeName = "text")]
        public string? Subtitle { get; set; }

        [Column("productfindermetadata", TypeName = "text")]
        public string? ProductFinderMetadata { get; set; }

        [Column("createddate")]
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedDate, so a row can exist without any update time.
        /// </summary>
        [Column("updateddate")]
        public DateTime? UpdatedDate { get; set; }

        [Column("isactive")]
        public bool IsActive { get; set; }

        [Column("isdeleted")]
        public bool IsDeleted { get; set; }

        [Column("productorder")]
        public int ProductOrder { get; set; }

        [Column("productdisplayname", TypeName = "text")]
        public string? ProductDisplayName { get; set; }

        [Column("productmapid")]
        public int? ProductMapId { get; set; }

        [Column("productfindericonfilterprocess", TypeName = "text[]")]
        public string[]? ProductFinderIconFilterProcess { get; set; }

        /// <summary>
        /// These four lower-case properties carry no attributes, so their column names come from
        /// the property names by convention.
        /// </summary>
        public Guid? productimportguid { get; set; }
        public string? salesforceid { get; set; }
        public string? customerportalproduct { get; set; }
        public string? productidportal { get; set; }
    }
}
