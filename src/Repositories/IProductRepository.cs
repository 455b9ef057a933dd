/*
 * Contract for the product queries and writes behind the product finder; AddProduct and
 * UpdateProduct only stage changes, which reach the database through SaveChangesAsync.
 */
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Repositories
{
    /// <summary>
    /// Product queries count a product as live only when it is active and not deleted.
    /// </summary>
    public interface IProductRepository
    {
        /// <summary>
        /// Results follow the order of the names given, leaving out names with no live product.
        /// </summary>
        Task<IEnumerable<Product>> GetSelectedProductsAsync(List<string> productNames);
        Task<IEnumerable<Product>> GetFilteredProductsAsync(Guid? categoryId, IEnumerable<int>? applicationTypeIds, string? batchOrContinuous);
        Task<IEnumerable<Product>> GetProductsByIdsAsync(List<Guid> productIds);
        Task<IEnumerable<Product>> GetProductsByCategoryAsync(Guid? categoryId);
        Task<IEnumerable<Product>> GetProductsWithAdvancedFiltersAsync(
            Guid? categoryId,
            IEnumerable<int>? routeIds,
            IEnumerable<int>? applicationIds,
            IEnumerable<int>? processIds,
            decimal? d10Min,
            decimal? d10Max,
            decimal? d50Min,
            decimal? d50Max,
            decimal? d90Min,
            decimal? d90Max,
            decimal? bulkDensityMin,
            decimal? bulkDensityMax,
            decimal? powderFlowMin,
            decimal? powderFlowMax,
            decimal? compactabilityMin,
            decimal? compactabilityMax);
        /// <summary>
        /// The import guid is tried first and matches even inactive or deleted products;
        /// salesforceId is used only when the guid finds nothing.
        /// </summary>
        Task<Product?> FindProductByIdentifierAsync(Guid? guid, string? salesforceId);
        Task<int> SaveChangesAsync();
        void AddProduct(Product product);
        void UpdateProduct(Product product);
        /// <summary>
        /// Gives 0 when there are no live products.
        /// </summary>
        Task<int> GetMaxProductOrderAsync();
    }
}
