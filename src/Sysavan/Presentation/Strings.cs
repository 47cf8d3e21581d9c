/*
 * Holds the app's fixed strings as public compile-time constants, grouped by feature in regions.
 * They cover ASCII dialog and audio identifiers, Persian messages, titles and labels,
 * composite-format templates with numbered placeholders, and ASCII analytics names. Nothing runs
 * and no state is kept; callers read a constant by name. C# copies a const value into every call
 * site at compile time, so an edit here reaches other assemblies only after they are rebuilt, and
 * renaming a constant breaks each reference to it.
 */
namespace Sysavan.Presentation
{
    /// <summary>
    /// Every member is a const string and so implicitly static, which means reading one needs no
    /// instance. Region blocks only fold code in the editor, which is why some region names repeat
    /// further down.
    /// </summary>
    public class Strings
    {
        #region DialogNames

        /// <summary>
        /// Dialog identifiers are ASCII keys, not displayed text, and code matching on them sees
        /// the value, not the constant's name. The two differ in one case: ProgressBox holds
        /// Progressbox with a lower-case b, so a key spelled like the constant name is not equal to
        /// it under an ordinal comparison.
        /// </summary>
        public const string DefaultDialog = "DefaultDialog";

        public const string ProgressBox = "Progressbox";

        public const string LoginBox = "LoginBox";

        #endregion


        #region Screen

        /// <summary>
        /// Screen titles in Persian, for the login screen and for password recovery.
        /// </summary>
        public const string Login = "ورود";

        public const string RecoverPassword = "بازیابی کلمه عبور";

        #endregion


        #region MessageBox

        /// <summary>
        /// Titles for error, warning and information message boxes; the message texts after them
        /// have no placeholders and are used as they stand.
        /// </summary>
        public const string MessageBoxErrorTitle = "خطا";

        public const string MessageBoxWarningTitle = "هشدار";

        public const string MessageBoxInfoTitle = "پیغام";

        public const string OperationSucceeded =
            "انجام شد";

        public const string AreYouSure =
            "مطمئنی؟";

        public const string Retry =
            "تلاش مجدد؟";

        public const string UnknownError =
            "متاسفانه خطایی رخ داده";

        public const string NetworkError =
            "ارتباط با اینترنت نداری";

        /// <summary>
        /// Same text as UnknownError. The two are separate constants, so one can be reworded
        /// without touching the other, but as written a user sees the same words for both.
        /// </summary>
        public const string ServerError =
            "متاسفانه خطایی رخ داده";

        public const string ServerIsBusy =
            "سرور قادر به پاسخگویی نیست";

        public const string ServerIsUnreachable =
            "ارتباط با سرور ممکن نیست";

        /// <summary>
        /// Repeats the text of ServerIsUnreachable and adds a request to try again later.
        /// </summary>
        public const string ServerIsUnreachableTemporarily =
            "ارتباط با سرور ممکن نیست لطفا بعدا تلاش کنید";

        public const string ExitGame =
            "میخوای خارج بشی؟";
        #endregion


        #region LoginAndSignUp

        public const string EnterEmail =
            "لطفا ایمیلت رو وارد کن";

        public const string EnterNewEmail =
            "ایمیل جدیدی وارد کن";

        public const string InvalidEmail =
            "ایمیل وارد شده اشتباهه";

        public const string InvalidEmailFormat =
            "ایمیلت رو درست وارد کن";

        public const string EnterPassword =
            "کلمه عبورت رو وارد کن";

        public const string InvalidPassword =
            "کلمه عبوری که وارد کردی اشتباهه";

        /// <summary>
        /// Two literals joined with + still form a constant expression, which is why const is
        /// allowed here. The second piece starts with two spaces, so the joined text keeps both
        /// before its second clause. The minimum of 6 characters is written into the text, as in
        /// InvalidPasswordLength, so both must be edited by hand if the required length changes.
        /// </summary>
        public const string InvalidNewPassword =
            "کلمه عبور جدیدت باید حداقل 6 حرف باشه" +
            "  و با کلمه عبور قبلیت یکی نباشه";

        public const string InvalidPasswordLength =
            "کلمه عبور باید حداقل 6 حرف باشه";

        public const string PasswordNotConfirmed =
            "تکرار کلمه عبور اشتباهه";

