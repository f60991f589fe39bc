/*
 * Shows a coloured sphere gizmo at the selected object's position.
 */
using UnityEngine;

public class DrawGizmo : MonoBehaviour
{
	public float radius = 0.1f;
	public Color colour = Color.red;

	void OnDrawGizmosSelected()
	{
		Gizmos.color = colour;
		Gizmos.DrawSphere(transform.position, radius);
	}
}
