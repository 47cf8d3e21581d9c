namespace Sysavan.Core.Tutorials
{
    public enum TutorialStatus
    {
        None,
        Running,
        Completed
    }
}
