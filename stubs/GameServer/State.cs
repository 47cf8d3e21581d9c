// Stand-in for the game's server: its in-memory database and the data file of what a real server keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Models.Account;
using Sysavan.WebApi.Models.Games;
using Sysavan.WebApi.Models.Genuines;
using Sysavan.WebApi.Models.Levels;
using Sysavan.WebApi.Models.News;
using Sysavan.WebApi.Models.Shops;
using Sysavan.WebApi.Models.Startup;
using Sysavan.WebApi.Models.Startup.GameData;

namespace GameServer
{
    public partial class Data
    {
        public StartupDataApiOutput startup;
        public SettingsApiModel settings;
        public int extraTimeCoins, helpCoins;
        public DateTime settingsModifiedDate, levelsModifiedDate, shopsModifiedDate;
        public AccountDetailsApiModel newAccount;
        public Category[] allowedSubmitQuestions;
        public List<DailyRewardApiModel> dailyRewards;
        public ShopApiOutput shop;
        public LevelApiModel[] levels;
        public List<NewsApiOutput> news;
        public Dictionary<Category, JArray> questions;

        public static Data Load(string path) => Api.json.Deserialize<Data>(File.ReadAllText(path));
    }

    public partial class Account
    {
        public AccountDetailsApiModel details;
        public string password, deviceId, lastDeviceId;
        public List<long> friends = new List<long>(), friendlyGameRequests = new List<long>();
    }

    public class Token
    {
        public long userId;
        public DateTime expire;
    }

    public partial class State
    {
        public Data data;
        public Dictionary<long, Account> accounts = new Dictionary<long, Account>();
        public Dictionary<string, Token> accessTokens = new Dictionary<string, Token>(), refreshTokens = new Dictionary<string, Token>();
        public Dictionary<long, GameApiModel> games = new Dictionary<long, GameApiModel>();
        public Dictionary<string, string> replies = new Dictionary<string, string>();
        public List<LogErrorApiInput> errors = new List<LogErrorApiInput>();
        public List<GenuineApiInput> genuineErrors = new List<GenuineApiInput>();
        public int accessTokenSeconds = 30 * 86400, refreshTokenSeconds = 90 * 86400;
        long _lastAccountId = 1000;

        public State(Data data) => this.data = data;

        public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

        public static string RandomString(int length) => RandomNumberGenerator.GetString("abcdefghijkmnpqrstuvwxyz23456789", length);

        public Account CreateAccount(string deviceId, bool supportTutorial)
        {
            var details = Api.json.Deserialize<AccountDetailsApiModel>(Api.json.Serialize(data.newAccount));
            details.id = ++_lastAccountId;
            details.displayName = "مهمان " + details.id;
            details.isGuest = true;
            details.tutorialCompleted = !supportTutorial;
            details.lastReceivedEnergyDate = Now;
            var account = new Account { details = details, password = RandomString(8), deviceId = deviceId, lastDeviceId = deviceId };
            accounts[details.id] = account;
            return account;
        }

        public LoginApiOutput IssueTokens(Account account)
        {
            var output = new LoginApiOutput { accessToken = RandomString(32), refreshToken = RandomString(32), expire = accessTokenSeconds };
            accessTokens[output.accessToken] = new Token { userId = account.details.id, expire = Now.AddSeconds(accessTokenSeconds) };
            refreshTokens[output.refreshToken] = new Token { userId = account.details.id, expire = Now.AddSeconds(refreshTokenSeconds) };
            return output;
        }

        public Account AccountByToken(Dictionary<string, Token> tokens, string token) =>
            token != null && tokens.TryGetValue(token, out var t) && t.expire > Now ? accounts[t.userId] : null;

        public Account AccountByAccessToken(string token) => AccountByToken(accessTokens, token);

        public Account AccountByEmail(string email) =>
            accounts.Values.FirstOrDefault(a => email != null && string.Equals(a.details.email, email, StringComparison.OrdinalIgnoreCase));
    }
}
