// Stand-in for the Unity engine: 3D physics queries (rays and sphere casts against collider bounds) and gravity.
using System;
using StandIn;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;

        public Vector3 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }

        public Transform transform
        {
            // Unity returns the attached rigidbody's transform when there is one and the
            // collider's only otherwise; this stub always gives the collider's transform.
            get { return m_Collider != null ? m_Collider.transform : null; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity { get; set; } = DefaultGravity;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return PhysicsWorld.Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return PhysicsWorld.Cast(ray, 0f, maxDistance, layerMask, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(ray, 0f, maxDistance, layerMask, out hitInfo);
        }

        // The sphere is the ray against each box grown by the radius; boxes the sphere starts in are not hit.
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return PhysicsWorld.Cast(ray, radius, maxDistance, layerMask, out hit);
        }
    }
}
