/*
 * Contract for fetching the filter configuration rows marked active.
 */
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Repositories
{
    public interface IFilterConfigurationRepository
    {
        Task<List<FilterConfiguration>> GetActiveFilterConfigurationsAsync();
    }
}
