/*
 * Holds the account's state and reports changes to it. Most numeric, string and date properties
 * keep a private backing field and raise an event with (old, new) only when an assignment changes
 * the stored value; the remaining flags, dates and lists are plain auto-properties that notify no
 * one. Some setters do more: coins and energies floor negatives at 0 after comparing, score floors
 * before comparing, and a displayName change also lowers renameAbilityCount.
 */
using Sysavan.Domain.Enums;
using System;
using System.Collections.Generic;

namespace Sysavan.Services.Models.Startup.GameData
{
    public class AccountDetailsServiceModel
    {
        public event Action<string, string> avatarPartIdsChanged;
        public event Action<int, int> coinsChanged;
        public event Action<string, string> displayNameChanged;
        public event Action<int, int> energiesChanged;
        public event Action<int, int> experienceChanged;
        public event Action<int, int> friendlyGameCountChanged;
        public event Action<string, string> inventoryOfAvatarPartIdsChanged;
        public event Action<DateTime?, DateTime?> lastRequestDonationDateChanged;
        public event Action<int, int> levelChanged;
        public event Action<int, int> notSeenNewsCountChanged;
        public event Action<int, int> renameAbilityCountChanged;
        public event Action<int, int> scoreChanged;
        public event Action<DateTime?, DateTime?> vipExpirationDateChanged;

        private string _avatarPartIds;
        /// <summary>
        /// Starts at -1 rather than 0, so the first assignment, even of 0, counts as a change and
        /// raises coinsChanged.
        /// </summary>
        private int _coins = -1;
        private string _displayName;
        private int _energies;
        private int _experience;
        private int _friendlyGameCount;
        private string _inventoryOfAvatarPartIds;
        private DateTime? _lastRequestDonationDate;
        private int _level;
        private int _notSeenNewsCount;
        private int _renameAbilityCount;
        private int _score;
        private DateTime? _vipExpirationDate;

        public string avatarPartIds
        {
            get { return _avatarPartIds; }
            set
            {
                // Strings are compared by value, so assigning equal text in a new string raises
                // nothing.
                if (_avatarPartIds != value)
                {
                    var old = _avatarPartIds;
                    _avatarPartIds = value;
                    avatarPartIdsChanged?.Invoke(old, value);
                }
            }
        }

        /// <summary>
        /// chatBlocked, chatEnabled and the other auto-properties raise no events; listeners must
        /// read them directly.
        /// </summary>
        public bool chatBlocked { get; set; }
        public bool chatEnabled { get; set; }
        public int coins
        {
            get { return _coins; }
            set
            {
                if (_coins != value)
                {
                    var old = _coins;
                    _coins = value;
                    // The floor is applied after the comparison, so the event reports the stored
                    // value: with coins at 10, setting -5 stores 0 and raises (10, 0).
                    if (_coins < 0)
                        _coins = 0;

                    coinsChanged?.Invoke(old, _coins);
                }
            }
        }

