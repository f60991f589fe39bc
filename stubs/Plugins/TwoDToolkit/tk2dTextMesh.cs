// Stand-in for the 2D Toolkit plug-in: the text mesh, holding the text it shows.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = string.Empty;
}
