/*
 * Turns a finished UnityWebRequest into status flags and an error message, all inside the
 * constructor. The body text is read first and is gunzipped when the response header says so.
 * Network errors are checked next, then HTTP errors, and finally the API result code inside the
 * JSON envelope; each earlier failure stops the later checks. Subclasses read the deserialized
 * envelope through the protected result property.
 */
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using System.IO;
using System.IO.Compression;
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public class HttpResponseBase<TResult> : IHttpResponse
        where TResult : IResult
    {
        public string errorMessage { get; private set; }
        public long httpStatusCode { get; private set; }
        public bool isApiError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isSucceeded { get; private set; }
        public ApiResultCode resultCode { get; private set; }
        protected TResult result { get; private set; }

        public HttpResponseBase(IJsonService jsonService, UnityWebRequest connection)
        {
            var netErrorMessage = connection.error;
            var bodyText = GetBodyText(connection);

            isNetworkError = connection.isNetworkError;
            isHttpError = connection.isHttpError;
            httpStatusCode = connection.responseCode;
            // Starts as Ok, so transport failures and empty bodies still report Ok even though
            // isSucceeded stays false.
            resultCode = ApiResultCode.Ok;

            if (isNetworkError)
            {
                errorMessage = netErrorMessage;
                return;
            }

            if (isHttpError)
            {
                // For HTTP errors the server's body is kept in the message, so API-side details
                // are not lost.
                errorMessage = $"{netErrorMessage}. DETAILS: {bodyText}";
                return;
            }

            // An empty body leaves result null and isSucceeded false. The only success path is a
            // JSON body whose code is Ok together with status 200.
            if (!string.IsNullOrEmpty(bodyText))
            {        
                result = jsonService.Deserialize<TResult>(bodyText);
                resultCode = result.code;

                isApiError = !isNetworkError && !isHttpError && (resultCode != ApiResultCode.Ok);
                isSucceeded = httpStatusCode == 200 && !isApiError;

                // For API errors the message comes from the envelope, not from Unity.
                if (isApiError) { errorMessage = result.message; }
            }
        }

        string GetBodyText(UnityWebRequest connection)
        {
            var headerContentEncodingValues = connection.GetResponseHeader("Content-Encoding");

            // With no Content-Encoding header the text is used as it is. Only the exact value
            // "gzip" is decoded; any other value throws from the constructor.
            if (string.IsNullOrEmpty(headerContentEncodingValues)) 
            {
                return connection.downloadHandler.text;
            } 

            if (headerContentEncodingValues != "gzip") {
                throw new System.Exception($"Unsupported content encoding '{headerContentEncodingValues}'");
            }

            // Decompresses the raw downloaded bytes, because downloadHandler.text would hold the
            // compressed data.
            using(var ms = new MemoryStream(connection.downloadHandler.data))            
            using(var gZipStream = new GZipStream(ms, CompressionMode.Decompress)) 
            using (var reader = new StreamReader(gZipStream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
