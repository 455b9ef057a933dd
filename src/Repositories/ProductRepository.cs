/*
 * Provides product queries and change tracking over a shared EF Core context; every read except
 * the identifier lookup keeps only rows that are active and not deleted. List queries are built as
 * IQueryable chains, run with ToListAsync, and then ordered either by the caller's input order or
 * by ProductOrder and then ProductName. AddProduct and UpdateProduct only stage changes; nothing
 * reaches the database until SaveChangesAsync is called on the same instance.
 * GetFilteredProductsAsync adds an in-memory JSON pass after the database query, because that
 * filter reads a JSON text column.
 */
using PelvoTro.DataAccess.Entity;
using PelvoTro.Models.Enums;
using Microsoft.EntityFrameworkCore;

namespace PelvoTro.DataAccess.Repositories
{
    public class ProductRepository : IProductRepository
    {
        /// <summary>
        /// One context serves every call on this instance, so entities staged by AddProduct or
        /// UpdateProduct stay pending until SaveChangesAsync runs on the same repository.
        /// </summary>
        private readonly PelvoTroContext _context;

        public ProductRepository(PelvoTroContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Gets multiple products by their product names. Short circuits if productNames is null or empty.
        /// </summary>
        public async Task<IEnumerable<Product>> GetSelectedProductsAsync(List<string> productNames)
        {
            // A null or empty list returns an empty sequence without touching the database.
            if (productNames == null || !productNames.Any())
            {
                return Enumerable.Empty<Product>();
            }

            // The database returns matches in its own order, so callers should not rely on row
            // order here; the reordering below fixes it.
            var products = await _context.Products
                .Where(p => productNames.Contains(p.ProductName) 
                    && p.IsActive 
                    && !p.IsDeleted)
                .ToListAsync();

            if (!products.Any())
            {
                return products;
            }

            // Maps each requested name to the index where it first appears, ignoring case, so
            // ["b", "A", "B"] becomes b→0, A→1; grouping first keeps ToDictionary from throwing on
            // names that differ only in case.
            var orderLookup = productNames
                .Select((name, index) => new { name, index })
                .GroupBy(x => x.name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().index, StringComparer.OrdinalIgnoreCase);

            // Products come back in request order, and a name missing from the lookup sorts last
            // at int.MaxValue. Rows that share an index, such as two products with the same name,
            // fall back to ordering by ProductName.
            return products
                .OrderBy(p => orderLookup.TryGetValue(p.ProductName, out int idx) ? idx : int.MaxValue)
                .ThenBy(p => p.ProductName)
                .ToList();
        }

        /// <summary>
        /// Filtering runs in two stages: category and application ids are translated to SQL, then
        /// the optional process type filters the loaded list in memory. The list is sorted by
        /// ProductOrder before the in-memory pass, and Where keeps that order.
        /// </summary>
        public async Task<IEnumerable<Product>> GetFilteredProductsAsync(Guid? categoryId, IEnumerable<int>? applicationTypeIds, string? batchOrContinuous)
        {
            var query = _context.Products
                .AsQueryable()
                .Where(p => p.IsActive && !p.IsDeleted);

            // Negative ids are dropped and duplicates removed; if nothing is left, the application
            // filter is skipped entirely rather than matching nothing.
            var normalizedApplicationIds = applicationTypeIds?.Where(id => id >= 0).Distinct().ToList();

            if (categoryId.HasValue)
            {
                // The Guid is compared as text in its default lowercase hyphenated form, so stored
                // category values must match that format exactly. With a category set, products
                // with no icon filter process list are also excluded.
                query = query.Where(p => p.ProductFinderCategory == categoryId.ToString()
                    && p.ProductFinderIconFilterProcess != null);
            }

            if (normalizedApplicationIds != null && normalizedApplicationIds.Count > 0)
            {
                var applicationIdStrings = normalizedApplicationIds.Select(id => id.ToString()).ToList();
                // A product passes if any entry in its icon filter process collection equals one
                // of the selected ids as a string.
                query = query.Where(p => p.ProductFinderIconFilterProcess != null && 
                    p.ProductFinderIconFilterProcess.Any(app => applicationIdStrings.Contains(app)));
            }

            // The database query runs here; everything after this works on the materialized list.
            var result = await query.OrderBy(p => p.ProductOrder).ThenBy(p => p.ProductName).ToListAsync();

            if (!string.IsNullOrWhiteSpace(batchOrContinuous))
            {
                var trimmed = batchOrContinuous.Trim();
                ProcessType? processType = null;
                // Parsing ignores case and also accepts numeric strings, so "2" parses even when
                // no ProcessType member has that value.
                if (Enum.TryParse<ProcessType>(trimmed, true, out var parsed))
                {
                    processType = parsed;
                }
                else
                {
                    // Text that is not an enum name or number goes to ProcessTypeHelper; if
                    // processType stays null, the list is returned without process filtering.
                    processType = ProcessTypeHelper.FromString(trimmed);
                }

                if (processType.HasValue)
                {
                    int processTypeValue = (int)processType.Value;
                    
                    // Both means no process restriction, so the list is returned as already
                    // filtered.
                    if (processTypeValue == (int)ProcessType.Both)
                    {
                        return result;
                    }

                    var applicationIdStrings = normalizedApplicationIds?.Select(id => id.ToString()).ToList();

                    // Any parsed value other than Batch, Continuous or Both, such as an undefined
                    // number, never satisfies the status check below, so every product is dropped.
                    bool isBatchOrContinuousFilter = processTypeValue == (int)ProcessType.Batch ||
                                                    processTypeValue == (int)ProcessType.Continuous;
                    
                    result = result.Where(p =>
                    {
                        // The JSON is expected as an array of objects whose property names are
                        // application ids and whose values are arrays of integers. Products with
                        // blank JSON are excluded.
                        if (string.IsNullOrWhiteSpace(p.ProductFinderBatchOrContinuous)) return false;
                        try
                        {
                            // JsonDocument holds pooled buffers, so the using declaration returns
                            // them once this product has been checked.
                            using var jsonDoc = System.Text.Json.JsonDocument.Parse(p.ProductFinderBatchOrContinuous);
                            var root = jsonDoc.RootElement;
                            if (root.ValueKind != System.Text.Json.JsonValueKind.Array)
                                return false;

                            foreach (var column in root.EnumerateArray())
                            {
                                if (column.ValueKind != System.Text.Json.JsonValueKind.Object)
                                    continue;

                                foreach (var property in column.EnumerateObject())
                                {
                                    var appIdString = property.Name;
                                    var rowArray = property.Value;

                                    // When application ids were selected, only columns keyed by
                                    // those ids count. For example, with id 3 selected,
                                    // [{"3":[x]},{"5":[y]}] keeps the product only if x equals the
                                    // requested process type's integer value; y is ignored.
                                    if (applicationIdStrings != null && applicationIdStrings.Count > 0)
                                    {
                                        if (!applicationIdStrings.Contains(appIdString))
                                            continue;
                                    }

                                    if (rowArray.ValueKind == System.Text.Json.JsonValueKind.Array)
                                    {
                                        foreach (var statusValue in rowArray.EnumerateArray())
                                        {
                                            if (statusValue.ValueKind == System.Text.Json.JsonValueKind.Number &&
                                                statusValue.TryGetInt32(out int status))
                                            {
                                                // A single matching integer anywhere in a counted
                                                // array is enough to keep the product.
                                                if (isBatchOrContinuousFilter && status == processTypeValue)
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Reached when no counted status matched, including when the array is
                            // empty or holds no objects.
                            return false;
                        }
                        catch
                        {
                            // Malformed JSON, or any other exception while reading it, excludes
                            // the product instead of failing the whole request.
                            return false;
                        }
                    }).ToList();
                }
            }

            // Without a process filter, or when the text parses to no type, this is the database
            // result unchanged.
            return result;
        }

        /// <summary>
        /// Gets multiple products by their identifiers (GUIDs).
        /// </summary>
        public async Task<IEnumerable<Product>> GetProductsByIdsAsync(List<Guid> productIds)
        {
            if (productIds == null || !productIds.Any())
            {
                return Enumerable.Empty<Product>();
            }

            // A null or empty id list has already returned early above, so this query always
            // receives at least one id.
            var products = await _context.Products
                .Where(p => productIds.Contains(p.ProductId)
                    && p.IsActive
                    && !p.IsDeleted)
                .ToListAsync();

            // An id requested twice keeps the position of its first request.
            var orderLookup = productIds.Distinct()
                .Select((id, index) => new { id, index })
                .ToDictionary(x => x.id, x => x.index);

            // The result follows the caller's id order. Ids with no active, non-deleted row simply
            // leave no entry, and the int.MaxValue fallback sorts any product missing from the
            // lookup last.
            return products
                .OrderBy(p => orderLookup.TryGetValue(p.ProductId, out int idx) ? idx : int.MaxValue)
                .ToList();

        }

        /// <summary>
        /// Legacy method - gets products by category without dose weight filtering.
        /// </summary>
        public async Task<IEnumerable<Product>> GetProductsByCategoryAsync(Guid? categoryId)
        {
            var query = _context.Products
            .AsQueryable()
            .Where(p => p.IsActive && !p.IsDeleted);

            // Filter by category if provided
            if (categoryId.HasValue)
            {
                // Unlike GetFilteredProductsAsync, a category match here does not also require an
                // icon filter process list.
                query = query.Where(p => p.ProductFinderCategory == categoryId.ToString());
            }

            // Sort by ProductOrder in ascending order
            var results = await query
                .OrderBy(p => p.ProductOrder)
                .ThenBy(p => p.ProductName)
                .ToListAsync();

            return results;
        }

        /// <summary>
        /// Gets products with advanced filtering with multi-select arrays, particle size ranges, and powder characteristics.
        /// Uses ProductFinder Administration, Application, and Process columns.
        /// </summary>
        public async Task<IEnumerable<Product>> GetProductsWithAdvancedFiltersAsync(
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
            decimal? compactabilityMax)
        {
            var query = _context.Products
                .AsQueryable()
                .Where(p => p.IsActive && !p.IsDeleted);

            // Category filter
            if (categoryId.HasValue)
            {
                query = query.Where(p => p.ProductFinderCategory == categoryId.ToString());
            }

            // Administration (Route) filter - array contains any of the selected IDs
            if (routeIds != null && routeIds.Any())
            {
                // Negative ids are discarded; if every id was negative, this filter is skipped, so
                // [-1] acts the same as passing no ids.
                var routeIdStrings = routeIds.Where(id => id >= 0).Select(id => id.ToString()).ToList();
                if (routeIdStrings.Any())
                {
                    query = query.Where(p => p.ProductFinderAdministration != null &&
                        p.ProductFinderAdministration.Any(route => routeIdStrings.Contains(route)));
                }
            }

            // Application filter - array contains any of the selected IDs
            if (applicationIds != null && applicationIds.Any())
            {
                var applicationIdStrings = applicationIds.Where(id => id >= 0).Select(id => id.ToString()).ToList();
                if (applicationIdStrings.Any())
                {
                    query = query.Where(p => p.ProductFinderApplication != null &&
                        p.ProductFinderApplication.Any(app => applicationIdStrings.Contains(app)));
                }
            }

            // Process filter - array contains any of the selected IDs
            if (processIds != null && processIds.Any())
            {
                var processIdStrings = processIds.Where(id => id >= 0).Select(id => id.ToString()).ToList();
                if (processIdStrings.Any())
                {
                    query = query.Where(p => p.ProductFinderProcess != null &&
                        p.ProductFinderProcess.Any(proc => processIdStrings.Contains(proc)));
                }
            }

            // Particle size filters
            if (d10Min.HasValue)
            {
                // Products with no value for a facet always pass its range checks. Each bound is
                // applied on its own, so a minimum above the maximum leaves only products whose
                // facet is null.
                query = query.Where(p => p.X10Facet == null || p.X10Facet >= d10Min.Value);
            }
            if (d10Max.HasValue)
            {
                query = query.Where(p => p.X10Facet == null || p.X10Facet <= d10Max.Value);
            }
            if (d50Min.HasValue)
            {
                query = query.Where(p => p.X50Facet == null || p.X50Facet >= d50Min.Value);
            }
            if (d50Max.HasValue)
            {
                query = query.Where(p => p.X50Facet == null || p.X50Facet <= d50Max.Value);
            }
            if (d90Min.HasValue)
            {
                query = query.Where(p => p.X90Facet == null || p.X90Facet >= d90Min.Value);
            }
            if (d90Max.HasValue)
            {
                query = query.Where(p => p.X90Facet == null || p.X90Facet <= d90Max.Value);
            }

            // Powder characteristics filters
            if (bulkDensityMin.HasValue)
            {
                query = query.Where(p => p.BulkDensityFacet == null || p.BulkDensityFacet >= bulkDensityMin.Value);
            }
            if (bulkDensityMax.HasValue)
            {
                query = query.Where(p => p.BulkDensityFacet == null || p.BulkDensityFacet <= bulkDensityMax.Value);
            }
            
            // Powder flow filter - stored as FFC value in FfcFacet
            if (powderFlowMin.HasValue)
            {
                // FFC at or below 10 maps linearly to FFC/12, so FFC 6 gives 0.5 and FFC 10 gives
                // about 0.833; above 10 the slope drops to 1/120 from a base of 10/12, so FFC 22
                // gives 10/12 + 12/120 = about 0.933. The bound is compared against this mapped
                // value, not the raw FFC.
                query = query.Where(p => p.FfcFacet == null ||
                    p.FfcFacet == -9999.00m ||
                    (p.FfcFacet <= 10 && p.FfcFacet / 12 >= powderFlowMin.Value) ||
                    (p.FfcFacet > 10 && 10m / 12m + (p.FfcFacet - 10) / 120m >= powderFlowMin.Value));
            }
            if (powderFlowMax.HasValue)
            {
                query = query.Where(p => p.FfcFacet == null ||
                    p.FfcFacet == -9999.00m ||
                    (p.FfcFacet <= 10 && p.FfcFacet / 12 <= powderFlowMax.Value) ||
                    (p.FfcFacet > 10 && 10m / 12m + (p.FfcFacet - 10) / 120m <= powderFlowMax.Value));
            }

            if (compactabilityMin.HasValue)
            {
                // Compactability is compared on the mapped value (4 + TTS) / 10, so TTS 2 gives
                // 0.6 and TTS 6 gives 1.0. As with powder flow, a null facet or -9999.00 passes
                // either bound.
                query = query.Where(p => p.TtsFacet == null ||
                    p.TtsFacet == -9999.00m ||
                    (4m + p.TtsFacet) / 10m >= compactabilityMin.Value);
            }
            if (compactabilityMax.HasValue)
            {
                query = query.Where(p => p.TtsFacet == null ||
                    p.TtsFacet == -9999.00m ||
                    (4m + p.TtsFacet) / 10m <= compactabilityMax.Value);
            }

            // All collected conditions combine with AND and run as one database query.
            var results = await query
                .OrderBy(p => p.ProductOrder)
                .ThenBy(p => p.ProductName)
                .ToListAsync();

            return results;
        }

        /// <summary>
        /// Finds a product by either GUID or Salesforce ID.
        /// </summary>
        public async Task<Product?> FindProductByIdentifierAsync(Guid? guid, string? salesforceId)
        {
            // A GUID match on the import GUID wins; the Salesforce id is tried only when no GUID
            // was given or it matched nothing. Neither lookup checks IsActive or IsDeleted, so
            // inactive or deleted rows can be returned.
            if (guid.HasValue)
            {
                var product = await _context.Products
                    .FirstOrDefaultAsync(p => p.productimportguid == guid.Value);
                if (product != null)
                {
                    return product;
                }
            }

            // Blank or whitespace Salesforce ids are not looked up, so null is returned.
            if (!string.IsNullOrWhiteSpace(salesforceId))
            {
                return await _context.Products
                    .FirstOrDefaultAsync(p => p.salesforceid == salesforceId);
            }

            return null;
        }

        public async Task<int> SaveChangesAsync()
        {
            // Writes everything staged on the shared context, including earlier AddProduct and
            // UpdateProduct calls, and returns the number of state entries written.
            return await _context.SaveChangesAsync();
        }

        public void AddProduct(Product product)
        {
            _context.Products.Add(product);
        }

        public void UpdateProduct(Product product)
        {
            // Update tracks the entity as Modified, so saving writes all of its properties, not
            // only the ones that changed.
            _context.Products.Update(product);
        }

        public async Task<int> GetMaxProductOrderAsync()
        {
            // The cast to int? makes MaxAsync return null for an empty set instead of throwing.
            var maxOrder = await _context.Products
                .Where(p => p.IsActive && !p.IsDeleted)
                .MaxAsync(p => (int?)p.ProductOrder);
            // With no active, non-deleted products the result is 0.
            return maxOrder ?? 0;
        }
    }
}
