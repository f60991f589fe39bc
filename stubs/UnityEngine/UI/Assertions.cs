// Stand-in for the Unity engine: Assert (UnityEngine.Assertions). The game's scripts import the namespace but call
// nothing in it, so the class is empty.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