        /// <summary>
        /// Built from two sentences: the first ends with its period and the second opens with a
        /// space, so the joined text reads as two separated sentences.
        /// </summary>
        public const string PasswordResetLinkSent = "لینک بازیابی کلمه عبور به ایمیلت ارسال شد." +
                                                    " به ایمیلت سر بزن و با زدن روی لینک، کلمه عبورت رو بازیابی کن";

        public const string EmailConfirmed =
            "ایمیلت تایید شده";

        public const string EmailNotConfirmed =
            "ایمیلت تایید نشده";

        /// <summary>
        /// Same two-sentence layout as PasswordResetLinkSent, here for the email confirmation link.
        /// </summary>
        public const string EmailConfirmationSent =
            "کد فعال سازی به ایمیلت ارسال شد." +
            " به ایمیلت سر بزن و با زدن روی لینک، ایمیلت رو تایید کن";

        public const string EmailAlreadyTaken =
            "این ایمیل قبلا توسط کابر دیگه‌ای ثبت شده";

        public const string LoginWithNewEmail = "ایمیلت عوض شد. حالا باید با ایمیل جدید وارد بازی بشی.";

        public const string AuthenticationError =
            "دسترسی به حساب کاربری ممکن نیست";

        public const string InvalidUser =
            "نام کاربری یا کلمه عبور معتبر نیست";


        #endregion


        #region Invitation

        /// <summary>
        /// Composite-format template for an invite message, where {0} takes the invite code and
        /// sits on its own line after the embedded \n. string.Format with no argument throws
        /// FormatException, and using the constant unformatted shows the literal {0}.
        /// </summary>
        public const string InviteFriend = "سلام! بازی باهوشا بازی جذاب و سرگرم کننده‌ایه، نصبش کن تا با هم بازی کنیم و همدیگه رو به چالش بکشیم.\nکد دعوت: {0}";
        #endregion


        #region Categories

        /// <summary>
        /// Comma-separated category names in one string, with empty fields between some groups.
        /// string.Split(',') keeps empty entries, so every later name's index counts them. The
        /// first seventeen names fill indexes 0 to 16, four commas follow with empty entries at 17,
        /// 18 and 19, and the next name lands at 20. Inserting or removing a field shifts the index
        /// of every name after it.
        /// </summary>
        public const string Categories = "برنامه تلویزیونی,اماکن و گردشگری,غذا و نوشیدنی,مذهبی,جغرافیا,تاریخ و سیاست,تکنولوژی,ادبیات,علم و دانش,موسیقی,ورزشی,فرهنگ و هنر,سینما,فوتبال,برند و مدل,زبان انگلیسی,بازی کامپیوتری,,,,بازی ماتریس حافظه,بازی تطابق,,,,,,,,,بازی جمع اعداد,بازی شکل نامشابه,بازی شکل بیشینه,بازی تقارن,,,,,,,جدول کلمات,بازی ساخت کلمات";


        #endregion


        #region Market

        /// <summary>
        /// Toman label for displayed prices. GA_CurrencyUnit further down holds the code IRR
        /// instead, so the two are distinct labels and not interchangeable.
        /// </summary>
        public const string CurrencyUnit = "تومان";

        public const string FreeOfCharge = "رایگان";

        public const string Coin = "سکه";

        public const string Energy = "انرژی";

        public const string Vip = "حساب ویژه";

        public const string Sticker = "استیکر";

        public const string OneTimeOffer = "پیشنهاد استثنائی";

        public const string Days = "روزه";

        public const string PurchaseAppreciation = "از خرید شما متشکریم";

        public const string PurchasedAlready =
            "این محصول قبلا خریداری و به حساب شما اضافه شده";

        public const string BillingNotSupported =
            "امکان تراکنش مالی وجود ندارد. لطفا برنامه را از طریق برنامه فروشگاه دستگاه خود نصب کنید.";

        public const string BillingNotInitialized =
            "متاسفانه برنامه فروشگاه دستگاه شما هنگام راه‌اندازی خطا داد";
        #endregion


        #region Game

        /// <summary>
        /// Turn labels; CompetitorUserTurn and CompetitorTurn hold identical text, so either
        /// constant shows the same words.
        /// </summary>
        public const string CurrentUserTurn = "نوبت توئه";

        public const string CompetitorUserTurn = "نوبت حریفه";

