/*
 * Declares the informative game calls: add one, list them, and report one by id. Each call returns
 * an IEnumerator and delivers its outcome through a ServiceResponse callback, and the list arrives
 * as an array.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Content;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface IContentService
    {
        IEnumerator AddInformativeGame(AddInformativeGameServiceInput input, Action<ServiceResponse> callback);
        IEnumerator GetInformativeGames(Action<ServiceResponse<InformativeGameServiceOutput[]>> callback);
        IEnumerator ReportInformativeGame(int id, string description, Action<ServiceResponse> callback);
    }
}
