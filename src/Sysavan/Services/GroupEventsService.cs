/*
 * Turns group event records from the web API into typed group event models. Each record carries a
 * JSON string plus an event type, and the type picks which internal shape the JSON service parses
 * the string into. The parsed fields are then copied into a public event object, and message text
 * is also passed through the messaging service's Decode. Both public methods build the same output
 * record around that data. The batch method also sorts by id. Any type with no matching case
 * throws ArgumentException, and the exception propagates out of both methods.
 */
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Groups.Events;
using Sysavan.Services.Models.Groups.Events.Internals;
using Sysavan.WebApi.Models.Groups;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sysavan.Services
{
    public class GroupEventsService : IGroupEventsService
    {
        /// <summary>
        /// Set only by the constructor. Every parse of an event's JSON string goes through this
        /// service.
        /// </summary>
        private IJsonService _jsonService;
        /// <summary>
        /// Used only for message events, to turn the stored message text into its decoded form.
        /// </summary>
        private IMessagingService _messagingService;

        public GroupEventsService(IJsonService jsonService, IMessagingService messagingService)
        {
            _jsonService = jsonService;
            _messagingService = messagingService;
        }

        /// <summary>
        /// Maps one record with no sorting. The type is read once to pick the parser and copied
        /// unchanged into the output. An unhandled chatType throws here, as it does in the batch
        /// method.
        /// </summary>
        public GroupEventServiceOutput DeserializeGroupEvent(GroupEventApiOutput @event)
        {
            return new GroupEventServiceOutput
            {
                data = DeserializeData(@event.chat, @event.chatType),
                type = @event.chatType,
                createdDate = @event.createdDate,
                id = @event.id
            };
        }

        /// <summary>
        /// Builds the whole list eagerly, so one record with an unhandled type or unparsable
        /// content aborts the batch and no partial list is returned. Sorting happens after mapping
        /// and uses ascending id. For example, input ids 7, 3, 5 come back as 3, 5, 7. OrderBy is
        /// stable, so equal ids keep their input order.
        /// </summary>
        public List<GroupEventServiceOutput> DeserializeGroupEvents(IEnumerable<GroupEventApiOutput> events)
        {
            return events
                .Select(chat => new GroupEventServiceOutput
                {
                    data = DeserializeData(chat.chat, chat.chatType),
                    type = chat.chatType,
                    createdDate = chat.createdDate,
                    id = chat.id
                })
                .OrderBy(e => e.id)
                .ToList();
        }

        /// <summary>
        /// The type decides both the internal class the content is parsed into and the concrete
        /// GroupEvent subtype returned. Callers get the base type and must check the subtype to
        /// reach fields beyond the user.
        /// </summary>
        private GroupEvent DeserializeData(string content, GroupEventType type)
        {
            switch (type)
            {
                case GroupEventType.RequestJoining:
                    var requestJoiningEvent = _jsonService.Deserialize<InternalRequestJoiningGroupEvent>(content);
                    return new RequestJoiningGroupEvent
                    {
                        user = new GroupUser
                        {
                            displayName = requestJoiningEvent.userDisplayName,
                            id = requestJoiningEvent.userId
                        },
                        message = requestJoiningEvent.message
                    };

                case GroupEventType.JoiningResult:
                    var joiningResultEvent = _jsonService.Deserialize<InternalJoiningResultGroupEvent>(content);
                    return new JoiningResultGroupEvent
                    {
                        user = new GroupUser
                        {
                            displayName = joiningResultEvent.userDisplayName,
                            id = joiningResultEvent.userId
                        },
                        status = joiningResultEvent.status
                    };

                case GroupEventType.Kicked:
                    var kickEvent = _jsonService.Deserialize<InternalKickGroupEvent>(content);
                    return new KickGroupEvent
                    {
                        kickedUser = new GroupUser
                        {
                            displayName = kickEvent.kickedUserDisplayName,
                            id = kickEvent.kickedUserId
                        },
                        kickerUser = new GroupUser
                        {
                            displayName = kickEvent.kickerUserDisplayName,
                            id = kickEvent.kickerUserId
                        }
                    };

                // The only branch that uses the messaging service. It carries the richer user
                // model with avatar parts, role and level.
                case GroupEventType.Message:
                    var message = _jsonService.Deserialize<InternalMessageGroupEvent>(content);
                    return new MessageGroupEvent
                    {
                        user = new MessageGroupUser
                        {
                            displayName = message.userDisplayName,
                            id = message.userId,
                            avatarPartIds = message.userAvatarPartIds,
                            role = message.userRole,
                            level = message.userLevel
                        },
                        message = _messagingService.Decode(message.message)
                    };

                case GroupEventType.ChangedRole:
                    var changeRoleEvent = _jsonService.Deserialize<InternalChangeRoleGroupEvent>(content);
                    return new ChangeRoleGroupEvent
                    {
                        user = new GroupUser
                        {
                            displayName = changeRoleEvent.userDisplayName,
                            id = changeRoleEvent.userId
                        },
                        newGroupRole = changeRoleEvent.newGroupRole,
                        oldGroupRole = changeRoleEvent.oldGroupRole
                    };

                // These five types share one payload shape. Each produces a plain GroupEvent
                // holding only the user, so callers tell them apart only by the type stored next
                // to it.
                case GroupEventType.Join:
                case GroupEventType.Left:
                case GroupEventType.GroupGameSearching:
                case GroupEventType.GroupGameStopSearching:
                case GroupEventType.GroupGameStarted:
                    var internalChatEvent = _jsonService.Deserialize<InternalGroupEvent>(content);
                    return new GroupEvent
                    {
                        user = new GroupUser
                        {
                            displayName = internalChatEvent.userDisplayName,
                            id = internalChatEvent.userId
                        }
                    };

                // Here the user model includes a role, and the donor list is rebuilt entry by
                // entry.
                case GroupEventType.RequestDonation:
                    var requestDonationEvent = _jsonService.Deserialize<InternalRequestDonationGroupEvent>(content);
                    return new RequestDonationGroupEvent
                    {
                        user = new RequestDonationGroupUser
                        {
                            displayName = requestDonationEvent.userDisplayName,
                            id = requestDonationEvent.userId,
                            role = requestDonationEvent.userRole
                        },
                        donationCapacity = requestDonationEvent.donationCapacity,
                        donationType = requestDonationEvent.donationType,
                        donors = requestDonationEvent.donors?.Select(donor => new GroupDonor
                        {
                            donate = donor.donate,
                            user = new GroupUser
                            {
                                displayName = donor.user.displayName,
                                id = donor.user.id
                            }
                        }).ToArray()
                    };

                // Values without a case, including any added to the enum later, end up here and
                // stop the whole call.
                default:
                    throw new ArgumentException($"Invalid group event type {type}");
            }
        }

    }
}
