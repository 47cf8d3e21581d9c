/*
 * Persists entities as JSON text files, one per entity, in an Entities folder under the
 * application's persistent data path, named from the entity name and id joined by a hyphen. Every
 * public method builds its path through CreatePath, so the directory field and the name format
 * decide where reads, writes, listings and deletes land. The injected JSON service converts values
 * to and from text.
 */
using Sysavan.Core.Json;

using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

namespace Sysavan.Core.StoreData
{
    public class FileStoreDataService : IStoreDataService
    {
        /// <summary>
        /// Read on every call, so changing it after construction redirects later calls; only the
        /// folder set by the constructor is created automatically.
        /// </summary>
        public string directory;

        private const string ENTITY_NAME_FORMAT = "{0}-{1}.json";

        private readonly IJsonService _serializationService;

        public FileStoreDataService(IJsonService jsonService)
        {
            _serializationService = jsonService;

            directory = Path.Combine(Application.persistentDataPath, "Entities");

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public void Delete(string entityName, string entityId)
        {
            File.Delete(CreatePath(entityName, entityId));
        }

        /// <summary>
        /// Without a filter, every listed id of the entity is deleted; with one, only the ids the
        /// predicate accepts are deleted.
        /// </summary>
        public void DeleteAll(string entityName, System.Predicate<string> entityIdFilter = null)
        {
            List<string> ids = ListEntities(entityName);

            if (entityIdFilter != null)
            {
                ids = ids.FindAll(entityIdFilter);
            }

            ids.ForEach(entityId => { Delete(entityName, entityId); });
        }

        public List<string> ListEntities(string entityName)
        {
            return Directory.GetFiles(directory, string.Format(ENTITY_NAME_FORMAT, entityName, "*"))
                .Select(filePath =>
                {
                    var name = Path.GetFileNameWithoutExtension(filePath);
                    // Strips the entity name and its hyphen: "Player-42.json" becomes "Player-42",
                    // and Substring(7) leaves "42".
                    return name.Substring(entityName.Length + 1);
                }).ToList();
        }

        /// <summary>
        /// A missing file yields defaultValue instead of an exception; an existing file is read
        /// whole and handed to the JSON service.
        /// </summary>
        public T Load<T>(string entityName, string entityId, T defaultValue = default(T))
        {
            if (!Exists(entityName, entityId)) return defaultValue;

            return _serializationService.Deserialize<T>(File.ReadAllText(CreatePath(entityName, entityId)));
        }

        public List<T> LoadAll<T>(string entityName)
        {
            var ids = ListEntities(entityName);
            var values = new List<T>(ids.Count);

            ids.ForEach(id => { values.Add(Load<T>(entityName, id)); });

            return values;
        }

        /// <summary>
        /// Creates the file, or replaces its whole content with the serialized value.
        /// </summary>
        public void Save<T>(string entityName, string entityId, T value)
        {
            File.WriteAllText(CreatePath(entityName, entityId), _serializationService.Serialize(value));
        }

        private string CreatePath(string entityName, string entityId)
        {
            var fileName = string.Format(ENTITY_NAME_FORMAT, entityName, entityId);
            return Path.Combine(directory, fileName);
        }

        private bool Exists(string entityName, string entityId)
        {
            return File.Exists(CreatePath(entityName, entityId));
        }
    }
}