        public const string Play = "بازی کن";

        public const string CompetitorTurn = "نوبت حریفه";

        public const string Won = "بردی";

        public const string Lost = "باختی";

        public const string Tied = "مساوی";

        public const string CurrentUserTimesUp =
            "وقتت تموم شد";

        public const string CompetitorUserTimesUp =
            "وقت حریف تموم شد";

        /// <summary>
        /// ElapsedSeconds is a whole phrase meaning just now. The minute, hour and day texts carry
        /// no placeholder and read as a suffix after a count, so any number has to be joined on
        /// outside this class.
        /// </summary>
        public const string ElapsedSeconds = "همین الان";

        public const string ElapsedMinutes = "دقیقه پیش";

        public const string ElapsedHours = "ساعت پیش";

        public const string ElapsedDays = "روز پیش";

        public const string NecessaryUpdate =
            "بروزرسانی اجباری";

        public const string OptionalUpdate =
            "بروزرسانی";
        #endregion


        #region Friend

        /// <summary>
        /// This region mixes ASCII dialog identifiers such as UserDialogBox with Persian display
        /// texts; only the ASCII values act as keys.
        /// </summary>
        public const string UserDialogBox = "UserDialogBox";

        public const string UserDialogBoxTitle = "کاربر";

        public const string FriendAlreadyExists =
            "این کاربر در لیست دوستات هست";

        public const string FriendListCapacityReached =
            "بیشتر از این نمیتونی به لیست دوستات اضافه کنی";

        public const string FriendlyGameRequestCapacityReached =
            "تعداد بازی دوستانه امروزت تموم شده";

        public const string RequestFriendlyGameDialogBox = "RequestFriendlyGameDialogBox";

        public const string RequestFriendlyGameDialogBoxTitle = "بازی دوستانه";

        public const string FriendlyGameAlreadyExists =
            "یک بازی تمام نشده با این کاربر داری";

        public const string FriendlyGameBlocked =
            "این کاربر بازی دوستانه رو مسدود کرده";

        public const string RequestIsPending =
            "درخواست در انتظار تایید است";

        /// <summary>
        /// {0} is the number of free display-name changes; in ChangeDisplayNameCapacityReached, {0}
        /// is instead the coin price of each further change.
        /// </summary>
        public const string ChangeDisplayNameCount =
            "حداکثر {0} بار امکان تغییر نام رایگان داری";

        public const string ChangeDisplayNameCapacityReached =
            "دیگه امکان تغییر نام نداری. برای هر بار تغییر اسم باید {0} تا سکه بپردازی.";

        /// <summary>
        /// Two concatenated literals with embedded line breaks, where {0} is the minutes per new
        /// energy point and {1} is the energy capacity. For example, string.Format(EnergyHint, 10,
        /// 5) says one energy arrives every 10 minutes and the capacity is 5.
        /// </summary>
        public const string EnergyHint =
            "برای شروع بازی جدید\nبه انرژی نیاز داری\nهر {0} دقیقه یک انرژی\nجدید می‌گیری\n"+
            "ظرفیت انرژی {1} تاست";

        public const string EnergyIsFull =
            "انرژیت پره";

        public const string RunOutOfEnergyDialogBox = "RunOutOfEnergyDialogBox";

        public const string RunOutOfCoinDialogBox = "RunOutOfCoinDialogBox";
        #endregion


        #region Chat

        /// <summary>
        /// Only a dialog identifier lives here; the chat message texts sit in a second Chat region
        /// further down.
        /// </summary>
        public const string QuestionReportDialogBox = "QuestionReportDialogBox";
        #endregion


        #region Group

        public const string GroupNotFound =
            "چنین گروهی وجود نداره";

        public const string GroupIsFull =
            "ظرفیت این گروه پر شده";
        
        public const string ChatAlreadyReported =
            "قبلا گزارش شده";

        public const string DeleteMessageConfirmation =
            "مطمئنی که می‌خوای پاک کنی؟";

        public const string ReportMessageConfirmation =
            "مطمئنی که می‌خوای گزارش بدی؟";

        public const string InsufficientLevelToJoinGroup =
            "برای عضویت باید سطحت بالاتر باشه";

        public const string InsufficientScoreToJoinGroup =
            "برای عضویت باید امتیازت بالاتر باشه";

