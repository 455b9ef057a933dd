using Microsoft.EntityFrameworkCore;
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess
{
    /// <summary>
    /// EF Core context over PostgreSQL for the product finder; table and column names come from the
    /// attributes on the entities.
    /// </summary>
    public class PelvoTroContext : DbContext
    {
        public PelvoTroContext(DbContextOptions<PelvoTroContext> options) : base(options)
        {
        }

        public DbSet<Category> Categories { get; set; } = null!;
        public DbSet<Subcategory> Subcategories { get; set; } = null!;
        public DbSet<Product> Products { get; set; } = null!;
        public DbSet<FilterConfiguration> FilterConfigurations { get; set; } = null!;
        public DbSet<User> Users { get; set; } = null!;
        public DbSet<ErrorLog> ErrorLogs { get; set; } = null!;
        public DbSet<ApiCronLog> ApiCronLogs { get; set; } = null!;
    }
}
