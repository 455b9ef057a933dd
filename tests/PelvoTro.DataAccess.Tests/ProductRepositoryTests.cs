/*
 * Checks ProductRepository on a real database: lookups that follow the caller's order, and
 * category and batch-or-continuous filtering. It also covers the advanced array and range filters
 * with their FFC and TTS mappings, identifier lookup, staged writes and the max order. Fixture
 * products are live unless a test says otherwise.
 */
using Microsoft.EntityFrameworkCore;
using PelvoTro.DataAccess.Entity;
using PelvoTro.DataAccess.Repositories;

namespace PelvoTro.DataAccess.Tests
{
    public class ProductRepositoryTests : DatabaseTest
    {
        private readonly ProductRepository _repository;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test has its own category id.
        /// </summary>
        private readonly Guid _categoryId = Guid.NewGuid();

        public ProductRepositoryTests()
        {
            _repository = new ProductRepository(Context);
        }

        /// <summary>
        /// The application ids go into ProductFinderIconFilterProcess; batchOrContinuous is stored
        /// as the raw JSON text.
        /// </summary>
        private Product InCategory(string name, int order, string? batchOrContinuous, params string[] applicationIds)
        {
            var product = NewProduct(name, order);
            product.ProductFinderCategory = _categoryId.ToString();
            product.ProductFinderIconFilterProcess = applicationIds;
            product.ProductFinderBatchOrContinuous = batchOrContinuous;
            return product;
        }

        /// <summary>
        /// Passes null for the category and for every bound a test does not name, so only the given
        /// filters apply.
        /// </summary>
        private Task<IEnumerable<Product>> Advanced(
            IEnumerable<int>? routeIds = null, IEnumerable<int>? applicationIds = null, IEnumerable<int>? processIds = null,
            decimal? d50Max = null, decimal? bulkDensityMin = null, decimal? powderFlowMin = null,
            decimal? powderFlowMax = null, decimal? compactabilityMin = null, decimal? compactabilityMax = null) =>
            _repository.GetProductsWithAdvancedFiltersAsync(null, routeIds, applicationIds, processIds,
                null, null, null, d50Max, null, null, bulkDensityMin, null,
                powderFlowMin, powderFlowMax, compactabilityMin, compactabilityMax);

        private static IEnumerable<string> Names(IEnumerable<Product> products) => products.Select(p => p.ProductName);

        [Fact]
        public async Task GetSelectedProductsAsync_FollowsTheCallersOrderOfLiveProducts()
        {
            Store(NewProduct("Alpha"), NewProduct("Beta"), NewProduct("Gamma", isDeleted: true));

            var products = await _repository.GetSelectedProductsAsync(new() { "Gamma", "Beta", "Alpha" });

            // Gamma is deleted and drops out; the rest keep the order of the request, not the
            // storage order.
            Assert.Equal(new[] { "Beta", "Alpha" }, Names(products));
        }

        [Fact]
        public async Task GetFilteredProductsAsync_FiltersByCategoryApplicationAndBatchStatus()
        {
            var otherCategory = InCategory("Other category", 0, "[{\"1\":[1]}]", "1");
            otherCategory.ProductFinderCategory = Guid.NewGuid().ToString();
            Store(
                InCategory("Batch", 2, "[{\"1\":[1]}]", "1", "2"),
                InCategory("Continuous", 1, "[{\"1\":[2]}]", "1"),
                InCategory("Malformed", 0, "[{\"1\":[1]", "1"),
                InCategory("Batch for app 3 only", 0, "[{\"3\":[1]}]", "1", "3"),
                InCategory("Other application", 0, "[{\"3\":[1]}]", "3"),
                InCategory("No icon list", 0, "[{\"1\":[1]}]", null!),
                otherCategory);

            // Only Batch passes. Continuous holds status 2 for application 1, Malformed has
            // unparseable JSON, and the app-3 product keeps its batch status under key 3, not 1.
            // Other application lacks icon 1, No icon list has no icons, and the last product sits
            // in another category.
            var batch = await _repository.GetFilteredProductsAsync(_categoryId, new[] { 1 }, "batch");

            Assert.Equal(new[] { "Batch" }, Names(batch));
        }

        [Fact]
        public async Task GetFilteredProductsAsync_BothLeavesTheListUnfiltered()
        {
            Store(InCategory("Batch", 2, "[{\"1\":[1]}]", "1"), InCategory("Malformed", 1, "{", "1"));

            // Text naming both batch and continuous drops the status test, so even the malformed
            // JSON passes; results come in ProductOrder, 1 before 2.
            var both = await _repository.GetFilteredProductsAsync(_categoryId, new[] { 1 }, "Batch & Continuous");

            Assert.Equal(new[] { "Malformed", "Batch" }, Names(both));
        }

        [Fact]
        public async Task GetProductsByIdsAsync_FollowsTheRequestedOrder()
        {
            var first = NewProduct("First");
            var second = NewProduct("Second");
            var inactive = NewProduct("Inactive", isActive: false);
            Store(first, second, inactive);

            var products = await _repository.GetProductsByIdsAsync(new() { second.ProductId, inactive.ProductId, first.ProductId });

            // The inactive product is left out while the others keep the requested order.
            Assert.Equal(new[] { "Second", "First" }, Names(products));
            // A repeated id yields its product once, at the place of its first request.
            Assert.Equal(new[] { "First", "Second" }, Names(await _repository.GetProductsByIdsAsync(new() { first.ProductId, second.ProductId, first.ProductId })));
        }

