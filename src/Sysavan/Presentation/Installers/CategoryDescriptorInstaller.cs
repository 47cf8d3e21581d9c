/*
 * Makes the CategoryDescriptor assigned on this installer asset injectable by binding that exact
 * instance in the Zenject container at install time.
 */
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Installers
{

    [CreateAssetMenu(fileName = "Category Descriptor Installer", menuName = "Installers/Category Descriptor Installer")]
    public class CategoryDescriptorInstaller : ScriptableObjectInstaller<CategoryDescriptorInstaller>
    {
        public CategoryDescriptor categoryDescriptor;

        public override void InstallBindings()
        {
            Container.BindInstance(categoryDescriptor);
        }
    }
}
