/// <summary>
/// Groups integer identifiers for log book unlocks: characters, newspapers, and per-chapter
/// objectives and entries nested in one static class per chapter. Objective and entry numbers keep
/// counting up across chapters instead of restarting at 1. As a result, each Objective value and
/// each Entry value differs from those of every other chapter, and casting any member to int lands
/// in one shared number space per kind. The enums hold no logic of their own.
/// </summary>
public static class LogBookUnlocks {
    /// <summary>
    /// Starts at 1, so the default value 0 of a Characters variable matches no named member.
    /// </summary>
    public enum Characters {
        Emily = 1,
        Couple = 2,
        Gideon = 3,
        Delia = 4,
        Phoebe = 5,
        Earl = 6,
        Mori = 7,
        Undertow = 8
    }

    /// <summary>
    /// Also numbered from 1; an unset Newspapers value is 0 and has no name.
    /// </summary>
    public enum Newspapers {
        SearchForAce = 1,
        LostAtSea = 2
    }

    public static class ChapterOne {
        /// <summary>
        /// Objectives 1 to 11, with ChapterTwo continuing at 12. A goal and its CrossOut partner
        /// sit on consecutive numbers, as with Radio 1 and CrossOutRadio 2.
        /// </summary>
        public enum Objective {
            Radio = 1,
            CrossOutRadio = 2,
            CrossOutRadioCord = 3,
            CrossOutRadioDial = 4,
            CrossOutRadioAntenna = 5,
            Sonar = 6,
            CrossOutSonar = 7,
            Fuses = 8,
            CrossOutFuses = 9,
            Engine = 10,
            CrossOutEngine = 11
        }

        /// <summary>
        /// Entries 1 to 15, and numbering picks up at 16 in ChapterTwo. Inserting a member here
        /// therefore means either shifting every later chapter or picking a number no other chapter
        /// uses.
        /// </summary>
        public enum Entry {
            TalkToEmilyPartOne = 1,
            TalkToEmilyPartTwo = 2,
            LockBoxCode = 3,
            FinishRadio1 = 4,
            FinishRadio2 = 5,
            FinishRadio3 = 6,
            PickUpSecurityCard = 7,
            GetFuses = 8,
            SeeFish = 9,
            MessageInABottle = 10,
            TryToFixSonar = 11,
            FinishFixingSonar = 12,
            ArriveInEngineRoom = 13,
            LookAtEngine = 14,
            FinishEngine = 15
        }
    }

    public static class ChapterTwo {
        public enum Objective {
            /// <summary>
            /// Title takes 12, one past ChapterOne's last objective, CrossOutEngine at 11.
            /// </summary>
            Title = 12,
            FindDogAndWatch = 13,
            CrossOutDog = 14,
            CrossOutWatch = 15,
            FixElevator = 16,
            CrossOutFixElevator = 17
        }

        public enum Entry {
            StartLevel = 16,
            TalkToCouple = 17,
            SeeBird = 18,
            SeeHouses = 19,
            PickUpBadge = 20,
            SeeTalentShow = 21,
            SeeElevator = 22,
            LookAtElevatorControls = 23,
            LookInPlanePartOne = 24,
            LookInPlanePartTwo = 25,
            LookInBurriedBoxPartOne = 26,
            /// <summary>
            /// Declared out of numeric order: PartTwo is 28 while TryCoin below is 27. Listing
            /// these members by value, as Enum.GetValues does, puts TryCoin before
            /// LookInBurriedBoxPartTwo.
            /// </summary>
            LookInBurriedBoxPartTwo = 28,
            TryCoin = 27,
            GetKeyFromCouple = 29,
            LookAtTrophie = 30,
            GetCrowBar = 31,
            FinishLetter = 32
        }
    }

    public static class ChapterThree {
        public enum Objective {
            /// <summary>
            /// Objectives 18 to 24, directly after ChapterTwo's 17.
            /// </summary>
            StartLevel = 18,
            FindGideon = 19,
            FindGideonCrossedOut = 20,
            StopWater = 21,
            StopWaterCrossedOut = 22,
            TalkToDelia = 23,
            TalkToDeliaCrossedOut = 24
        }