        public const string InvalidGroupJoiningState =
            "وضعیت ورود در گروه تغییر کرده";
        
        public const string GroupBadgeDialogBox = "GroupBadgeDialogBox";

        public const string GroupNameRequired =
            "نام گروه رو وارد کن";
        
        public const string InsufficientCoins =
            "سکه کافی نداری";
        
        public const string InsufficientEnergies =
            "انرژی کافی نداری";

        public const string LeaderCantLeave =
            "تا زمانی که کاربر دیگه‌ای در گروه باشه مدیر گروه نمی‌تونه از گروه خارج بشه";

        public const string PermissionNotAllowed =
            "دسترسی این کار رو نداری";
        #endregion


        #region ReferralReward

        public const string RedeemInviterCodeDialogBox = "RedeemInviterCodeDialogBox";

        /// <summary>
        /// {0} is the coin reward, both for redeeming an inviter's code here and for inviting
        /// friends in InviteToGainReward.
        /// </summary>
        public const string RedeemInviterCodeToGainReward =
            "اگر از طرف دوستات به بازی دعوت شدی کد دعوت رو وارد کن تا {0} سکه بگیری";

        public const string InviteToGainReward =
            "راستی یادت نره تو هم می‌تونی دوستات رو به بازی دعوت کنی تا {0} سکه جایزه بگیری.";

        public const string EnterInviterCode =
            "کد دعوت را وارد کن";

        public const string InvalidInviterCode =
            "استفاده از این کد دعوت ممکن نیست";

        public const string InviterCodeNotFound =
            "کد دعوت نامعتبره";

        public const string YouWonCoins =
            "تبریک! {0} سکه جایزه گرفتی";

        #endregion


        #region GroupMember
        public const string GroupMemberDialogBox =
            "GroupMemberDialogBox";

        /// <summary>
        /// {0} takes the name of the role the member is promoted or demoted to.
        /// </summary>
        public const string Promote =
            "ارتقا به {0}";

        public const string Demote =
            "تنزل به {0}";

        public const string TransferLeadership =
            "واگذاری مدیریت";
        #endregion


        #region Profile

        public const string ProfileDialogBox =
            "ProfileDialogBox";

        public const string RequestJoiningDialogBox =
            "RequestJoiningDialogBox";

        public const string User =
            "کاربر - {0}";
        #endregion


        #region Activity

        /// <summary>
        /// Group activity templates. In KickGroupEvent, {0} is the member who kicked and {1} the
        /// kicked member, with a Persian comma between them. Most others take a single name in {0};
        /// GameStartedGroupEvent takes none, and RequestDonationGroupEvent adds {1} for what is
        /// requested.
        /// </summary>
        public const string KickGroupEvent =
            "{0}، {1} را از گروه اخراج کرد";

        public const string LeaveGroupEvent =
            "{0} از گروه خارج شد";

        public const string JoinGroupEvent =
            "{0} به گروه پیوست";

        public const string AcceptedJoinGroupEvent =
            "درخواست پیوستن {0} به گروه تایید شد";

        public const string RejectedJoinGroupEvent =
            "درخواست پیوستن {0} به گروه رد شد";

        public const string RequestJoinGroupEvent =
            "{0} درخواست عضویت داد";

        public const string RequestDonationGroupEvent =
            "{0} درخواست {1} کرد";

        public const string GameSearchStartedGroupEvent = "{0} جستجوی بازی گروهی را آغاز کرد";
        
        public const string GameSearchStoppedGroupEvent = "{0} جستجوی بازی گروهی را متوقف کرد";
        
        /// <summary>
        /// Same text as GroupGameStarted in the GroupGame region.
        /// </summary>
        public const string GameStartedGroupEvent = "بازی گروهی آغاز شد";
        #endregion


        #region Rules

