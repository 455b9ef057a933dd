/*
 * Checks CategoryRepository against a real PostgreSQL database: the ordering of live categories,
 * name lookups that trim and ignore case, and get-or-create. Each test stores its rows through
 * Store, so every repository call reads them back from the database.
 */
using PelvoTro.DataAccess.Entity;
using PelvoTro.DataAccess.Repositories;

namespace PelvoTro.DataAccess.Tests
{
    public class CategoryRepositoryTests : DatabaseTest
    {
        private readonly CategoryRepository _repository;

        public CategoryRepositoryTests()
        {
            _repository = new CategoryRepository(Context);
        }

        /// <summary>
        /// Defaults give a live category with order 0, so a test sets only what it checks.
        /// </summary>
        private static Category NewCategory(string name, int order = 0, bool isActive = true, bool isDeleted = false) => new()
        {
            CategoryId = Guid.NewGuid(),
            CategoryName = name,
            CategoryOrder = order,
            IsActive = isActive,
            IsDeleted = isDeleted,
            CreatedDate = DateTime.UtcNow
        };

        [Fact]
        public async Task GetActiveCategoriesAsync_OrdersLiveCategoriesByOrderThenName()
        {
            Store(NewCategory("Zeta", 1), NewCategory("Beta", 2), NewCategory("Alpha", 2),
                NewCategory("Inactive", 0, isActive: false), NewCategory("Deleted", 0, isDeleted: true));

            var names = (await _repository.GetActiveCategoriesAsync()).Select(c => c.CategoryName);

            // Zeta has order 1 and comes first; Alpha and Beta share order 2 and fall back to name
            // order; the inactive and deleted rows drop out despite their order 0.
            Assert.Equal(new[] { "Zeta", "Alpha", "Beta" }, names);
        }

        [Fact]
        public async Task GetCategoryNameToIdLookupAsync_KeysAreTrimmedAndIgnoreCase()
        {
            var tools = NewCategory(" Tools ");
            Store(tools);

            var lookup = await _repository.GetCategoryNameToIdLookupAsync();

            Assert.Equal(tools.CategoryId, lookup["tools"]);

            // The upper-case name resolves to the padded stored name, so no second category is
            // added and the lookup keeps one entry.
            await _repository.GetOrCreateCategoryAsync("TOOLS");
            Assert.Single(await _repository.GetCategoryNameToIdLookupAsync());
        }

        [Fact]
        public async Task FindCategoryIdByNameAsync_MatchesTrimmedNameAndBlankGivesNull()
        {
            var tools = NewCategory("Tools ");
            Store(tools);

            Assert.Equal(tools.CategoryId, await _repository.FindCategoryIdByNameAsync("  Tools"));
            // A name of only spaces gives null rather than matching anything.
            Assert.Null(await _repository.FindCategoryIdByNameAsync(" "));
        }

        [Fact]
        public async Task GetOrCreateCategoryAsync_ReturnsExistingOrStoresNew()
        {
            var tools = NewCategory("Tools");
            Store(tools);

            Assert.Equal(tools.CategoryId, await _repository.GetOrCreateCategoryAsync(" Tools "));
            var created = await _repository.GetOrCreateCategoryAsync(" Binders ");
            // The id created for the padded name is found again by the bare name.
            Assert.Equal(created, await _repository.FindCategoryIdByNameAsync("Binders"));
            await Assert.ThrowsAsync<ArgumentException>(() => _repository.GetOrCreateCategoryAsync(""));
        }
    }
}
