/*
 * Declares the category repository contract that CategoryRepository implements, alongside plain
 * data carriers for product and subcategory names and display order. The classes hold values only,
 * with no validation or behavior.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Repositories
{
    public interface ICategoryRepository
    {
        Task<List<Category>> GetActiveCategoriesAsync();
        Task<Dictionary<string, Guid>> GetCategoryNameToIdLookupAsync();
        Task<Guid?> FindCategoryIdByNameAsync(string categoryName);
        /// <summary>
        /// Unlike FindCategoryIdByNameAsync, this yields an id rather than null, creating the
        /// category when none matches.
        /// </summary>
        Task<Guid> GetOrCreateCategoryAsync(string categoryName);
    }

    public class ProductInfo
    {
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        public int ProductOrder { get; set; }
    }

    public class ProductOrderItem
    {
        public Guid ProductId { get; set; }
        public int Order { get; set; }
    }

    /// <summary>
    /// Pairs a category id with new order values for its subcategories and products; neither list
    /// has an initializer, so either is null until assigned.
    /// </summary>
    public class SaveOrdersRequest
    {
        public Guid CategoryId { get; set; }
        public List<SubcategoryOrderItem> SubcategoryOrders { get; set; }
        public List<ProductOrderItem> ProductOrders { get; set; }
    }

    public class SubcategoryInfo
    {
        public Guid SubcategoryId { get; set; }
        public string SubcategoryName { get; set; }
        public int SubcategoryOrder { get; set; }
    }

    public class SubcategoryOrderItem
    {
        public Guid SubcategoryId { get; set; }
        public int Order { get; set; }
    }

    public class SubcategoryWithCategoryInfo
    {
        public Guid SubcategoryId { get; set; }
        public string SubcategoryName { get; set; }
        public string CategoryName { get; set; }
    }
}
