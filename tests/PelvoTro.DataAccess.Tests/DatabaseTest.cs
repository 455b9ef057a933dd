using Microsoft.EntityFrameworkCore;
using Npgsql;
using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Tests
{
    /// <summary>
    /// Gives each test a fresh PostgreSQL database of its class's own, created from the model. The
    /// server comes from PELVOTRO_CONNECTION, else the README's default on localhost.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        public const string DefaultConnection = "Host=localhost;Port=5432;Database=pelvotro;Username=postgres;Password=postgres";

        protected readonly PelvoTroContext Context;

        protected DatabaseTest()
        {
            var builder = new NpgsqlConnectionStringBuilder(
                Environment.GetEnvironmentVariable("PELVOTRO_CONNECTION") ?? DefaultConnection);
            builder.Database = "pelvotro_test_" + GetType().Name.ToLowerInvariant();
            Context = new PelvoTroContext(new DbContextOptionsBuilder<PelvoTroContext>()
                .UseNpgsql(builder.ConnectionString).Options);
            Context.Database.EnsureDeleted();
            Context.Database.EnsureCreated();
        }

        /// <summary>
        /// Saves the rows and forgets them, so what the test reads next comes from the database.
        /// </summary>
        protected void Store(params object[] rows)
        {
            Context.AddRange(rows);
            Context.SaveChanges();
            Context.ChangeTracker.Clear();
        }

        protected static Product NewProduct(string name, int order = 0, bool isActive = true, bool isDeleted = false) => new()
        {
            ProductId = Guid.NewGuid(),
            ProductName = name,
            ProductOrder = order,
            IsActive = isActive,
            IsDeleted = isDeleted,
            CreatedDate = DateTime.UtcNow
        };

        public void Dispose() => Context.Dispose();
    }
}
