/*
 * Keeps at most one outgoing request persisted in a repository so it can be replayed after a
 * failure or restart. Store tags the request with a fresh RequestId header and IsRetry false, then
 * saves it. Restore rebuilds an equivalent request from the saved record with the same RequestId
 * and IsRetry true. DeleteIfRequestSucceeded drops the record unless the failure looks transient.
 * The in-memory pendingRequest mirrors the stored record and is what every method checks.
 */
using System;
using System.Linq;
using Sysavan.DataAccess;
using Sysavan.Domain.PendingRequests;
using UnityEngine;
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public class PendingRequestService : IPendingRequestService
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IRepository _repository;

        public PendingRequest pendingRequest { get; private set; }

        private readonly bool debugMode = true;

        public PendingRequestService(IHttpRequest httpRequest, IRepository repository, IHttpResponseHandler httpResponseHandler)
        {
            _httpRequest = httpRequest;
            _repository = repository;
            _httpResponseHandler = httpResponseHandler;

            try
            {
                // SingleOrDefault throws when more than one record is stored; the catch then
                // clears the in-memory request and calls DeleteAll on the repository, so the
                // service starts with nothing pending.
                pendingRequest = _repository.GetAll<PendingRequest>().SingleOrDefault();
            }
            catch
            {
                pendingRequest = null;
                _repository.DeleteAll<PendingRequest>(null);
            }
        }

        /// <summary>
        /// Unlike Delete, this does nothing when no request is pending instead of throwing.
        /// </summary>
        public void ClearCache()
        {
            Log("Reset");
            if (pendingRequest == null)
                return;
            Delete();
        }

        public void Delete()
        {
            Log("Deleting");
            if (pendingRequest == null)
                throw new InvalidOperationException("No pending request, can not delete.");
            _repository.Delete(pendingRequest);
            Log("Deleted " + pendingRequest.id);
            pendingRequest = null;
        }

        public bool DeleteIfRequestSucceeded(UnityWebRequest request)
        {
            var response = _httpResponseHandler.Handle(request);
            // Only a network error or HTTP 503 counts as transient and keeps the record for a
            // retry; any other outcome is treated as handled, including API errors and other HTTP
            // errors. For example, a 503 response returns false and keeps the record, while a 400
            // or 500 response deletes it and returns true.
            var isErrorResponse = response.isNetworkError || (response.httpStatusCode == 503);

            Log($"PendingRequestApiError {response.isApiError}");
            Log($"PendingRequestHttpError {response.isHttpError}");
            Log($"PendingRequestNetworkError {response.isNetworkError}");
            Log($"PendingRequestStatusCode {response.httpStatusCode}");
            Log($"DeleteIfSucceededResponse {!isErrorResponse}");

            if (isErrorResponse)
                return false;

            Delete();

            return true;
        }

        public UnityWebRequest Restore()
        {
            Log("Restoring");
            if (pendingRequest == null)
                return null;

            UnityWebRequest result = null;
            // Rebuilds the request through IHttpRequest from the stored method, url and body; POST
            // bodies were saved as UTF-8 text and are sent again through the string overload.
            switch (pendingRequest.method)
            {
                case RequestMethod.Get:
                    result = _httpRequest.Get(pendingRequest.url);
                    break;
                case RequestMethod.Post:
                    result = _httpRequest.Post(pendingRequest.url, pendingRequest.postData);
                    break;
            }

            result.SetRequestHeader("RequestId", pendingRequest.id);
            result.SetRequestHeader("IsRetry", "true");

            Log("Restored " + pendingRequest.id);

            return result;
        }

        public void Store(UnityWebRequest request)
        {
            Log("Storing");
            // Only one request can be pending at a time; calling Store again before Delete throws.
            if (pendingRequest != null)
                throw new InvalidOperationException("There's already an unproccessed request.");

            pendingRequest = new PendingRequest();
            MapToPendingRequest(request, pendingRequest);
            pendingRequest.id = Guid.NewGuid().ToString();
            request.SetRequestHeader("RequestId", pendingRequest.id);
            request.SetRequestHeader("IsRetry", "false");
            _repository.Insert(pendingRequest);
            Log("Stored " + pendingRequest.id);
        }

        /// <summary>
        /// Prefixes the message with the class name and writes it to the Unity console when
        /// debugMode is set.
        /// </summary>
        private void Log(string message)
        {
            if (!debugMode)
                return;
            Debug.Log("PendingRequestService." + message);
        }

        private void MapToPendingRequest(UnityWebRequest request, PendingRequest currentPersistentRequest)
        {
            currentPersistentRequest.url = request.url;

            switch (request.method)
            {
                case UnityWebRequest.kHttpVerbGET:
                    currentPersistentRequest.method = RequestMethod.Get;
                    break;
                case UnityWebRequest.kHttpVerbPOST:
                    currentPersistentRequest.method = RequestMethod.Post;
                    // The upload body is kept as a UTF-8 string so that Restore can post the same
                    // text again.
                    currentPersistentRequest.postData = System.Text.Encoding.UTF8.GetString(request.uploadHandler.data);
                    break;
                default:
                    throw new ArgumentException("Unknown request method");
            }
        }
    }
}
