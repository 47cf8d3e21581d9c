/*
 * Adds nothing to DialogBox; a separate type lets DialogBoxManager.Get<ProgressBox>() find its
 * prefab.
 */
namespace Sysavan.Core.Dialogs
{
    public class ProgressBox : DialogBox
    {
    }
}