        public enum Entry {
            /// <summary>
            /// Entries run without gaps from 33 to 55, following ChapterTwo's highest entry, 32.
            /// </summary>
            EnterDoor = 33,
            EnterPentagon = 34,
            EnterWalkway = 35,
            EnterLever = 36,
            EnterHallway = 37,
            EnterGlassWindow = 38,
            EnterLab = 39,
            EnterBook = 40,
            EnterComputer = 41,
            EnterGarden = 42,
            EnterPool = 43,
            EnterExplosive = 44,
            EnterLock = 45,
            EnterLibraryPartOne = 46,
            EnterLibraryPartTwo = 47,
            EnterMona = 48,
            FinishMonaPartOne = 49,
            UseOrbs = 50,
            EnterMadLab = 51,
            GetLetter = 52,
            LookAtBluePrints = 53,
            LetterCode = 54,
            EnterExitTube = 55
        }
    }

    public static class ChapterFour {
        public enum Objective {
            /// <summary>
            /// Objectives 25 to 34 in five pairs, each plain goal followed by its CrossOut form one
            /// number higher.
            /// </summary>
            LightCaveToSeeExit = 25,
            CrossOutLightCaveToSeeExit = 26,
            GetTheJetPack = 27,
            CrossOutGetTheJetPack = 28,
            FindWayAcrossChasm = 29,
            CrossOutFindWayAcrossChasm = 30,
            RemoveWeb = 31,
            CrossOutRemoveWeb = 32,
            FindWayPassSalamander = 33,
            CrossOutFindWayPassSalamander = 34
        }

        public enum Entry {
            /// <summary>
            /// Entries 56 to 75, continuing from ChapterThree's 55.
            /// </summary>
            EnterCaveCrystals = 56,
            ShineLightOnPlane = 57,
            EnterCaveJetPack = 58,
            ShineLightOnExit = 59,
            EnterCaveLostPilot = 60,
            TalkToPhoebe = 61,
            EnterCaveCanyon = 62,
            EnterCaveStoneKey = 63,
            EnterCaveTombstone = 64,
            EnterCaveTomb = 65,
            EnterCaveAngelFindAndSeek = 66,
            SolveCaveAngelPuzzle = 67,
            UseCrystalKey = 68,
            EnterCaveShip = 69,
            EnterCaveHallway = 70,
            EnterCaveDeck = 71,
            EnterCaveChest = 72,
            EnterCavePainting = 73,
            EnterCaveHole = 74,
            UseJetPack = 75
        }
    }

    public static class ChapterFive {
        public enum Objective {
            /// <summary>
            /// Objectives 35 to 41: Start, then three goal and CrossOut pairs.
            /// </summary>
            Start = 35,
            DisarmBomb = 36,
            CrossOutDisarmBomb = 37,
            RestorePower = 38,
            CrossOutRestorePower = 39,
            TakeTramToDelia = 40,
            CrossOutTakeTramToDelia = 41
        }

        public enum Entry {
            /// <summary>
            /// Entries 76 to 103; 103 is the highest entry number across all chapters.
            /// </summary>
            EnterCityWindyCity = 76,
            StartTalkingToEarl = 77,
            FinishTalkingToEarl = 78,
            EnterShedExterior = 79,
            EnterCityBomb = 80,
            /// <summary>
            /// The six EnterPowerInstruments members take consecutive values 81 through 86, so
            /// suffix n maps to 80 + n.
            /// </summary>
            EnterPowerInstruments_1 = 81,
            EnterPowerInstruments_2 = 82,
            EnterPowerInstruments_3 = 83,
            EnterPowerInstruments_4 = 84,
            EnterPowerInstruments_5 = 85,
            EnterPowerInstruments_6 = 86,
            SolvePowerInstruments = 87,
            EnterCityMainSt = 88,
            EnterCityToolPuzzle = 89,
            EnterCityWindmill = 90,
            SolveCityBombPartPartOne = 91,
            EnterCityMuseum = 92,
            EnterCityBook = 93,
            EnterCityNest = 94,
            EnterCityForgotten = 95,
            EnterCityKiteShop = 96,
            LookCloserCityTone = 97,
            LookCloserCityDiagram = 98,
            FlyKite = 99,
            SolveCityNestFindAndSeek = 100,
            EnterPowerTram = 101,
            EnterPowerRamp_1 = 102,
            EnterPowerRamp_2 = 103
        }
    }
}
