/*
 * Reads and creates categories through an EF Core context, counting only rows that are active and
 * not deleted. GetOrCreateCategoryAsync is the only method that writes: it saves a new category at
 * once when no live one has the same trimmed name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Repositories
{
    public class CategoryRepository : ICategoryRepository
    {
        private readonly PelvoTroContext _context;

        public CategoryRepository(PelvoTroContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Sorts by CategoryOrder, then by name, so categories that share an order value, such as
        /// those created with 0, appear alphabetically.
        /// </summary>
        public async Task<List<Category>> GetActiveCategoriesAsync()
        {
            return await _context.Categories
                .Where(c => c.IsActive && !c.IsDeleted)
                .OrderBy(c => c.CategoryOrder)
                .ThenBy(c => c.CategoryName)
                .ToListAsync();
        }

        /// <summary>
        /// Only name and id pairs are fetched, and the dictionary is built in memory. Without
        /// DistinctBy, ToDictionary would throw on two names that trim to the same key ignoring
        /// case. When there are no live categories, the result is an empty dictionary.
        /// </summary>
        public async Task<Dictionary<string, Guid>> GetCategoryNameToIdLookupAsync()
        {
            var categories = await _context.Categories
                .Where(c => c.IsActive && !c.IsDeleted)
                .Select(c => new { c.CategoryName, c.CategoryId })
                .ToListAsync();

            // Keys are trimmed and matched ignoring case, so "Tools " and "tools" map to one key.
            // Of live categories whose trimmed names differ only in case, the first one read keeps the key.
            return categories.DistinctBy(c => c.CategoryName.Trim(), StringComparer.OrdinalIgnoreCase).ToDictionary(
                c => c.CategoryName.Trim(),
                c => c.CategoryId,
                StringComparer.OrdinalIgnoreCase);
        }

        public async Task<Guid?> FindCategoryIdByNameAsync(string categoryName)
        {
            // Blank or whitespace input returns null without querying.
            if (string.IsNullOrWhiteSpace(categoryName))
            {
                return null;
            }

            // Both sides are trimmed and compared by the database, not with the case-insensitive
            // comparer the lookup uses; the cast to Guid? makes no match yield null rather than
            // Guid.Empty.
            var categoryId = await _context.Categories
                .Where(c => c.IsActive && !c.IsDeleted && 
                           c.CategoryName.Trim() == categoryName.Trim())
                .Select(c => (Guid?)c.CategoryId)
                .FirstOrDefaultAsync();

            return categoryId;
        }

        public async Task<Guid> GetOrCreateCategoryAsync(string categoryName)
        {
            if (string.IsNullOrWhiteSpace(categoryName))
            {
                throw new ArgumentException("Category name cannot be null or empty", nameof(categoryName));
            }

            // The trimmed name is used both to match and as the stored name, so " Tools" finds or
            // creates "Tools".
            var trimmedName = categoryName.Trim();
            
            // First try to find existing category
            var existingCategory = await _context.Categories
                .Where(c => c.IsActive && !c.IsDeleted && 
                           c.CategoryName.Trim() == trimmedName)
                .FirstOrDefaultAsync();

            if (existingCategory != null)
            {
                return existingCategory.CategoryId;
            }

            // Create new category if not found
            var newCategory = new Category
            {
                CategoryId = Guid.NewGuid(),
                CategoryName = trimmedName,
                IsActive = true,
                IsDeleted = false,
                CreatedDate = DateTime.UtcNow,
                CategoryOrder = 0 // Default order
            };

            // SaveChangesAsync writes the new row immediately, together with any other changes
            // pending on the same context.
            _context.Categories.Add(newCategory);
            await _context.SaveChangesAsync();

            return newCategory.CategoryId;
        }
    }
}
