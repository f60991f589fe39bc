// Stand-in for the Unity engine: AnimationClip and RuntimeAnimatorController, placeholders with a length.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip()
        {
        }

        // Settable here, since no clip assets exist to give it (Unity derives it from the curves).
        public float length { get; set; } = 1f;

        public float frameRate { get; set; } = 60f;
    }

    public class RuntimeAnimatorController : Object
    {
    }
}
