/*
 * One answer within a turn, with start and end times, correctness and a serialized payload.
 */
using System;
using Sysavan.Domain.Enums;

namespace Sysavan.Domain.Games
{
    public class GameAnswer
    {
        public DateTime? endDate { get; set; }
        public string id { get; set; } // Not UUID
        public TurnAnswerIndex index { get; set; }
        public bool rightAnswered { get; set; }
        public string serializedAnswer { get; set; }
        public DateTime startDate { get; set; }

        /// <summary>
        /// False when endDate is null or not strictly after startDate.
        /// </summary>
        public bool IsAnswered()
        {
            return endDate > startDate;
        }
    }
}
