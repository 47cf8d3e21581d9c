// Stand-in for the game's server: routes /api/v{n}/Controller/Action, the {code, message, model} envelope and the bearer token.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Sysavan.Core.Json;
using Sysavan.Core.Securtiy;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;

namespace GameServer
{
    public class Call
    {
        public HttpContext http;
        public State state;
        public Account account;
        public string body;

        public T Body<T>() => string.IsNullOrWhiteSpace(body) ? default : Api.json.Deserialize<T>(body);
        public string Query(string name) => http.Request.Query[name];
    }

    public class Api
    {
        public static readonly JsonService json = new JsonService();
        public static readonly CryptographyService crypto = new CryptographyService();
        public const string DeviceIdKey = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        public const string SettingsKey = "SETTINGS_DECRYPTION_KEY_PLACEHOLDER";

        readonly WebApplication _app;
        readonly State _state;

        public Api(WebApplication app, State state)
        {
            _app = app;
            _state = state;
        }

        public static Result Ok(object model = null) => new Result<object> { code = ApiResultCode.Ok, model = model };
        public static Result Fail(ApiResultCode code, string message) => new Result { code = code, message = message };

        public void Get(string path, Func<Call, Result> handler, bool anonymous = false) => Map("GET", path, handler, anonymous);
        public void Post(string path, Func<Call, Result> handler, bool anonymous = false) => Map("POST", path, handler, anonymous);

        void Map(string verb, string path, Func<Call, Result> handler, bool anonymous)
        {
            _app.MapMethods("/api/v{apiVersion}/" + path, new[] { verb }, async http =>
            {
                var call = new Call { http = http, state = _state, body = await new StreamReader(http.Request.Body).ReadToEndAsync() };
                string requestId = http.Request.Headers["RequestId"], reply;
                lock (_state)
                {
                    call.account = _state.AccountByAccessToken(BearerToken(http));
                    if (call.account == null && !anonymous)
                    {
                        http.Response.StatusCode = 401;
                        return;
                    }
                    if (requestId == null || !_state.replies.TryGetValue(requestId, out reply))
                    {
                        reply = json.Serialize(handler(call));
                        if (requestId != null) _state.replies[requestId] = reply;
                    }
                }
                http.Response.ContentType = "application/json; charset=utf-8";
                await http.Response.WriteAsync(reply);
            });
        }

        static string BearerToken(HttpContext http)
        {
            string header = http.Request.Headers.Authorization;
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7).Trim() : null;
        }
    }
}
