/*
 * Binds the GroupBadgeDescriptor set on this asset into the Zenject container, so any class
 * injecting that type receives this one instance.
 */
using Sysavan.Presentation.GroupViews;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Installers
{

    [CreateAssetMenu(fileName = "GroupBadge Descriptor Installer", menuName = "Installers/GroupBadge Descriptor Installer")]
    public class GroupBadgeDescriptorInstaller : ScriptableObjectInstaller<GroupBadgeDescriptorInstaller>
    {
        public GroupBadgeDescriptor groupBadgeDescriptor;

        public override void InstallBindings()
        {
            Container.BindInstance(groupBadgeDescriptor);
        }
    }
}
