/// <summary>
/// Declares the enums shared across the game: difficulty, movement directions, game modes, network
/// error kinds, arithmetic operators, sounds and vibration patterns. Several of them end with a
/// NUMBER_OF_ member, which equals the count of the entries before it.
/// </summary>
public enum Difficulty
{
    EASY = 0,    // = 0
    MEDIUM,     // = 1
    HARD        // = 2
}

public enum Direction
{
    UP,
    RIGHT,
    DOWN,
    LEFT,

    /// <summary>
    /// Because it comes last, NUMBER_OF_DIRECTIONS equals 4, the number of real directions.
    /// </summary>
    NUMBER_OF_DIRECTIONS
}

public enum GameModes
{
    STORY = 0,          // = 0
    HOMEWORK,           // = 1
    EXERCISE,           // = 2
    ENDLESS,            // = 3

    NUMBER_OF_GAMEMODES // = 4
}

public enum NetErrors
{
    NONE = 0,
    OFFLINE,
    PASSWORD,
    EMPTY
}

/// <summary>
/// RoomData.GetOps casts a parsed integer to this type, and it returns NUMBER_OF_OPERATORS when no
/// operator string is set.
/// </summary>
public enum Operators
{
    SUM = 0,        // = 0
    DIFF,           // = 1
    MULTI,          // = 2
    DIVS,           // = 3

    NUMBER_OF_OPERATORS     // = 4
}

public enum Sound
{
    THEME = 0,         // 0
    DOOR_LOCKED = 1,   // 1
    STEPS = 2,         // 2
    VICTORY = 3,       // 3
    GAME_OVER = 4,     // 4
    MENU_THEME = 5,    // 5
    GEM_CRACKING = 6,  // 6
    CLICK_SOUND = 7,   // 7
    CITY_NOISE = 8,    // 8
    MONSTER_THEME = 9, // 9
    MONSTER_ROAR = 10, // 10
    PLAYER_ATTACK = 11,// 11
    WALL_BREAK = 12,   // 12
    MENU_SELECT = 13,  // 13

    NUMBER_OF_SOUNDS    // 14
}

public enum VibrationPattern
{
    STEPS = 0,

    NUMBER_OF_PATTERNS
}