        public string displayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    var old = _displayName;
                    _displayName = value;
                    displayNameChanged?.Invoke(old, value);
                    // Every change of name, including a first assignment over null, lowers
                    // renameAbilityCount by one through its setter. That raises
                    // renameAbilityCountChanged after displayNameChanged; with 2 left, one change
                    // leaves 1, and the count has no lower bound here.
                    renameAbilityCount--;
                }
            }
        }

        public string email { get; set; }
        public bool emailConfirmed { get; set; }
        public int energies
        {
            get { return _energies; }
            set
            {
                if (_energies != value)
                {
                    var old = _energies;
                    _energies = value;
                    // Same floor as coins, but the field starts at 0, so a first assignment of 0
                    // raises nothing.
                    if (_energies < 0)
                        _energies = 0;

                    energiesChanged?.Invoke(old, _energies);
                }
            }
        }

        public int experience
        {
            get { return _experience; }
            set
            {
                if (_experience != value)
                {
                    var old = _experience;
                    _experience = value;
                    experienceChanged?.Invoke(old, value);
                }
            }
        }

        public int friendlyGameCount
        {
            get { return _friendlyGameCount; }
            set
            {
                if (_friendlyGameCount != value)
                {
                    var old = _friendlyGameCount;
                    _friendlyGameCount = value;
                    friendlyGameCountChanged?.Invoke(old, value);
                }
            }
        }

        public FriendlyGameRequest friendlyGameRequest { get; set; }
        public long id { get; set; }
        public string inventoryOfAvatarPartIds
        {
            get { return _inventoryOfAvatarPartIds; }
            set
            {
                if (_inventoryOfAvatarPartIds != value)
                {
                    var old = _inventoryOfAvatarPartIds;
                    _inventoryOfAvatarPartIds = value;
                    inventoryOfAvatarPartIdsChanged?.Invoke(old, value);
                }
            }
        }

        public bool isFirstGamePlayed { get; set; }
        public bool isGuest { get; set; }
        public bool isTutorialCompleted { get; set; }
        /// <summary>
        /// Non-nullable, unlike lastRequestDonationDate, and raises no event.
        /// </summary>
        public DateTime lastReceivedEnergyDate { get; set; }
        public DateTime? lastRequestDonationDate
        {
            get { return _lastRequestDonationDate; }
            set
            {
                // Nullable comparison: null to a date, or a date to null, counts as a change,
                // while two equal dates do not.
                if (_lastRequestDonationDate != value)
                {
                    var old = _lastRequestDonationDate;
                    _lastRequestDonationDate = value;
                    lastRequestDonationDateChanged?.Invoke(old, value);
                }
            }
        }

        public int level
        {
            get { return _level; }
            set
            {
                if (_level != value)
                {
                    var old = _level;
                    _level = value;
                    levelChanged?.Invoke(old, value);
                }
            }
        }

        public DateTime newsLastSeenDate { get; set; }
        /// <summary>
        /// nextAdValidTime, notificationEnabled and notificationToken are plain and raise nothing.
        /// </summary>
        public DateTime? nextAdValidTime { get; set; }
        public bool notificationEnabled { get; set; }
        public string notificationToken { get; set; }
        public int notSeenNewsCount
        {
            get { return _notSeenNewsCount; }
            set
            {
                if (_notSeenNewsCount != value)
                {
                    var old = _notSeenNewsCount;
                    _notSeenNewsCount = value;
                    notSeenNewsCountChanged?.Invoke(old, value);
                }
            }
        }

        /// <summary>
        /// Also lowered by the displayName setter, so this event can fire from a rename as well as
        /// from a direct assignment.
        /// </summary>
        public int renameAbilityCount
        {
            get { return _renameAbilityCount; }
            set
            {
                if (_renameAbilityCount != value)
                {
                    var old = _renameAbilityCount;
                    _renameAbilityCount = value;
                    renameAbilityCountChanged?.Invoke(old, value);
                }
            }
        }

        public int score
        {
            get { return _score; }
            set
            {
                // Unlike coins and energies, the floor comes before the comparison. With score at
                // 0, setting -5 becomes 0 and raises nothing; with score at 7, it raises (7, 0).
                if (value < 0)
                    value = 0;

                if (_score != value)
                {
                    var old = _score;
                    _score = value;
                    scoreChanged?.Invoke(old, value);
                }
            }
        }

        /// <summary>
        /// A plain list: adding or removing packs raises nothing.
        /// </summary>
        public List<int> stickerPacks { get; set; }
        public DateTime? vipExpirationDate
        {
            get { return _vipExpirationDate; }
            set
            {
                if (_vipExpirationDate != value)
                {
                    var old = _vipExpirationDate;
                    _vipExpirationDate = value;
                    vipExpirationDateChanged?.Invoke(old, value);
                }
            }
        }
    }
}
