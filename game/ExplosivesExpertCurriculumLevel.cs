/*
 * Serializable integer settings for one curriculum level, including default scale increments, a
 * target factor and a maximum rocket angle.
 */
using UnityEngine;

[System.Serializable]
public class ExplosivesExpertCurriculumLevel
{
    public int minAngle;
    public int maxAngle;
    public int targetPlusN;
    public int errorMargin;

    public int angleScaleMajorIncrement = 15;
    public int angleScaleIncrement = 15;

    public int targetFactor = 15;
    
    public int maxRocketAngle = 90;
}
