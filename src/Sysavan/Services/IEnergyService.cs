/*
 * Exposes energy capacity and timing values, and updates user energies against a caller-supplied
 * time, returning an int.
 */
using System;

namespace Sysavan.Services
{
    public interface IEnergyService
    {
        TimeSpan? remainingTimeForNewEnergy { get; }
        int minutesToGiveEnergy { get; }
        int energyCapacity { get; }
        int UpdateUserEnergies(DateTime now);
    }
}
