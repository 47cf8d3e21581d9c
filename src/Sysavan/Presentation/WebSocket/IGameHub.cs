/*
 * Game hub contract. It adds events to the base hub for disconnects, game updates and messages,
 * group join and kick, news, friendly-match requests and rejections, and report replies. It also
 * raises events for the end of ranked and friendly game time, for winner and loser, and for user
 * detail updates.
 */
using System;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.WebSocket.Models;

namespace Sysavan.Presentation.WebSocket
{
    public interface IGameHub : IHub
    {
        event Action onDisconnect;
        event Action<long> onGameUpdated;
        event Action onJoinedGroup;
        event Action onKickedFromGroup;
        event Action onNews;
        event Action<long> onRejectFriendlyMatch;
        event Action<ReportType> onReportReplied;
        event Action<RequestFriendlyMatchModel> onRequestFriendlyMatch;
        event Action<long, string> onGameMessage;
        event Action<long> onFinishedRankedGameTimeForWinner;
        event Action<long> onFinishedRankedGameTimeForLoser;
        event Action<long> onFinishedFriendlyGameTimeForWinner;
        event Action<long> onFinishedFriendlyGameTimeForLoser;
        event Action<UserDetailsModel> onUserDetailsUpdated;
    }
}
