/*
 * Returns every filter configuration flagged active as an unordered list, queried through the EF
 * Core context passed to the constructor.
 */
using Microsoft.EntityFrameworkCore;
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Repositories
{
    public class FilterConfigurationRepository : IFilterConfigurationRepository
    {
        private readonly PelvoTroContext _context;

        public FilterConfigurationRepository(PelvoTroContext context)
        {
            _context = context;
        }

        public async Task<List<FilterConfiguration>> GetActiveFilterConfigurationsAsync()
        {
            return await _context.FilterConfigurations
                .Where(fc => fc.IsActive)
                .ToListAsync();
        }
    }
}
