/*
 * Contract for quitting or restarting the running application.
 */
namespace Sysavan.Presentation.Applications
{
  public interface IApplicationService
  {
    void Quit();
    void Restart();
  }
}
