/*
 * Computes a player's energy regeneration from the startup settings and the account's energies and
 * lastReceivedEnergyDate. UpdateUserEnergies adds the whole energies earned since that date and
 * moves the date forward, keeping any partial progress. remainingTimeForNewEnergy measures the
 * time to the next energy from the same date. A rankedMatchCreated subscription restarts the clock
 * when a full account spends one energy.
 */
using System;
using Sysavan.Domain.Games;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;

namespace Sysavan.Services
{
    public class EnergyService : IEnergyService
    {
        private readonly IAccountService _accountService;
        private readonly IGameHelperService _gameHelperService;
        private readonly IStartupService _startupService;

        public int energyCapacity => _startupService.gameData.settings.energyCapacity;

        public int minutesToGiveEnergy
        {
            get
            {
                var minutesToGiveEnergy = _startupService.gameData.settings.minutesToGiveEnergy;
                // if user is vip then gives him one energy in 25% less time at the moment
                if (_accountService.data.vipExpirationDate.HasValue)
                {
                    // Cuts the interval by a quarter, truncated: 20 becomes 15, and 30 becomes 30
                    // - 7 = 23. This applies whenever vipExpirationDate has any value.
                    minutesToGiveEnergy -= (int) (minutesToGiveEnergy * 0.25f);
                }

                return minutesToGiveEnergy;
            }
        }

        public TimeSpan? remainingTimeForNewEnergy
        {
            get
            {
                // Null while energies are at or above capacity. Otherwise the value can go
                // negative if the interval has passed and UpdateUserEnergies has not run since.
                if (_accountService.data.energies >= energyCapacity)
                {
                    return null;
                }

                var energyInterval = TimeSpan.FromMinutes(minutesToGiveEnergy);
                var elapsedTime = ServerTime.now - _accountService.data.lastReceivedEnergyDate;
                return energyInterval - elapsedTime;
            }
        }

        public EnergyService(IAccountService accountService, IStartupService startupService,
            IGameHelperService gameHelperService)
        {
            _accountService = accountService;
            _startupService = startupService;
            _gameHelperService = gameHelperService;

            _gameHelperService.rankedMatchCreated += game => { OnEnergyConsumed(); };
        }

        /// <summary>
        ///     Keeps the user energies updated based on time
        /// </summary>
        public int UpdateUserEnergies(DateTime now)
        {
            var account = _accountService.data;
            if (account == null)
            {
                // -1 signals that no account data is loaded.
                return -1;
            }

            if (account.energies >= energyCapacity)
            {
                // While full, the date keeps following now, so regeneration counts from the moment
                // energy drops rather than from an old timestamp.
                account.lastReceivedEnergyDate = now;
                return account.energies;
            }

            var minutesToGiveEnergy = _startupService.gameData.settings.minutesToGiveEnergy;
            // if user is vip then gives him one energy in 25% less time at the moment
            if (account.vipExpirationDate.HasValue)
            {
                minutesToGiveEnergy -= (int) (minutesToGiveEnergy * 0.25f);
            }

            var remainingEnergyNumber = energyCapacity - account.energies;
            var elapsedTime = now - account.lastReceivedEnergyDate;
            // Only whole intervals count: 40 elapsed minutes at 15 minutes per energy gives 2.
            var energyNumberToAdd = (int) (elapsedTime.TotalMinutes / minutesToGiveEnergy);

            if (energyNumberToAdd >= remainingEnergyNumber)
            {
                account.energies = energyCapacity;
                account.lastReceivedEnergyDate = now;
                return account.energies;
            }

            account.energies += energyNumberToAdd;
            // The date moves to now minus the leftover minutes: 40 - 2*15 = 10, so it is set 10
            // minutes back and the next energy arrives after 5 more minutes.
            account.lastReceivedEnergyDate =
                now.AddMinutes(-(elapsedTime.TotalMinutes - energyNumberToAdd * minutesToGiveEnergy));
            return account.energies;
        }

        private void OnEnergyConsumed()
        {
            // Acts only when energies is exactly one below capacity; at any other count the
            // running clock is left alone.
            if (_accountService.data.energies != energyCapacity - 1)
            {
                return;
            }

            // if user had energyCapacity, start counting time to give new energies
            _accountService.data.lastReceivedEnergyDate = ServerTime.now;
        }
    }
}
