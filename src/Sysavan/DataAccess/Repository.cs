/*
 * Stores and loads domain entities through the store service configured for each entity type.
 * Every operation first resolves the Config for the generic TEntity, then passes that config's
 * entity name and the entity id to its service. Insert assigns a fresh GUID id, and Update
 * requires an id to be set already; both then write through the shared Save helper.
 */
using System;
using System.Collections.Generic;
using Sysavan.Domain;
using Sysavan.Domain.Settings;

namespace Sysavan.DataAccess
{
    public interface IRepository
    {
        void Delete<TEntity>(TEntity value) where TEntity : Entity;
        void DeleteAll<TEntity>(TEntity[] entities = default) where TEntity : Entity;
        TEntity Get<TEntity>(string id, TEntity defaultValue = default) where TEntity : Entity;
        List<TEntity> GetAll<TEntity>() where TEntity : Entity;
        TEntity Insert<TEntity>(TEntity value) where TEntity : Entity;
        TEntity Update<TEntity>(TEntity value) where TEntity : Entity;
    }

    public class Repository : IRepository
    {
        private readonly DataAccessConfiguration _dataAccessConfiguration;

        public Repository(DataAccessConfiguration dataAccessConfiguration)
        {
            _dataAccessConfiguration = dataAccessConfiguration;
        }

        public void Delete<TEntity>(TEntity value) where TEntity : Entity
        {
            var config = _dataAccessConfiguration.GetConfig<TEntity>();
            config.storeDataService.Delete(config.entityName, value.entityId);
        }

        public void DeleteAll<TEntity>(TEntity[] entities = default) where TEntity : Entity
        {
            var config = _dataAccessConfiguration.GetConfig<TEntity>();

            Predicate<string> filter = null;
            // For a null array the conditional access yields null, which compares false, so null
            // and empty arrays both leave the filter null.
            if (entities?.Length > 0)
            {
                // Each stored id is compared by ordinal string equality against the entities in
                // the array. For example, three entities give up to three comparisons per stored
                // id.
                filter = (entityId) => Array.Exists(entities, (entity) => entity.entityId == entityId);
            }

            config.storeDataService.DeleteAll(config.entityName, filter);
        }

        public TEntity Get<TEntity>(string id, TEntity defaultValue = default) where TEntity : Entity
        {
            var config = _dataAccessConfiguration.GetConfig<TEntity>();
            return config.storeDataService.Load(config.entityName, id, defaultValue);
        }

        public List<TEntity> GetAll<TEntity>() where TEntity : Entity
        {
            var config = _dataAccessConfiguration.GetConfig<TEntity>();
            var result = config.storeDataService.LoadAll<TEntity>(config.entityName);
            return result;
        }

        public TEntity Insert<TEntity>(TEntity value) where TEntity : Entity
        {
            // Overwrites any id already set on the passed object, so inserting an entity that was
            // saved before writes a second record under a new id instead of replacing the first.
            value.entityId = Guid.NewGuid().ToString();
            Save(value);
            return value;
        }

        public TEntity Update<TEntity>(TEntity value) where TEntity : Entity
        {
            // Only checks that an id is present, not that a record with that id was stored before.
            if (string.IsNullOrEmpty(value.entityId))
            {
                throw new ArgumentException("entityIs is invalid.");
            }
            Save(value);
            return value;
        }

        void Save<TEntity>(TEntity entity) where TEntity : Entity
        {
            // Resolves the config by the compile-time TEntity, not by the runtime type of the
            // entity.
            var config = _dataAccessConfiguration.GetConfig<TEntity>();
            config.storeDataService.Save(config.entityName, entity.entityId, entity);
        }
    }
}
