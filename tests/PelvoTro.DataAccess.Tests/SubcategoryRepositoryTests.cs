/*
 * Checks SubcategoryRepository with one live Fillers category stored before each test. It covers
 * grouping products under the subcategories they list, ordering, saving orders, name lookups and
 * get-or-create.
 */
using Microsoft.EntityFrameworkCore;
using PelvoTro.DataAccess.Entity;
using PelvoTro.DataAccess.Repositories;

namespace PelvoTro.DataAccess.Tests
{
    public class SubcategoryRepositoryTests : DatabaseTest
    {
        private readonly SubcategoryRepository _repository;
        /// <summary>
        /// Each test gets a new instance and so a new category id, stored by the constructor before
        /// any subcategory refers to it.
        /// </summary>
        private readonly Category _category = new()
        {
            CategoryId = Guid.NewGuid(), CategoryName = "Fillers", IsActive = true, CreatedDate = DateTime.UtcNow
        };

        public SubcategoryRepositoryTests()
        {
            _repository = new SubcategoryRepository(Context);
            Store(_category);
        }

        /// <summary>
        /// Builds a live subcategory under that category; only the name, order and deleted flag
        /// vary.
        /// </summary>
        private Subcategory NewSubcategory(string name, int order = 0, bool isDeleted = false) => new()
        {
            SubcategoryId = Guid.NewGuid(),
            CategoryId = _category.CategoryId,
            SubcategoryName = name,
            SubcategoryOrder = order,
            IsActive = true,
            IsDeleted = isDeleted,
            CreatedDate = DateTime.UtcNow
        };

        [Fact]
        public async Task GetSubcategoriesWithProductsAsync_ListsProductsUnderTheSubcategoriesTheyCarry()
        {
            var milled = NewSubcategory("Milled", 1);
            var sieved = NewSubcategory("Sieved", 0);
            var late = NewProduct("Late", 5);
            late.ProductFinderSubcategory = new[] { milled.SubcategoryId.ToString() };
            var early = NewProduct("Early", 1);
            early.ProductDisplayName = "Early display";
            // Early lists both subcategories, so it must show up under each.
            early.ProductFinderSubcategory = new[] { milled.SubcategoryId.ToString(), sieved.SubcategoryId.ToString() };
            var other = NewProduct("Other");
            other.ProductFinderSubcategory = new[] { Guid.NewGuid().ToString() };
            Store(milled, sieved, late, early, other);

            var (subcategories, products) = await _repository.GetSubcategoriesWithProductsAsync(_category.CategoryId);

            // Subcategories come in SubcategoryOrder, Sieved 0 before Milled 1, and the product
            // map is keyed by subcategory name.
            Assert.Equal(new[] { "Sieved", "Milled" }, subcategories.Select(s => s.SubcategoryName));
            // Under Milled, Early (order 1) precedes Late (order 5), and a set ProductDisplayName
            // replaces the product name; the product listing an unknown subcategory is absent from
            // both lists.
            Assert.Equal(new[] { "Early display", "Late" }, products["Milled"].Select(p => p.ProductName));
            Assert.Equal(new[] { early.ProductId }, products["Sieved"].Select(p => p.ProductId));
        }

        [Fact]
        public async Task GetSubcategoriesWithProductsAsync_UnknownCategoryGivesEmptyResults()
        {
            Store(NewSubcategory("Milled"));

            // A category with no subcategories gives an empty list and an empty map, not null or
            // an exception.
            var (subcategories, products) = await _repository.GetSubcategoriesWithProductsAsync(Guid.NewGuid());

            Assert.Empty(subcategories);
            Assert.Empty(products);
        }

        [Fact]
        public async Task GetSubcategoriesInfo_LeavesOutDeletedAndOrders()
        {
            Store(NewSubcategory("B", 1), NewSubcategory("A", 1), NewSubcategory("C", 0), NewSubcategory("Gone", 0, isDeleted: true));

            var names = (await _repository.GetSubcategoriesInfo()).Select(s => s.SubcategoryName);

            // Order 0 comes first, names break the tie at order 1 (A before B), and the deleted
            // row is left out.
            Assert.Equal(new[] { "C", "A", "B" }, names);
        }

        [Fact]
        public async Task SaveOrdersAsync_WritesSubcategoryAndProductOrders()
        {
            var milled = NewSubcategory("Milled", 1);
            var product = NewProduct("Lactose", 1);
            Store(milled, product);

            var saved = await _repository.SaveOrdersAsync(new SaveOrdersRequest
            {
                CategoryId = _category.CategoryId,
                SubcategoryOrders = new() { new SubcategoryOrderItem { SubcategoryId = milled.SubcategoryId, Order = 7 } },
                ProductOrders = new() { new ProductOrderItem { ProductId = product.ProductId, Order = 9 } }
            });

            Assert.True(saved);
            // Clearing the tracker makes the next reads build fresh entities from the stored rows.
            Context.ChangeTracker.Clear();
            Assert.Equal(7, (await Context.Subcategories.SingleAsync()).SubcategoryOrder);
            Assert.Equal(9, (await Context.Products.SingleAsync()).ProductOrder);
        }

        [Fact]
        public async Task SaveOrdersAsync_RefusesEmptyCategoryId()
        {
            var product = NewProduct("Lactose", 1);
            Store(product);

            var saved = await _repository.SaveOrdersAsync(new SaveOrdersRequest
            {
                ProductOrders = new() { new ProductOrderItem { ProductId = product.ProductId, Order = 9 } }
            });

            // Leaving CategoryId as Guid.Empty makes the call return false, and the product order
            // stays 1, so nothing is written.
            Assert.False(saved);
            Assert.Equal(1, (await Context.Products.SingleAsync()).ProductOrder);
        }

        [Fact]
        public async Task GetSubcategoryNameToIdLookupAsync_CarriesTheCategoryName()
        {
            var milled = NewSubcategory("Milled");
            Store(milled);

            var info = Assert.Single(await _repository.GetSubcategoryNameToIdLookupAsync());

            // CategoryName comes from the owning category, not from the subcategory row.
            Assert.Equal((milled.SubcategoryId, "Milled", "Fillers"), (info.SubcategoryId, info.SubcategoryName, info.CategoryName));
        }

        [Fact]
        public async Task FindSubcategoryIdsByNamesAsync_TrimsNamesAndDropsBlanks()
        {
            var milled = NewSubcategory("Milled");
            Store(milled, NewSubcategory("Sieved"));

            var ids = await _repository.FindSubcategoryIdsByNamesAsync(new[] { " Milled ", "", "  " });

            // The padded name matches after trimming, the blank entries are dropped, and the
            // unrequested Sieved is not returned.
            Assert.Equal(milled.SubcategoryId, Assert.Single(ids).Value);
        }

        [Fact]
        public async Task GetOrCreateSubcategoryAsync_ReturnsExistingOrAddsAfterMaxOrder()
        {
            var milled = NewSubcategory("Milled", 4);
            Store(milled);

            Assert.Equal(milled.SubcategoryId, await _repository.GetOrCreateSubcategoryAsync(_category.CategoryId, " Milled "));
            var created = await _repository.GetOrCreateSubcategoryAsync(_category.CategoryId, "Sieved");
            // The new subcategory gets order 5, one past the existing 4.
            Assert.Equal(5, (await Context.Subcategories.SingleAsync(s => s.SubcategoryId == created)).SubcategoryOrder);
            // A name of only spaces is rejected with ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => _repository.GetOrCreateSubcategoryAsync(_category.CategoryId, " "));
        }
    }
}
