/// <summary>
/// A hint the game can play and stop. Init is not part of it: TapToStartAnimation sets up in Awake.
/// </summary>
public interface ITutorial
{
    void Play();
    void Stop();
    string GetText();
}
