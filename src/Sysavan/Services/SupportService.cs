/*
 * Wraps the support API calls for reports and ratings as enumerators that report back through
 * callbacks, and keeps one persisted review status record. The constructor loads the first stored
 * ReviewStatus or starts a new one in memory. CancelReview and a successful Rate change that
 * object and then write it, inserting when the repository holds none and updating otherwise.
 * DeleteReport, GetReports and SendReport first check reachability; when offline they call the
 * callback at once with an unreachable-internet response and skip the API. Each API result passes
 * through the response handler before reaching the caller.
 */
using Sysavan.Domain.Enums;
using Sysavan.Domain.Reviews;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Support;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Support;
using System;
using System.Collections;
using System.Linq;
using Sysavan.DataAccess;

namespace Sysavan.Services
{
	public class SupportService : ISupportService
	{
		#region fields

		private readonly IAccountService _accountService;
		private readonly InternetReachabilityChecker _internetReachabilityChecker;
		private readonly IRepository _repository;
		private readonly IServiceResponseHandler _serviceResponseHandler;
		private readonly ISupportApi _supportApi;

		#endregion

		/// <summary>
		/// Shared in-memory review record; CancelReview, Rate and ClearCache all act on or replace
		/// this instance.
		/// </summary>
		public ReviewStatus reviewStatus { get; private set; }

		public SupportService(ISupportApi supportApi, IAccountService accountService, IServiceResponseHandler serviceResponseHandler, IRepository repository, InternetReachabilityChecker internetReachabilityChecker)
		{
			_supportApi = supportApi;
			_accountService = accountService;
			_serviceResponseHandler = serviceResponseHandler;
			_repository = repository;
			_internetReachabilityChecker = internetReachabilityChecker;

			var list = _repository.GetAll<ReviewStatus>();
			// Only the first stored record is used; with none stored, the new ReviewStatus exists
			// only in memory until CancelReview or a successful Rate inserts it.
			reviewStatus = list.Count > 0 ? list[0] : new ReviewStatus();
		}

		public void CancelReview()
		{
			// The account level is read at call time, so the record keeps the level at which the
			// review was cancelled.
			reviewStatus.reviewCanceledAtLevel = _accountService.data.level;
			reviewStatus.reviewed = false;
			// The repository is queried on each save because the constructor or ClearCache may
			// have left no stored record, in which case this takes the insert branch.
			if (_repository.GetAll<ReviewStatus>().Count > 0)
				_repository.Update(reviewStatus);
			else
				_repository.Insert(reviewStatus);
		}

		public void ClearCache()
		{
			_repository.DeleteAll<ReviewStatus>();
			// The table is now empty, so the next save of this fresh record inserts rather than
			// updates.
			reviewStatus = new ReviewStatus();
		}

		public IEnumerator DeleteReport(long reportId, Action<ServiceResponse> callback)
		{
			// When offline, the callback runs during the first step of the enumerator and the
			// enumerator then ends.
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _supportApi.DeleteReport(reportId, apiResponse => {callback(_serviceResponseHandler.Handle(apiResponse));});
		}

		public IEnumerator GetReports(ReportType reportType, Action<ServiceResponse<ReportServiceOutput[]>> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse<ReportServiceOutput[]>().MarkAsUnreachableInternet());
				yield break;
			}

			yield return _supportApi.GetReports(reportType, apiResponse =>
			{
				ReportServiceOutput[] payload = null;
				// A null payload stays null rather than becoming an empty array, so callers must
				// handle both cases.
				if (apiResponse.payload != null)
					payload = apiResponse.payload.Select(item => new ReportServiceOutput
					{
						description = item.description,
						id = item.id,
						createdDate = item.createdDate,
						reply = item.reply
					}).ToArray();

				callback(_serviceResponseHandler.Handle(apiResponse, payload));
			});
		}

		/// <summary>
		/// The input is built straight from the arguments; the stored review status changes only
		/// when the API reports success.
		/// </summary>
		public IEnumerator Rate(string description, bool fiveStar, Action<ServiceResponse> callback)
		{
			var input = new RateApiInput
			{
				description = description,
				fiveStar = fiveStar
			};

			yield return _supportApi.Rate(input, apiResponse =>
			{
				if (apiResponse.isSucceeded)
				{
					// The status is saved before the callback runs, so the caller already sees
					// reviewed as true.
					reviewStatus.reviewed = true;
					if (_repository.GetAll<ReviewStatus>().Count > 0)
						_repository.Update(reviewStatus);
					else
						_repository.Insert(reviewStatus);
				}
				callback(_serviceResponseHandler.Handle(apiResponse));
			});
		}

		public IEnumerator SendReport(string description, ReportType reportType, Action<ServiceResponse> callback)
		{
			if (_internetReachabilityChecker.IsNotReachable())
			{
				callback(new ServiceResponse().MarkAsUnreachableInternet());
				yield break;
			}

			var input = new SendReportApiInput
			{
				description = description,
				reportType = reportType
			};

			// As with DeleteReport, only the handled status is returned, with no payload.
			yield return _supportApi.SendReport(input, apiResponse => {callback(_serviceResponseHandler.Handle(apiResponse));});
		}
	}
}
