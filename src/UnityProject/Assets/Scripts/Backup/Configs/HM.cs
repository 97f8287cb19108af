namespace Network
{
    using App.Localization;
    using Core;
    using Game;
    using UnityEngine;

    public class StringTable
    {
        public static string Text001,
        Text002,
        Text003,
        Text004,
        Text005,
        Text006,
        Text007,
        Text008,
        Text009,
        Text010,
        Text011,
        Text012,
        Text013,
        Text014,
        Text015,
        Text016,
        Text017,
        Text018,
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
        Text036,
        Text037,
        Text038,
        Text039,
        Text040,
        Text041,
        Text042,
        Text043,
        Text044,
        Text045,
        Text046,
        Text047,
        Text048,
        Text049,
        DefaultName,
        Text051,
        Text052,
        Text053,
        Text054,
        Text055,
        Text056,
        Text057,
        Text058,
        Text059,
        Text060,
        Text061,
        Text062,
        Text063,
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
        Text078,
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
        Text095,
        Text096,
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
        Text118,
        Text119,
        Text120,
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
        Text131,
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
        Text187,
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
        Text219,
        Text220,
        Text221,
        Text222,
        Text223,
        Text224,
        Text225,
        Text226,
        Text227,
        Text228,
        Text229,
        Text230,
        Text231,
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
        Text249,
        Text250,
        Text251,
        Text252,
        Text253,
        Text254,
        Text255,
        Text256,
        Text257,
        Text258,
        Text259,
        Text260,
        Text261,
        Text262,
        Text263,
        Text264,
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
        Text292,
        Text293,
        Text294,
        Text295,
        Text296,
        Text297,
        Text298,
        Text299,
        Text300,
        Text301,
        Text302,
        Text303,
        Text304,
        Text305,
        Text306,
        Text307,
        Text308,
        Text309,
        Text310,
        Text311,
        Text312,
        Text313,
        Text314,
        Text315,
        Text316,
        Text317,
        Text318,
        Text319,
        Text320,
        Text321,
        Text322,
        Text323,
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
        Text340,
        Text341,
        Text342,
        Text343,
        Text344,
        Text345,
        Text346,
        Text347,
        Text348,
        Text349,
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
        Text365,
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
        Text383,
        Text384,
        Text385,
        Text386,
        Text387,
        Text388,
        Text389,
        Text390,
        Text391,
        Text392,
        Text393,
        Text394,
        Text395,
        Text396,
        Text397,
        Text398,
        Text399,
        Text400,
        Text401,
        Text402,
        Text403,
        Text404,
        Text405,
        Text406,
        Text407,
        Text408,
        Text409,
        Text410,
        Text411,
        Text412,
        Text413,
        Text414,
        Text415,
        Text416,
        Text417,
        Text418,
        Text419,
        Text420,
        Text421,
        Text422,
        Text423,
        Text424,
        Text425,
        Text426,
        Text427,
        Text428,
        Text429,
        Text430,
        Text431,
        Text432,
        Text433,
        Text434,
        Text435,
        Text436,
        Text437,
        Text438,
        Text439,
        Text440,
        Text441,
        Text442,
        Text443,
        Text444,
        Text445,
        Text446,
        Text447,
        Text448,
        Text449,
        Text450,
        Text451,
        Text452,
        Text453,
        Text454,
        Text455,
        Text456,
        Text457,
        Text458,
        Text459,
        Text460,
        Text461,
        Text462,
        Text463,
        Text464,
        Text465,
        Text466,
        Text467,
        Text468,
        Text469,
        Text470,
        Text471,
        Text472,
        Text473,
        Text474,
        Text475,
        Text476,
        Text477,
        Text478,
        Text479,
        Text480,
        Text481,
        Text482,
        Text483,
        Text484,
        Text485,
        Text486,
        Text487,
        Text488,
        Text489,
        Text490,
        Text491,
        Text492,
        Text493,
        Text494,
        Text495,
        Text496,
        Text497,
        Text498,
        Text499,
        Text500,
        Text501,
        Text502,
        Text503,
        Text504,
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
        Text528,
        Text529,
        Text530,
        Text531,
        Text532,
        Text533,
        Text534,
        Text535,
        Text536,
        Text537,
        Text538,
        Text539,
        Text540,
        Text541,
        Text542,
        Text543,
        Text544,
        Text545,
        Text546,
        Text547,
        Text548,
        Text549,
        Text550,
        Text551,
        Text552,
        Text553,
        Text554,
        Text555,
        Text556,
        Text557,
        Text558,
        Text559,
        Text560,
        Text561,
        Text562,
        Text563,
        Text564,
        Text565,
        Text566,
        Text567,
        Text568,
        Text569,
        Text570,
        Text571,
        Text572,
        Text573,
        Text574,
        Text575,
        Text576,
        Text577,
        Text578,
        Text579,
        Text580,
        Text581,
        Text582,
        Text583,
        Text584,
        Text585,
        Text586,
        Text587,
        Text588,
        Text589,
        Text590,
        Text591,
        Text592,
        TokenTemplate,
        Text594,
        Text595,
        Text596,
        Text597,
        Text598,
        Text599,
        Text600;
        public static string[]
        ValueSetA,
        ValueSetB,
        ValueSetC,
        ValueSetD,
        ValueSetF,
        ValueSetG,
        ValueSetH,
        ValueSetI,
        ValueSetJ,
        ValueSetK,
        ValueSetL,
        ValueSetM,
        ValueSetN,
        ValueSetO,
        ValueSetP,
        ValueSetQ,
        ValueSetR,
        ValueSetS,
        ValueSetT,
        ValueSetU,
        ValueSetV,
        ValueSetE,
        ValueSetW,
        ValueSetX,
        ValueSetY,
        ValueSetZ,
        ValueSetAA,
        ValueSetAB;
        public static string[][] TripleGroups;
        public static string[][] MappedGroups;
        public static string[][] PairedGroups;
        public static string ExtraText1,
        ExtraText2,
        ExtraText3,
        ExtraText4,
        ExtraText5,
        ExtraText6,
        ExtraText7,
        ExtraText8;
        public static string[][] PrimaryGroups;
        public static string[][] SecondaryPairs;
        public static string[][] SingleGroups;
        public static string[][] SecondaryGroups;
        public static string[][] TertiaryGroups;
        public static string[][] QuaternaryGroups;
        public static string[][] SeptenaryGroups;
        public static string[][] OctonaryGroups;
        public static string[] Names;
        public static HashStore SettingsStore;
        public static string[] DefaultLabels = {
            StringResources.GetString1134(),
            StringResources.GetString1135(),
            StringResources.GetString1136()
        };
        public static string[] FallbackLabels = {
            StringResources.GetString1135(),
            StringResources.GetString1136()
        };
        public StringTable()
        {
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
            TripleGroups = new string[][] {
                new string[] { StringResources.GetString303(), StringResources.GetString304() },
                new string[] { StringResources.GetString303(), StringResources.GetString305() },
                new string[] { StringResources.GetString306(), StringResources.GetString303() }
            };
            ValueSetB = new string[] { StringResources.GetString307(), StringResources.GetString308(), StringResources.GetString309(), StringResources.GetString310() };
            ValueSetC = new string[] { StringResources.GetString311(), StringResources.GetString312(), StringResources.GetString313() };
            ValueSetD = new string[] { StringResources.GetString314(), StringResources.GetString308() };
            ValueSetE = new string[] { StringResources.GetString307(), StringResources.GetString308(), StringResources.GetString311(), StringResources.GetString312(), StringResources.GetString315() };
            ValueSetA = new string[] { StringResources.GetString316(), StringResources.GetString317(), StringResources.GetString318() };
            ValueSetF = new string[] { StringResources.GetString319(), StringResources.GetString320(), StringResources.GetString321(), StringResources.GetString322() };
            ValueSetU = new string[] { StringResources.GetString323(), StringResources.GetString324(), StringResources.GetString325(), StringResources.GetString326() };
            ValueSetT = new string[] { StringResources.GetString327(), StringResources.GetString328(), StringResources.GetString5(), StringResources.GetString5() };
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
            SettingsStore = new HashStore();
            SettingsStore.Set(9.ToString(), StringResources.GetString332());
            SettingsStore.Set(11.ToString(), StringResources.GetString334());
            SettingsStore.Set(13.ToString(), StringResources.GetString330());
            SettingsStore.Set(17.ToString(), StringResources.GetString335());
            SettingsStore.Set(23.ToString(), StringResources.GetString333());
            SettingsStore.Set(25.ToString(), StringResources.GetString336());
            SettingsStore.Set(28.ToString(), StringResources.GetString337());
            ValueSetO = new string[] { StringResources.GetString338(), StringResources.GetString339(), StringResources.GetString340() };
            ValueSetQ = new string[] { StringResources.GetString341(), StringResources.GetString342(), StringResources.GetString343(), StringResources.GetString344(), StringResources.GetString345(), StringResources.GetString346() };
            ValueSetR = new string[] { StringResources.GetString347(), StringResources.GetString315(), StringResources.GetString348() };
            ValueSetS = new string[] { StringResources.GetString349(), StringResources.GetString350() };
            ValueSetP = new string[] { StringResources.GetString351(), StringResources.GetString352() };
            ValueSetN = new string[] { StringResources.GetString353(), StringResources.GetString354(), StringResources.GetString355(), StringResources.GetString356(), StringResources.GetString357() };
            ValueSetJ = new string[] { StringResources.GetString358(), StringResources.GetString359(), StringResources.GetString360() };
            ValueSetAB = new string[] {
                StringResources.GetString361(),
                StringResources.GetString362(),
                StringResources.GetString363(),
                StringResources.GetString364(),
                StringResources.GetString365(),
                StringResources.GetString366(),
                StringResources.GetString367()
            };
            ValueSetK = new string[] { StringResources.GetString368(), StringResources.GetString369(), StringResources.GetString370(), StringResources.GetString371(), StringResources.GetString372(), StringResources.GetString373(), StringResources.GetString374(), StringResources.GetString375() };
            ValueSetL = new string[] { StringResources.GetString376(), StringResources.GetString377(), StringResources.GetString378(), StringResources.GetString379(), StringResources.GetString380() };
            ValueSetI = new string[] { StringResources.GetString381(), StringResources.GetString382(), StringResources.GetString383(), StringResources.GetString384() };
            ValueSetG = new string[] { StringResources.GetString385(), StringResources.GetString386() };
            ValueSetH = new string[] { StringResources.GetString387(), StringResources.GetString388() };
            ValueSetM = new string[] { StringResources.GetString382(), StringResources.GetString389(), StringResources.GetString390(), StringResources.GetString391() };
            ValueSetW = new string[] { StringResources.GetString392(), StringResources.GetString393() };
            ValueSetX = new string[] { StringResources.GetString394(), StringResources.GetString395() };
            ValueSetY = new string[] { StringResources.GetString396(), StringResources.GetString397(), StringResources.GetString398(), StringResources.GetString396(), StringResources.GetString399(), StringResources.GetString400() };
            ValueSetZ = new string[] { StringResources.GetString401(), StringResources.GetString402() };
            ValueSetAA = new string[] { StringResources.GetString403(), StringResources.GetString404() };
            PrimaryGroups = new string[][] {
                new string[] { StringResources.GetString405(), StringResources.GetString406(), StringResources.GetString407(), StringResources.GetString408() },
                new string[] { StringResources.GetString409(), StringResources.GetString410() },
                new string[] { StringResources.GetString411(), StringResources.GetString412() },
                new string[] { StringResources.GetString413(), StringResources.GetString414() },
                new string[] { StringResources.GetString415(), StringResources.GetString416() }
            };
            SecondaryPairs = new string[][] {
                new string[] { StringResources.GetString417(), StringResources.GetString418() },
                new string[] { StringResources.GetString419(), StringResources.GetString420() }
            };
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
            SecondaryGroups = new string[][] {
                new string[] { StringResources.GetString430(), StringResources.GetString431() },
                new string[] { StringResources.GetString432(), StringResources.GetString433() }
            };
            TertiaryGroups = new string[][] {
                new string[] { StringResources.GetString434(), StringResources.GetString435() },
                new string[] { StringResources.GetString436(), StringResources.GetString437() },
                new string[] { StringResources.GetString438(), StringResources.GetString439() }
            };
            QuaternaryGroups = new string[][] {
                new string[] { StringResources.GetString440() }
            };
            SeptenaryGroups = new string[][] {
                new string[] { StringResources.GetString441(), StringResources.GetString442(), StringResources.GetString443() },
                new string[] { StringResources.GetString444(), StringResources.GetString445() },
                new string[] { StringResources.GetString446(), StringResources.GetString447() },
                new string[] { StringResources.GetString448(), StringResources.GetString449() }
            };
            OctonaryGroups = new string[][] {
                new string[] { StringResources.GetString450(), StringResources.GetString451(), StringResources.GetString452(), StringResources.GetString453(), StringResources.GetString454(), StringResources.GetString455() },
                new string[] { StringResources.GetString456(), StringResources.GetString457() },
                new string[] { StringResources.GetString458(), StringResources.GetString459() },
                new string[] { StringResources.GetString460(), StringResources.GetString461(), StringResources.GetString462() },
                new string[] { StringResources.GetString463(), StringResources.GetString464(), StringResources.GetString465() }
            };
            Names = new string[] { StringResources.GetString466() };
            Text411 = StringResources.GetString467();
            Text001 = StringResources.GetString468();
            Text002 = StringResources.GetString469();
            Text003 = StringResources.GetString470();
            Text004 = StringResources.GetString471();
            Text007 = StringResources.GetString472();
            Text008 = StringResources.GetString473();
            Text009 = StringResources.GetString474();
            Text010 = StringResources.GetString475();
            Text011 = StringResources.GetString476();
            Text012 = StringResources.GetString477();
            Text013 = StringResources.GetString478();
            Text014 = StringResources.GetString288();
            Text015 = StringResources.GetString289();
            Text016 = StringResources.GetString479();
            Text017 = StringResources.GetString480();
            Text018 = StringResources.GetString481();
            Text019 = StringResources.GetString482();
            Text020 = StringResources.GetString483();
            Text021 = StringResources.GetString484();
            Text344 = StringResources.GetString485();
            Text345 = StringResources.GetString486();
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
            Text036 = StringResources.GetString501();
            Text037 = StringResources.GetString502();
            Text038 = StringResources.GetString503();
            Text039 = StringResources.GetString504();
            Text040 = StringResources.GetString505();
            Text041 = StringResources.GetString506();
            Text042 = StringResources.GetString507();
            Text044 = StringResources.GetString508();
            Text045 = StringResources.GetString509();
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
            Text055 = StringResources.GetString525();
            Text056 = StringResources.GetString526();
            Text057 = StringResources.GetString527();
            Text058 = StringResources.GetString528();
            Text125 = StringResources.GetString529();
            Text126 = StringResources.GetString530();
            Text127 = StringResources.GetString531();
            Text128 = StringResources.GetString532();
            Text059 = StringResources.GetString533();
            Text060 = StringResources.GetString534();
            Text061 = StringResources.GetString535();
            Text364 = StringResources.GetString536();
            Text365 = StringResources.GetString537();
            Text062 = StringResources.GetString538();
            Text374 = StringResources.GetString539();
            Text376 = StringResources.GetString540();
            Text375 = StringResources.GetString541();
            Text377 = StringResources.GetString542();
            Text378 = StringResources.GetString543();
            Text063 = StringResources.GetString544();
            Text289 = StringResources.GetString545();
            Text334 = StringResources.GetString546();
            Text337 = StringResources.GetString547();
            Text338 = StringResources.GetString548();
            Text064 = StringResources.GetString549();
            Text065 = StringResources.GetString550();
            Text066 = StringResources.GetString551();
            Text067 = StringResources.GetString552();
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
            Text078 = StringResources.GetString563();
            Text079 = StringResources.GetString564();
            Text316 = StringResources.GetString565();
            Text294 = StringResources.GetString566();
            Text080 = StringResources.GetString567();
            Text081 = StringResources.GetString488();
            Text093 = StringResources.GetString568();
            Text094 = StringResources.GetString569();
            Text095 = StringResources.GetString570();
            Text096 = StringResources.GetString571();
            Text097 = StringResources.GetString572();
            Text098 = StringResources.GetString573();
            Text099 = StringResources.GetString574();
            Text100 = StringResources.GetString575();
            Text205 = StringResources.GetString576();
            Text206 = StringResources.GetString577();
            Text207 = StringResources.GetString578();
            Text208 = StringResources.GetString579();
            Text209 = StringResources.GetString580();
            Text231 = StringResources.GetString581();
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
            Text118 = StringResources.GetString631();
            Text119 = StringResources.GetString632();
            Text120 = StringResources.GetString633();
            Text121 = StringResources.GetString634();
            Text122 = StringResources.GetString635();
            Text123 = StringResources.GetString636();
            Text124 = StringResources.GetString637();
            Text129 = StringResources.GetString638();
            Text130 = StringResources.GetString639();
            Text131 = StringResources.GetString640();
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
            Text340 = StringResources.GetString657();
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
            Text005 = StringResources.GetString691();
            Text175 = StringResources.GetString692();
            Text176 = StringResources.GetString693();
            Text177 = StringResources.GetString303();
            Text178 = StringResources.GetString694();
            Text179 = StringResources.GetString695();
            Text180 = StringResources.GetString696();
            Text181 = StringResources.GetString697();
            Text182 = StringResources.GetString491();
            Text183 = StringResources.GetString698();
            Text184 = StringResources.GetString699();
            Text185 = StringResources.GetString504();
            Text186 = StringResources.GetString700();
            Text187 = StringResources.GetString701();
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
            Text219 = StringResources.GetString740();
            Text220 = StringResources.GetString741();
            Text221 = StringResources.GetString742();
            Text222 = StringResources.GetString743();
            Text223 = StringResources.GetString744();
            Text224 = StringResources.GetString745();
            Text225 = StringResources.GetString746();
            Text226 = StringResources.GetString747();
            Text227 = StringResources.GetString748();
            Text228 = StringResources.GetString749();
            Text229 = StringResources.GetString750();
            Text230 = StringResources.GetString699();
            Text247 = StringResources.GetString751();
            Text248 = StringResources.GetString633();
            Text249 = StringResources.GetString752();
            Text250 = StringResources.GetString753();
            Text251 = StringResources.GetString754();
            Text252 = StringResources.GetString755();
            Text253 = StringResources.GetString756();
            Text254 = StringResources.GetString757();
            Text255 = StringResources.GetString306();
            Text256 = StringResources.GetString758();
            Text257 = StringResources.GetString759();
            Text258 = StringResources.GetString760();
            Text259 = StringResources.GetString761();
            Text265 = StringResources.GetString762();
            Text260 = StringResources.GetString763();
            Text261 = StringResources.GetString764();
            Text262 = StringResources.GetString765();
            Text263 = StringResources.GetString766();
            Text264 = StringResources.GetString767();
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
            Text281 = StringResources.GetString745();
            Text006 = StringResources.GetString781();
            Text282 = StringResources.GetString782();
            Text284 = StringResources.GetString783();
            Text285 = StringResources.GetString784();
            Text286 = StringResources.GetString785();
            Text287 = StringResources.GetString786();
            Text288 = StringResources.GetString787();
            Text290 = StringResources.GetString788();
            Text291 = StringResources.GetString789();
            Text292 = StringResources.GetString790();
            Text293 = StringResources.GetString791();
            Text296 = StringResources.GetString792();
            Text300 = StringResources.GetString793();
            Text301 = StringResources.GetString794();
            Text303 = StringResources.GetString795();
            Text304 = StringResources.GetString796();
            Text305 = StringResources.GetString797();
            Text306 = StringResources.GetString798();
            Text307 = StringResources.GetString799();
            Text308 = StringResources.GetString800();
            Text318 = StringResources.GetString801();
            Text319 = StringResources.GetString802();
            Text320 = StringResources.GetString803();
            Text321 = StringResources.GetString804();
            Text323 = StringResources.GetString805();
            Text322 = StringResources.GetString806();
            Text324 = StringResources.GetString807();
            Text325 = StringResources.GetString808();
            Text328 = StringResources.GetString809();
            Text336 = StringResources.GetString810();
            Text342 = StringResources.GetString811();
            Text343 = StringResources.GetString812();
            Text348 = StringResources.GetString813();
            Text349 = StringResources.GetString814();
            Text350 = StringResources.GetString815();
            Text351 = StringResources.GetString816();
            Text352 = StringResources.GetString817();
            Text379 = StringResources.GetString5();
            Text382 = StringResources.GetString818();
            Text383 = StringResources.GetString819();
            Text384 = StringResources.GetString820();
            Text385 = StringResources.GetString821();
            Text386 = StringResources.GetString822();
            Text387 = StringResources.GetString823();
            Text388 = StringResources.GetString824();
            Text389 = StringResources.GetString825();
            Text390 = StringResources.GetString826();
            Text410 = StringResources.GetString827();
            Text391 = StringResources.GetString828();
            Text392 = StringResources.GetString293();
            Text393 = StringResources.GetString294();
            Text394 = StringResources.GetString829();
            Text395 = StringResources.GetString830();
            Text396 = StringResources.GetString831();
            Text397 = StringResources.GetString832();
            Text398 = StringResources.GetString833();
            Text399 = StringResources.GetString834();
            Text266 = StringResources.GetString381();
            Text400 = StringResources.GetString694();
            Text401 = StringResources.GetString835();
            Text402 = StringResources.GetString812();
            Text403 = StringResources.GetString836();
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
            Text412 = StringResources.GetString850();
            Text413 = StringResources.GetString851();
            Text414 = StringResources.GetString852();
            Text415 = StringResources.GetString853();
            Text416 = StringResources.GetString854();
            Text417 = StringResources.GetString855();
            Text418 = StringResources.GetString856();
            Text419 = StringResources.GetString857();
            Text204 = StringResources.GetString858();
            Text299 = StringResources.GetString859();
            Text420 = StringResources.GetString860();
            Text421 = StringResources.GetString861();
            Text422 = StringResources.GetString862();
            Text423 = StringResources.GetString863();
            Text424 = StringResources.GetString864();
            Text425 = StringResources.GetString865();
            Text426 = StringResources.GetString866();
            Text427 = StringResources.GetString867();
            Text428 = StringResources.GetString868();
            Text429 = StringResources.GetString869();
            Text430 = StringResources.GetString870();
            Text431 = StringResources.GetString871();
            Text432 = StringResources.GetString872();
            Text433 = StringResources.GetString873();
            Text434 = StringResources.GetString874();
            Text435 = StringResources.GetString875();
            Text436 = StringResources.GetString876();
            Text437 = StringResources.GetString877();
            Text438 = StringResources.GetString878();
            Text439 = StringResources.GetString879();
            Text440 = StringResources.GetString880();
            Text441 = StringResources.GetString881();
            Text442 = StringResources.GetString882();
            Text443 = StringResources.GetString883();
            Text444 = StringResources.GetString884();
            Text445 = StringResources.GetString885();
            Text446 = StringResources.GetString886();
            Text447 = StringResources.GetString887();
            Text448 = StringResources.GetString298();
            Text449 = StringResources.GetString888();
            Text450 = StringResources.GetString889();
            Text451 = StringResources.GetString890();
            Text452 = StringResources.GetString891();
            Text453 = StringResources.GetString892();
            Text454 = StringResources.GetString893();
            Text455 = StringResources.GetString894();
            Text456 = StringResources.GetString895();
            Text457 = StringResources.GetString896();
            Text458 = StringResources.GetString897();
            Text459 = StringResources.GetString898();
            Text460 = StringResources.GetString899();
            Text488 = StringResources.GetString900();
            Text461 = StringResources.GetString901();
            Text462 = StringResources.GetString902();
            Text463 = StringResources.GetString903();
            Text464 = StringResources.GetString904();
            Text465 = StringResources.GetString905();
            Text466 = StringResources.GetString906();
            Text467 = StringResources.GetString907();
            Text468 = StringResources.GetString908();
            Text469 = StringResources.GetString909();
            Text470 = StringResources.GetString910();
            Text471 = StringResources.GetString911();
            Text472 = StringResources.GetString912();
            Text473 = CapitalizeWord(Text436) + StringResources.GetString913();
            Text474 = StringResources.GetString914();
            Text475 = StringResources.GetString915();
            Text476 = StringResources.GetString916();
            Text477 = StringResources.GetString917();
            Text478 = StringResources.GetString918();
            Text479 = StringResources.GetString919();
            Text480 = StringResources.GetString920();
            Text481 = StringResources.GetString921();
            Text482 = StringResources.GetString922();
            Text483 = StringResources.GetString923();
            Text484 = StringResources.GetString924();
            Text485 = StringResources.GetString925();
            Text486 = StringResources.GetString926();
            Text487 = StringResources.GetString927();
            Text489 = StringResources.GetString928();
            Text490 = StringResources.GetString929();
            Text491 = StringResources.GetString930();
            Text492 = StringResources.GetString931();
            Text493 = StringResources.GetString932();
            Text494 = StringResources.GetString933();
            Text495 = StringResources.GetString934();
            Text496 = StringResources.GetString935();
            Text497 = StringResources.GetString936();
            Text498 = StringResources.GetString937();
            Text499 = StringResources.GetString938();
            Text500 = StringResources.GetString939();
            Text501 = StringResources.GetString940();
            Text502 = StringResources.GetString941();
            Text503 = StringResources.GetString942();
            Text504 = StringResources.GetString943();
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
            Text528 = StringResources.GetString966();
            Text529 = StringResources.GetString967();
            Text530 = StringResources.GetString968();
            Text531 = StringResources.GetString969();
            Text532 = StringResources.GetString970();
            Text533 = StringResources.GetString971();
            Text534 = StringResources.GetString972();
            Text535 = StringResources.GetString973();
            Text536 = StringResources.GetString974();
            Text537 = StringResources.GetString975();
            Text538 = StringResources.GetString976();
            Text539 = StringResources.GetString977();
            Text540 = StringResources.GetString978();
            Text541 = StringResources.GetString979();
            Text542 = StringResources.GetString980();
            Text543 = StringResources.GetString981();
            Text544 = StringResources.GetString982();
            Text545 = StringResources.GetString983();
            Text546 = StringResources.GetString984();
            Text547 = StringResources.GetString985();
            Text548 = StringResources.GetString986();
            Text549 = StringResources.GetString987();
            Text579 = StringResources.GetString988();
            Text550 = StringResources.GetString989();
            Text551 = StringResources.GetString990();
            Text552 = StringResources.GetString991();
            Text553 = StringResources.GetString992();
            Text554 = StringResources.GetString990();
            Text555 = StringResources.GetString993();
            Text556 = StringResources.GetString994();
            Text557 = StringResources.GetString995();
            Text558 = StringResources.GetString996();
            Text559 = StringResources.GetString997();
            Text560 = StringResources.GetString998();
            Text561 = StringResources.GetString999();
            Text562 = StringResources.GetString1000();
            Text563 = StringResources.GetString1001();
            Text564 = StringResources.GetString1002();
            Text565 = StringResources.GetString1003();
            Text566 = StringResources.GetString1004();
            Text567 = StringResources.GetString1005();
            Text568 = StringResources.GetString1006();
            Text569 = StringResources.GetString1007();
            Text570 = StringResources.GetString1008();
            Text571 = StringResources.GetString1009();
            Text572 = StringResources.GetString1010();
            Text573 = StringResources.GetString1011();
            Text574 = StringResources.GetString1012();
            Text575 = StringResources.GetString1013();
            Text576 = StringResources.GetString1014();
            Text577 = StringResources.GetString1015();
            Text578 = StringResources.GetString1016();
            Text580 = StringResources.GetString1017();
            Text581 = StringResources.GetString1018();
            Text583 = StringResources.GetString1019();
            Text584 = StringResources.GetString1020();
            Text585 = StringResources.GetString1021();
            Text586 = StringResources.GetString321();
            Text587 = StringResources.GetString1022();
            Text588 = StringResources.GetString1023();
            Text589 = StringResources.GetString1024();
            Text590 = StringResources.GetString1025();
            Text591 = StringResources.GetString1026();
            Text596 = StringResources.GetString1027();
            Text597 = StringResources.GetString1028();
            Text598 = StringResources.GetString901();
            Text599 = StringResources.GetString1029();
            Text592 = StringResources.GetString1030();
            TokenTemplate = StringResources.GetString1031();
            Text595 = StringResources.GetString1032();
            Text600 = StringResources.GetString1033();
            ExtraText8 = StringResources.GetString1034();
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
        public static HashStore Registry = new HashStore();
        public static void ApplyPresetFields(int a)
        {
            if (a == 0)
            {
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
        public static string GetDefaultLabel()
        {
            return DefaultLabels[GameScreen.HintLevel];
        }
        public static string GetDefaultName()
        {
            return DefaultName;
        }
        public static string GetFallbackName()
        {
            return DefaultName;
        }
        public static string CapitalizeWord(string a)
        {
            if (a == null || a.Equals(StringResources.GetString5()))
            {
                return null;
            }
            string g = a.Substring(0, 1);
            string b = a.Substring(1, a.Length - 1);
            return g.ToUpper() + b.ToLower();
        }
        public static string ToTitleCaseText(string a)
        {
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(a.ToLower());
        }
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
        public string[] GetNames()
        {
            return Names;
        }
        public void LoadFromReader(ResourceReader a)
        {
            try
            {
                if (a == null)
                {
                    return;
                }
                int b = a.ReadInt();
                for (int j = 0; j < b; j++)
                {
                    Registry.Set(a.ReadString(), a.ReadString());
                }
                int g = a.ReadInt();
                for (int k = 0; k < g; k++)
                {
                    string r = a.ReadString();
                    int s = a.ReadInt();
                    string[] w = new string[s];
                    for (int x = 0; x < s; x++)
                    {
                        w[x] = a.ReadString();
                    }
                    Registry.Set(r, w);
                }
                int i = a.ReadInt();
                for (int y = 0; y < i; y++)
                {
                    string z = a.ReadString();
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
                    Registry.Set(z, bf);
                }
            }
            catch (System.Exception)
            {
            }
        }
        public void LoadSettingsFile(Packet a)
        {
            try
            {
                PrefsStorage.Save(a.GetPayload().AsString(), a.GetBytes());
            }
            catch (System.Exception)
            {
            }
        }
        public void LoadOptionalFiles()
        {
            LoadFromReader(ItemCatalog.OpenReader(StringResources.GetString1129()));
            if (GameBootstrap.IsPaused)
            {
                LoadFromReader(ItemCatalog.OpenReader(StringResources.GetString1130()));
            }
        }
        public static string ReplaceTokens(string a, string b, string g)
        {
            return TokenTemplate.Replace(StringResources.GetString1131(), a).Replace(StringResources.GetString1132(), b).Replace(StringResources.GetString1133(), g);
        }
    }
}
