/*
 * One user's answers within one round, keyed by roundNumber and userId, with a finished flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;

namespace Sysavan.Domain.Games
{
    public class GameTurn
    {
        public List<GameAnswer> answers { get; set; } = new(3);
        public DateTime createdDate { get; set; }
        public bool finished {get;set;}
        public string id { get; set; } // UUID
        public GameRoundNumber roundNumber { get; set; }
        public long userId { get; set; }

        public GameAnswer[] GetSortedAnswers()
        {
            // Builds a new array ordered by index; the answers list keeps its own order.
            return answers.OrderBy(answer => answer.index).ToArray();
        }
    }
}
