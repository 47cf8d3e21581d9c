/*
 * Describes one recorded answer: its id, answer JSON and start time, plus an end time and a
 * correctness flag that can be null when not set.
 */
using Sysavan.Domain.Enums;
using System;

namespace Sysavan.Services.Models.Games
{
    public class GameAnswerServiceOutput
    {
        public string answerJson { get; set; }

        public DateTime? endDate { get; set; }

        public string id { get; set; }

        public TurnAnswerIndex partDetailsRound { get; set; }

        public bool? rightAnswered { get; set; }

        public DateTime startDate { get; set; }
    }
}
