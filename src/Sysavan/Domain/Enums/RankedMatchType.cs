/*
 * Two ranked-match kinds with implicit values: ByEnergy = 0, ByCoin = 1.
 */
namespace Sysavan.Domain.Enums
{
    public enum RankedMatchType
    {
        ByEnergy,
        ByCoin
    }
}
