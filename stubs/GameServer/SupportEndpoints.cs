// Stand-in for the game's server: the Support controller and the Contents controller's question submissions.
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Contents;
using Sysavan.WebApi.Models.Support;

namespace GameServer
{
    public static class SupportEndpoints
    {
        public static void Map(Api api)
        {
            api.Post("Support/SendReport", SendReport);
            api.Get("Support/GetReports", GetReports);
            api.Post("Support/DeleteReport", DeleteReport);
            api.Post("Support/Rate", Rate);
            api.Post("Contents/AddInformativeGame", AddInformativeGame);
            api.Get("Contents/GetInformativeGames", c => Api.Ok(c.state.informativeGames
                .Where(g => g.userId == c.account.details.id).Select(g => g.game).ToArray()));
        }

        static Result SendReport(Call c)
        {
            var input = c.Body<SendReportApiInput>();
            if ((input.description?.Trim().Length ?? 0) < 2)
                return State.Refuse("حداقل دو کاراکتر وارد کن");
            c.state.AddReport(c.account.details.id, input.reportType, input.description);
            return Api.Ok();
        }

        static Result GetReports(Call c)
        {
            var type = (ReportType)int.Parse(c.Query("ReportType"));
            var mine = c.state.reports.Where(r => r.userId == c.account.details.id && r.type == type).OrderBy(r => r.createdDate).ToList();
            mine.ForEach(r => r.replySeen = true);
            return Api.Ok(mine.Select(r => new ReportApiOutput { id = r.id, description = r.description, reply = r.reply, createdDate = r.createdDate }).ToArray());
        }

        static Result DeleteReport(Call c)
        {
            long id = c.Body<DeleteReportApiInput>().reportId;
            return c.state.reports.RemoveAll(r => r.id == id && r.userId == c.account.details.id) > 0
                ? Api.Ok() : Api.Fail(ApiResultCode.NotFound, "گزارش پیدا نشد");
        }

        static Result Rate(Call c)
        {
            c.state.ratings.Add((c.account.details.id, c.Body<RateApiInput>()));
            return Api.Ok();
        }

        static Result AddInformativeGame(Call c)
        {
            var input = c.Body<AddInformativeGameApiInput>();
            if (!c.state.data.allowedSubmitQuestions.Contains(input.category))
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "برای این دسته نمی‌شه سوال فرستاد");
            var choices = new[] { input.choiceA, input.choiceB, input.choiceC, input.choiceD };
            if (string.IsNullOrWhiteSpace(input.question) || input.question.Length > 300 || choices.Any(s => string.IsNullOrWhiteSpace(s) || s.Length > 100))
                return State.Refuse("همه فیلدها رو پر کن؛ سوال تا ۳۰۰ و هر گزینه تا ۱۰۰ حرف");
            c.state.AddInformativeGame(c.account.details.id, input);
            return Api.Ok();
        }
    }
}
