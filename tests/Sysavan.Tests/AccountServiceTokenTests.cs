/*
 * Checks how account token validation classifies stored OAuth tokens against a two-day threshold:
 * none stored, long-lived, about to expire, or with an emptied access token. Each test instance
 * points the persistent data path at a new temporary directory. It then builds a token service
 * over a repository backed by a PlayerPrefs store and a file store, and gives that service to an
 * AccountService. Only the cryptography, startup and token dependencies of the AccountService are
 * set, and the tests call nothing on it except ValidateTokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sysavan.Core.Json;
using Sysavan.Core.Securtiy;
using Sysavan.Core.StoreData;
using Sysavan.DataAccess;
using Sysavan.Domain.Enums;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    [Collection("PersistentDataPath")]
    public class AccountServiceTokenTests
    {
        /// <summary>
        /// 172800 seconds, used as the validation threshold: a lifetime of TwoDays * 2 (four days)
        /// is above it and counts as valid, while TwoDays / 2 (one day) is below it and needs a
        /// refresh.
        /// </summary>
        private static readonly int TwoDays = (int) TimeSpan.FromDays(2).TotalSeconds;

        private readonly UserTokenService _tokens;
        private readonly AccountService _account;

        public AccountServiceTokenTests()
        {
            // A new directory per instance keeps file-stored tokens from one test out of the next.
            // The collection attribute keeps classes that share this static path from running in
            // parallel.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sysavan-tokens-" + Guid.NewGuid());
            var json = new JsonService();
            var stores = new List<IStoreDataService> {new PlayerPrefStoreDataService(json), new FileStoreDataService(json)};
            _tokens = new UserTokenService(new Repository(new DataAccessConfiguration(stores)));
            _account = new AccountService(null, new CryptographyService(), null, null,
                new StartupService(null, null, null, null, null), null, _tokens);
        }

        [Fact]
        public void FreshInstallHasNoTokens()
        {
            Assert.Equal(OAuthTokensValidationResult.TokensNotFound, _account.ValidateTokens(TwoDays));
        }

        [Fact]
        public void LongLivedTokensAreValid()
        {
            _tokens.Set("access", "refresh", ServerTime.now, TwoDays * 2);
            Assert.Equal(OAuthTokensValidationResult.Valid, _account.ValidateTokens(TwoDays));
        }

        [Fact]
        public void TokensExpiringWithinThresholdNeedRefresh()
        {
            _tokens.Set("access", "refresh", ServerTime.now, TwoDays / 2);
            Assert.Equal(OAuthTokensValidationResult.TokensNotValid, _account.ValidateTokens(TwoDays));
        }

        [Fact]
        public void EmptyAccessTokenNeedsRefreshThenLoginWithoutRefreshToken()
        {
            _tokens.Set("access", "refresh", ServerTime.now, TwoDays * 2);
            // The refresh token is still stored, so the result is TokensNotValid (refresh needed)
            // rather than TokensNotFound.
            _tokens.InvalidateAccessToken();
            Assert.Equal(OAuthTokensValidationResult.TokensNotValid, _account.ValidateTokens(TwoDays));

            // With both tokens empty, nothing usable is left, and the same lifetime now reports
            // TokensNotFound.
            _tokens.Set("", "", ServerTime.now, TwoDays * 2);
            Assert.Equal(OAuthTokensValidationResult.TokensNotFound, _account.ValidateTokens(TwoDays));
        }
    }
}
