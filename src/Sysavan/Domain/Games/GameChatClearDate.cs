/*
 * Entity keeping one clear date per game id in a list, with upsert, lookup and removal by id.
 */
using System;
using System.Collections.Generic;

namespace Sysavan.Domain.Games
{
    public class GameChatClearDate: Entity
    {
        public List<GameDate> gameDates { get; set; } = new();

        /// <summary>
        /// Overwrites the date when the game id already exists, else appends, so repeated Add calls
        /// keep one entry per id.
        /// </summary>
        public void Add(long gameId, DateTime dateTime)
        {
            var result = gameDates.Find(g => g.gameId == gameId);

            if (result is null)
            {
                gameDates.Add(new GameDate
                {
                    dateTime = dateTime,
                    gameId = gameId
                });

                return;
            }

            result.dateTime = dateTime;
        }

        /// <summary>
        /// Null when no entry exists for the id.
        /// </summary>
        public DateTime? GetDateTime(long gameId)
        {
            return gameDates.Find(g => g.gameId == gameId)?.dateTime;
        }

        /// <summary>
        /// Removes only the first match and does nothing when the id is absent.
        /// </summary>
        public void Remove(long gameId)
        {
            var index = gameDates.FindIndex(g => g.gameId == gameId);

            if (index == -1)
                return;

            gameDates.RemoveAt(index);
        }

        public void RemoveAll()
        {
            gameDates.Clear();
        }

        public class GameDate
        {
            public DateTime dateTime { get; set; }
            public long gameId { get; set; }
        }
    }
}
