/*
 * Three dim states, in declaration order: None, Dimming and Dimmed.
 */
namespace Sysavan.Core.Tutorials
{
    public enum DimStatus
    {
        None,
        Dimming,
        Dimmed
    }
}
