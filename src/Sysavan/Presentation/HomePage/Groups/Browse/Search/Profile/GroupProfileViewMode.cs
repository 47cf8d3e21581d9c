/*
 * Group profile modes: view only, view and join, edit.
 */
namespace Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile
{
  public enum GroupProfileViewMode
  {
    ViewOnly,
    ViewAndJoin,
    Edit
  }
}
