/*
 * Handles shop purchases and the shop catalogue. Each call that buys something posts a body to a
 * Shops endpoint. It registers the request with the pending-request service before sending and
 * asks the service to drop it once it succeeds, then hands the handled response to the callback.
 * GetAll is a plain GET that returns the catalogue as ShopApiOutput without that registration.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Shops;

namespace Sysavan.WebApi
{
    public class ShopsApi : IShopsApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        private readonly IPendingRequestService _pendingRequestService;
        private readonly IUrlService _urlService;

        public ShopsApi(IHttpRequest httpRequest,
            IUrlService urlService,
            IJsonService jsonService,
            IHttpResponseHandler httpResponseHandler,
            IPendingRequestService pendingRequestService)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _jsonService = jsonService;
            _httpResponseHandler = httpResponseHandler;
            _pendingRequestService = pendingRequestService;
        }

        /// <summary>
        /// Posts only the shop item id, wrapped in the same ShopItemApiInput that
        /// BuyExperienceAccelerator uses.
        /// </summary>
        public IEnumerator BuyAvatar(int shopItemId, Action<HttpResponse> callback)
        {
            string jsonContent = _jsonService.Serialize(new ShopItemApiInput
            {
                shopItemId = shopItemId
            });
            var request = _httpRequest.Post(_urlService.CreateUrl("Shops/BuyAvatar"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            // Deletion happens before the callback, so a successful purchase is no longer held by
            // the service when the caller reacts.
            _pendingRequestService.DeleteIfRequestSucceeded(request);

            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Same body type and pending-request handling as BuyAvatar. Only the endpoint differs.
        /// </summary>
        public IEnumerator BuyExperienceAccelerator(int shopItemId, Action<HttpResponse> callback)
        {
            string jsonContent = _jsonService.Serialize(new ShopItemApiInput
            {
                shopItemId = shopItemId
            });
            var request = _httpRequest.Post(_urlService.CreateUrl("Shops/BuyExperienceAccelerator"), jsonContent);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);

            callback(_httpResponseHandler.Handle(request));
        }

        public IEnumerator BuyRenameAbility(Action<HttpResponse> callback)
        {
            // UnityWebRequest does not send content of POST method without setting up DownloadHandler, 
            // Unity local library divides JSON with length less than 4 as empty and 
            // skips writing its content to the body (DownloadHandlerBuffer.cs)
            const string jsonContent = " ";

            // The single-space body is posted because the endpoint takes no input.
            var request = _httpRequest.Post(_urlService.CreateUrl("Shops/BuyRenameAbility"), jsonContent);
            _pendingRequestService.Store(request);
            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);

            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The catalogue fetch is not registered with the pending-request service, unlike the
        /// purchase calls above.
        /// </summary>
        public IEnumerator GetAll(Action<HttpResponse<ShopApiOutput>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Shops/GetAll"));
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<ShopApiOutput>(request));
        }
    }
}
