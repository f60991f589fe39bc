// Stand-in for the 2D Toolkit plug-in: the sprite, holding its tint colour.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public Color color = Color.white;
}
