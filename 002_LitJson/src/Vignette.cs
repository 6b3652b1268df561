/// <summary>
/// Identifies vignettes by number: menu screens take 0 to 4, and each chapter block starts at a
/// marker that is a multiple of 100.
/// </summary>
public enum Vignette {
    None,
    Options,
    ChooseProfile,
    About,
    SneakPeek,

    __Chapter1 = 100,
    NY_portVignette,
    sub_radio,
    sub_trunk,
    sub_toolkit,

    __Chapter2 = 200,
    /// <summary>
    /// Members count up from their marker, so Beach_LetterGame is 201 and beach_Trophy is 207. A
    /// block fits 99 members before reaching the next marker's value.
    /// </summary>
    Beach_LetterGame,
    beach_StrongBox,
    beach_Cockpit_CONVERTED_TO_SCENE,
    beach_Crate,
    beach_NewsBox,
    beach_Elevator_Knobs,
    beach_Trophy,

    __Chatper3 = 300,
    house_DoorVignette,
    house_Book,
    house_Delia,
    house_Desktop,
    house_Explosive,
    house_Lever,
    house_Lock,
    house_Plans,
    house_Blueprints,

    __Chapter4 = 400,
    cave_Chest,
    cave_Cockpit,
    cave_CrystalPod,
    cave_Jetpack,
    cave_Letter,
    cave_News,
    cave_Rocks,
    cave_Stonekey,
    cave_Tombstone,

    __Chapter5 = 500,
    city_Diagram,
    city_Monkey,
    city_Tone,
    city_ToolPuzzle,
    power_Control,
}
