// Stand-in for the game's server: the Startup and Genuine controllers.
using System;
using System.Linq;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Genuines;
using Sysavan.WebApi.Models.Startup;
using Sysavan.WebApi.Models.Startup.GameData;

namespace GameServer
{
    public static class StartupEndpoints
    {
        public static void Map(Api api)
        {
            api.Get("Startup/GetStartupData", GetStartupData, anonymous: true);
            api.Post("Startup/GetGameData", GetGameData);
            api.Post("Genuine/SetError", SetGenuineError, anonymous: true);
        }

        static Result GetStartupData(Call c)
        {
            var s = c.state.data.startup;
            return Api.Ok(new StartupDataApiOutput
            {
                serverTime = State.Now, minVersion = s.minVersion, targetVersion = s.targetVersion,
                updateMessage = s.updateMessage, updateLink = s.updateLink
            });
        }

        static Result GetGameData(Call c)
        {
            var input = c.Body<GameDataApiInput>();
            var state = c.state;
            var data = state.data;
            var me = c.account.details;
            c.account.lastDeviceId = input.deviceId ?? c.account.lastDeviceId;
            me.notSeenNewsCount = data.news.Count(n => n.modifiedDate > me.newsLastSeenDate);
            var known = (input.gameModifiedDates ?? new GameModifiedDate[0]).ToDictionary(g => g.gameId, g => g.date);
            var myGames = state.games.Values.Where(g => g.firstUser.id == me.id || g.secondUser.id == me.id).ToList();

            var settings = data.settings;
            settings.encryptedExtraTimeCoins = Api.crypto.Encrypt(data.extraTimeCoins.ToString(), Api.SettingsKey);
            settings.encryptedHelpCoins = Api.crypto.Encrypt(data.helpCoins.ToString(), Api.SettingsKey);

            return Api.Ok(HomeEndpoints.FillGameData(c, new GameDataApiOutput
            {
                accountDetails = me,
                allowedSubmitQuestions = data.allowedSubmitQuestions,
                dailyRewards = data.dailyRewards,
                friends = c.account.friends.Select(id => state.accounts[id].details).Select(f => new FriendApiModel
                {
                    id = f.id, displayName = f.displayName, avatarPartIds = f.avatarPartIds, level = f.level, score = f.score
                }).ToList(),
                friendlyGameRequests = c.account.friendlyGameRequests.Select(id => state.accounts[id].details).Select(f => new GameRequestApiModel
                {
                    userId = f.id, displayName = f.displayName, avatarpartIds = f.avatarPartIds, level = f.level, score = f.score
                }).ToList(),
                games = myGames.Where(g => !known.TryGetValue(g.id, out var date) || date < g.gameModifiedDate).ToArray(),
                gameChats = new GameChatApiModel[0],
                notFoundGameIds = known.Keys.Where(id => !myGames.Any(g => g.id == id)).ToArray(),
                notSeenReportCount = state.NotSeenReportCount(me.id),
                settings = settings,
                groupId = state.GroupOfUser(me.id)?.id,
                hasGroup = state.GroupOfUser(me.id) != null,
                settingsModifiedDate = data.settingsModifiedDate,
                levelsModifiedDate = data.levelsModifiedDate,
                shopsModifiedDate = data.shopsModifiedDate,
            }));
        }

        static Result SetGenuineError(Call c)
        {
            var input = c.Body<GenuineApiInput>();
            c.state.genuineErrors.Add(input);
            Console.WriteLine($"GameServer: device {input.deviceId} is not genuine: {input.error}");
            return Api.Ok(new GenuineApiOutput { quitIfNotGenuine = true });
        }
    }
}
