/*
 * A protractor mark whose label transforms get, at Start, the mark's local rotation with z
 * negated. For a pure z rotation that is its inverse, so the labels stay upright.
 */
using UnityEngine;

public class ProtractorScalePoint : ScalePoint
{
    public Transform[] angleTextTransforms;

    public void Start()
    {
        if (angleTextTransforms.Length > 0)
        {
            for (int i = 0; i < angleTextTransforms.Length; i++)
            {
                angleTextTransforms[i].localRotation = new Quaternion(
                    transform.localRotation.x,
                    transform.localRotation.y,
                    -transform.localRotation.z,
                    transform.localRotation.w
                );
            }
        }
    }
}
