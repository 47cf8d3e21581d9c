/*
 * Level descriptors with a cached copy exposed through levels; Fetch and GetAll deliver arrays
 * through callbacks, while GetExperienceCapacity answers synchronously for one level.
 */
using Sysavan.Domain.Levels;
using Sysavan.Services.Infrastructure;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface ILevelsService
    {
        LevelDescriptor[] levels { get; }
        void ClearCache();
        IEnumerator Fetch(Action<ServiceResponse<LevelDescriptor[]>> callback);
        IEnumerator GetAll(Action<ServiceResponse<LevelDescriptor[]>> callback);
        int GetExperienceCapacity(int level);
        void UpdateCache();
    }
}
