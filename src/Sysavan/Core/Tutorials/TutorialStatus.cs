/*
 * Three tutorial states, in declaration order: Building, Running and Completed.
 */
namespace Sysavan.Core.Tutorials
{
    public enum TutorialStatus
    {
        Building,
        Running,
        Completed
    }
}
