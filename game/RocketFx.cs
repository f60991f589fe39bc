/*
 * Toggles the rocket's particle systems, including their children, and its sprites together: Begin
 * plays and shows them, and End stops and hides them.
 */
using UnityEngine;

public class RocketFx : MonoBehaviour
{
    public ParticleSystem[] particles;
    public SpriteRenderer[] sprites;

    public void Begin()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Play(true);
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].enabled = true;
        }
    }

    public void End()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop(true);
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].enabled = false;
        }
    }
}
