/*
 * Three ways of showing a group's member counts.
 */
namespace Sysavan.Presentation.GroupViews
{
  public enum MemberCountState
  {
    MemberCount,
    MemberAndMaxMemberCount,
    OnlineMemberAndMemberCount
  }
}
