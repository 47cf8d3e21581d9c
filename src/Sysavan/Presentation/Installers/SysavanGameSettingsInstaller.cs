/*
 * Makes three settings objects from this asset injectable at once: the app settings, the server
 * settings and the unspecified competitor are each bound as their own instance in the Zenject
 * container.
 */
using Sysavan.Presentation.HomePage;
using Sysavan.Services.Infrastructure;
using Sysavan.WebApi.Infrastructure;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Installers
{

    [CreateAssetMenu(fileName = "Sysavan Game Settings Installer", menuName = "Installers/Sysavan Game Settings Installer")]
    public class SysavanGameSettingsInstaller : ScriptableObjectInstaller<SysavanGameSettingsInstaller>
    {
        public AppSettings appSettings;
        public ServerSettings serverSettings;
        public UnspecifiedCompetitor unspecifiedCompetitor;

        public override void InstallBindings()
        {
            Container.BindInstances(appSettings, serverSettings, unspecifiedCompetitor);
        }
    }
}
