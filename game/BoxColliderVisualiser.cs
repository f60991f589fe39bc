/*
 * Empty component; its attribute makes Unity add a BoxCollider too.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BoxColliderVisualiser : MonoBehaviour
{
}
