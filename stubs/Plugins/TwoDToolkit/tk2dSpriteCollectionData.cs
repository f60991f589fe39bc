// Stand-in for the 2D Toolkit plug-in: a sprite collection, named by tk2dRuntime.ISpriteCollectionForceBuild.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
