// Stand-in for the Amplify Color plug-in: the camera effect, holding its lookup texture and blend amount.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public Texture LutTexture;
    public float BlendAmount;
}
