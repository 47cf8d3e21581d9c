/*
 * Declares shop coroutine calls: GetAll returns the whole shop payload, while the buy calls send a
 * shop item id (or nothing, for renaming) and return only a status.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Shops;

namespace Sysavan.WebApi
{
    public interface IShopsApi
    {
        IEnumerator BuyAvatar(int shopItemId, System.Action<HttpResponse> callback);
        IEnumerator BuyExperienceAccelerator(int shopItemId, System.Action<HttpResponse> callback);
        IEnumerator BuyRenameAbility(System.Action<HttpResponse> callback);
        IEnumerator GetAll(System.Action<HttpResponse<ShopApiOutput>> callback);
    }
}
