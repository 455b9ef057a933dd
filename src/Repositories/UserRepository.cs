using PelvoTro.DataAccess.Entity;
using Microsoft.EntityFrameworkCore;

namespace PelvoTro.DataAccess.Repositories
{
    /// <summary>
    /// Implements operations for accessing user data from the database.
    /// Handles EF Core queries.
    /// </summary>
    public class UserRepository : IUserRepository
    {
        private readonly PelvoTroContext _context;

        public UserRepository(PelvoTroContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Retrieves a user entity by email address.
        /// </summary>
        /// <param name="emailAddress">The email address of the user.</param>
        /// <returns>Returns a user entity if found; otherwise, null.</returns>
        public async Task<User?> GetUserByEmailAsync(string emailAddress)
        {
            // Blank, whitespace-only or null input returns null without querying, so no lookup
            // ever matches an empty email.
            if (string.IsNullOrWhiteSpace(emailAddress))
                return null;

            // Both sides are lowered so matching ignores case; only users that are active and not
            // deleted are returned, and the first match wins if duplicates exist.
            return await _context.Users
                .FirstOrDefaultAsync(u =>
                    u.EmailAddress.ToLower() == emailAddress.ToLower() &&
                    u.IsActive == true &&
                    u.IsDeleted == false);
        }
    }

}