        [Fact]
        public async Task GetProductsByCategoryAsync_FiltersByCategoryIdOrGivesAll()
        {
            Store(InCategory("Late", 2, null), InCategory("Early", 1, null), NewProduct("Elsewhere", 0));

            Assert.Equal(new[] { "Early", "Late" }, Names(await _repository.GetProductsByCategoryAsync(_categoryId)));
            // A null category returns every live product, ordered by ProductOrder: Elsewhere 0,
            // Early 1, Late 2.
            Assert.Equal(new[] { "Elsewhere", "Early", "Late" }, Names(await _repository.GetProductsByCategoryAsync(null)));
        }

        [Fact]
        public async Task GetProductsWithAdvancedFiltersAsync_MatchesArraysAndRanges()
        {
            Product Make(string name, string route, decimal? x50, decimal? bulkDensity)
            {
                var product = NewProduct(name);
                product.ProductFinderAdministration = new[] { route };
                product.ProductFinderApplication = new[] { "5", "6" };
                product.ProductFinderProcess = new[] { "7" };
                product.X50Facet = x50;
                product.BulkDensityFacet = bulkDensity;
                return product;
            }
            var noArrays = NewProduct("No arrays");
            Store(Make("Match", "1", 50m, 0.5m), Make("No size", "2", null, 0.5m), Make("Other route", "3", 50m, 0.5m),
                Make("Too coarse", "1", 150m, 0.5m), Make("Too light", "1", 50m, 0.2m), noArrays);

            // Arrays match when they share any requested id, so the extra process id -1 does no
            // harm; d50Max bounds X50Facet. No size passes because a missing X50Facet skips the
            // range. The others fail on route, size 150 over 100, density 0.2 under 0.4, or having
            // no arrays.
            var products = await Advanced(new[] { 1, 2 }, new[] { 6 }, new[] { 7, -1 }, d50Max: 100m, bulkDensityMin: 0.4m);

            Assert.Equal(new[] { "Match", "No size" }, Names(products));
        }

        [Fact]
        public async Task GetProductsWithAdvancedFiltersAsync_MapsFfcToPowderFlow()
        {
            Product Ffc(string name, decimal? ffc)
            {
                var product = NewProduct(name);
                product.FfcFacet = ffc;
                return product;
            }
            // FFC 6 maps to 0.5, FFC 10 to 0.833, FFC 22 to 0.933 and FFC 30 to 1.0.
            Store(Ffc("6", 6m), Ffc("10", 10m), Ffc("22", 22m), Ffc("30", 30m), Ffc("none", null), Ffc("unknown", -9999m));

            // Within 0.8 to 0.95, FFC 10 (0.833) and 22 (0.933) pass while 6 (0.5) and 30 (1.0)
            // fail; a null FFC or the value -9999 is not filtered at all.
            var products = await Advanced(powderFlowMin: 0.8m, powderFlowMax: 0.95m);

            Assert.Equal(new[] { "10", "22", "none", "unknown" }, Names(products));
        }

        [Fact]
        public async Task GetProductsWithAdvancedFiltersAsync_MapsTtsToCompactability()
        {
            Product Tts(string name, decimal? tts)
            {
                var product = NewProduct(name);
                product.TtsFacet = tts;
                return product;
            }
            // (4 + TTS) / 10: TTS 1 maps to 0.5, TTS 3 to 0.7 and TTS 6 to 1.0.
            Store(Tts("1", 1m), Tts("3", 3m), Tts("6", 6m), Tts("none", null), Tts("unknown", -9999m));

            // Within 0.6 to 0.9 only TTS 3 (0.7) passes among real values, since 1 gives 0.5 and 6
            // gives 1.0; null and -9999 are again kept.
            var products = await Advanced(compactabilityMin: 0.6m, compactabilityMax: 0.9m);

            Assert.Equal(new[] { "3", "none", "unknown" }, Names(products));
        }

        [Fact]
        public async Task FindProductByIdentifierAsync_FindsInactiveByGuidElseBySalesforceId()
        {
            var imported = NewProduct("Imported", isActive: false, isDeleted: true);
            imported.productimportguid = Guid.NewGuid();
            var salesforce = NewProduct("Salesforce");
            salesforce.salesforceid = "SF-1";
            Store(imported, salesforce);

            // The import guid wins although SF-1 also matches another product, and it finds a
            // product that is inactive and deleted.
            Assert.Equal("Imported", (await _repository.FindProductByIdentifierAsync(imported.productimportguid, "SF-1"))?.ProductName);
            // An unknown guid falls back to the salesforceid match.
            Assert.Equal("Salesforce", (await _repository.FindProductByIdentifierAsync(Guid.NewGuid(), "SF-1"))?.ProductName);
            // A null guid with a blank salesforceid finds nothing.
            Assert.Null(await _repository.FindProductByIdentifierAsync(null, " "));
        }

        [Fact]
        public async Task AddProductAndUpdateProduct_AreStoredBySaveChangesAsync()
        {
            var product = NewProduct("Draft");
            _repository.AddProduct(product);
            await _repository.SaveChangesAsync();
            // Clearing the tracker detaches the product, so the change below reaches the database
            // only through UpdateProduct.
            Context.ChangeTracker.Clear();

            product.ProductName = "Final";
            _repository.UpdateProduct(product);
            Assert.Equal(1, await _repository.SaveChangesAsync());
            Context.ChangeTracker.Clear();

            Assert.Equal("Final", (await Context.Products.SingleAsync()).ProductName);
        }

        [Fact]
        public async Task GetMaxProductOrderAsync_GivesHighestLiveOrderOrZero()
        {
            // With no products the maximum is 0, not an error.
            Assert.Equal(0, await _repository.GetMaxProductOrderAsync());

            Store(NewProduct("A", 3), NewProduct("B", 8), NewProduct("C", 20, isDeleted: true));

            // The deleted product's order 20 is ignored, leaving 8 as the highest live order.
            Assert.Equal(8, await _repository.GetMaxProductOrderAsync());
        }
    }
}
