/// <summary>
/// Something on the map that can take itself off its tile and back to its pool.
/// </summary>
public interface IEntity
{
    void Remove();
}
