/*
 * Wraps the group web API in coroutine methods and keeps an in-memory copy of the player's own
 * group, `currentGroup`, in step with what the server reports. Each coroutine method first asks
 * the reachability checker whether the internet can be reached. If it cannot, the caller's
 * callback gets a response marked as unreachable and no request is made. Otherwise the method
 * yields the API call, and its response lambda maps the payload into service output types and
 * updates `currentGroup` or the account data. The lambda then passes the API response and any
 * output through `_serviceResponseHandler.Handle` to the callback. Account coins, energies,
 * experience and level are also changed locally after group actions.
 */
using System;
using System.Collections;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Messaging;
using Sysavan.WebApi;

namespace Sysavan.Services
{
	public class GroupService : IGroupService
	{
		private readonly IAccountService _accountService;
		private readonly IGroupApi _groupApi;
		private readonly IGroupEventsService _groupEventsService;
		/// <summary>
		/// Every coroutine below consults this checker before calling the API, so an unreachable
		/// network never reaches `_groupApi`.
		/// </summary>
		private readonly
			Infrastructure.InternetReachabilityChecker _internetReachabilityChecker;
		private readonly IStartupService _startupService;
		private readonly IMessagingService _messagingService;
		private readonly IServiceResponseHandler _serviceResponseHandler;
		/// <summary>
		/// Works as a latch. `GetData` sets it the first time a response succeeds or comes back
		/// `AlreadyDone`, and only `SetCurrentGroupToNull(true)` clears it again.
		/// </summary>
		public bool attemptedGroupData { get; private set; }
		/// <summary>
		/// Shared state for the player's own group. It is null when the player has no group or when
		/// the last `GetData` returned no payload. Most methods read or patch it inside their
		/// response lambdas.
		/// </summary>
		public GroupDataServiceOutput currentGroup { get; private set; }

		/// <summary>
		/// Derives the player's role from `currentGroup` instead of storing it, so role changes
		/// made on a member object show up here at once.
		/// </summary>
		public GroupRole? currentGroupUserRole
		{
			get
			{
				var group = currentGroup;
				if (group == null)
					return null;
				
				// `Single` throws unless exactly one member carries the player's id, so this
				// getter expects the player to appear once in `currentGroup.members`.
				return group.members
				            .Single(member => member.id == _accountService.userId)
				            .role;
			}
			set
			{
				if (currentGroup == null)
					return;
				
				// The setter does nothing when there is no group. Assigning null throws, because
				// `value.Value` is read from an empty nullable.
				currentGroup.members
				            .Single(member => member.id == _accountService.userId)
				            .role =
					value.Value;
			}
		}

		public GroupService(
			IGroupApi groupApi,
			IAccountService accountService,
			IGroupEventsService groupEventsService,
			IMessagingService messagingService,
			IServiceResponseHandler serviceResponseHandler,
			Infrastructure.InternetReachabilityChecker internetReachabilityChecker,
			IStartupService startupService)
		{
			_groupApi = groupApi;
			_accountService = accountService;
			_groupEventsService = groupEventsService;
			_messagingService = messagingService;
			_serviceResponseHandler = serviceResponseHandler;
			_internetReachabilityChecker = internetReachabilityChecker;
			_startupService = startupService;
		}

