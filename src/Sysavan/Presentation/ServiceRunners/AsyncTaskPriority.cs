/*
 * Two priority levels for queued async tasks: low and high.
 */
namespace Sysavan.Presentation.ServiceRunners
{
    public enum AsyncTaskPriority
    {
        Low,
        High
    }
}
