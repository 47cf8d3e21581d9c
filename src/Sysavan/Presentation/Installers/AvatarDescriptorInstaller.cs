/*
 * Binds the AvatarDescriptor assigned on this asset, and the installer asset itself, into the
 * Zenject container so both can be injected as shared instances.
 */
using Sysavan.Presentation.Avatars;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Installers
{

    [CreateAssetMenu(fileName = "Avatar Descriptor Installer", menuName = "Installers/Avatar Descriptor Installer")]
    public class AvatarDescriptorInstaller : ScriptableObjectInstaller<AvatarDescriptorInstaller>
    {
        public AvatarDescriptor avatarDescriptor;

        public override void InstallBindings()
        {
            Container.BindInstance(avatarDescriptor);
            Container.BindInstance(this);
        }
    }
}