		public IEnumerator ChangeGroupRole(
			GroupRole role,
			long userId,
			Action<ServiceResponse> callback)
		{
			// If the network cannot be reached, the callback gets an unreachable-marked response,
			// and `yield break` ends the coroutine before any API call.
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			// Yields the API's enumerator. All local state changes happen in the lambda, which
			// receives the API response.
			yield return _groupApi.ChangeGroupRole(
				role,
				userId,
				apiResponse =>
				{
					if (apiResponse.isSucceeded)
					{
						// Handing leadership over demotes the current leader first. For example,
						// if leader A (the player) promotes B to Leader, A becomes Officer and
						// then B becomes Leader. If the player targets themselves, they end up as
						// Leader again, because the target assignment runs second.
						if (role == GroupRole.Leader)
						{
							if (currentGroupUserRole == GroupRole.Leader)
							{
								var member = currentGroup.GetMember(_accountService.userId);
								member.role = GroupRole.Officer;
							}
						}

						var targetMember = currentGroup.GetMember(userId);
						targetMember.role = role;
					}
					
					// `NotFound` for the target user removes that member from the local list, so
					// the local list matches the server's.
					if (apiResponse.resultCode == ApiResultCode.NotFound)
					{
						var member = currentGroup.GetMember(userId);
						currentGroup.members.Remove(member);
					}

					// The callback runs after the local changes, so the caller already sees the
					// updated roles or member list when it handles the response.
					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}

		public IEnumerator Create(
			CreateGroupServiceInput input,
			Action<ServiceResponse<CreateGroupServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<CreateGroupServiceOutput>()
					   .MarkAsUnreachableInternet());
				yield break;
			}

			yield return _groupApi.Create(
				new()
				{
					badge = input.badge,
					description = input.description,
					joiningState = input.joiningState,
					minLevelToJoin = input.minLevelToJoin,
					minScoreToJoin = input.minScoreToJoin,
					province = input.province,
					title = input.title
				},
				apiResponse =>
				{
					CreateGroupServiceOutput output = null;

					// Local changes are gated on a non-null payload. With no payload, output stays
					// null and is handed to the handler as is.
					if (apiResponse.payload != null)
					{
						// The creation cost from the startup game settings is deducted from the
						// local coin count. The response carries no new balance.
						_accountService.data.coins -= _startupService.gameData.settings.creatingGroupCoins;
						output =
							new()
							{
								id = apiResponse.payload.id,
								uniqueId = apiResponse.payload.uniqueId
							};

						// Builds the new group locally instead of fetching it. The player is its
						// only member, as Leader, with one online member, and the group score
						// equals the player's score. Events start as an empty list.
						currentGroup =
							new()
							{
								badge = input.badge,
								events = new(),
								id = output.id,
								members =
									new()
									{
										new GroupDetailsMemberServiceOutput()
										{
											avatarPartIds = _accountService.data.avatarPartIds,
											displayName = _accountService.data.displayName,
											id = _accountService.userId,
											level = _accountService.data.level,
											role = GroupRole.Leader,
											score = _accountService.data.score
										}
									},
								onlineMemberCount = 1,
								score =_accountService.data.score,
								title = input.title
							};

						// Goes through the property setter, which finds the single member just
						// added with the player's id.
						currentGroupUserRole =
								GroupRole.Leader;
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator DeleteMessage(
			long groupChatId,
			Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}

			yield return _groupApi.DeleteMessage(
				groupChatId,
				apiResponse =>
				{
					// `AlreadyDone` is treated like success, so a message deleted elsewhere is
					// still dropped from the local event list.
					if (apiResponse.isSucceeded ||
					    apiResponse.resultCode == ApiResultCode.AlreadyDone)
					{
						// `Find` yields null when no event has this id, and in that case nothing
						// is removed.
						var groupEvent =
							currentGroup.events.Find(c => c.id == groupChatId);
						currentGroup.events.Remove(groupEvent);
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}

		public IEnumerator Donate(
			long groupChatId,
			GroupDonationType donationType,
			Action<ServiceResponse<DonateServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<DonateServiceOutput>()
					   .MarkAsUnreachableInternet());
				yield break;
			}

			yield return _groupApi.Donate(
				groupChatId,
				apiResponse =>
				{
					DonateServiceOutput output = null;

					if (apiResponse.payload != null)
					{
						output = new()
						{
							donateAmount = apiResponse.payload.donateAmount,
							experience = apiResponse.payload.experience,
							level = apiResponse.payload.level
						};

						// Only the coin and energy donation types deduct a local amount, each
						// taken from the startup settings. Any other type changes no balance here.
						switch (donationType)
						{
							case GroupDonationType.Coin:
								_accountService.data.coins -= _startupService.gameData.settings.donatingCoinAmount;
								break;
							case GroupDonationType.Energy:
								_accountService.data.energies -= _startupService.gameData.settings.donatingEnergyAmount;
								break;
						}

						// Experience and level are replaced with the server's values rather than
						// added to.
						_accountService.data.experience = output.experience;
						_accountService.data.level = output.level;
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator Edit(
			EditGroupServiceInput input,
			Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.Edit(
				new()
				{
					badge = input.badge,
					description = input.description,
					joiningState = input.joiningState,
					minLevelToJoin = input.minLevelToJoin,
					minScoreToJoin = input.minScoreToJoin,
					province = input.province,
					title = input.title
				},
				apiResponse =>
				{
					// On success, only badge and title are copied into `currentGroup`. The other
					// edited fields are sent to the server only.
					if (apiResponse.isSucceeded)
					{
						currentGroup.badge = input.badge;
						currentGroup.title = input.title;
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}

		public IEnumerator GetData(
			Action<ServiceResponse<GroupDataServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupDataServiceOutput>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.GetData(
				apiResponse =>
				{
					GroupDataServiceOutput output = null;

					if (apiResponse.payload != null)
					{
						output =
							new()
							{
								badge = apiResponse.payload.badge,
								events = _groupEventsService.DeserializeGroupEvents(apiResponse.payload.chats),
								id = apiResponse.payload.id,
								onlineMemberCount = apiResponse.payload.onlineMemberCount,
								members =
									apiResponse
									   .payload
									   .members
									   .Select(
											   member =>
												   new GroupDetailsMemberServiceOutput()
												   {
													   avatarPartIds = member.avatarPartIds,
													   displayName = member.displayName,
													   donate = member.donate,
													   id = member.id,
													   level = member.level,
													   rank = member.rank,
													   role = member.role,
													   score = member.score
												   })
									   .ToList(),
								score = apiResponse.payload.score,
								title = apiResponse.payload.title
							};
					}

					// Assigned even when output is null, so a failed or empty response clears the
					// local group.
					currentGroup = output;
					// The latch is set only once. Later calls leave it true whatever their result.
					if (!attemptedGroupData)
					{
						if (apiResponse.isSucceeded || apiResponse.resultCode == ApiResultCode.AlreadyDone)
						{
							attemptedGroupData = true;
						}
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator GetDetails(
			long groupId,
			Action<ServiceResponse<GroupDetailsServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupDetailsServiceOutput>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.GetDetails(
				groupId,
				apiResponse =>
				{
					GroupDetailsServiceOutput output = null;

					if (apiResponse.payload != null)
					{
						output = new()
						{
							badge = apiResponse.payload.badge,
							description = apiResponse.payload.description,
							id = apiResponse.payload.id,
							joiningState = apiResponse.payload.joiningState,
							members =
								apiResponse
								   .payload
								   .members
								   .Select(
										   member =>
											   new GroupDetailsMemberServiceOutput()
											   {
												   avatarPartIds = member.avatarPartIds,
												   displayName = member.displayName,
												   donate = member.donate,
												   id = member.id,
												   level = member.level,
												   rank = member.rank,
												   role = member.role,
												   score = member.score
											   })
								   .ToList(),
							minLevelToJoin = apiResponse.payload.minLevelToJoin,
							minScoreToJoin = apiResponse.payload.minScoreToJoin,
							province = apiResponse.payload.province,
							title = apiResponse.payload.title,
							totalScore = apiResponse.payload.totalScore,
							uniqueId = apiResponse.payload.uniqueId,
							wins = apiResponse.payload.wins
						};

						// Only when the details are for the player's own group does this response
						// refresh or clear `currentGroup`.
						if (currentGroup?.id == groupId)
						{
							// If the player is no longer in the fetched member list, the local
							// group is dropped instead of refreshed.
							if (output.members.Exists(m => m.id == _accountService.userId))
							{
								currentGroup.badge = output.badge;
								// Members are copied into new objects, so later role or member
								// changes to `currentGroup` do not alter the output returned to
								// the caller.
								currentGroup.members =
									output
									   .members
									   .Select(
											   member =>
												   new GroupDetailsMemberServiceOutput()
												   {
													   avatarPartIds = member.avatarPartIds,
													   displayName = member.displayName,
													   donate = member.donate,
													   id = member.id,
													   level = member.level,
													   rank = member.rank,
													   role = member.role,
													   score = member.score
												   })
									   .ToList();
								// The group's `totalScore` from the details becomes the local
								// group score.
								currentGroup.score = output.totalScore;
								currentGroup.title = output.title;
							}
							else
							{
								currentGroup = null;
							}
						}
					}

					// `AlreadyDone` for the player's own group also clears it, whether or not a
					// payload came back.
					if (apiResponse.resultCode == ApiResultCode.AlreadyDone)
					{
						if (currentGroup?.id == groupId)
						{
							currentGroup = null;
						}
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator GetNearbyGroupsByScore(
			Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupsByScoreServiceOutput[]>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.GetNearbyGroupsByScore(
				apiResponse =>
				{
					GroupsByScoreServiceOutput[] output = null;

					if (apiResponse.payload != null)
					{
						// Each entry maps to a ranking row. A null payload leaves the array null
						// rather than empty.
						output =
							apiResponse
							   .payload
							   .Select(
									   group =>
										   new GroupsByScoreServiceOutput()
										   {
											   badge = group.badge,
											   memberCount = group.memberCount,
											   rank = group.rank,
											   title = group.title,
											   totalScore = group.totalScore,
											   id = group.id,
											   wins = group.wins
										   })
							   .ToArray();
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator GetNearbyGroupsByWin(
			Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupsByScoreServiceOutput[]>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			// The win ranking reuses the score ranking's output type and field mapping. Only the
			// API endpoint differs.
			yield return _groupApi.GetNearbyGroupsByWin(
				apiResponse =>
				{
					GroupsByScoreServiceOutput[] output = null;

					if (apiResponse.payload != null)
					{
						output =
							apiResponse
							   .payload
							   .Select(
									   group =>
										   new GroupsByScoreServiceOutput()
										   {
											   badge = group.badge,
											   memberCount = group.memberCount,
											   rank = group.rank,
											   title = group.title,
											   totalScore = group.totalScore,
											   id = group.id,
											   wins = group.wins
										   })
							   .ToArray();
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator GetRandomGroups(
			Action<ServiceResponse<GroupServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupServiceOutput[]>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.GetRandomGroups(
				apiResponse =>
				{
					GroupServiceOutput[] output = null;

					if (apiResponse.payload != null)
					{
						// Random groups map to the lighter list type, which includes
						// `joiningState` for showing whether a group can be joined.
						output =
							apiResponse
							   .payload
							   .Select(
									   group =>
										   new GroupServiceOutput()
										   {
											   badge = group.badge,
											   id = group.id,
											   joiningState = group.joiningState,
											   memberCount = group.memberCount,
											   title = group.title,
											   totalScore = group.totalScore
										   })
							   .ToArray();
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator GetTopGroupsByScore(
			PageIndex pageIndex,
			Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupsByScoreServiceOutput[]>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			// The page index is passed to the API unchanged. The mapping matches the nearby
			// rankings.
			yield return _groupApi.GetTopGroupsByScore(
				pageIndex,
				apiResponse =>
				{
					GroupsByScoreServiceOutput[] output = null;

					if (apiResponse.payload != null)
					{
						output =
							apiResponse
							   .payload
							   .Select(
									   group =>
										   new GroupsByScoreServiceOutput()
										   {
											   badge = group.badge,
											   memberCount = group.memberCount,
											   rank = group.rank,
											   title = group.title,
											   totalScore = group.totalScore,
											   id = group.id,
											   wins = group.wins
										   })
							   .ToArray();
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator GetTopGroupsByWin(
			PageIndex pageIndex,
			Action<ServiceResponse<GroupsByScoreServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupsByScoreServiceOutput[]>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.GetTopGroupsByWin(
				pageIndex,
				apiResponse =>
				{
					GroupsByScoreServiceOutput[] output = null;

					if (apiResponse.payload != null)
					{
						output =
							apiResponse
							   .payload
							   .Select(
									   group =>
										   new GroupsByScoreServiceOutput()
										   {
											   badge = group.badge,
											   memberCount = group.memberCount,
											   rank = group.rank,
											   title = group.title,
											   totalScore = group.totalScore,
											   id = group.id,
											   wins = group.wins
										   })
							   .ToArray();
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator Join(
			long groupId,
			Action<ServiceResponse<GroupDataServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupDataServiceOutput>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.Join(
				groupId,
				apiResponse =>
				{
					GroupDataServiceOutput output = null;

					// On a payload, builds the same group shape as `GetData`. Without one,
					// `currentGroup` keeps its previous value, unlike in `GetData`.
					if (apiResponse.payload != null)
					{
						if (apiResponse.payload != null)
						{
							output =
								new()
								{
									badge = apiResponse.payload.badge,
									events = _groupEventsService.DeserializeGroupEvents(apiResponse.payload.chats),
									id = apiResponse.payload.id,
									onlineMemberCount = apiResponse.payload.onlineMemberCount,
									members =
										apiResponse
										   .payload
										   .members
										   .Select(
												   member =>
													   new GroupDetailsMemberServiceOutput()
													   {
														   avatarPartIds = member.avatarPartIds,
														   displayName = member.displayName,
														   donate = member.donate,
														   id = member.id,
														   level = member.level,
														   rank = member.rank,
														   role = member.role,
														   score = member.score
													   })
										   .ToList(),
									score = apiResponse.payload.score,
									title = apiResponse.payload.title
								};

							// Joining replaces the local group but leaves `attemptedGroupData`
							// untouched.
							currentGroup = output;
						}
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator Kick(
			long userId,
			Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.Kick(
				userId,
				apiResponse =>
				{
					// `NotFound` is treated like success, so a user who has already left is still
					// removed locally.
					if (apiResponse.isSucceeded ||
					    apiResponse.resultCode == ApiResultCode.NotFound)
					{
						var member = currentGroup.GetMember(userId);
						currentGroup.members.Remove(member);
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}

		public IEnumerator Leave(Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.Leave(
				apiResponse =>
				{
					// Only a successful leave clears the local group. The `attemptedGroupData`
					// latch stays as it was.
					if (apiResponse.isSucceeded)
					{
						currentGroup = null;
					}
					
					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}

		public IEnumerator ReportMessage(
			long groupChatId,
			Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.ReportMessage(
				groupChatId,
				apiResponse =>
				{
					// Only `AlreadyDone` removes the reported message locally. A plain success
					// leaves it in the event list.
					if (apiResponse.resultCode == ApiResultCode.AlreadyDone)
					{
						var chat =
							currentGroup.events.Find(c => c.id == groupChatId);
						currentGroup.events.Remove(chat);
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}

		public IEnumerator RequestDonation(
			GroupDonationType donation,
			Action<ServiceResponse<RequestDonationServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<RequestDonationServiceOutput>()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.RequestDonation(
				donation,
				apiResponse =>
				{
					RequestDonationServiceOutput output = null;

					// Gated on `isSucceeded` rather than on a payload check, and the payload's id
					// becomes the output id.
					if (apiResponse.isSucceeded)
					{
						// Records the server-side time of the request on the account data.
						_accountService.data.lastRequestDonationDate = ServerTime.now;
						output =
							new()
							{
								id = apiResponse.payload.id
							};
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		public IEnumerator RequestJoining(
			long groupId,
			string message,
			Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.RequestJoining(
				groupId,
				message,
				apiResponse =>
				{
					// No local state changes. The response is only passed through the handler.
					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}

		public IEnumerator Search(
			SearchGroupServiceInput input,
			Action<ServiceResponse<GroupServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<GroupServiceOutput[]>()
					   .MarkAsUnreachableInternet());
				yield break;
			}

			// Copies each search filter field into the API request one to one. Matches map to the
			// same list type as random groups.
			yield return
				_groupApi.Search(
					new()
					{
						canJoin = input.canJoin,
						minScore = input.minScore,
						maxMemberCount = input.maxMemberCount,
						minMemberCount = input.minMemberCount,
						province = input.province,
						title = input.title,
						maxScore = input.maxScore
					},
					apiResponse =>
					{
						GroupServiceOutput[] output = null;

						if (apiResponse.payload != null)
						{
							output =
								apiResponse
								   .payload
								   .Select(
										   group =>
											   new GroupServiceOutput()
											   {
												   badge = group.badge,
												   id = group.id,
												   joiningState = group.joiningState,
												   memberCount = group.memberCount,
												   title = group.title,
												   totalScore = group.totalScore
											   })
								   .ToArray();
						}

						callback(
							_serviceResponseHandler
							   .Handle(
									   apiResponse,
									   output));
					});
		}

		public IEnumerator SendMessage(
			MessageModel message,
			Action<ServiceResponse<SendMessageServiceOutput>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse<SendMessageServiceOutput>()
					   .MarkAsUnreachableInternet());
				yield break;
			}

			// The message model is encoded by the messaging service before sending. The local
			// event list is not updated here.
			yield return _groupApi.SendMessage(
				_messagingService.Encode(message),
				apiResponse =>
				{
					SendMessageServiceOutput output = null;

					if (apiResponse.payload != null)
					{
						output = new()
						{
							id = apiResponse.payload.id
						};
					}

					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse,
								   output));
				});
		}

		/// <summary>
		/// Clears the local group without calling the API. Passing `true` also resets the latch, so
		/// the next successful or `AlreadyDone` `GetData` sets it again.
		/// </summary>
		public void SetCurrentGroupToNull(bool resetAttempt)
		{
			currentGroup = null;
			if (resetAttempt)
			{
				attemptedGroupData = false;
			}
		}

		public IEnumerator SetJoiningResult(
			bool accepted,
			long groupChatId,
			Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(
					new ServiceResponse()
					   .MarkAsUnreachableInternet());
				yield break;
			}
			
			yield return _groupApi.SetJoiningResult(
				accepted,
				groupChatId,
				apiResponse =>
				{
					// Success or `AlreadyDone` removes the join-request event locally, so it is
					// not offered for a decision again.
					if (apiResponse.isSucceeded ||
					    apiResponse.resultCode == ApiResultCode.AlreadyDone)
					{
						// `SingleOrDefault` returns null when no event matches, which the check
						// below skips. It throws if two events share this id.
						var groupEvent =
							currentGroup.events.SingleOrDefault(c => c.id == groupChatId);

						if (groupEvent != null)
							currentGroup.events.Remove(groupEvent);
					}
					
					callback(
						_serviceResponseHandler
						   .Handle(
								   apiResponse));
				});
		}
	}
}
