/*
 * Sends the purchase requests for three Android stores. Each store has an order call that gets
 * back typed output and a verify call that posts the purchase token and sku. Bodies are serialized
 * input objects posted to Market endpoints, and results go to a callback after the coroutine waits
 * out the request. Only the three verify calls register their request with the pending-request
 * service before sending. They ask it to drop the request again once it succeeds, and the order
 * calls skip that step.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Markets;

namespace Sysavan.WebApi
{
    public class MarketApi : IMarketApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        private readonly IPendingRequestService _pendingRequestService;
        private readonly IUrlService _urlService;

        public MarketApi(IHttpRequest httpRequest,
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
        /// The shop item id is the only field posted. The response is parsed as
        /// AndroidBazzarOrderApiOutput, spelled as that type is declared.
        /// </summary>
        public IEnumerator AndroidBazaarOrder(int hardCurrencyShopItemId,
            Action<HttpResponse<AndroidBazzarOrderApiOutput>> callback)
        {
            string jsonContent = _jsonService.Serialize(new AndroidBazaarOrderApiInput
            {
                hardCurrencyShopItemId = hardCurrencyShopItemId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Market/AndroidBazaarOrder"), jsonContent);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<AndroidBazzarOrderApiOutput>(request));
        }

        /// <summary>
        /// Same flow as AndroidBazaarOrder, with this store's own input and output types and
        /// endpoint.
        /// </summary>
        public IEnumerator AndroidIranAppsOrder(int hardCurrencyShopItemId,
            Action<HttpResponse<AndroidIranAppsOrderApiOutput>> callback)
        {
            string jsonContent = _jsonService.Serialize(new AndroidIranAppsOrderApiInput
            {
                hardCurrencyShopItemId = hardCurrencyShopItemId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Market/AndroidIranAppsOrder"), jsonContent);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<AndroidIranAppsOrderApiOutput>(request));
        }

        /// <summary>
        /// Same flow as the other order calls, with this store's own types and endpoint. It is not
        /// registered with the pending-request service.
        /// </summary>
        public IEnumerator AndroidMyketOrder(int hardCurrencyShopItemId,
            Action<HttpResponse<AndroidMyketOrderApiOutput>> callback)
        {
            string jsonContent = _jsonService.Serialize(new AndroidMyketOrderApiInput
            {
                hardCurrencyShopItemId = hardCurrencyShopItemId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Market/AndroidMyketOrder"), jsonContent);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<AndroidMyketOrderApiOutput>(request));
        }

        /// <summary>
        /// Posts the token and sku the store returned for the purchase. The callback gets an
        /// untyped HttpResponse, so only success or failure reaches the caller.
        /// </summary>
        public IEnumerator VerifyAndroidBazaarOrder(string purchaseToken, string sku, Action<HttpResponse> callback)
        {
            string jsonContent = _jsonService.Serialize(new VerifyAndroidBazaarOrderApiInput
            {
                purchaseToken = purchaseToken,
                sku = sku
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Market/VerifyAndroidBazaarOrder"), jsonContent);
            // Storing before the send means the pending-request service already holds the
            // verification while it is in flight.
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            // Runs before the callback, so on success the request is already dropped when the
            // caller is notified.
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Same store, send, delete and callback order as VerifyAndroidBazaarOrder, against this
        /// store's endpoint.
        /// </summary>
        public IEnumerator VerifyAndroidIranAppsOrder(string purchaseToken, string sku, Action<HttpResponse> callback)
        {
            string jsonContent = _jsonService.Serialize(new VerifyAndroidIranAppsOrderApiInput
            {
                purchaseToken = purchaseToken,
                sku = sku
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Market/VerifyAndroidIranAppsOrder"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// Identical in shape to the other two verify calls. Only the input type and path differ.
        /// </summary>
        public IEnumerator VerifyAndroidMyketOrder(string purchaseToken, string sku, Action<HttpResponse> callback)
        {
            string jsonContent = _jsonService.Serialize(new VerifyAndroidMyketOrderApiInput
            {
                purchaseToken = purchaseToken,
                sku = sku
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Market/VerifyAndroidMyketOrder"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }
    }
}
