/*
 * Checks that GetUserByEmailAsync matches email addresses regardless of letter case and returns
 * only live users.
 */
using PelvoTro.DataAccess.Entity;
using PelvoTro.DataAccess.Repositories;

namespace PelvoTro.DataAccess.Tests
{
    public class UserRepositoryTests : DatabaseTest
    {
        private static User NewUser(string email, bool isActive = true, bool isDeleted = false) =>
            new() { UserId = Guid.NewGuid(), EmailAddress = email, IsActive = isActive, IsDeleted = isDeleted };

        [Fact]
        public async Task GetUserByEmailAsync_FindsLiveUserIgnoringCase()
        {
            var live = NewUser("Ann@Example.com");
            Store(live, NewUser("old@example.com", isDeleted: true), NewUser("off@example.com", isActive: false));
            var repository = new UserRepository(Context);

            // The query differs from the stored address only in letter case.
            Assert.Equal(live.UserId, (await repository.GetUserByEmailAsync("ann@EXAMPLE.com"))?.UserId);
            // Deleted and inactive users give null even with an exact address, and so does a blank
            // address.
            Assert.Null(await repository.GetUserByEmailAsync("old@example.com"));
            Assert.Null(await repository.GetUserByEmailAsync("off@example.com"));
            Assert.Null(await repository.GetUserByEmailAsync(" "));
        }
    }
}
