/*
 * Exposes the AudioDatabase assigned on this asset to Zenject injection by binding that one
 * instance when the container installs.
 */
using Sysavan.Presentation.Audios;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Installers
{

    [CreateAssetMenu(fileName = "Audio Database Installer", menuName = "Installers/Audio Database Installer")]
    public class AudioDatabaseInstaller : ScriptableObjectInstaller<AudioDatabaseInstaller>
    {
        public AudioDatabase audioDatabase;

        public override void InstallBindings()
        {
            Container.BindInstance(audioDatabase);
        }
    }
}