        /// <summary>
        /// Group game rules built by compile-time concatenation, with \n breaks and blank lines
        /// between paragraphs. The last three lines give coin rewards as player stars times {0} for
        /// a winning team, {1} for a tie and {2} for a losing team. Formatting with 10, 5 and 2
        /// shows the winner line as stars * 10, with the formula left unevaluated in the text.
        /// </summary>
        public const string GroupGameRules = "مدیر یا معاون باید شرکت کننده‌ها رو انتخاب کنه.\nبهتره که افرادی" +
                                             " انتخاب بشن که وضعیتشون روی حالت\n«هستم» هست. حالت پیشفرض افراد «هستم» هست.\n\n" +
                                             "هر شرکت کننده حق داره دوبار بازی کنه.\nامتیاز گروه با توجه به ستاره‌های روشن محاسبه می‌شه\n"  +
                                             "(باید حتما کل نوبت رو تموم کنی و گرنه هیچ امتیازی" +
                                             "\nبه تو و گروه تعلق نمی‌گیره)\n\nیک موضوع رو دوبار میشه انتخاب کرد ولی فقط تعداد" +
                                             "\nستاره‌های بیشتر نسبت به بیشترین بازیکن قبلی" +
                                             "\nحساب و به امتیاز گروه اضافه می‌شه (ستاره‌های کمرنگ" +
                                             "\nحساب نمی‌شه و فقط امتیازش به بازیکن داده می‌شه)" +
                                             "\nبازیکن می‌تونه دو موضوع یکسان هم انتخاب کنه.\n\n" +
                                             "سکه جایزه: بر اساس همه ستاره‌های کاربر حساب می‌شه\n" +
                                             "سکه تیم برنده: تعداد ستاره‌های بازیکن * {0}\n" +
                                             "سکه دو تیم مساوی: تعداد ستاره‌های بازیکن * {1}\n" +
                                             "سکه تیم بازنده: تعداد ستاره‌های بازیکن * {2}";

		/// <summary>
		/// {0} to {3} are the coins per correct answer for a win, a tie, a loss and a timeout, in
		/// that order. The 12-hour limit for taking a turn is written into the text, not passed in.
		/// </summary>
		public const string ScoreGameRules = "به ازای هر جواب درست: \nبرد: {0} \nمساوی: {1} \nباخت: {2} \nاتمام وقت: {3} \nاگه نوبتت رو تا 12 ساعت بازی نکنی زمانت تمام میشه";

		/// <summary>
		/// Nine placeholders: {0} to {2} are the first- to third-place coins of the daily league,
		/// {3} to {5} those of the weekly league and {6} to {8} those of the monthly league.
		/// string.Format therefore needs nine arguments in that order, and fewer throws
		/// FormatException. Each line after the first starts with \n and a space.
		/// </summary>
		public const string LeagueRules = "1. بر اساس برد و باخت‌های بازی امتیازی " +
										  "\n هر کاربر می‌باشد " +
										  "\n 2. برآینده بردو باخت‌های کاربران امتیاز لیگ " +
										  "\n را تشکیل میدهد " +
										  "\n 3. مجموع امتیازات لیگ در پایان روز، هفته و ماه، " +
										  "\n برندگان لیگ را مشخص میکند " +
										  "\n 4. درصورت تساوی امتیاز لیگ دو کاربر، " +
										  "\n کاربری که تعداد بازی کمتر و جواب درست بیشتر داده " +
										  "\n در رتبه بالاتر قرار می‌گیرد " +
										  "\n جوایز: " +
										  "\n نفر اول لیگ روزانه {0} سکه " +
										  "\n نفر دوم لیگ روزانه {1} سکه " +
										  "\n نفر سوم لیگ روزانه {2} سکه " +
										  "\n نفر اول لیگ هفتگی {3} سکه " +
										  "\n نفر دوم لیگ هفتگی {4} سکه " +
										  "\n نفر سوم لیگ هفتگی {5} سکه " +
										  "\n نفر اول لیگ ماهانه {6} سکه " +
										  "\n نفر دوم لیگ ماهانه {7} سکه " +
										  "\n نفر سوم لیگ ماهانه {8} سکه";

		public const string GroupGameRulesTitle = "قوانین بازی گروهی";

		public const string ScoreGameRulesTitle = "قوانین سکه بازی امتیازی";

		public const string LeagueRulesTitle = "لیگ";
        #endregion


        #region GroupGame

        public const string GroupGameStarted = "بازی گروهی آغاز شد";
        
        public const string GroupGameSearchCancelledAlready = "کاربر دیگه‌ای جستجوی بازی گروهی رو لغو کرده";

        public const string GroupGameSearchStarted = "کاربر دیگه‌ای جستجوی بازی گروهی رو شروع کرده";

        public const string GroupGameWon = "بردین";

        public const string GroupGameTied = "برابر";

