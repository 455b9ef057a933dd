using PelvoTro.DataAccess.Entity;

namespace PelvoTro.DataAccess.Repositories
{
    /// <summary>
    /// Defines operations for accessing user data.
    /// </summary>
    public interface IUserRepository
    {
        Task<User?> GetUserByEmailAsync(string emailAddress);
    }
}
