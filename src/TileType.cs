/// <summary>
/// Kind of a map tile. Each kind has its own prefab and pool in MapGeneration; only FLOOR can be
/// walked on and seen through.
/// </summary>
public enum TileType
{
    FLOOR,
    DESTRUCTABLE_WALL,
    COIN_WALL,
    PERMANENT_WALL,
    PERMANENT_WALL_LIGHT
}
