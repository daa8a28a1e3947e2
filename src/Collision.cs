/// <summary>
/// What a Moveable is (collideType) and what stops it (collidesWith). Bit flags; combine with
/// bitwise OR. For example, 118 is both walls, Turret, Bomb and Enemy.
/// </summary>
[System.Flags]
public enum Collision
{
    Player = 1,
    PermanentWall = 2,
    DestructableWall = 4,
    EnemyPathfinding = 8,
    Turret = 16,
    Bomb = 32,
    Enemy = 64
}
