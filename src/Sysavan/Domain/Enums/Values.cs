/*
 * Enumerations shared across the domain: API result codes, question categories, game and group
 * states, roles, choices and page indexes. Several enums declare alias members that reuse another
 * member's value, so an alias and its target are the same value at run time and cannot be told
 * apart. Members of Difficulty, GameType, GroupDonationType, GroupJoiningState and GroupRole carry
 * DisplayName attributes holding their display text. The explicit numbers matter wherever values
 * are stored or cast from integers.
 */
using Sysavan.Core.Attributes;

namespace Sysavan.Domain.Enums
{
    public enum ApiResultCode
    {
        /// <summary>
        /// Error is the only negative code and Ok is zero; every specific failure reason below is a
        /// positive value from 1 upward.
        /// </summary>
        Error = -1,
        Ok = 0,
        
        GeneralError = 1,
        NotFound = 2,
        TargetWebServerAccessFailed = 3,
        InvalidVersion = 4,
        InvalidToken = 5,
        InvalidRefreshToken = 6,
        InvalidPassword = 7,
        InvalidUser = 8,
        InvalidEmailFormat = 9,
        EmailAlreadyTaken = 10,
        GameTimeIsUp = 11,
        UserNotFoundInGroup = 12,
        PermissionNotAllowed = 13,
        Full = 14,
        InsufficientLevel = 15,
        InsufficientScore = 16,
        YouAreNotInGroup = 17,
        LeaderCantLeave = 18,
        FriendlyGameAlreadyExists = 19,
        FriendlyGameBlocked = 20,
        RequestIsPending = 21,
        SendMessageFailed = 22,
        GameNotFound = 23,
        ServerStopped = 24,
        YouAreInAnotherGroup = 25,
        InvalidGroupJoiningState = 26,
        AlreadyLoggedIn = 27,
        PurchaseAlreadyVerified = 28,
        ChatAlreadyReported = 29,
        AlreadyDone = 30,
    }

    public enum Category
    {
        /// <summary>
        /// Values 0 to 16 form one contiguous block, and later members jump to blocks starting at
        /// 20, 30 and 40, so a cast integer in a gap, for example 17 or 25, yields an unnamed
        /// value.
        /// </summary>
        TVShow = 0,
        Tourism = 1,
        Food = 2,
        Religion = 3,
        Geography = 4,
        History = 5,
        Technology = 6,
        Literature = 7,
        Science = 8,
        Music = 9,
        Sport = 10,
        CultureAndArt = 11,
        Cinema = 12,
        Football = 13,
        BrandAndModel = 14,
        English = 15,
        VideoGame = 16,

        /// <summary>
        ///     Between 20 to 29
        /// </summary>
        MemoryMatrix = 20,
        MemoryMatch = 21,
        MemoryWheel = 22,
        
        TripleAddends = 30,
        Dissimilar = 31,
        Maximum = 32,
        Symmetry = 33,
        
        WordTable = 40,
        MakeWord = 41,
    }

    public enum Difficulty
    {
        [DisplayName("راحت")]
        Easy = 0,
        
        [DisplayName("متوسط")]
        Medium = 1,
        
        [DisplayName("سخت")]
        Hard = 2,
        
        [DisplayName("خیلی سخت")]
        Expert = 3,
    }

    public enum FriendlyGameRequest
    {
        Open = 0,
        FriendsOnly = 1,
        Close = 2,
    }

    public enum GameRoundNumber
    {
        /// <summary>
        /// Zero-based: One is 0, so Game.UserStartsRound treats One and Three as even and gives
        /// them to the first user.
        /// </summary>
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3,
    }

    public enum GameState
    {
        Playing = 0,
        FirstPlayerTimeIsUp = 1,
        SecondPlayerTimeIsUp = 2,
        Finished = 3,
        /// <summary>
        /// These aliases share values with the members above; for example Running equals Playing,
        /// so a switch cannot list both as separate cases.
        /// </summary>
        Running = Playing,
        TimeOutLose = FirstPlayerTimeIsUp,
        TimeOutWin = SecondPlayerTimeIsUp,
        ShowingScore = Finished,
    }

    public enum GameType
    {
        [DisplayName("بازی امتیازی")]
        Ranked = 0,
        
        [DisplayName("بازی دوستانه")]
        Friendly = 1,
        /// <summary>
        /// BetOnMatch and SilentModePch equal Ranked, and Instant equals Friendly, so a value of 0
        /// is Ranked, BetOnMatch and SilentModePch at once.
        /// </summary>
        BetOnMatch = Ranked,
        SilentModePch = Ranked,
        Instant = Friendly,
    }

    /// <summary>
    ///     Capacity state of group donation.
    /// </summary>
    public enum GroupDonationCapacity
    {
        Empty = 0,
        Half = 1,
    }

    public enum GroupDonationType
    {
        [DisplayName("سکه")]
        Coin = 0,
        
        [DisplayName("انرژی")]
        Energy = 1,
    }

    public enum GroupEventType
    {
        RequestJoining = 0,
        JoiningResult = 1,
        Join = 2,
        Left = 3,
        Message = 4,
        ChangedRole = 5,
        Kicked = 6,
        RequestDonation = 7,

        GroupGameSearching = 8,
        GroupGameStopSearching = 9,
        GroupGameStarted = 10,
    }

    public enum GroupGameState
    {
        Idle = 0,
        Searching = 1,
        HasGame = 2,
    }

    public enum GroupJoiningState
    {
        [DisplayName("باز")]
        Open = 0,
        
        [DisplayName("فقط با درخواست")]
        RequestOnly = 1,
        
        [DisplayName("بسته")]
        Close = 2,
    }

    public enum GroupRole
    {
        [DisplayName("مدیر")]
        Leader = 0,
        
        [DisplayName("معاون")]
        Officer = 1,
        
        [DisplayName("عضو")]
        Member = 2,
    }
    
    public enum MultipleChoice
    {
        /// <summary>
        /// Numbered 0 to 3; QuadrupleQuestion.answerKey uses it to point at one of its four choice
        /// strings.
        /// </summary>
        A = 0,
        B = 1,
        C = 2,
        D = 3,
    }

    public enum OAuthTokensValidationResult
    {
        Valid = 0,
        TokensNotFound = 1,
        TokensNotValid = 2,
    }

    public enum PageIndex
    {
        /// <summary>
        /// Starts at 1, not 0, so default(PageIndex) is 0 and matches no named member; the four
        /// aliases reuse the values 1 to 4.
        /// </summary>
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Home = First,
        History = Second,
        TwoHistory = Third,
        ThreeHistory = Fourth,
    }
}