        public const string GroupGameLost = "باختین";
        
        public const string YouPlayedAllYourRoundsAlready = "تو همه نوبتهای خودت رو بازی کردی";

        public const string InvalidUserInGroupGame = "یکی از کاربرها مجاز به بازی گروهی نیست";

        /// <summary>
        /// {0} is the required number of participants for a group game.
        /// </summary>
        public const string InvalidNumberOfParticipants = "تعداد افرادی که برای شرکت در بازی گروهی انتخاب کردی باید {0} باشه";

        public const string NotAllowedViewingUnfinishedRound =
            "نمیشه بازی ناتمام رو ببینی";

        public const string BothSideShouldFinishRound =
            "برای دیدن نتیجه این نوبت باید هر دو طرف بازی کنند";
        #endregion


        #region GroupBoard

        public const string NoItemsToShow = "موردی برای نمایش وجود نداره";
        #endregion


        #region GroupBrowser
        /// <summary>
        /// {0} is the member's name and {1} the new role; the text reads as {0} became {1}.
        /// </summary>
        public const string ChangeRole =
            "{0} {1} شد";
        #endregion


        #region GroupDonation
        public const string DonationCapacityReached =
            "ظرفیت اهدا پر شده";
        #endregion


        #region Sticker
        public const string StickerDialogBox = "StickerDialogBox";
        #endregion
        
        
        #region GroupJoiningState
        public const string YouAreNotInGroup =
            "عضویتت در گروه لغو شده";

        public const string YouAreInAnotherGroup =
            "درخواست قبلیت برای عضویت به گروه پذیرفته شد";

        public const string JoineeIsInGroupAlready =
            "عضویت {0} قبلا تایید شده";

        public const string JoineeIsInAnotherGroup =
            "{0} در گروه دیگری است";

        /// <summary>
        /// Ends with a colon and a space, so donor names appended directly after it stay separated
        /// from the label.
        /// </summary>
        public const string Donors = "اهدا کنندگان: ";
        public const string YourJoiningRequestAccepted = "درخواست عضویتت در گروه پذیرفته شد";
        #endregion


        #region GroupCreation
        public const string FillTitleField =
            "عنوان گروه رو وارد کن";
        #endregion


        #region GroupSearch
        public const string FillNecessaryFields =
            "حداقل یکی از فیلدهای جستجو را پر کن";
        #endregion


        #region Profile
        /// <summary>
        /// Second Profile region; repeating a region name has no effect on compilation.
        /// </summary>
        public const string FillAllFields =
            "همه فیلدها رو پر کن";
        #endregion


        #region News
        public const string NewsDialogBox = "NewsDialogBox";
        #endregion


        #region Ranking
        public const string RankingDialogBox = "RankingDialogBox";
        #endregion

        #region ReferralReward
        public const string SuccessfulRedeem = "تبریک!";
        #endregion


        #region Setting
        public const string ChangeDisplayNameSuccessful = "نام شما تغییر کرد";
        #endregion


        #region Review
        public const string ReviewDialogBox = "ReviewDialogBox";
        #endregion
        
        #region RewardDailyDialogBox
        public const string DailyRewardDialogBox = "DailyRewardDialogBox";

        public const string DailyRewardDialogBoxTitle = "جایزه روزانه";

        public const string DailyRewardTimeIsUp =
            "زمان دریافت جایزه تموم شد";
        #endregion


        #region Audio
        /// <summary>
        /// Audio keys in which each value is identical to its constant's name, so renaming a
        /// constant without its value leaves the key unchanged.
        /// </summary>
        public const string AudioBackgroundMusic =
            "AudioBackgroundMusic";

        public const string AudioGameBackgroundMusic =
            "AudioGameBackgroundMusic";

        public const string AudioBack = "AudioBack";

        public const string AudioBuy = "AudioBuy";

        public const string AudioCard = "AudioCard";

        public const string AudioClick = "AudioClick";

        public const string AudioClock = "AudioClock";

        public const string AudioEndOfTime = "AudioEndOfTime";

        public const string AudioFalse = "AudioFalse";

        public const string AudioLevelUp = "AudioLevelUp";

        public const string AudioLose = "AudioLose";

        public const string AudioNews = "AudioNews";

        public const string AudioTrue = "AudioTrue";

        public const string AudioWin = "AudioWin";

