/*
 * Reads and writes subcategory data through an EF Core context, and every read keeps only rows
 * that are active and not deleted. The grouping method loads one category's subcategories, fetches
 * candidate products in a single query, and then assigns each product to subcategories in memory
 * by matching the ID strings in its ProductFinderSubcategory against the subcategory GUIDs. Order
 * changes are saved inside one transaction with a single SaveChangesAsync call. Name lookups
 * compare trimmed names, and get-or-create places a new subcategory after the highest existing
 * order in its category.
 */
using PelvoTro.DataAccess.Entity;
using Microsoft.EntityFrameworkCore;

namespace PelvoTro.DataAccess.Repositories
{
    /// <summary>
    /// Repository implementation for Subcategory entity operations
    /// </summary>
    public class SubcategoryRepository : ISubcategoryRepository
    {
        /// <summary>
        /// Injected context shared by all methods; SaveOrdersAsync and GetOrCreateSubcategoryAsync
        /// write through it, the rest only query.
        /// </summary>
        private readonly PelvoTroContext _context;

        public SubcategoryRepository(PelvoTroContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Get subcategories with products for a given category
        /// </summary>
        public async Task<(List<SubcategoryInfo> Subcategories, Dictionary<string, List<ProductInfo>> ProductsBySubcategory)> GetSubcategoriesWithProductsAsync(Guid categoryId)
        {
            // Get category to verify it exists and is active
            var category = await _context.Categories
                .Where(c => c.CategoryId == categoryId && c.IsActive && !c.IsDeleted)
                .Select(c => new { c.CategoryName })
                .FirstOrDefaultAsync();

            // A missing, inactive or deleted category yields two empty collections rather than
            // null, so callers can iterate the result without checks.
            if (category == null)
            {
                return (new List<SubcategoryInfo>(), new Dictionary<string, List<ProductInfo>>());
            }

            // Get subcategories for this category
            var subcategories = await _context.Subcategories
                .Where(s => s.CategoryId == categoryId && s.IsActive && !s.IsDeleted)
                .OrderBy(s => s.SubcategoryOrder)
                .ThenBy(s => s.SubcategoryName)
                .Select(s => new SubcategoryInfo
                {
                    SubcategoryId = s.SubcategoryId,
                    SubcategoryName = s.SubcategoryName,
                    SubcategoryOrder = s.SubcategoryOrder
                })
                .ToListAsync();

            // With no subcategories there is nothing to group into, so the product query is
            // skipped entirely.
            if (subcategories.Count == 0)
            {
                return (subcategories, new Dictionary<string, List<ProductInfo>>());
            }

            // Get all subcategory IDs as strings for matching
            var subcategoryIdStrings = new HashSet<string>(subcategories.Select(s => s.SubcategoryId.ToString()), StringComparer.OrdinalIgnoreCase);

            // Create a dictionary to map subcategory ID (as string) to subcategory name
            var subcategoryIdToName = subcategories.ToDictionary(s => s.SubcategoryId.ToString(), s => s.SubcategoryName, StringComparer.OrdinalIgnoreCase);

            // Get candidate products for this category
            // Products match if:
            // 1. ProductFinderCategory matches category name
            // 2. OR ProductFinderSubcategory contains any of the category's subcategory IDs
            var productsQuery = _context.Products
                .Where(p => p.IsActive && !p.IsDeleted)
                .Where(p => 
                    p.ProductFinderCategory == category.CategoryName ||
                    p.ProductFinderSubcategory != null
                )
                .Select(p => new
                {
                    p.ProductId,
                    ProductName = p.ProductDisplayName ?? p.ProductName,
                    p.ProductOrder,
                    p.ProductFinderCategory,
                    p.ProductFinderSubcategory
                })
                .ToListAsync();

            // The filter keeps every product with a non-null ProductFinderSubcategory whatever its
            // category, because the subcategory ID match happens in memory below, so this list can
            // be far larger than what ends up in the result.
            var products = await productsQuery;

            // Build products by subcategory dictionary
            var productsBySubcategory = new Dictionary<string, List<ProductInfo>>(StringComparer.OrdinalIgnoreCase);
            
            // Initialize all subcategories with empty lists
            foreach (var subcategory in subcategories)
            {
                // Keys are subcategory names compared case-insensitively, and every subcategory
                // gets an entry even if no product lands in it; names differing only in case share
                // one key and list.
                productsBySubcategory[subcategory.SubcategoryName] = new List<ProductInfo>();
            }

            // Populate products into subcategory lists
            foreach (var p in products)
            {
                // Check if product matches category (via ProductFinderCategory)
                bool matchesCategory = p.ProductFinderCategory == category.CategoryName;

                // Check if product matches any subcategory (via ProductFinderSubcategory)
                bool matchesSubcategory = p.ProductFinderSubcategory != null &&
                    p.ProductFinderSubcategory.Any(subIdStr => subcategoryIdStrings.Contains(subIdStr));

                // Placement below uses only the subcategory IDs, so a product matching by category
                // name alone but listing none of these IDs is added to no list.
                if (matchesCategory || matchesSubcategory)
                {
                    // One ProductInfo instance is created per product and the same instance is
                    // added to every subcategory list it matches.
                    var productInfo = new ProductInfo
                    {
                        ProductId = p.ProductId,
                        ProductName = p.ProductName,
                        ProductOrder = p.ProductOrder
                    };

                    if (p.ProductFinderSubcategory != null)
                    {
                        foreach (var subIdStr in p.ProductFinderSubcategory)
                        {
                            // A product listing IDs of subcategories A and B of this category
                            // lands in both lists; IDs belonging to other categories find no name
                            // and are skipped. Matching ignores case, so an upper-case GUID string
                            // still matches Guid.ToString output.
                            if (subcategoryIdToName.TryGetValue(subIdStr, out var subName))
                            {
                                productsBySubcategory[subName].Add(productInfo);
                            }
                        }
                    }
                }
            }

            // Sort products within each subcategory by ProductOrder and ProductName
            foreach (var key in productsBySubcategory.Keys.ToList())
            {
                // Keys were copied with ToList because replacing values while enumerating Keys
                // would throw. Products with equal ProductOrder fall back to name order, for
                // example orders 2, 1, 1 with names C, B, A give A, B, C.
                productsBySubcategory[key] = productsBySubcategory[key]
                    .OrderBy(p => p.ProductOrder)
                    .ThenBy(p => p.ProductName)
                    .ToList();
            }

            return (subcategories, productsBySubcategory);
        }

        /// <summary>
        /// Get subcategories information
        /// </summary>
        public async Task<List<SubcategoryInfo>> GetSubcategoriesInfo()
        {
            // Returns active subcategories across all categories, ordered the same way as in the
            // grouping method.
            return await _context.Subcategories
                .Where(s => s.IsActive && !s.IsDeleted)
                .OrderBy(s => s.SubcategoryOrder)
                .ThenBy(s => s.SubcategoryName)
                .Select(s => new SubcategoryInfo
                {
                    SubcategoryId = s.SubcategoryId,
                    SubcategoryName = s.SubcategoryName,
                    SubcategoryOrder = s.SubcategoryOrder
                })
                .ToListAsync();
        }

        /// <summary>
        /// Save subcategory and product order updates
        /// </summary>
        public async Task<bool> SaveOrdersAsync(SaveOrdersRequest request)
        {
            // A null request or an empty category ID returns false without touching the database.
            if (request == null || request.CategoryId == Guid.Empty)
            {
                return false;
            }

            // The transaction wraps the single save below; on any exception it is rolled back and
            // the exception rethrown, so callers see the failure instead of a false result.
            using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                // Update subcategory orders
                if (request.SubcategoryOrders != null && request.SubcategoryOrders.Any())
                {
                    foreach (var subcategoryOrder in request.SubcategoryOrders)
                    {
                        // Each entry costs one query and is looked up by ID alone; IDs that match
                        // no row are skipped without error.
                        var subcategory = await _context.Subcategories
                            .FirstOrDefaultAsync(s => s.SubcategoryId == subcategoryOrder.SubcategoryId);

                        if (subcategory != null)
                        {
                            subcategory.SubcategoryOrder = subcategoryOrder.Order;
                            subcategory.UpdatedDate = DateTime.UtcNow;
                        }
                    }
                }

                // Update product orders
                if (request.ProductOrders != null && request.ProductOrders.Any())
                {
                    foreach (var productOrder in request.ProductOrders)
                    {
                        var product = await _context.Products
                            .FirstOrDefaultAsync(p => p.ProductId == productOrder.ProductId);

                        if (product != null)
                        {
                            product.ProductOrder = productOrder.Order;
                            product.UpdatedDate = DateTime.UtcNow;
                        }
                    }
                }

                // All tracked order changes are written in one call; if no entry matched a row,
                // nothing changes and the method still returns true.
                await _context.SaveChangesAsync();
                await transaction.CommitAsync();

                return true;
            }
            catch
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// Get subcategory name to ID lookup with category information
        /// </summary>
        public async Task<List<SubcategoryWithCategoryInfo>> GetSubcategoryNameToIdLookupAsync()
        {
            // The category name is read through the navigation property, which EF translates into
            // a join instead of loading Category entities.
            return await _context.Subcategories
                .Where(s => s.IsActive && !s.IsDeleted)
                .Select(s => new SubcategoryWithCategoryInfo
                {
                    SubcategoryId = s.SubcategoryId,
                    SubcategoryName = s.SubcategoryName,
                    CategoryName = s.Category.CategoryName
                })
                .ToListAsync();
        }

        /// <summary>
        /// Find subcategory IDs by names
        /// </summary>
        public async Task<Dictionary<string, Guid>> FindSubcategoryIdsByNamesAsync(IEnumerable<string> subcategoryNames)
        {
            if (subcategoryNames == null || !subcategoryNames.Any())
                return new Dictionary<string, Guid>();

            // Blank names are dropped, the rest trimmed and de-duplicated ignoring case, keeping
            // the first occurrence; for example " Pads ", "pads", "" and null reduce to "Pads".
            var trimmedNames = subcategoryNames
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Select(n => n.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (!trimmedNames.Any())
                return new Dictionary<string, Guid>();

            // Query all relevant subcategories
            var subcategoryData = await _context.Subcategories
                .Where(s => s.IsActive && !s.IsDeleted && trimmedNames.Contains(s.SubcategoryName.Trim()))
                .Select(s => new { s.SubcategoryName, s.SubcategoryId })
                .ToListAsync();

            // Build dictionary with case-insensitive comparison, taking first match if duplicates exist
            var result = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
            // The database comparison follows its own collation, while the result is keyed
            // case-insensitively, so when several rows share a trimmed name, such as the same name
            // in two categories, the first returned row's ID wins.
            foreach (var item in subcategoryData)
            {
                var trimmedName = item.SubcategoryName.Trim();
                if (!result.ContainsKey(trimmedName))
                {
                    result[trimmedName] = item.SubcategoryId;
                }
            }

            return result;
        }

        /// <summary>
        /// Get or create subcategory and return its ID
        /// </summary>
        public async Task<Guid> GetOrCreateSubcategoryAsync(Guid categoryId, string subcategoryName)
        {
            // Unlike the lookup method, blank input here throws ArgumentException instead of
            // returning an empty result.
            if (string.IsNullOrWhiteSpace(subcategoryName))
                throw new ArgumentException("Subcategory name cannot be null or empty", nameof(subcategoryName));

            var trimmedName = subcategoryName.Trim();

            // Look up existing subcategory by name and category
            var existingSubcategory = await _context.Subcategories
                .Where(s => s.CategoryId == categoryId 
                    && s.IsActive 
                    && !s.IsDeleted
                    && s.SubcategoryName.Trim() == trimmedName)
                .FirstOrDefaultAsync();

            // The match is within the given category on trimmed names, so " Pads" and "Pads" count
            // as the same subcategory; case sensitivity follows the database collation.
            if (existingSubcategory != null)
            {
                return existingSubcategory.SubcategoryId;
            }

            // Get the maximum SubcategoryOrder for this category
            var maxOrder = await _context.Subcategories
                .Where(s => s.CategoryId == categoryId && s.IsActive && !s.IsDeleted)
                .Select(s => (int?)s.SubcategoryOrder)
                .MaxAsync() ?? -1;

            // The nullable cast makes MaxAsync return null for a category with no active
            // subcategories, so the first one gets order 0; with existing orders 0, 1 and 4 the
            // new one gets 5.
            var newSubcategory = new Subcategory
            {
                SubcategoryId = Guid.NewGuid(),
                CategoryId = categoryId,
                SubcategoryName = trimmedName,
                IsActive = true,
                IsDeleted = false,
                CreatedDate = DateTime.UtcNow,
                SubcategoryOrder = maxOrder + 1 // Set order to max + 1
            };

            _context.Subcategories.Add(newSubcategory);
            // Saved right away, outside any transaction, so the new row exists before the ID is
            // returned.
            await _context.SaveChangesAsync();

            // The GUID was generated client-side, so it is known without reading anything back
            // from the database.
            return newSubcategory.SubcategoryId;
        }
    }
}
