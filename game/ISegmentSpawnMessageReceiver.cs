/// <summary>
/// Interface with one callback, OnSpawned, which takes no arguments and returns nothing.
/// </summary>
public interface ISegmentSpawnMessageReceiver
{
    void OnSpawned();
}
