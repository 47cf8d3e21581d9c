/*
 * Answers friend queries from the friends list held in the startup game data, looking friends up
 * by id.
 */
using System.Linq;
using Sysavan.Services.Models.Startup.GameData;

namespace Sysavan.Services
{
    public class FriendHelperService : IFriendHelperService
    {
        private readonly IStartupService _startupService;

        public int friendCount => _startupService.gameData.friends.Count;

        public FriendHelperService(IStartupService startupService)
        {
            _startupService = startupService;
        }

        public FriendServiceModel Get(long id)
        {
            // Returns null when no friend has the id; IsFriend builds on this.
            return _startupService.gameData.friends.Find(friend => friend.id == id);
        }

        public FriendServiceModel[] GetAll()
        {
            // Returns a new array, so changes to it leave the stored list untouched.
            return _startupService.gameData.friends.ToArray();
        }

        public bool IsFriend(long id)
        {
            return Get(id) != null;
        }
    }
}
