/*
 * Holds the program's interface text in static fields of StringTable, each filled by calling a
 * StringResources getter. Constructing a StringTable assigns the scalar strings, every string list
 * and jagged group, and SettingsStore. Until then those fields are null. DefaultLabels,
 * FallbackLabels and Registry are filled when the type is first initialised instead.
 * ApplyPresetFields copies one of three sets of strings into HudRenderer's static text fields,
 * chosen by an integer. LoadFromReader and LoadOptionalFiles add string, array and nested-array
 * entries to the shared Registry from resource readers, and small helpers capitalise text or fill
 * the placeholders of TokenTemplate.
 */
namespace Network
{
    using App.Localization;
    using Core;
    using Game;
    using UnityEngine;

    /// <summary>
    /// StringTable mixes instance methods with static storage. The constructor, LoadFromReader,
    /// LoadOptionalFiles and the group getters need an instance, but every field they read or write
    /// is static, so all instances share one set of data. Building a second instance runs the
    /// constructor again and replaces each array and the SettingsStore with new objects. Any
    /// reference a caller took earlier keeps pointing at the old array, while the fields point at
    /// the new one.
    /// </summary>
    public class StringTable
    {
        /// <summary>
        /// Scalar interface strings. The constructor assigns each one from a StringResources
        /// getter. A field it does not assign keeps C#'s default of null, and every field reads
        /// null if it is used before any StringTable has been constructed. Several fields are
        /// filled from the same getter, so changing one resource can change several labels at once.
        /// Reading the constructor, not the field name, is the way to know which resource a field
        /// actually holds.
        /// </summary>
        public static string Text001,
        Text002,
        Text003,
        Text004,
        Accept,
        Cancel,
        Text007,
        Text008,
        Text009,
        WatchCaption,
        StartCaption,
        ReadyCaption,
        LeaveCaption,
        Text014,
        Text015,
        Text016,
        Text017,
        LeaveConfirm,
        Text019,
        Text020,
        Text021,
        Text022,
        Text023,
        Text024,
        Text025,
        Text026,
        Text027,
        Text028,
        Text029,
        Text030,
        Text031,
        Text032,
        Text033,
        Text034,
        Text035,
        NotAllReadyMessage,
        Text037,
        AmountPrompt,
        Text039,
        SentText,
        Text041,
        Text042,
        Text043,
        Text044,
        FinishedText,
        Text046,
        Text047,
        Text048,
        Text049,
        DefaultName,
        Text051,
        Text052,
        Text053,
        Text054,
        ErrorText,
        Text056,
        Text057,
        Text058,
        Text059,
        Text060,
        InputPrompt,
        Text062,
        InputTitle,
        Text064,
        Text065,
        Text066,
        Text067,
        Text068,
        Text069,
        Text070,
        Text071,
        Text072,
        Text073,
        Text074,
        Text075,
        Text076,
        Text077,
        QuantityLabel,
        Text079,
        Text080,
        Text081,
        Text082,
        Text083,
        Text084,
        Text085,
        Text086,
        Text087,
        Text088,
        Text089,
        Text090,
        Text091,
        Text092,
        Text093,
        Text094,
        PriceLabel,
        CraftTimeLabel,
        Text097,
        Text098,
        Text099,
        Text100,
        Text101,
        Text102,
        Text103,
        Text104,
        Text105,
        Text106,
        Text107,
        Text108,
        Text109,
        Text110,
        Text111,
        Text112,
        Text113,
        Text114,
        Text115,
        Text116,
        Text117,
        MessageSuffix,
        MessagePrefix,
        CompletedLabel,
        Text121,
        Text122,
        Text123,
        Text124,
        Text125,
        Text126,
        Text127,
        Text128,
        Text129,
        Text130,
        TextInputId,
        Text132,
        Text133,
        Text134,
        Text135,
        Text136,
        Text137,
        Text138,
        Text139,
        Text140,
        Text141,
        Text142,
        Text143,
        Text144,
        Text145,
        Text146,
        Text147,
        Text148,
        Text149,
        Text150,
        Text151,
        Text152,
        Text153,
        Text154,
        Text155,
        Text156,
        Text157,
        Text158,
        Text159,
        Text160,
        Text161,
        Text162,
        Text163,
        Text164,
        Text165,
        Text166,
        Text167,
        Text168,
        Text169,
        Text170,
        Text171,
        Text172,
        Text173,
        Text174,
        Text175,
        Text176,
        Text177,
        Text178,
        Text179,
        Text180,
        Text181,
        Text182,
        Text183,
        Text184,
        Text185,
        Text186,
        ItemUpLabel,
        Text188,
        Text189,
        Text190,
        Text191,
        Text192,
        Text193,
        Text194,
        Text195,
        Text196,
        Text197,
        Text198,
        Text199,
        Text200,
        Text201,
        Text202,
        Text203,
        Text204,
        Text205,
        Text206,
        Text207,
        Text208,
        Text209,
        Text210,
        Text211,
        Text212,
        Text213,
        Text214,
        Text215,
        Text216,
        Text217,
        Text218,
        GoText,
        SkipText,
        Text221,
        WatchText,
        ConfirmText,
        Text224,
        Text225,
        Text226,
        OkLabel,
        Text228,
        Text229,
        Text230,
        RewardLabel,
        Text232,
        Text233,
        Text234,
        Text235,
        Text236,
        Text237,
        Text238,
        Text239,
        Text240,
        Text241,
        Text242,
        Text243,
        Text244,
        Text245,
        Text246,
        Text247,
        Text248,
        Exit,
        Text250,
        Close,
        Retry,
        DragHint,
        RoundStart,
        Text255,
        RoundFailed,
        Text257,
        Text258,
        Ok,
        Text260,
        Text261,
        Text262,
        NameLabel,
        ScoreLabel,
        Text265,
        Text266,
        Text267,
        Text268,
        Text269,
        Text270,
        Text271,
        Text272,
        Text273,
        Text274,
        Text275,
        Text276,
        Text277,
        Text278,
        Text279,
        Text280,
        Text281,
        Text282,
        Text283,
        Text284,
        Text285,
        Text286,
        Text287,
        Text288,
        Text289,
        Text290,
        Text291,
        ShopTitle,
        RequirementsLabel,
        Text294,
        Text295,
        RewardsLabel,
        Text297,
        Text298,
        DaysSuffix,
        Text300,
        HelpText,
        Text302,
        OptionsTitle,
        FirstFieldLabel,
        Text305,
        Text306,
        Text307,
        SenderLabel,
        Text309,
        Text310,
        Text311,
        Text312,
        Text313,
        Text314,
        Text315,
        Text316,
        Text317,
        MessageLabel,
        MessageHint,
        Text320,
        Text321,
        CheckboxLabel,
        SendLabel,
        Text324,
        Text325,
        Text326,
        Text327,
        Text328,
        Text329,
        Text330,
        Text331,
        Text332,
        Text333,
        Text334,
        Text335,
        Text336,
        Text337,
        Text338,
        Text339,
        FreeLabel,
        Text341,
        Text342,
        Text343,
        Text344,
        ResultTitle,
        Text346,
        Text347,
        CostLabel,
        NothingFound,
        Text350,
        Text351,
        Text352,
        Text353,
        Text354,
        Text355,
        Text356,
        Text357,
        Text358,
        Text359,
        Text360,
        Text361,
        Text362,
        Text363,
        Text364,
        PurchaseFailedMessage,
        Text366,
        Text367,
        Text368,
        Text369,
        Text370,
        Text371,
        Text372,
        Text373,
        Text374,
        Text375,
        Text376,
        Text377,
        Text378,
        Text379,
        Text380,
        Text381,
        Text382,
        ChangeLanguagePrompt,
        OkText,
        Text385,
        Text386,
        Text387,
        Text388,
        Text389,
        SettingsTitle,
        Text391,
        Text392,
        Text393,
        FirstValueName,
        SecondValueName,
        ValueFieldLabel,
        SkipLabel,
        SkipConfirm,
        LoadingText,
        Text400,
        Text401,
        Text402,
        TipText,
        Text404,
        Text405,
        Text406,
        Text407,
        Text408,
        Text409,
        Text410,
        Text411,
        OtherCategoryName,
        Text413,
        Category10Name,
        Text415,
        Category20Name,
        Category30Name,
        Category40Name,
        Text419,
        Category50Name,
        Category60Name,
        SlotLabel,
        Text423,
        ReplacePrompt,
        ConfirmPrefix,
        RefreshPrompt,
        CurrencyDiamond,
        UseSlotPrompt,
        Text429,
        TotalLabel,
        CurrencyGold,
        SlotExpandText,
        SlotCostText,
        CurrencyGems,
        RemainingText,
        LabelSlot,
        PanelTitle,
        CraftLabel,
        CollectLabel,
        TimeUnit,
        TypeOnePrefix,
        TypeTwoPrefix,
        NotEnoughText,
        Text444,
        SelectSlotFirst,
        SlotBusy,
        ConfirmCancelText,
        Text448,
        YesText,
        NoText,
        SlotButtonLabel,
        UnlockLabel,
        HintFirstSlots,
        HintMoreSlots,
        Text455,
        HintAllUnlocked,
        CraftReadyPrefix,
        LabelSpin,
        LabelContinue,
        LabelBack,
        LabelRetry,
        LabelAutoSpin,
        LabelStopAuto,
        LabelSkip,
        MessageAutoSpinStopped,
        MessageSpinInProgress,
        KeywordRare,
        LabelDescription,
        Text469,
        UnitCoins,
        Text471,
        UnitExperience,
        LabelSlotTitle,
        UnitGems,
        UnitGemsShort,
        Text476,
        ButtonLabel,
        Text478,
        LabelOwner,
        LabelTotal,
        LabelConfirm,
        Text482,
        TradeLabel,
        LockLabel,
        Text485,
        OfferLabel,
        CancelTradePrompt,
        YesLabel,
        NoLabel,
        Text490,
        TradeNotReadyMessage,
        QuantityPromptStart,
        QuantityPromptEnd,
        AmountLabel,
        TradePrompt,
        LargeTradePrompt,
        EnterAmountTitle,
        EnterPriceTitle,
        SelectItemFirst,
        ConfirmLabel,
        CancelLabel,
        CloseLabel,
        EventTitle,
        EventTimeLabel,
        Text505,
        Text506,
        Text507,
        Text508,
        Text509,
        Text510,
        Text511,
        Text512,
        Text513,
        Text514,
        Text515,
        Text516,
        Text517,
        Text518,
        Text519,
        Text520,
        Text521,
        Text522,
        Text523,
        Text524,
        Text525,
        Text526,
        Text527,
        EventRunning,
        EventEnded,
        Text530,
        Text531,
        Text532,
        Text533,
        Text534,
        ChatCaption,
        KickCaption,
        IdleCaption,
        UnreadyCaption,
        LeaveText,
        SettingsText,
        Text541,
        MessageText,
        ResetText,
        StartGameText,
        RefreshText,
        ReloadText,
        InfoText,
        ReadyText,
        LeftSuffix,
        CreditsSuffix,
        FirstRunTip,
        BetText,
        CloseText,
        Text554,
        NextText,
        EatText,
        DrawCardText,
        ShowText,
        TooManyDiscardText,
        NothingSelectedText,
        CannotDiscardText,
        DiscardFailedText,
        NotYourTurnText,
        LayDownFailedText,
        TooManySelectedText,
        SelectMoreText,
        CannotEatText,
        SelectLabel,
        ConfirmPrizePrompt,
        Text570,
        Text571,
        CancelSwapText,
        EndTurnText,
        MoveMadeLeaveText,
        Text575,
        Text576,
        Text577,
        Text578,
        NoMoveLeaveText,
        Text580,
        Text581,
        Text582,
        EventLimitLabel,
        Text584,
        Text585,
        Text586,
        Text587,
        EventCountLabel,
        EventDescriptionLabel,
        JoinLabel,
        Text591,
        Text592,
        TokenTemplate,
        Text594,
        EventRewardLabel,
        Text596,
        EventRewardRunning,
        Text598,
        Text599,
        EventCostLabel;
        /// <summary>
        /// One-dimensional string lists, each given a fixed length between two and nine entries by
        /// the constructor. The meaning of each entry rests only on its position. Inserting,
        /// removing or reordering an element in an initializer shifts every later index for any
        /// code that reads these lists by number. Some lists repeat a getter at two positions or
        /// share getters with other lists, so equal text at two indices is expected.
        /// </summary>
        public static string[]
        ValueSetA,
        ValueSetB,
        ValueSetC,
        ValueSetD,
        ValueSetF,
        ValueSetG,
        ValueSetH,
        ValueSetI,
        StatLabels,
        ValueSetK,
        ValueSetL,
        ValueSetM,
        ValueSetN,
        ValueSetO,
        ItemBoxTitles,
        ValueSetQ,
        ValueSetR,
        ValueSetS,
        ValueSetT,
        LevelPrefixes,
        ValueSetV,
        ValueSetE,
        ValueSetW,
        ValueSetX,
        ValueSetY,
        ValueSetZ,
        ValueSetAA,
        InfoLabels,
        HandKindNames;
        /// <summary>
        /// Jagged group whose three rows each hold two entries. GetString303 appears in every row:
        /// first in the first two rows and second in the third.
        /// </summary>
        public static string[][] TripleGroups;
        /// <summary>
        /// Seven rows of three or four entries. Code that walks a row must read its Length rather
        /// than assume a fixed width.
        /// </summary>
        public static string[][] MappedGroups;
        /// <summary>
        /// Two rows of two entries. The second slot of both rows comes from GetString5, so only the
        /// first slot tells the rows apart.
        /// </summary>
        public static string[][] PairedGroups;
        /// <summary>
        /// Eight further scalar strings. The constructor assigns them out of declaration order,
        /// ExtraText7 first and ExtraText8 last, which has no effect because no assignment reads
        /// another of them.
        /// </summary>
        public static string ExtraText1,
        ExtraText2,
        ExtraText3,
        ExtraText4,
        ExtraText5,
        ExtraText6,
        ExtraText7,
        ExtraText8;
        /// <summary>
        /// Jagged groups returned unchanged by the Get…Groups and Get…Pairs instance getters below.
        /// Each is rebuilt as a new array by every constructor call. Row lengths differ within most
        /// of these groups, for example four then two in PrimaryGroups, so row width cannot be
        /// assumed from a group's name.
        /// </summary>
        public static string[][] PrimaryGroups;
        public static string[][] SecondaryPairs;
        public static string[][] SingleGroups;
        public static string[][] SecondaryGroups;
        public static string[][] TertiaryGroups;
        public static string[][] QuaternaryGroups;
        public static string[][] SeptenaryGroups;
        public static string[][] OctonaryGroups;
        /// <summary>
        /// Single-entry list returned by GetNames, filled from GetString466 by the constructor.
        /// </summary>
        public static string[] Names;
        /// <summary>
        /// Maps numeric keys, stored as their decimal text such as "9" or "28", to strings. The
        /// constructor creates a fresh HashStore each time it runs, so entries put in by other code
        /// before a later construction are lost with the old store.
        /// </summary>
        public static HashStore SettingsStore;
        /// <summary>
        /// Built by a static field initializer, so it exists once the type is initialised, even
        /// before any constructor call, and a new instance does not rebuild it. GetDefaultLabel
        /// indexes it with GameScreen.HintLevel, so only levels 0, 1 and 2 select a label. Any
        /// other level throws IndexOutOfRangeException.
        /// </summary>
        public static string[] DefaultLabels = {
            StringResources.GetString1134(),
            StringResources.GetString1135(),
            StringResources.GetString1136()
        };
        /// <summary>
        /// Uses the same two getters as DefaultLabels positions 1 and 2, so FallbackLabels[0]
        /// matches DefaultLabels[1] and FallbackLabels[1] matches DefaultLabels[2]. Like
        /// DefaultLabels, it is set once at type initialisation.
        /// </summary>
        public static string[] FallbackLabels = {
            StringResources.GetString1135(),
            StringResources.GetString1136()
        };
        /// <summary>
        /// Fills the static tables in one pass: jagged groups first, then the string lists and
        /// SettingsStore, then the scalar strings. Nearly every assignment is independent, so the
        /// order only matters where a value is built from another field or where a field is
        /// assigned twice, in which case the later assignment is the one left after construction.
        /// Each call allocates new arrays, so running it again gives callers fresh objects rather
        /// than changing the ones they already hold.
        /// </summary>
        public StringTable()
        {
            // Rows one and two share their first two entries (GetString284, GetString285) and
            // differ only in the third. Rows three and four likewise share GetString288 and
            // GetString289. Row five uses those two in swapped order. Rows six and seven carry
            // four entries. Text014 and Text015 are later filled from GetString288 and
            // GetString289, and Text392 and Text393 from the first two getters of row six, so
            // these scalars repeat group text.
            MappedGroups = new string[][] {
                new string[] { StringResources.GetString284(), StringResources.GetString285(), StringResources.GetString286() },
                new string[] { StringResources.GetString284(), StringResources.GetString285(), StringResources.GetString287() },
                new string[] { StringResources.GetString288(), StringResources.GetString289(), StringResources.GetString290() },
                new string[] { StringResources.GetString288(), StringResources.GetString289(), StringResources.GetString291() },
                new string[] { StringResources.GetString289(), StringResources.GetString288(), StringResources.GetString292() },
                new string[] { StringResources.GetString293(), StringResources.GetString294(), StringResources.GetString295(), StringResources.GetString296() },
                new string[] { StringResources.GetString297(), StringResources.GetString298(), StringResources.GetString299(), StringResources.GetString300() }
            };
            PairedGroups = new string[][] {
                new string[] { StringResources.GetString301(), StringResources.GetString5() },
                new string[] { StringResources.GetString302(), StringResources.GetString5() }
            };
            // Every row here has two entries despite the field's name. GetString303 is also the
            // source of Text177, and GetString306 of Text255, so those scalars repeat text from
            // this group.
            TripleGroups = new string[][] {
                new string[] { StringResources.GetString303(), StringResources.GetString304() },
                new string[] { StringResources.GetString303(), StringResources.GetString305() },
                new string[] { StringResources.GetString306(), StringResources.GetString303() }
            };
            // ValueSetB's four getters partly recur elsewhere: GetString307 and GetString308 start
            // ValueSetE, and GetString308 also ends ValueSetD.
            ValueSetB = new string[] { StringResources.GetString307(), StringResources.GetString308(), StringResources.GetString309(), StringResources.GetString310() };
            ValueSetC = new string[] { StringResources.GetString311(), StringResources.GetString312(), StringResources.GetString313() };
            ValueSetD = new string[] { StringResources.GetString314(), StringResources.GetString308() };
            // Five entries: the first two of ValueSetB, then the first two of ValueSetC, then
            // GetString315, which ValueSetR also uses at index 1.
            ValueSetE = new string[] { StringResources.GetString307(), StringResources.GetString308(), StringResources.GetString311(), StringResources.GetString312(), StringResources.GetString315() };
            ValueSetA = new string[] { StringResources.GetString316(), StringResources.GetString317(), StringResources.GetString318() };
            ValueSetF = new string[] { StringResources.GetString319(), StringResources.GetString320(), StringResources.GetString321(), StringResources.GetString322() };
            LevelPrefixes = new string[] { StringResources.GetString323(), StringResources.GetString324(), StringResources.GetString325(), StringResources.GetString326() };
            // The last two entries both come from GetString5, the same getter CapitalizeWord
            // compares against and the one used for Text379 and PairedGroups' second column.
            ValueSetT = new string[] { StringResources.GetString327(), StringResources.GetString328(), StringResources.GetString5(), StringResources.GetString5() };
            // Nine entries in which GetString335 sits at index 6 and again at index 8. Indices 1
            // and 3 to 7 share getters with SettingsStore values below and with preset 0 of
            // ApplyPresetFields.
            ValueSetV = new string[] {
                StringResources.GetString329(),
                StringResources.GetString330(),
                StringResources.GetString331(),
                StringResources.GetString332(),
                StringResources.GetString333(),
                StringResources.GetString334(),
                StringResources.GetString335(),
                StringResources.GetString336(),
                StringResources.GetString335()
            };
            // New store on every construction. The seven keys are the integers 9, 11, 13, 17, 23,
            // 25 and 28 turned to text with ToString, so lookups must use the same decimal text.
            // Six of the seven values reuse getters from ValueSetV (330, 332, 333, 334, 335 and
            // 336); the value for key 28 comes from GetString337, which appears nowhere else here.
            SettingsStore = new HashStore();
            // Key 9 gets GetString332, the getter at ValueSetV index 3. Keys 11, 13, 17, 23 and 25
            // below map likewise to ValueSetV indices 5, 1, 6, 4 and 7.
            SettingsStore.Set(9.ToString(), StringResources.GetString332());
            SettingsStore.Set(11.ToString(), StringResources.GetString334());
            SettingsStore.Set(13.ToString(), StringResources.GetString330());
            SettingsStore.Set(17.ToString(), StringResources.GetString335());
            SettingsStore.Set(23.ToString(), StringResources.GetString333());
            SettingsStore.Set(25.ToString(), StringResources.GetString336());
            SettingsStore.Set(28.ToString(), StringResources.GetString337());
            ValueSetO = new string[] { StringResources.GetString338(), StringResources.GetString339(), StringResources.GetString340() };
            ValueSetQ = new string[] { StringResources.GetString341(), StringResources.GetString342(), StringResources.GetString343(), StringResources.GetString344(), StringResources.GetString345(), StringResources.GetString346() };
            // Three entries. The middle one is GetString315, shared with ValueSetE, and the last
            // is GetString348, which Text160 also uses.
            ValueSetR = new string[] { StringResources.GetString347(), StringResources.GetString315(), StringResources.GetString348() };
            ValueSetS = new string[] { StringResources.GetString349(), StringResources.GetString350() };
            ItemBoxTitles = new string[] { StringResources.GetString351(), StringResources.GetString352() };
            ValueSetN = new string[] { StringResources.GetString353(), StringResources.GetString354(), StringResources.GetString355(), StringResources.GetString356(), StringResources.GetString357() };
            StatLabels = new string[] { StringResources.GetString358(), StringResources.GetString359(), StringResources.GetString360() };
            // Seven consecutive getters, 361 through 367, one per index from 0 to 6.
            InfoLabels = new string[] {
                StringResources.GetString361(),
                StringResources.GetString362(),
                StringResources.GetString363(),
                StringResources.GetString364(),
                StringResources.GetString365(),
                StringResources.GetString366(),
                StringResources.GetString367()
            };
            // Seven entries, one per named hand getter, in the order single, straight, pair,
            // triple, three pairs, four pairs, four of a kind. The index a caller uses picks the
            // hand name, so this order is the mapping between hand kind numbers and text.
            HandKindNames = new string[] { StringResources.GetHandSingle(), StringResources.GetHandStraight(), StringResources.GetHandPair(), StringResources.GetHandTriple(), StringResources.GetHandThreePairs(), StringResources.GetHandFourPairs(), StringResources.GetHandFourOfAKind() };
            ValueSetK = new string[] { StringResources.GetString368(), StringResources.GetString369(), StringResources.GetString370(), StringResources.GetString371(), StringResources.GetString372(), StringResources.GetString373(), StringResources.GetString374(), StringResources.GetString375() };
            ValueSetL = new string[] { StringResources.GetString376(), StringResources.GetString377(), StringResources.GetString378(), StringResources.GetString379(), StringResources.GetString380() };
            // ValueSetI starts with GetString381, the same getter that fills Text266, and its
            // GetString382 at index 1 is reused at index 0 of ValueSetM.
            ValueSetI = new string[] { StringResources.GetString381(), StringResources.GetString382(), StringResources.GetString383(), StringResources.GetString384() };
            ValueSetG = new string[] { StringResources.GetString385(), StringResources.GetString386() };
            ValueSetH = new string[] { StringResources.GetString387(), StringResources.GetString388() };
            ValueSetM = new string[] { StringResources.GetString382(), StringResources.GetString389(), StringResources.GetString390(), StringResources.GetString391() };
            ValueSetW = new string[] { StringResources.GetString392(), StringResources.GetString393() };
            ValueSetX = new string[] { StringResources.GetString394(), StringResources.GetString395() };
            // Six entries with GetString396 at both index 0 and index 3, so those two positions
            // always show identical text.
            ValueSetY = new string[] { StringResources.GetString396(), StringResources.GetString397(), StringResources.GetString398(), StringResources.GetString396(), StringResources.GetString399(), StringResources.GetString400() };
            ValueSetZ = new string[] { StringResources.GetString401(), StringResources.GetString402() };
            ValueSetAA = new string[] { StringResources.GetString403(), StringResources.GetString404() };
            // First row has four entries, the remaining four rows two each, drawn from consecutive
            // getters 405 to 416.
            PrimaryGroups = new string[][] {
                new string[] { StringResources.GetString405(), StringResources.GetString406(), StringResources.GetString407(), StringResources.GetString408() },
                new string[] { StringResources.GetString409(), StringResources.GetString410() },
                new string[] { StringResources.GetString411(), StringResources.GetString412() },
                new string[] { StringResources.GetString413(), StringResources.GetString414() },
                new string[] { StringResources.GetString415(), StringResources.GetString416() }
            };
            // Two rows of two entries each, from getters 417 to 420. GetSecondaryPairs returns
            // this array itself.
            SecondaryPairs = new string[][] {
                new string[] { StringResources.GetString417(), StringResources.GetString418() },
                new string[] { StringResources.GetString419(), StringResources.GetString420() }
            };
            // First row holds two entries and each of the other seven rows holds one, so only row
            // 0 has an index 1.
            SingleGroups = new string[][] {
                new string[] { StringResources.GetString421(), StringResources.GetString422() },
                new string[] { StringResources.GetString423() },
                new string[] { StringResources.GetString424() },
                new string[] { StringResources.GetString425() },
                new string[] { StringResources.GetString426() },
                new string[] { StringResources.GetString427() },
                new string[] { StringResources.GetString428() },
                new string[] { StringResources.GetString429() }
            };
            // Two rows of two entries, getters 430 to 433, returned as-is by GetSecondaryGroups.
            SecondaryGroups = new string[][] {
                new string[] { StringResources.GetString430(), StringResources.GetString431() },
                new string[] { StringResources.GetString432(), StringResources.GetString433() }
            };
            // Three rows of two entries, getters 434 to 439, returned as-is by GetTertiaryGroups.
            TertiaryGroups = new string[][] {
                new string[] { StringResources.GetString434(), StringResources.GetString435() },
                new string[] { StringResources.GetString436(), StringResources.GetString437() },
                new string[] { StringResources.GetString438(), StringResources.GetString439() }
            };
            // A group with one row holding one entry. Only QuaternaryGroups[0][0] is valid.
            QuaternaryGroups = new string[][] {
                new string[] { StringResources.GetString440() }
            };
            // Rows of three, two, two and two entries from getters 441 to 449.
            SeptenaryGroups = new string[][] {
                new string[] { StringResources.GetString441(), StringResources.GetString442(), StringResources.GetString443() },
                new string[] { StringResources.GetString444(), StringResources.GetString445() },
                new string[] { StringResources.GetString446(), StringResources.GetString447() },
                new string[] { StringResources.GetString448(), StringResources.GetString449() }
            };
            // Rows of six, two, two, three and three entries, from getters 450 to 465 taken in
            // sequence.
            OctonaryGroups = new string[][] {
                new string[] { StringResources.GetString450(), StringResources.GetString451(), StringResources.GetString452(), StringResources.GetString453(), StringResources.GetString454(), StringResources.GetString455() },
                new string[] { StringResources.GetString456(), StringResources.GetString457() },
                new string[] { StringResources.GetString458(), StringResources.GetString459() },
                new string[] { StringResources.GetString460(), StringResources.GetString461(), StringResources.GetString462() },
                new string[] { StringResources.GetString463(), StringResources.GetString464(), StringResources.GetString465() }
            };
            // Names always has length one after construction.
            Names = new string[] { StringResources.GetString466() };
            // From here on each scalar string takes one getter result. Most getters here are used
            // once, but several scalars reuse getters already used by the groups above or by other
            // scalars. Reading the getter number is the way to tell which fields always display
            // the same text.
            Text411 = StringResources.GetString467();
            Text001 = StringResources.GetString468();
            Text002 = StringResources.GetString469();
            Text003 = StringResources.GetString470();
            Text004 = StringResources.GetString471();
            Text007 = StringResources.GetString472();
            Text008 = StringResources.GetString473();
            Text009 = StringResources.GetString474();
            WatchCaption = StringResources.GetString475();
            StartCaption = StringResources.GetString476();
            ReadyCaption = StringResources.GetString477();
            LeaveCaption = StringResources.GetString478();
            // Text014 and Text015 reuse GetString288 and GetString289, the pair that opens
            // MappedGroups rows three and four.
            Text014 = StringResources.GetString288();
            Text015 = StringResources.GetString289();
            Text016 = StringResources.GetString479();
            Text017 = StringResources.GetString480();
            LeaveConfirm = StringResources.GetString481();
            Text019 = StringResources.GetString482();
            Text020 = StringResources.GetString483();
            Text021 = StringResources.GetString484();
            // Text344 and ResultTitle are assigned here, well before the surrounding numbered
            // fields. Field order in the declaration and in this constructor are independent, so
            // this placement has no effect on the values.
            Text344 = StringResources.GetString485();
            ResultTitle = StringResources.GetString486();
            Text022 = StringResources.GetString487();
            Text023 = StringResources.GetString488();
            Text024 = StringResources.GetString489();
            Text025 = StringResources.GetString490();
            Text026 = StringResources.GetString491();
            Text027 = StringResources.GetString492();
            Text028 = StringResources.GetString493();
            Text029 = StringResources.GetString494();
            Text030 = StringResources.GetString495();
            Text031 = StringResources.GetString496();
            Text032 = StringResources.GetString497();
            Text033 = StringResources.GetString498();
            Text034 = StringResources.GetString499();
            Text035 = StringResources.GetString500();
            NotAllReadyMessage = StringResources.GetString501();
            Text037 = StringResources.GetString502();
            AmountPrompt = StringResources.GetString503();
            Text039 = StringResources.GetString504();
            SentText = StringResources.GetString505();
            Text041 = StringResources.GetString506();
            Text042 = StringResources.GetString507();
            Text044 = StringResources.GetString508();
            FinishedText = StringResources.GetString509();
            // Text046 comes from GetString2, a getter outside the ascending run used by its
            // neighbours.
            Text046 = StringResources.GetString2();
            Text047 = StringResources.GetString510();
            Text048 = StringResources.GetString511();
            Text367 = StringResources.GetString512();
            Text368 = StringResources.GetString513();
            Text369 = StringResources.GetString514();
            Text370 = StringResources.GetString515();
            Text371 = StringResources.GetString516();
            Text372 = StringResources.GetString517();
            Text049 = StringResources.GetString518();
            DefaultName = StringResources.GetString519();
            Text051 = StringResources.GetString520();
            Text052 = StringResources.GetString521();
            Text053 = StringResources.GetString522();
            Text143 = StringResources.GetString523();
            Text054 = StringResources.GetString524();
            ErrorText = StringResources.GetString525();
            Text056 = StringResources.GetString526();
            Text057 = StringResources.GetString527();
            Text058 = StringResources.GetString528();
            Text125 = StringResources.GetString529();
            Text126 = StringResources.GetString530();
            Text127 = StringResources.GetString531();
            Text128 = StringResources.GetString532();
            Text059 = StringResources.GetString533();
            Text060 = StringResources.GetString534();
            InputPrompt = StringResources.GetString535();
            Text364 = StringResources.GetString536();
            PurchaseFailedMessage = StringResources.GetString537();
            Text062 = StringResources.GetString538();
            Text374 = StringResources.GetString539();
            Text376 = StringResources.GetString540();
            Text375 = StringResources.GetString541();
            Text377 = StringResources.GetString542();
            Text378 = StringResources.GetString543();
            InputTitle = StringResources.GetString544();
            Text289 = StringResources.GetString545();
            Text334 = StringResources.GetString546();
            Text337 = StringResources.GetString547();
            Text338 = StringResources.GetString548();
            Text064 = StringResources.GetString549();
            Text065 = StringResources.GetString550();
            Text066 = StringResources.GetString551();
            Text067 = StringResources.GetString552();
            // Text346 reads GetString545, the same getter as Text289 a few assignments earlier, so
            // the two always match.
            Text346 = StringResources.GetString545();
            Text347 = StringResources.GetString553();
            Text068 = StringResources.GetString554();
            Text070 = StringResources.GetString555();
            Text071 = StringResources.GetString556();
            Text072 = StringResources.GetString557();
            Text073 = StringResources.GetString558();
            Text074 = StringResources.GetString559();
            Text075 = StringResources.GetString560();
            Text076 = StringResources.GetString561();
            Text077 = StringResources.GetString562();
            QuantityLabel = StringResources.GetString563();
            Text079 = StringResources.GetString564();
            Text316 = StringResources.GetString565();
            Text294 = StringResources.GetString566();
            // Text080 and Text081 are assigned here and again near the end of the constructor from
            // GetString1035 and GetString1036. Because the later assignment runs last, those later
            // getters decide the values seen after construction.
            Text080 = StringResources.GetString567();
            // Text081 at this point reuses GetString488, the getter behind Text023, before the
            // final assignment replaces it.
            Text081 = StringResources.GetString488();
            Text093 = StringResources.GetString568();
            Text094 = StringResources.GetString569();
            PriceLabel = StringResources.GetString570();
            CraftTimeLabel = StringResources.GetString571();
            Text097 = StringResources.GetString572();
            Text098 = StringResources.GetString573();
            Text099 = StringResources.GetString574();
            Text100 = StringResources.GetString575();
            Text205 = StringResources.GetString576();
            Text206 = StringResources.GetString577();
            Text207 = StringResources.GetString578();
            Text208 = StringResources.GetString579();
            Text209 = StringResources.GetString580();
            RewardLabel = StringResources.GetString581();
            Text232 = StringResources.GetString582();
            Text043 = StringResources.GetString583();
            Text283 = StringResources.GetString584();
            Text069 = StringResources.GetString585();
            Text298 = StringResources.GetString586();
            Text331 = StringResources.GetString587();
            Text297 = StringResources.GetString588();
            Text582 = StringResources.GetString589();
            Text311 = StringResources.GetString590();
            Text312 = StringResources.GetString591();
            Text295 = StringResources.GetString592();
            Text339 = StringResources.GetString593();
            Text101 = StringResources.GetString594();
            Text233 = StringResources.GetString595();
            Text327 = StringResources.GetString596();
            Text332 = StringResources.GetString597();
            Text341 = StringResources.GetString598();
            Text317 = StringResources.GetString599();
            Text355 = StringResources.GetString600();
            Text356 = StringResources.GetString601();
            Text357 = StringResources.GetString602();
            Text361 = StringResources.GetString603();
            Text362 = StringResources.GetString604();
            Text359 = StringResources.GetString605();
            Text360 = StringResources.GetString606();
            Text358 = StringResources.GetString607();
            Text363 = StringResources.GetString608();
            Text335 = StringResources.GetString609();
            Text309 = StringResources.GetString610();
            Text380 = StringResources.GetString611();
            Text353 = StringResources.GetString612();
            Text102 = StringResources.GetString613();
            Text105 = StringResources.GetString614();
            Text106 = StringResources.GetString615();
            Text313 = StringResources.GetString616();
            Text314 = StringResources.GetString617();
            Text315 = StringResources.GetString618();
            Text326 = StringResources.GetString619();
            Text107 = StringResources.GetString620();
            Text108 = StringResources.GetString621();
            Text109 = StringResources.GetString622();
            Text110 = StringResources.GetString623();
            Text111 = StringResources.GetString624();
            Text112 = StringResources.GetString625();
            Text113 = StringResources.GetString626();
            Text114 = StringResources.GetString627();
            Text115 = StringResources.GetString628();
            Text116 = StringResources.GetString629();
            Text117 = StringResources.GetString630();
            MessageSuffix = StringResources.GetString631();
            MessagePrefix = StringResources.GetString632();
            // CompletedLabel reads GetString633, which Text201 and Text248 also read further down,
            // so all three show the same text.
            CompletedLabel = StringResources.GetString633();
            Text121 = StringResources.GetString634();
            Text122 = StringResources.GetString635();
            Text123 = StringResources.GetString636();
            Text124 = StringResources.GetString637();
            Text129 = StringResources.GetString638();
            Text130 = StringResources.GetString639();
            TextInputId = StringResources.GetString640();
            Text132 = StringResources.GetString641();
            Text133 = StringResources.GetString642();
            Text134 = StringResources.GetString643();
            Text135 = StringResources.GetString644();
            Text136 = StringResources.GetString645();
            Text137 = StringResources.GetString646();
            Text138 = StringResources.GetString647();
            Text139 = StringResources.GetString648();
            Text140 = StringResources.GetString649();
            Text141 = StringResources.GetString650();
            Text142 = StringResources.GetString651();
            Text144 = StringResources.GetString652();
            Text145 = StringResources.GetString653();
            Text146 = StringResources.GetString654();
            Text147 = StringResources.GetString655();
            Text148 = StringResources.GetString656();
            FreeLabel = StringResources.GetString657();
            Text310 = StringResources.GetString658();
            Text149 = StringResources.GetString659();
            Text150 = StringResources.GetString660();
            Text151 = StringResources.GetString661();
            Text152 = StringResources.GetString662();
            Text153 = StringResources.GetString663();
            Text154 = StringResources.GetString664();
            Text155 = StringResources.GetString665();
            Text156 = StringResources.GetString666();
            Text381 = StringResources.GetString667();
            Text333 = StringResources.GetString668();
            Text366 = StringResources.GetString669();
            Text373 = StringResources.GetString670();
            Text354 = StringResources.GetString671();
            Text157 = StringResources.GetString672();
            Text158 = StringResources.GetString673();
            Text159 = StringResources.GetString674();
            // Text160 reuses GetString348, the last entry of ValueSetR.
            Text160 = StringResources.GetString348();
            Text161 = StringResources.GetString675();
            Text330 = StringResources.GetString676();
            Text162 = StringResources.GetString677();
            Text329 = StringResources.GetString678();
            Text163 = StringResources.GetString679();
            Text164 = StringResources.GetString680();
            Text165 = StringResources.GetString681();
            Text166 = StringResources.GetString682();
            Text274 = StringResources.GetString683();
            Text167 = StringResources.GetString684();
            Text168 = StringResources.GetString685();
            Text169 = StringResources.GetString686();
            Text170 = StringResources.GetString687();
            Text171 = StringResources.GetString688();
            Text172 = StringResources.GetString689();
            Text174 = StringResources.GetString690();
            Accept = StringResources.GetString691();
            Text175 = StringResources.GetString692();
            Text176 = StringResources.GetString693();
            // Text177 reuses GetString303, the getter that appears in every row of TripleGroups.
            Text177 = StringResources.GetString303();
            Text178 = StringResources.GetString694();
            Text179 = StringResources.GetString695();
            Text180 = StringResources.GetString696();
            Text181 = StringResources.GetString697();
            Text182 = StringResources.GetString491();
            Text183 = StringResources.GetString698();
            Text184 = StringResources.GetString699();
            // Text185 reuses GetString504, the same getter as Text039.
            Text185 = StringResources.GetString504();
            Text186 = StringResources.GetString700();
            ItemUpLabel = StringResources.GetString701();
            Text188 = StringResources.GetString702();
            Text189 = StringResources.GetString703();
            Text190 = StringResources.GetString704();
            Text191 = StringResources.GetString705();
            Text192 = StringResources.GetString706();
            Text234 = StringResources.GetString707();
            Text235 = StringResources.GetString708();
            Text236 = StringResources.GetString709();
            Text237 = StringResources.GetString710();
            Text238 = StringResources.GetString711();
            Text239 = StringResources.GetString712();
            Text240 = StringResources.GetString713();
            Text242 = StringResources.GetString714();
            Text243 = StringResources.GetString715();
            Text244 = StringResources.GetString716();
            Text245 = StringResources.GetString717();
            Text246 = StringResources.GetString718();
            Text241 = StringResources.GetString719();
            Text193 = StringResources.GetString720();
            Text194 = StringResources.GetString721();
            Text195 = StringResources.GetString722();
            Text196 = StringResources.GetString723();
            Text197 = StringResources.GetString724();
            Text198 = StringResources.GetString725();
            Text199 = StringResources.GetString726();
            Text200 = StringResources.GetString727();
            Text201 = StringResources.GetString633();
            Text202 = StringResources.GetString728();
            Text203 = StringResources.GetString729();
            Text210 = StringResources.GetString730();
            Text211 = StringResources.GetString731();
            Text212 = StringResources.GetString732();
            Text213 = StringResources.GetString733();
            Text214 = StringResources.GetString734();
            Text215 = StringResources.GetString735();
            Text216 = StringResources.GetString736();
            Text217 = StringResources.GetString737();
            Text302 = StringResources.GetString738();
            Text218 = StringResources.GetString739();
            GoText = StringResources.GetString740();
            SkipText = StringResources.GetString741();
            Text221 = StringResources.GetString742();
            WatchText = StringResources.GetString743();
            ConfirmText = StringResources.GetString744();
            Text224 = StringResources.GetString745();
            Text225 = StringResources.GetString746();
            Text226 = StringResources.GetString747();
            OkLabel = StringResources.GetString748();
            Text228 = StringResources.GetString749();
            Text229 = StringResources.GetString750();
            // Text230 reuses GetString699, already used for Text184.
            Text230 = StringResources.GetString699();
            Text247 = StringResources.GetString751();
            Text248 = StringResources.GetString633();
            Exit = StringResources.GetString752();
            Text250 = StringResources.GetString753();
            Close = StringResources.GetString754();
            Retry = StringResources.GetString755();
            DragHint = StringResources.GetString756();
            RoundStart = StringResources.GetString757();
            // Text255 takes GetString306, the first entry of TripleGroups' third row.
            Text255 = StringResources.GetString306();
            RoundFailed = StringResources.GetString758();
            Text257 = StringResources.GetString759();
            Text258 = StringResources.GetString760();
            Ok = StringResources.GetString761();
            Text265 = StringResources.GetString762();
            Text260 = StringResources.GetString763();
            Text261 = StringResources.GetString764();
            Text262 = StringResources.GetString765();
            NameLabel = StringResources.GetString766();
            ScoreLabel = StringResources.GetString767();
            Text267 = StringResources.GetString768();
            Text268 = StringResources.GetString769();
            Text269 = StringResources.GetString770();
            Text270 = StringResources.GetString771();
            Text271 = StringResources.GetString772();
            Text272 = StringResources.GetString773();
            Text273 = StringResources.GetString774();
            Text275 = StringResources.GetString775();
            Text276 = StringResources.GetString776();
            Text277 = StringResources.GetString777();
            Text278 = StringResources.GetString778();
            Text279 = StringResources.GetString779();
            Text280 = StringResources.GetString780();
            // Text281 reuses GetString745, the getter also used for Text224.
            Text281 = StringResources.GetString745();
            Cancel = StringResources.GetString781();
            Text282 = StringResources.GetString782();
            Text284 = StringResources.GetString783();
            Text285 = StringResources.GetString784();
            Text286 = StringResources.GetString785();
            Text287 = StringResources.GetString786();
            Text288 = StringResources.GetString787();
            Text290 = StringResources.GetString788();
            Text291 = StringResources.GetString789();
            ShopTitle = StringResources.GetString790();
            RequirementsLabel = StringResources.GetString791();
            RewardsLabel = StringResources.GetString792();
            Text300 = StringResources.GetString793();
            HelpText = StringResources.GetString794();
            OptionsTitle = StringResources.GetString795();
            FirstFieldLabel = StringResources.GetString796();
            Text305 = StringResources.GetString797();
            Text306 = StringResources.GetString798();
            Text307 = StringResources.GetString799();
            SenderLabel = StringResources.GetString800();
            MessageLabel = StringResources.GetString801();
            MessageHint = StringResources.GetString802();
            Text320 = StringResources.GetString803();
            Text321 = StringResources.GetString804();
            SendLabel = StringResources.GetString805();
            CheckboxLabel = StringResources.GetString806();
            Text324 = StringResources.GetString807();
            Text325 = StringResources.GetString808();
            Text328 = StringResources.GetString809();
            Text336 = StringResources.GetString810();
            Text342 = StringResources.GetString811();
            Text343 = StringResources.GetString812();
            CostLabel = StringResources.GetString813();
            NothingFound = StringResources.GetString814();
            Text350 = StringResources.GetString815();
            Text351 = StringResources.GetString816();
            Text352 = StringResources.GetString817();
            // Text379 comes from GetString5, the getter that fills ValueSetT's last two slots and
            // that CapitalizeWord treats as its special input.
            Text379 = StringResources.GetString5();
            Text382 = StringResources.GetString818();
            ChangeLanguagePrompt = StringResources.GetString819();
            OkText = StringResources.GetString820();
            Text385 = StringResources.GetString821();
            Text386 = StringResources.GetString822();
            Text387 = StringResources.GetString823();
            Text388 = StringResources.GetString824();
            Text389 = StringResources.GetString825();
            SettingsTitle = StringResources.GetString826();
            Text410 = StringResources.GetString827();
            Text391 = StringResources.GetString828();
            // Text392 and Text393 reuse GetString293 and GetString294, the first two entries of
            // MappedGroups row six.
            Text392 = StringResources.GetString293();
            Text393 = StringResources.GetString294();
            FirstValueName = StringResources.GetString829();
            SecondValueName = StringResources.GetString830();
            ValueFieldLabel = StringResources.GetString831();
            SkipLabel = StringResources.GetString832();
            SkipConfirm = StringResources.GetString833();
            LoadingText = StringResources.GetString834();
            // Text266 reuses GetString381 (ValueSetI index 0), and Text400 and Text402 below reuse
            // GetString694 and GetString812, shared with Text178 and Text343.
            Text266 = StringResources.GetString381();
            Text400 = StringResources.GetString694();
            Text401 = StringResources.GetString835();
            Text402 = StringResources.GetString812();
            TipText = StringResources.GetString836();
            // The ExtraText fields are filled interleaved with Text404 to Text409; the second
            // Text404 assignment uses the same getter, so it leaves the value unchanged.
            ExtraText7 = StringResources.GetString837();
            Text409 = StringResources.GetString838();
            Text404 = StringResources.GetString839();
            ExtraText1 = StringResources.GetString840();
            ExtraText2 = StringResources.GetString841();
            ExtraText3 = StringResources.GetString842();
            ExtraText4 = StringResources.GetString843();
            Text405 = StringResources.GetString844();
            ExtraText5 = StringResources.GetString845();
            Text406 = StringResources.GetString846();
            Text407 = StringResources.GetString847();
            Text408 = StringResources.GetString848();
            ExtraText6 = StringResources.GetString849();
            Text404 = StringResources.GetString839();
            OtherCategoryName = StringResources.GetString850();
            Text413 = StringResources.GetString851();
            Category10Name = StringResources.GetString852();
            Text415 = StringResources.GetString853();
            Category20Name = StringResources.GetString854();
            Category30Name = StringResources.GetString855();
            Category40Name = StringResources.GetString856();
            Text419 = StringResources.GetString857();
            Text204 = StringResources.GetString858();
            DaysSuffix = StringResources.GetString859();
            Category50Name = StringResources.GetString860();
            Category60Name = StringResources.GetString861();
            SlotLabel = StringResources.GetString862();
            Text423 = StringResources.GetString863();
            ReplacePrompt = StringResources.GetString864();
            ConfirmPrefix = StringResources.GetString865();
            RefreshPrompt = StringResources.GetString866();
            CurrencyDiamond = StringResources.GetString867();
            UseSlotPrompt = StringResources.GetString868();
            Text429 = StringResources.GetString869();
            TotalLabel = StringResources.GetString870();
            CurrencyGold = StringResources.GetString871();
            SlotExpandText = StringResources.GetString872();
            SlotCostText = StringResources.GetString873();
            CurrencyGems = StringResources.GetString874();
            RemainingText = StringResources.GetString875();
            LabelSlot = StringResources.GetString876();
            PanelTitle = StringResources.GetString877();
            CraftLabel = StringResources.GetString878();
            CollectLabel = StringResources.GetString879();
            TimeUnit = StringResources.GetString880();
            TypeOnePrefix = StringResources.GetString881();
            TypeTwoPrefix = StringResources.GetString882();
            NotEnoughText = StringResources.GetString883();
            Text444 = StringResources.GetString884();
            SelectSlotFirst = StringResources.GetString885();
            SlotBusy = StringResources.GetString886();
            ConfirmCancelText = StringResources.GetString887();
            // Text448 reuses GetString298, the second entry of MappedGroups row seven.
            Text448 = StringResources.GetString298();
            YesText = StringResources.GetString888();
            NoText = StringResources.GetString889();
            SlotButtonLabel = StringResources.GetString890();
            UnlockLabel = StringResources.GetString891();
            HintFirstSlots = StringResources.GetString892();
            HintMoreSlots = StringResources.GetString893();
            Text455 = StringResources.GetString894();
            HintAllUnlocked = StringResources.GetString895();
            CraftReadyPrefix = StringResources.GetString896();
            LabelSpin = StringResources.GetString897();
            LabelContinue = StringResources.GetString898();
            LabelBack = StringResources.GetString899();
            YesLabel = StringResources.GetString900();
            LabelRetry = StringResources.GetString901();
            LabelAutoSpin = StringResources.GetString902();
            LabelStopAuto = StringResources.GetString903();
            LabelSkip = StringResources.GetString904();
            MessageAutoSpinStopped = StringResources.GetString905();
            MessageSpinInProgress = StringResources.GetString906();
            KeywordRare = StringResources.GetString907();
            LabelDescription = StringResources.GetString908();
            Text469 = StringResources.GetString909();
            UnitCoins = StringResources.GetString910();
            Text471 = StringResources.GetString911();
            UnitExperience = StringResources.GetString912();
            // Depends on LabelSlot, which must already be assigned earlier in this constructor.
            // Otherwise CapitalizeWord receives null and returns null, and the concatenation
            // yields only GetString913's text. With LabelSlot holding, say, "sLOT", CapitalizeWord
            // gives "Slot" and GetString913's text is appended to it.
            LabelSlotTitle = CapitalizeWord(LabelSlot) + StringResources.GetString913();
            UnitGems = StringResources.GetString914();
            UnitGemsShort = StringResources.GetString915();
            Text476 = StringResources.GetString916();
            ButtonLabel = StringResources.GetString917();
            Text478 = StringResources.GetString918();
            LabelOwner = StringResources.GetString919();
            LabelTotal = StringResources.GetString920();
            LabelConfirm = StringResources.GetString921();
            Text482 = StringResources.GetString922();
            TradeLabel = StringResources.GetString923();
            LockLabel = StringResources.GetString924();
            Text485 = StringResources.GetString925();
            OfferLabel = StringResources.GetString926();
            CancelTradePrompt = StringResources.GetString927();
            NoLabel = StringResources.GetString928();
            Text490 = StringResources.GetString929();
            TradeNotReadyMessage = StringResources.GetString930();
            QuantityPromptStart = StringResources.GetString931();
            QuantityPromptEnd = StringResources.GetString932();
            AmountLabel = StringResources.GetString933();
            TradePrompt = StringResources.GetString934();
            LargeTradePrompt = StringResources.GetString935();
            EnterAmountTitle = StringResources.GetString936();
            EnterPriceTitle = StringResources.GetString937();
            SelectItemFirst = StringResources.GetString938();
            ConfirmLabel = StringResources.GetString939();
            CancelLabel = StringResources.GetString940();
            CloseLabel = StringResources.GetString941();
            EventTitle = StringResources.GetString942();
            EventTimeLabel = StringResources.GetString943();
            Text505 = StringResources.GetString944();
            Text506 = StringResources.GetString945();
            Text507 = StringResources.GetString946();
            Text508 = StringResources.GetString947();
            Text509 = StringResources.GetString948();
            Text510 = StringResources.GetString949();
            Text511 = StringResources.GetString950();
            Text512 = StringResources.GetString951();
            Text513 = StringResources.GetString952();
            Text514 = StringResources.GetString953();
            Text515 = StringResources.GetString954();
            Text516 = StringResources.GetString583();
            Text517 = StringResources.GetString955();
            Text518 = StringResources.GetString956();
            Text519 = StringResources.GetString957();
            Text520 = StringResources.GetString958();
            Text521 = StringResources.GetString959();
            Text522 = StringResources.GetString960();
            Text523 = StringResources.GetString961();
            Text524 = StringResources.GetString962();
            Text525 = StringResources.GetString963();
            Text526 = StringResources.GetString964();
            Text527 = StringResources.GetString965();
            EventRunning = StringResources.GetString966();
            EventEnded = StringResources.GetString967();
            Text530 = StringResources.GetString968();
            Text531 = StringResources.GetString969();
            Text532 = StringResources.GetString970();
            Text533 = StringResources.GetString971();
            Text534 = StringResources.GetString972();
            ChatCaption = StringResources.GetString973();
            KickCaption = StringResources.GetString974();
            IdleCaption = StringResources.GetString975();
            UnreadyCaption = StringResources.GetString976();
            LeaveText = StringResources.GetString977();
            SettingsText = StringResources.GetString978();
            Text541 = StringResources.GetString979();
            MessageText = StringResources.GetString980();
            ResetText = StringResources.GetString981();
            StartGameText = StringResources.GetString982();
            RefreshText = StringResources.GetString983();
            ReloadText = StringResources.GetString984();
            InfoText = StringResources.GetString985();
            ReadyText = StringResources.GetString986();
            LeftSuffix = StringResources.GetString987();
            NoMoveLeaveText = StringResources.GetString988();
            CreditsSuffix = StringResources.GetString989();
            FirstRunTip = StringResources.GetString990();
            BetText = StringResources.GetString991();
            CloseText = StringResources.GetString992();
            // Text554 reuses GetString990, the getter used for FirstRunTip just above.
            Text554 = StringResources.GetString990();
            NextText = StringResources.GetString993();
            EatText = StringResources.GetString994();
            DrawCardText = StringResources.GetString995();
            ShowText = StringResources.GetString996();
            TooManyDiscardText = StringResources.GetString997();
            NothingSelectedText = StringResources.GetString998();
            CannotDiscardText = StringResources.GetString999();
            DiscardFailedText = StringResources.GetString1000();
            NotYourTurnText = StringResources.GetString1001();
            LayDownFailedText = StringResources.GetString1002();
            TooManySelectedText = StringResources.GetString1003();
            SelectMoreText = StringResources.GetString1004();
            CannotEatText = StringResources.GetString1005();
            SelectLabel = StringResources.GetString1006();
            ConfirmPrizePrompt = StringResources.GetString1007();
            Text570 = StringResources.GetString1008();
            Text571 = StringResources.GetString1009();
            CancelSwapText = StringResources.GetString1010();
            EndTurnText = StringResources.GetString1011();
            MoveMadeLeaveText = StringResources.GetString1012();
            Text575 = StringResources.GetString1013();
            Text576 = StringResources.GetString1014();
            Text577 = StringResources.GetString1015();
            Text578 = StringResources.GetString1016();
            Text580 = StringResources.GetString1017();
            Text581 = StringResources.GetString1018();
            EventLimitLabel = StringResources.GetString1019();
            Text584 = StringResources.GetString1020();
            Text585 = StringResources.GetString1021();
            // Text586 reuses GetString321, the entry at index 2 of ValueSetF.
            Text586 = StringResources.GetString321();
            Text587 = StringResources.GetString1022();
            EventCountLabel = StringResources.GetString1023();
            EventDescriptionLabel = StringResources.GetString1024();
            JoinLabel = StringResources.GetString1025();
            Text591 = StringResources.GetString1026();
            Text596 = StringResources.GetString1027();
            EventRewardRunning = StringResources.GetString1028();
            // Text598 reuses GetString901, the getter behind LabelRetry.
            Text598 = StringResources.GetString901();
            Text599 = StringResources.GetString1029();
            Text592 = StringResources.GetString1030();
            // TokenTemplate is the only source that ReplaceTokens works on. Until a constructor
            // has run it is null, and ReplaceTokens would throw NullReferenceException.
            TokenTemplate = StringResources.GetString1031();
            EventRewardLabel = StringResources.GetString1032();
            EventCostLabel = StringResources.GetString1033();
            ExtraText8 = StringResources.GetString1034();
            // Second assignments of Text080 and Text081, which override the earlier ones; Text082
            // to Text092 get their only values here.
            Text080 = StringResources.GetString1035();
            Text081 = StringResources.GetString1036();
            Text082 = StringResources.GetString1037();
            Text083 = StringResources.GetString1038();
            Text084 = StringResources.GetString1039();
            Text085 = StringResources.GetString1040();
            Text086 = StringResources.GetString1041();
            Text087 = StringResources.GetString1042();
            Text088 = StringResources.GetString1043();
            Text089 = StringResources.GetString1044();
            Text090 = StringResources.GetString1045();
            Text091 = StringResources.GetString1046();
            Text092 = StringResources.GetString1047();
            Text103 = StringResources.GetString1048();
            Text104 = StringResources.GetString1049();
        }
        /// <summary>
        /// Shared key-to-value store filled by LoadFromReader. It is created once at type
        /// initialisation and, unlike SettingsStore, is never replaced by the constructor, so
        /// entries from every load accumulate for the life of the program. Values can be a string,
        /// a string[] or a string[][], depending on which section of the input supplied the key.
        /// </summary>
        public static HashStore Registry = new HashStore();
        /// <summary>
        /// Overwrites the same set of HudRenderer static text fields with one of three preset
        /// string sets: a equal to 0, 2 or 1 selects a branch. Any other value returns without
        /// touching HudRenderer, so the fields keep whatever the previous call or HudRenderer
        /// itself set. Calling it again with another value replaces the earlier preset's text,
        /// because each branch assigns the fields unconditionally.
        /// </summary>
        public static void ApplyPresetFields(int a)
        {
            if (a == 0)
            {
                // Preset 0 mixes its own getters (1050 to 1071) with ones shared elsewhere:
                // GetString334, 335, 336 and 332 also back ValueSetV and SettingsStore, and
                // GetString733 and GetString770 also fill Text213 and Text269.
                HudRenderer.TextWantedLabel = StringResources.GetString1050();
                HudRenderer.TextAlertWarning = StringResources.GetString1051();
                HudRenderer.TextUnavailable = StringResources.GetString1052();
                HudRenderer.TextStandard = StringResources.GetString334();
                HudRenderer.TextPlaced = StringResources.GetString1053();
                HudRenderer.TextRecovered = StringResources.GetString1054();
                HudRenderer.TextLocked = StringResources.GetString1055();
                HudRenderer.TextBlocked = StringResources.GetString1056();
                HudRenderer.TextTrapped = StringResources.GetString1057();
                HudRenderer.TextDelayed = StringResources.GetString335();
                HudRenderer.TextBurning = StringResources.GetString1058();
                HudRenderer.TextFlooded = StringResources.GetString336();
                HudRenderer.TextWatched = StringResources.GetString1059();
                HudRenderer.TextHidden = StringResources.GetString332();
                HudRenderer.TextDefeated = StringResources.GetString733();
                HudRenderer.TextExpired = StringResources.GetString1060();
                HudRenderer.TextSecured = StringResources.GetString770();
                HudRenderer.TextChanged = StringResources.GetString1061();
                HudRenderer.TextPrivate = StringResources.GetString1062();
                HudRenderer.TextShared = StringResources.GetString1063();
                HudRenderer.TextLinked = StringResources.GetString1064();
                HudRenderer.TextPaused = StringResources.GetString1065();
                HudRenderer.TextRecent = StringResources.GetString1066();
                HudRenderer.TextCharged = StringResources.GetString1067();
                HudRenderer.TextReserved = StringResources.GetString1068();
                HudRenderer.TextRestricted = StringResources.GetString1069();
                HudRenderer.TextPending = StringResources.GetString1070();
                HudRenderer.TextFinal = StringResources.GetString1071();
            }
            else if (a == 2)
            {
                // Preset 2 shares only TextWantedLabel's getter, GetString1050, with preset 0; the
                // rest come from the run 1072 to 1098.
                HudRenderer.TextWantedLabel = StringResources.GetString1050();
                HudRenderer.TextAlertWarning = StringResources.GetString1072();
                HudRenderer.TextUnavailable = StringResources.GetString1073();
                HudRenderer.TextStandard = StringResources.GetString1074();
                HudRenderer.TextPlaced = StringResources.GetString1075();
                HudRenderer.TextRecovered = StringResources.GetString1076();
                HudRenderer.TextLocked = StringResources.GetString1077();
                HudRenderer.TextBlocked = StringResources.GetString1078();
                HudRenderer.TextTrapped = StringResources.GetString1079();
                HudRenderer.TextDelayed = StringResources.GetString1080();
                HudRenderer.TextBurning = StringResources.GetString1081();
                HudRenderer.TextFlooded = StringResources.GetString1082();
                HudRenderer.TextWatched = StringResources.GetString1083();
                HudRenderer.TextHidden = StringResources.GetString1084();
                HudRenderer.TextDefeated = StringResources.GetString1085();
                HudRenderer.TextExpired = StringResources.GetString1086();
                HudRenderer.TextSecured = StringResources.GetString1087();
                HudRenderer.TextChanged = StringResources.GetString1088();
                HudRenderer.TextPrivate = StringResources.GetString1089();
                HudRenderer.TextShared = StringResources.GetString1090();
                HudRenderer.TextLinked = StringResources.GetString1091();
                HudRenderer.TextPaused = StringResources.GetString1092();
                HudRenderer.TextRecent = StringResources.GetString1093();
                HudRenderer.TextCharged = StringResources.GetString1094();
                HudRenderer.TextReserved = StringResources.GetString1095();
                HudRenderer.TextRestricted = StringResources.GetString1096();
                HudRenderer.TextPending = StringResources.GetString1097();
                HudRenderer.TextFinal = StringResources.GetString1098();
            }
            else if (a == 1)
            {
                // Preset 1 draws mostly from getters 1099 to 1126 but sets TextRestricted from
                // GetString1096, the same getter preset 2 uses for that field.
                HudRenderer.TextWantedLabel = StringResources.GetString1099();
                HudRenderer.TextAlertWarning = StringResources.GetString1100();
                HudRenderer.TextUnavailable = StringResources.GetString1101();
                HudRenderer.TextStandard = StringResources.GetString1102();
                HudRenderer.TextPlaced = StringResources.GetString1103();
                HudRenderer.TextRecovered = StringResources.GetString1104();
                HudRenderer.TextLocked = StringResources.GetString1105();
                HudRenderer.TextBlocked = StringResources.GetString1106();
                HudRenderer.TextDelayed = StringResources.GetString1107();
                HudRenderer.TextTrapped = StringResources.GetString1108();
                HudRenderer.TextDelayed = StringResources.GetString1109();
                HudRenderer.TextBurning = StringResources.GetString1110();
                HudRenderer.TextFlooded = StringResources.GetString1111();
                HudRenderer.TextWatched = StringResources.GetString1112();
                HudRenderer.TextHidden = StringResources.GetString1113();
                HudRenderer.TextDefeated = StringResources.GetString1114();
                HudRenderer.TextExpired = StringResources.GetString1115();
                HudRenderer.TextSecured = StringResources.GetString1116();
                HudRenderer.TextChanged = StringResources.GetString1117();
                HudRenderer.TextPrivate = StringResources.GetString1118();
                HudRenderer.TextShared = StringResources.GetString1119();
                HudRenderer.TextLinked = StringResources.GetString1120();
                HudRenderer.TextPaused = StringResources.GetString1121();
                HudRenderer.TextRecent = StringResources.GetString1122();
                HudRenderer.TextCharged = StringResources.GetString1123();
                HudRenderer.TextReserved = StringResources.GetString1124();
                HudRenderer.TextRestricted = StringResources.GetString1096();
                HudRenderer.TextPending = StringResources.GetString1125();
                HudRenderer.TextFinal = StringResources.GetString1126();
            }
        }
        /// <summary>
        /// Builds a new three-level array on every call: one outer group containing one row of two
        /// strings. Because nothing is cached, a caller can change the result without affecting
        /// later calls or other callers.
        /// </summary>
        public static string[][][] BuildDefaultSets()
        {
            return new string[][][]{
                new string[][] {
                    new string[] {
                        StringResources.GetString1127(),
                        StringResources.GetString1128()
                    }
                }
            };
        }
        /// <summary>
        /// Picks the entry of DefaultLabels at GameScreen.HintLevel. For levels 0, 1 and 2 it
        /// returns the GetString1134, 1135 or 1136 text. Any level outside 0 to 2 throws
        /// IndexOutOfRangeException, since the array holds exactly three entries.
        /// </summary>
        public static string GetDefaultLabel()
        {
            return DefaultLabels[GameScreen.HintLevel];
        }
        /// <summary>
        /// Returns the static DefaultName, which is null until a constructor has run.
        /// </summary>
        public static string GetDefaultName()
        {
            return DefaultName;
        }
        /// <summary>
        /// Returns the same DefaultName field as GetDefaultName, so both methods always give the
        /// same value.
        /// </summary>
        public static string GetFallbackName()
        {
            return DefaultName;
        }
        /// <summary>
        /// Returns the first character uppercased and the rest lowercased, for example "hELLO"
        /// becomes "Hello". Both case changes follow the current culture's rules, so results can
        /// differ between cultures for some letters.
        /// </summary>
        public static string CapitalizeWord(string a)
        {
            // Returns null for null input or for input equal to GetString5's text, without
            // touching the string, so callers concatenating the result must expect null.
            if (a == null || a.Equals(StringResources.GetString5()))
            {
                return null;
            }
            // For a one-character input, the Substring(1, 0) below is empty, so "a" comes back as
            // "A".
            string g = a.Substring(0, 1);
            string b = a.Substring(1, a.Length - 1);
            return g.ToUpper() + b.ToLower();
        }
        public static string ToTitleCaseText(string a)
        {
            // Lowercases first because TextInfo.ToTitleCase leaves words that are entirely
            // uppercase unchanged. With the lowercase step, "HELLO WORLD" becomes "Hello World"
            // under an English culture. A null argument throws NullReferenceException at ToLower,
            // and word casing follows CultureInfo.CurrentCulture.
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(a.ToLower());
        }
        /// <summary>
        /// Returns the shared static array itself, not a copy, so a change through the result is
        /// seen by every reader. Before any constructor call it returns null. The getters that
        /// follow behave the same way for their own fields.
        /// </summary>
        public string[][] GetPrimaryGroups()
        {
            return PrimaryGroups;
        }
        public string[][] GetSecondaryGroups()
        {
            return SecondaryGroups;
        }
        public string[][] GetTertiaryGroups()
        {
            return TertiaryGroups;
        }
        public string[][] GetQuaternaryGroups()
        {
            return QuaternaryGroups;
        }
        public string[][] GetSeptenaryGroups()
        {
            return SeptenaryGroups;
        }
        public string[][] GetOctonaryGroups()
        {
            return OctonaryGroups;
        }
        public string[][] GetSecondaryPairs()
        {
            return SecondaryPairs;
        }
        public string[][] GetSingleGroups()
        {
            return SingleGroups;
        }
        /// <summary>
        /// Returns the one-entry Names array by reference, null before construction.
        /// </summary>
        public string[] GetNames()
        {
            return Names;
        }
        /// <summary>
        /// Reads three sections from the reader into Registry. Each section opens with an int
        /// count. Section one has key and value string pairs. Section two has a key, an int length
        /// and that many strings. Section three has a key, an int row count and, for each row, an
        /// int length and its strings. For example the sequence 1, "k", "v", 0, 0 adds one string
        /// entry and ends with two empty sections. Keys from all sections share the one Registry.
        /// </summary>
        public void LoadFromReader(ResourceReader a)
        {
            try
            {
                // A null reader, for example when ItemCatalog.OpenReader finds nothing, ends the
                // call without touching Registry.
                if (a == null)
                {
                    return;
                }
                // A zero or negative count simply skips the loop, so that section adds nothing and
                // reading goes straight on to the next count.
                int b = a.ReadInt();
                for (int j = 0; j < b; j++)
                {
                    Registry.Set(a.ReadString(), a.ReadString());
                }
                int g = a.ReadInt();
                for (int k = 0; k < g; k++)
                {
                    string r = a.ReadString();
                    // A negative length makes the new string[s] throw OverflowException, which the
                    // catch below absorbs. Entries already set stay in Registry and the rest of
                    // the input is not read.
                    int s = a.ReadInt();
                    string[] w = new string[s];
                    for (int x = 0; x < s; x++)
                    {
                        w[x] = a.ReadString();
                    }
                    // The array is stored only after all its strings have been read, so a read
                    // failure midway leaves no half-filled array under that key.
                    Registry.Set(r, w);
                }
                int i = a.ReadInt();
                for (int y = 0; y < i; y++)
                {
                    string z = a.ReadString();
                    // Row count for this nested entry. Each row then reads its own length, so rows
                    // can differ in width, just like the constructor's jagged groups.
                    int @as = a.ReadInt();
                    string[][] bf = new string[@as][];
                    for (int bg = 0; bg < @as; bg++)
                    {
                        int bh = a.ReadInt();
                        bf[bg] = new string[bh];
                        for (int bi = 0; bi < bh; bi++)
                        {
                            bf[bg][bi] = a.ReadString();
                        }
                    }
                    // The whole nested array is stored under its key once every row is complete.
                    // What happens when the key already exists is up to HashStore.Set.
                    Registry.Set(z, bf);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Passes PrefsStorage.Save the packet payload's text as the name and the packet's bytes as
        /// the content. Any exception from the packet accessors or from saving is caught and
        /// discarded, so the caller gets no signal whether the data was stored.
        /// </summary>
        public static void LoadSettingsFile(Packet a)
        {
            try
            {
                PrefsStorage.Save(a.GetPayload().AsString(), a.GetBytes());
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Loads GetString1129's resource into Registry first, then GetString1130's resource only
        /// while GameBootstrap.IsPaused is true. The second load runs after the first, so if both
        /// hold a key, the stored value is whatever HashStore.Set leaves after the later call. A
        /// resource that fails to open or parse just adds nothing, because LoadFromReader handles
        /// null readers and swallows read errors.
        /// </summary>
        public void LoadOptionalFiles()
        {
            LoadFromReader(ItemCatalog.OpenReader(StringResources.GetString1129()));
            if (GameBootstrap.IsPaused)
            {
                LoadFromReader(ItemCatalog.OpenReader(StringResources.GetString1130()));
            }
        }
        /// <summary>
        /// Fills TokenTemplate by replacing three placeholder strings, from GetString1131, 1132 and
        /// 1133, with a, b and g in that order. Because the replacements are chained, placeholder
        /// text inside a would itself be replaced by the second or third step. Every occurrence of
        /// each placeholder is replaced, not only the first.
        /// </summary>
        public static string ReplaceTokens(string a, string b, string g)
        {
            return TokenTemplate.Replace(StringResources.GetString1131(), a).Replace(StringResources.GetString1132(), b).Replace(StringResources.GetString1133(), g);
        }
    }
}
