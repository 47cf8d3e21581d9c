/*
 * Shop catalogue and purchases: GetAll delivers a Shop, the shop property exposes a cached one,
 * and ClearCache and UpdateCache manage that copy. Avatar and accelerator purchases take a shop
 * item id.
 */
using System;
using System.Collections;
using Sysavan.Domain.Shops;
using Sysavan.Services.Infrastructure;

namespace Sysavan.Services
{
    public interface IShopsService
    {
        Shop shop { get; }

        IEnumerator BuyAvatar(int shopItemId, Action<ServiceResponse> callback);
        IEnumerator BuyExperienceAccelerator(int shopItemId, Action<ServiceResponse> callback);
        IEnumerator BuyRenameAbility(Action<ServiceResponse> callback);
        void ClearCache();
        IEnumerator GetAll(Action<ServiceResponse<Shop>> callback);
        void UpdateCache();
    }
}
