/// <summary>
/// One cell of an obstacle layout: the tile to build and what to place on it. Stored by name in
/// Resources/Obstacles.json.
/// </summary>
public enum TileObstacleType
{
    FLOOR,
    PERMANENT_WALL,
    PERMANENT_WALL_LIGHT,
    DESTRUCTABLE_WALL,
    PLAYER_SPAWN,
    ENEMY_BLOCK,
    ENEMY_TURRET,
    ENEMY_ZOMBIE,
    ENEMY_KICK_BLACK,
    ENEMY_KICK_ORANGE,
    ENEMY_KICK_RED,
    ENEMY_KICK_YELLOW,
    SHIELD,
    SUPER_SIZE,
    NORMAL_BOMB,
    RED_BOMB,
    ORANGE_BOMB,
    YELLOW_BOMB,
    SPEED_BOOST,
    COINS,
    UFO_TRIGGER
}
