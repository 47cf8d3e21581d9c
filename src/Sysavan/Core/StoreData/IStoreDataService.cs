/*
 * Stores values by entity name and id, with listing and deletion by name; an optional id filter
 * narrows DeleteAll.
 */
using System;
using System.Collections.Generic;

namespace Sysavan.Core.StoreData
{
    public interface IStoreDataService
    {
        void Delete(string entityName, string entityId);
        void DeleteAll(string entityName, Predicate<string> entityIdFilter = null);
        T Load<T>(string entityName, string entityId, T defaultValue = default(T));
        List<T> LoadAll<T>(string entityName);
        void Save<T>(string entityName, string entityId, T value);
    }
}
