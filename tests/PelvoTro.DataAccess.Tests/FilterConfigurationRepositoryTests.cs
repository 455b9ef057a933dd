/*
 * Checks that GetActiveFilterConfigurationsAsync returns only rows with IsActive set.
 */
using PelvoTro.DataAccess.Entity;
using PelvoTro.DataAccess.Repositories;

namespace PelvoTro.DataAccess.Tests
{
    public class FilterConfigurationRepositoryTests : DatabaseTest
    {
        [Fact]
        public async Task GetActiveFilterConfigurationsAsync_GivesActiveRowsOnly()
        {
            // The second row leaves IsActive at its default of false, so only the row with Process
            // 1 should come back.
            Store(new FilterConfiguration { Process = 1, IsActive = true }, new FilterConfiguration { Process = 2 });

            var configurations = await new FilterConfigurationRepository(Context).GetActiveFilterConfigurationsAsync();

            Assert.Equal(1, Assert.Single(configurations).Process);
        }
    }
}