        public const string AudioSliderActivate = "AudioSliderActivate";

        public const string AudioSliderDeactivate = "AudioSliderDeactivate";
        
        public const string AudioMemoryWheelMoveItem = "AudioMemoryWheelMoveItem";
        #endregion
        
        
        #region Chat
        public const string WantToEnableChat = "گفتگو برای تو غیر فعاله.\nمی‌خوای فعال بشه؟";
        public const string BlockChat = "مسدود کردن";
        public const string UnblockChat = "آزاد کردن";
        public const string BlockChatByServer = "گفتگوی شما بخاطر رفتار نامناسب مسدود شده";
        public const string ReportUser = "میخوای این کاربر رو گزارش کنی؟";
        public const string ReportedUserAlready = "قبلا این کاربر رو گزارش کردی!";
        #endregion

        
        #region ContactUsDialogBox

        /// <summary>
        /// The minimum of two characters is written into the text, not passed in.
        /// </summary>
        public const string RequiredLengthIsTwo = "حداقل دو کاراکتر وارد کن";
        #endregion


        #region Question

        public const string ComingSoon = "به زودی";

        public const string NextVersion = "نسخه بعد";

        public const string TimeIsOver = "زمانت تموم شد";
        #endregion


        #region Requirement

        /// <summary>
        /// Requirement messages, where {0} is the required level for the user, for the competitor,
        /// for creating a group or for donating; MaximumDonate has no placeholder.
        /// </summary>
        public const string MinimumLevelToChat = "برای گفتگو باید سطحت {0} باشه";
        
        public const string CompetitorMinimumLevelToChat = "برای گفتگو باید سطح حریفت {0} باشه";

        public const string MinimumLevelToCreateGroup = "برای ساخت گروه باید سطحت {0} باشه";

        public const string MaximumDonate = "امروز دیگه نمیتونی به این شخص اهدا کنی";

        public const string InsufficientLevelToDonate = "برای اهدا باید سطحت {0} باشه";
        #endregion


        #region Security
        public const string CanNotLoginSimultaneously =
            "امکان ورود همزمان دو کاربر با یک حساب وجود نداره";

        public const string CanNotRunOnEmulator =
            "نمی‌تونی بازی رو روی شبیه ساز اجرا کنی";

		public const string IsNotGenuine =
			"لطفا نسخه اصلی را اجرا کنید";
		#endregion
        
        
        #region Reward

        public const string GameGroupReward = "جایزه تو: {0} سکه";
        #endregion
        
        
        #region GameAnalytics
        
        /// <summary>
        /// ASCII analytics names for currencies, item types and purchase packs. GA_CurrencyUnit
        /// holds IRR, the ISO 4217 code for the Iranian rial, while CurrencyUnit above labels
        /// prices in toman.
        /// </summary>
        public const string GA_Currency_Coin = "Coin";
        public const string GA_ItemType_Avatar = "Avatar";
        public const string GA_ItemType_Purchase = "Purchase";
        public const string GA_ItemType_Help = "Help";
        public const string GA_ItemType_ExtraTime = "ExtraTime";
        public const string GA_CurrencyUnit = "IRR";
        public const string GA_CartType = "Shop";
        
        public const string GA_OneTimeOffer_Coin = "OneTimeOffer_Coin";
        public const string GA_OneTimeOffer_Energy = "OneTimeOffer_Energy";
        public const string GA_OneTimeOffer_Vip = "OneTimeOffer_Vip";
        public const string GA_OneTimeOffer_Sticker = "OneTimeOffer_Sticker";
        public const string GA_CoinPack = "CoinPack";
        public const string GA_EnergyPack = "EnergyPack";
        public const string GA_VipPack = "VipPack";
        public const string GA_StickerPack = "StickerPack";
        
        /// <summary>
        /// First-run step names, each made of two parts joined by a colon; the colon is part of
        /// each value.
        /// </summary>
        public const string GA_FirstTimeRun_StartupUI = "FirstTimeRun:StartupUI";
        public const string GA_FirstTimeRun_StartupData = "FirstTimeRun:StartupData";
        public const string GA_FirstTimeRun_GameHub = "FirstTimeRun:GameHub";
        public const string GA_FirstTimeRun_HomePageUI = "FirstTimeRun:HomePageUI";
        #endregion
    }
}
