/*
 * Synchronous friend lookups: the friend count, one friend by id, all friends, and a membership
 * check by id.
 */
using Sysavan.Services.Models.Startup.GameData;

namespace Sysavan.Services
{
    public interface IFriendHelperService
    {
        int friendCount { get; }

        FriendServiceModel Get(long id);
        FriendServiceModel[] GetAll();
        bool IsFriend(long id);
    }
}
