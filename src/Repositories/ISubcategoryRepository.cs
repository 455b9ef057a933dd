/*
 * Contract for reading subcategories with their products, saving display orders and resolving
 * subcategory names to ids.
 */
namespace PelvoTro.DataAccess.Repositories
{
    /// <summary>
    /// Subcategory lookups consider only active, non-deleted subcategories.
    /// </summary>
    public interface ISubcategoryRepository
    {
        Task<(List<SubcategoryInfo> Subcategories, Dictionary<string, List<ProductInfo>> ProductsBySubcategory)> GetSubcategoriesWithProductsAsync(Guid categoryId);
        Task<List<SubcategoryInfo>> GetSubcategoriesInfo();
        Task<bool> SaveOrdersAsync(SaveOrdersRequest request);
        Task<List<SubcategoryWithCategoryInfo>> GetSubcategoryNameToIdLookupAsync();
        Task<Dictionary<string, Guid>> FindSubcategoryIdsByNamesAsync(IEnumerable<string> subcategoryNames);
        /// <summary>
        /// Trims the name and returns the existing id, else stores a new subcategory after the
        /// highest order; a blank name throws ArgumentException.
        /// </summary>
        Task<Guid> GetOrCreateSubcategoryAsync(Guid categoryId, string subcategoryName);
    }
}
