/*
 * Wraps the content API for informative games: adding one, listing them, and reporting one. Each
 * method returns an enumerator that the caller must iterate. It first checks internet reachability
 * and, when offline, reports that through the callback and ends without calling the API. Otherwise
 * it copies the service input into an API input model, yields the API call, and passes the API
 * response through the shared response handler into the callback.
 */
using System;
using System.Collections;
using System.Linq;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Content;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Contents;

namespace Sysavan.Services
{
    public class ContentService : IContentService
    {
        private readonly IContentApi _contentApi;
        private readonly InternetReachabilityChecker _internetReachabilityChecker;
        /// <summary>
        /// Turns raw API responses into service responses and is used by all three methods.
        /// </summary>
        private readonly IServiceResponseHandler _serviceResponseHandler;

        public ContentService(IContentApi contentApi,
            IServiceResponseHandler serviceResponseHandler,
            InternetReachabilityChecker internetReachabilityChecker)
        {
            _contentApi = contentApi;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        public IEnumerator AddInformativeGame(AddInformativeGameServiceInput input, Action<ServiceResponse> callback)
        {
            // The offline check runs before the input is read, so the input is never touched when
            // there is no connection.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            // This is a field-by-field copy, so a field added to either input model is not sent
            // unless it is also copied here.
            var apiInput = new AddInformativeGameApiInput
            {
                answerKey = input.answerKey,
                category = input.category,
                choiceA = input.choiceA,
                choiceB = input.choiceB,
                choiceC = input.choiceC,
                choiceD = input.choiceD,
                insertDate = input.insertDate,
                question = input.question
            };

            yield return _contentApi.AddInformativeGame(apiInput, apiResponse =>
            {
                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }

        public IEnumerator GetInformativeGames(Action<ServiceResponse<InformativeGameServiceOutput[]>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<InformativeGameServiceOutput[]>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _contentApi.GetInformativeGames(apiResponse =>
            {
                InformativeGameServiceOutput[] serviceOutput = null;

                // The payload is mapped whenever it is non-null, regardless of isSucceeded. A null
                // payload passes a null array to the handler rather than an empty one.
                if (apiResponse.payload != null)
                {
                    // ToArray runs the mapping now, so the callback gets a filled array rather
                    // than a deferred query over the payload.
                    serviceOutput = apiResponse.payload.Select(item => new InformativeGameServiceOutput
                    {
                        answerKey = item.answerKey,
                        category = item.category,
                        choiceA = item.choiceA,
                        choiceB = item.choiceB,
                        choiceC = item.choiceC,
                        choiceD = item.choiceD,
                        id = item.id,
                        question = item.question,
                        rejectReason = item.rejectReason,
                        state = item.state
                    }).ToArray();
                }

                callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
            });
        }

        public IEnumerator ReportInformativeGame(int id, string description, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            // Only the id and the free-text description are sent.
            var apiInput = new ReportInformativeGameApiInput
            {
                id = id,
                description = description
            };

            yield return _contentApi.ReportInformativeGame(apiInput, apiResponse =>
            {
                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }
    }
}
