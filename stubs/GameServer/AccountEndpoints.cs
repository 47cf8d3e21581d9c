// Stand-in for the game's server: the Account controller.
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Account;

namespace GameServer
{
    public static class AccountEndpoints
    {
        public static void Map(Api api)
        {
            api.Post("Account/Create", Create, anonymous: true);
            api.Post("Account/Login", Login, anonymous: true);
            api.Post("Account/RefreshTokens", RefreshTokens, anonymous: true);
            api.Get("Account/GetAccountsByDeviceId", GetAccountsByDeviceId, anonymous: true);
            api.Get("Account/GetPasswordByDeviceId", GetPasswordByDeviceId, anonymous: true);
            api.Post("Account/ResetPassword", ResetPassword, anonymous: true);
            api.Post("Account/LogError", LogError, anonymous: true);
        }

        static Result Create(Call c)
        {
            var input = c.Body<CreateApiInput>();
            var account = c.state.CreateAccount(Api.crypto.Decrypt(input.encryptedDeviceId, Api.DeviceIdKey), input.supportTutorial);
            return Api.Ok(new CreateApiOutput { userId = account.details.id, password = account.password });
        }

        static Result Login(Call c)
        {
            var input = c.Body<LoginApiInput>();
            var account = input.userId != null ? c.state.accounts.GetValueOrDefault(input.userId.Value) : c.state.AccountByEmail(input.email);
            if (account == null)
                return Api.Fail(ApiResultCode.InvalidUser, "کاربری با این مشخصات پیدا نشد");
            if (account.password != input.password)
                return Api.Fail(ApiResultCode.InvalidPassword, "نام کاربری یا کلمه عبور معتبر نیست");
            account.lastDeviceId = Api.crypto.Decrypt(input.encryptedDeviceId, Api.DeviceIdKey);
            return Api.Ok(c.state.IssueTokens(account));
        }

        static Result RefreshTokens(Call c)
        {
            var input = c.Body<RefreshTokensApiInput>();
            var account = c.state.AccountByToken(c.state.refreshTokens, input.refreshToken);
            if (account == null)
                return Api.Fail(ApiResultCode.InvalidRefreshToken, "نشست شما منقضی شده است، دوباره وارد شوید");
            c.state.refreshTokens.Remove(input.refreshToken);
            var tokens = c.state.IssueTokens(account);
            return Api.Ok(new RefreshTokensApiOutput { accessToken = tokens.accessToken, refreshToken = tokens.refreshToken, expire = tokens.expire });
        }

        static Result GetAccountsByDeviceId(Call c)
        {
            var deviceId = c.Query("deviceId");
            return Api.Ok(c.state.accounts.Values.Where(a => a.details.isGuest && a.deviceId == deviceId)
                .Select(a => new AccountsByDeviceIdApiOutput
                {
                    userId = a.details.id, displayName = a.details.displayName, avatarPartIds = a.details.avatarPartIds,
                    level = a.details.level, score = a.details.score
                }).ToArray());
        }

        static Result GetPasswordByDeviceId(Call c)
        {
            var account = c.state.accounts.GetValueOrDefault(long.Parse(c.Query("userId")));
            if (account == null || !account.details.isGuest || account.deviceId != c.Query("deviceId"))
                return Api.Fail(ApiResultCode.InvalidUser, "این حساب روی این دستگاه ساخته نشده است");
            return Api.Ok(new PasswordByDeviceIdApiOutput { password = account.password });
        }

        static Result ResetPassword(Call c)
        {
            var account = c.state.AccountByEmail(c.Body<EmailApiInput>().email);
            if (account == null)
                return Api.Fail(ApiResultCode.InvalidUser, "ایمیل وارد شده اشتباهه");
            Console.WriteLine($"GameServer: password recovery link for user {account.details.id} sent to {account.details.email}");
            return Api.Ok();
        }

        static Result LogError(Call c)
        {
            var input = c.Body<LogErrorApiInput>();
            c.state.errors.Add(input);
            Console.WriteLine($"GameServer: client {input.type} (user {c.account?.details.id}): {input.message}\n{input.stackTrace}");
            return Api.Ok();
        }
    }
}
