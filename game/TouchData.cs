/*
 * Value struct holding a touch's position, position delta, time delta and finger ID.
 */
using UnityEngine;

public struct TouchData
{
	public Vector3 position;
	public Vector3 deltaPosition;
	public float deltaTime;
	public int fingerId;
}
