/*
 * Stores each value as JSON in PlayerPrefs under "name-id". Under the bare entity name it keeps a
 * JSON list of ids that drives LoadAll and DeleteAll. Save and Delete update the value and this
 * index together, then flush with PlayerPrefs.Save. E.g. Save("user", "42", x) writes key
 * "user-42" and index "user" = ["42"].
 */
using Sysavan.Core.Json;

using System.Collections.Generic;

using UnityEngine;

namespace Sysavan.Core.StoreData
{
    public class PlayerPrefStoreDataService : IStoreDataService
    {
        private const string ENTITY_KEY_FORMAT = "{0}-{1}";

        private readonly IJsonService _serializationService;

        public PlayerPrefStoreDataService(IJsonService jsonService)
        {
            _serializationService = jsonService;
        }

        public void Delete(string entityName, string entityId)
        {
            PlayerPrefs.DeleteKey(CreateKey(entityName, entityId));

            var ids = ListEntities(entityName);
            // Removing an id not in the index leaves the list unchanged, but the index is still
            // rewritten.
            ids.Remove(entityId);
            SaveIndex(entityName, ids);
        }

        public void DeleteAll(string entityName, System.Predicate<string> entityIdFilter = null)
        {
            List<string> ids = ListEntities(entityName);

            if (entityIdFilter != null)
            {
                ids = ids.FindAll(entityIdFilter);
            }

            // Enumerates the list loaded here, a separate copy from the one each Delete reloads
            // and rewrites, so deletions don't disturb the loop.
            ids.ForEach(entityId => { Delete(entityName, entityId); });
        }

        public List<string> ListEntities(string entityName)
        {
            var index = PlayerPrefs.GetString(entityName);
            // A name never saved, or an empty index string, yields an empty list.
            if (string.IsNullOrEmpty(index)) return new List<string>();

            return _serializationService.Deserialize<List<string>>(index);
        }

        public T Load<T>(string entityName, string entityId, T defaultValue = default(T))
        {
            var key = CreateKey(entityName, entityId);
            if (!PlayerPrefs.HasKey(key)) return defaultValue;

            return _serializationService.Deserialize<T>(PlayerPrefs.GetString(key));
        }

        public List<T> LoadAll<T>(string entityName)
        {
            var ids = ListEntities(entityName);
            var values = new List<T>(ids.Count);

            // An id whose value key is missing yields default(T), not an error.
            ids.ForEach(id => { values.Add(Load<T>(entityName, id)); });

            return values;
        }

        public void Save<T>(string entityName, string entityId, T value)
        {
            PlayerPrefs.SetString(CreateKey(entityName, entityId), _serializationService.Serialize(value));

            var ids = ListEntities(entityName);
            // Contains keeps ids unique, so saving an existing id only overwrites its value.
            if (!ids.Contains(entityId))
            {
                ids.Add(entityId);
            }

            SaveIndex(entityName, ids);
        }

        private string CreateKey(string entityName, string entityId)
        {
            return string.Format(ENTITY_KEY_FORMAT, entityName, entityId);
        }

        private void SaveIndex(string entityName, List<string> ids)
        {
            PlayerPrefs.SetString(entityName, _serializationService.Serialize(ids));
            PlayerPrefs.Save();
        }
    }
}
