/*
 * Seeds a small product finder catalogue and reads it back. It gets or creates a Fillers category
 * with two subcategories and adds two lactose products unless live ones of those names exist. It
 * then prints each subcategory's products and runs an advanced powder flow filter. The three
 * repositories share one context.
 */
using Microsoft.EntityFrameworkCore;
using PelvoTro.DataAccess;
using PelvoTro.DataAccess.Entity;
using PelvoTro.DataAccess.Repositories;

// Uses the library as a web host's dependency injection would: one context over PostgreSQL,
// handed to the repositories.
var connectionString = args.FirstOrDefault()
    ?? Environment.GetEnvironmentVariable("PELVOTRO_CONNECTION")
    ?? "Host=localhost;Port=5432;Database=pelvotro;Username=postgres;Password=postgres";

using var context = new PelvoTroContext(new DbContextOptionsBuilder<PelvoTroContext>()
    .UseNpgsql(connectionString).Options);
// EnsureCreated builds the schema only when the database is missing, so a rerun keeps earlier
// rows.
context.Database.EnsureCreated();

var categories = new CategoryRepository(context);
var subcategories = new SubcategoryRepository(context);
var products = new ProductRepository(context);

var categoryId = await categories.GetOrCreateCategoryAsync("Fillers");
var milled = await subcategories.GetOrCreateSubcategoryAsync(categoryId, "Milled lactose");
var sieved = await subcategories.GetOrCreateSubcategoryAsync(categoryId, "Sieved lactose");

foreach (var (name, subcategoryId, ffc) in new[] { ("Lactose 200M", milled, 4m), ("Lactose 70", sieved, 18m) })
{
    // A rerun skips a name already stored as a live product instead of adding a duplicate.
    if ((await products.GetSelectedProductsAsync(new() { name })).Any())
    {
        continue;
    }
    products.AddProduct(new Product
    {
        ProductId = Guid.NewGuid(),
        ProductName = name,
        ProductFinderCategory = categoryId.ToString(),
        ProductFinderSubcategory = new[] { subcategoryId.ToString() },
        FfcFacet = ffc,
        ProductOrder = await products.GetMaxProductOrderAsync() + 1,
        IsActive = true,
        CreatedDate = DateTime.UtcNow
    });
    // Saving inside the loop matters: GetMaxProductOrderAsync reads stored rows, so without it
    // both products would get the same order.
    await products.SaveChangesAsync();
}

var (subcategoryInfos, productsBySubcategory) = await subcategories.GetSubcategoriesWithProductsAsync(categoryId);
foreach (var subcategory in subcategoryInfos)
{
    Console.WriteLine($"{subcategory.SubcategoryName}: {string.Join(", ", productsBySubcategory[subcategory.SubcategoryName].Select(p => p.ProductName))}");
}

// Powder flow of at least 0.5 on the FFC mapping: FFC 4 gives 0.333 and FFC 18 gives 0.9.
var freeFlowing = await products.GetProductsWithAdvancedFiltersAsync(categoryId, null, null, null,
    null, null, null, null, null, null, null, null, 0.5m, null, null, null);
Console.WriteLine($"Powder flow >= 0.5: {string.Join(", ", freeFlowing.Select(p => p.ProductName))}");
