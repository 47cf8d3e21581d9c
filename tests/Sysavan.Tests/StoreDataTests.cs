/*
 * Round-trips Game and OAuthTokens entities through a Repository backed by both the file store and
 * the PlayerPrefs store. After each batch of writes the test reloads PlayerPrefs and builds a new
 * Repository. The reads that follow therefore come from storage rather than from objects already
 * held. It also checks an update that sets a field to null, the expiry derived from the issue
 * time, and deleting one entity versus all of a type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sysavan.Core.Json;
using Sysavan.Core.StoreData;
using Sysavan.DataAccess;
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    /// <summary>
    /// Joins the PersistentDataPath collection because it points Application.persistentDataPath at
    /// its own directory.
    /// </summary>
    [Collection("PersistentDataPath")]
    public class StoreDataTests
    {
        /// <summary>
        /// Both store services share one JsonService; the method is called again after each reload
        /// to get a repository with no earlier state.
        /// </summary>
        private static Repository CreateRepository()
        {
            var json = new JsonService();
            return new Repository(new DataAccessConfiguration(new List<IStoreDataService>
                {new FileStoreDataService(json), new PlayerPrefStoreDataService(json)}));
        }

        [Fact]
        public void LocalStoreSavesReadsListsAndDeletesFileAndPlayerPrefsEntities()
        {
            // A fresh temp directory per run keeps files from earlier runs out of GetAll.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sysavan-store-" + Guid.NewGuid());
            var repository = CreateRepository();

            var game = repository.Insert(new Game
            {
                id = 42, type = GameType.Friendly, state = GameState.Playing, startDate = new DateTime(2024, 3, 1, 10, 0, 0),
                firstUser = new GameUser {id = 1, displayName = "سارا"},
                rounds = {new GameRound {roundNumber = GameRoundNumber.Two, categories = new[] {Category.Symmetry}}}
            });
            var tokens = repository.Insert(new OAuthTokens("access", "refresh", new DateTime(2024, 3, 1), 3600));
            // Nulling the access token and calling Update checks that an update is persisted too,
            // null included.
            tokens.accessToken = null;
            repository.Update(tokens);
            // A second token lets the later checks tell deleting one entity from deleting all of
            // the type.
            repository.Insert(new OAuthTokens("second", "refresh2", new DateTime(2024, 3, 1), 60));

            PlayerPrefs.Reload();
            repository = CreateRepository();

            var loadedGame = repository.Get<Game>(game.entityId);
            Assert.Equal((42L, GameType.Friendly, GameState.Playing, "سارا"), (loadedGame.id, loadedGame.type, loadedGame.state, loadedGame.firstUser.displayName));
            Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), loadedGame.startDate);
            Assert.Equal(Category.Symmetry, Assert.Single(loadedGame.rounds).GetSelectedCategory());
            Assert.Equal(game.entityId, Assert.Single(repository.GetAll<Game>()).entityId);

            var loadedTokens = repository.Get<OAuthTokens>(tokens.entityId);
            // The expiry is the issue time plus 3600 seconds: midnight on the given day becomes
            // 01:00.
            Assert.Equal((null, "refresh", new DateTime(2024, 3, 1, 1, 0, 0)), (loadedTokens.accessToken, loadedTokens.refreshToken, loadedTokens.expireTime));
            Assert.Equal(2, repository.GetAll<OAuthTokens>().Count);

            repository.Delete(game);
            // Deleting through a collection removes only the listed token; "second" remains until
            // DeleteAll<OAuthTokens> clears the type.
            repository.DeleteAll(new[] {tokens});
            PlayerPrefs.Reload();
            repository = CreateRepository();

            Assert.Empty(repository.GetAll<Game>());
            Assert.Null(repository.Get<OAuthTokens>(tokens.entityId));
            Assert.Equal("second", Assert.Single(repository.GetAll<OAuthTokens>()).accessToken);
            repository.DeleteAll<OAuthTokens>();
            Assert.Empty(repository.GetAll<OAuthTokens>());
        }
    }
}
