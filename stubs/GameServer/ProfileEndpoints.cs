// Stand-in for the game's server: the Account controller's profile, settings and tutorial actions.
using System;
using System.Linq;
using System.Net.Mail;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Account;

namespace GameServer
{
    public static class ProfileEndpoints
    {
        public static void Map(Api api)
        {
            api.Post("Account/SetAvatar", SetAvatar);
            api.Post("Account/ChangeDisplayName", ChangeDisplayName);
            api.Post("Account/SetExperienceAccelerator", SetExperienceAccelerator);
            api.Post("Account/SetEmailAndPassword", SetEmailAndPassword);
            api.Get("Account/SendEmailConfirmationCode", SendEmailConfirmationCode);
            api.Get("Account/ConfirmEmail", c => c.state.ConfirmEmail(long.Parse(c.Query("userId")), c.Query("code"))
                ? Api.Ok() : Api.Fail(ApiResultCode.NotFound, "لینک تایید معتبر نیست"), anonymous: true);
            api.Post("Account/ChangeEmail", ChangeEmail);
            api.Post("Account/ChangePassword", ChangePassword);
            api.Post("Account/SetFriendlyGameState", c => Set(() => c.account.details.friendlyGameRequest = c.Body<FriendlyGameStateApiInput>().friendlyGameRequest));
            api.Post("Account/SetNotificationState", c => Set(() => c.account.details.notificationEnabled = c.Body<NotificationApiInput>().notificationEnabled));
            api.Get("Account/CompleteTutorial", CompleteTutorial);
        }

        static Result Set(Action set)
        {
            set();
            return Api.Ok();
        }

        static Result SetAvatar(Call c)
        {
            int id = c.Body<AvatarApiInput>().avatarPartId;
            if (id < 1000 || id > 8999 || !State.PartIds(c.account.details.inventoryOfAvatarPartIds).Contains(id))
                return Api.Fail(ApiResultCode.NotFound, "این آواتار رو نداری");
            State.SetAvatarPart(c.account, id);
            return Api.Ok();
        }

        static Result ChangeDisplayName(Call c)
        {
            var me = c.account.details;
            var name = c.Body<DisplayNameApiInput>().displayName?.Trim();
            if (string.IsNullOrEmpty(name))
                return State.Refuse("نام رو وارد کن");
            if (me.renameAbilityCount <= 0)
                return State.Refuse($"دیگه امکان تغییر نام نداری. برای هر بار تغییر اسم باید {c.state.data.settings.renameCoins} تا سکه بپردازی.");
            me.displayName = name;
            me.renameAbilityCount--;
            return Api.Ok();
        }

        static Result SetExperienceAccelerator(Call c)
        {
            int id = c.Body<ExperienceAcceleratorApiInput>().experienceAcceleratorId;
            var item = c.state.data.shop.softCurrencyShop.experienceAccelerators?.FirstOrDefault(a => a.id == id);
            if (item == null || !c.account.experienceAccelerators.Remove(id))
                return Api.Fail(ApiResultCode.NotFound, "این شتاب‌دهنده رو نداری");
            c.account.experienceFactor = item.factor;
            c.account.experienceFactorExpiration = State.Now.AddDays(item.numberOfDays);
            return Api.Ok();
        }

        static Result CheckEmail(Call c, string email)
        {
            if (email == null || !MailAddress.TryCreate(email, out var address) || address.Address != email || !address.Host.Contains('.'))
                return Api.Fail(ApiResultCode.InvalidEmailFormat, "ایمیلت رو درست وارد کن");
            var owner = c.state.AccountByEmail(email);
            return owner != null && owner != c.account ? Api.Fail(ApiResultCode.EmailAlreadyTaken, "این ایمیل قبلا توسط کاربر دیگه‌ای ثبت شده") : null;
        }

        static Result CheckPassword(string password) =>
            password == null || password.Trim().Length < 6 ? State.Refuse("کلمه عبور باید حداقل 6 حرف باشه") : null;

        static Result SetEmailAndPassword(Call c)
        {
            var input = c.Body<EmailAndPasswordApiInput>();
            var me = c.account.details;
            if (!me.isGuest)
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "این حساب قبلا ایمیل ثبت کرده");
            var refused = CheckEmail(c, input.email) ?? CheckPassword(input.password);
            if (refused != null)
                return refused;
            me.email = input.email;
            me.emailConfirmed = false;
            me.isGuest = false;
            c.account.password = input.password;
            return Api.Ok();
        }

        static Result SendEmailConfirmationCode(Call c)
        {
            var me = c.account.details;
            if (me.email == null)
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "اول ایمیلت رو ثبت کن");
            if (me.emailConfirmed)
                return Api.Fail(ApiResultCode.AlreadyDone, "ایمیلت قبلا تایید شده");
            c.account.emailConfirmationCode = State.RandomString(6);
            Console.WriteLine($"GameServer: e-mail to {me.email}: confirm with {c.http.Request.Scheme}://{c.http.Request.Host}/api/v1/Account/ConfirmEmail?userId={me.id}&code={c.account.emailConfirmationCode}");
            return Api.Ok();
        }

        static Result ChangeEmail(Call c)
        {
            var me = c.account.details;
            var email = c.Body<EmailApiInput>().email;
            if (me.isGuest)
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "اول ایمیلت رو ثبت کن");
            var refused = CheckEmail(c, email);
            if (refused != null)
                return refused;
            me.email = email;
            me.emailConfirmed = false;
            c.account.emailConfirmationCode = null;
            c.state.RevokeTokens(me.id);
            return Api.Ok();
        }

        static Result ChangePassword(Call c)
        {
            var input = c.Body<PasswordApiInput>();
            if (c.account.details.isGuest)
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "اول ایمیلت رو ثبت کن");
            if (input.oldPassword != c.account.password)
                return Api.Fail(ApiResultCode.InvalidPassword, "کلمه عبوری که وارد کردی اشتباهه");
            var refused = CheckPassword(input.newPassword);
            if (refused != null)
                return refused;
            c.account.password = input.newPassword;
            return Api.Ok();
        }

        static Result CompleteTutorial(Call c)
        {
            var me = c.account.details;
            if (me.tutorialCompleted)
                return Api.Fail(ApiResultCode.AlreadyDone, "آموزش قبلا تمام شده");
            me.tutorialCompleted = true;
            me.coins += c.state.data.settings.completingTutorialCoinsReward;
            return Api.Ok();
        }
    }
}
