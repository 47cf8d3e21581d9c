/*
 * Yes-or-no checks for several one-time startup and UI steps, plus a cache reset.
 */
namespace Sysavan.Services
{
    public interface IOneTimeRunService
    {
        bool CheckIfGameHub();
        bool CheckIfHomePageUI();

        bool CheckIfSentInstallerName();
        bool CheckIfStartupData();
        bool CheckIfStartupUI();

        void ClearCache();
    }
}
