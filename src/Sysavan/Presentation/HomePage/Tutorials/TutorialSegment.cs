/*
 * Tutorial progress marker: none, or the first or second segment.
 */
namespace Sysavan.Presentation.HomePage.Tutorials
{
    public enum TutorialSegment
    {
        None,
        SegmentOne,
        SegmentTwo
    }
}
