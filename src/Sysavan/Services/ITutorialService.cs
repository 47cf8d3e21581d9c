/*
 * Tracks tutorial progress, with a per-category seen flag for question tutorials and calls to
 * create or clear its cache.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services
{
    public interface ITutorialService
    {
        bool isFirstGamePlayed { get; }
        bool isTutorialCompleted { get; }
        void ClearCache();
        void CreateCacheIfNotExists();
        bool IsSeenQuestionTutorial(Category category);
        void SetQuestionTutorialAsSeen(Category category);
    }
}
