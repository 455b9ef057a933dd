/*
 * Round-trips one row of every entity set on the context through PostgreSQL. It checks the column
 * mappings, the subcategory's link to its category and the values the mapping itself shapes.
 */
using Microsoft.EntityFrameworkCore;
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Tests
{
    public class PelvoTroContextTests : DatabaseTest
    {
        [Fact]
        public async Task StoresAndReadsBackAllSevenEntities()
        {
            var now = DateTime.UtcNow;
            var category = new Category { CategoryId = Guid.NewGuid(), CategoryName = "Fillers", CreatedDate = now };
            var product = NewProduct("Lactose");
            product.ProductFinderSubcategory = new[] { "a", "b" };
            product.FfcFacet = 0.123456m;
            Store(
                category,
                new Subcategory { SubcategoryId = Guid.NewGuid(), CategoryId = category.CategoryId, SubcategoryName = "Milled", CreatedDate = now },
                product,
                new FilterConfiguration { RouteOfAdministration = 2, IsActive = true },
                new User { UserId = Guid.NewGuid(), EmailAddress = "a@b.c" },
                new ErrorLog { ErrorLogId = Guid.NewGuid(), Message = "boom", LoggedAt = now },
                new ApiCronLog { Id = Guid.NewGuid(), CronName = "import", Status = "Done", StartTime = now, CreatedAt = now });

            // Include loads Category through the CategoryId foreign key, proving the subcategory
            // links to the stored category.
            Assert.Equal("Fillers", (await Context.Subcategories.Include(s => s.Category).SingleAsync()).Category.CategoryName);
            var stored = await Context.Products.SingleAsync();
            // The string array reads back whole and in order.
            Assert.Equal(new[] { "a", "b" }, stored.ProductFinderSubcategory);
            // Six decimal places go in and five come back, so the column rounds 0.123456 to
            // 0.12346.
            Assert.Equal(0.12346m, stored.FfcFacet);
            Assert.Equal(2, (await Context.FilterConfigurations.SingleAsync()).RouteOfAdministration);
            Assert.Equal("a@b.c", (await Context.Users.SingleAsync()).EmailAddress);
            // Level was never set, so Error is the value the mapping supplies by default.
            Assert.Equal("Error", (await Context.ErrorLogs.SingleAsync()).Level);
            Assert.Null((await Context.ApiCronLogs.SingleAsync()).EndTime);
        }
    }
}
