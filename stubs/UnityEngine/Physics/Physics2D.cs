// Stand-in for the Unity engine: 2D physics queries (rays, points and areas against collider bounds in XY).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        Vector2 m_Point;
        Vector2 m_Normal;
        float m_Distance;

        public Vector2 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Vector2 normal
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
            // Unity gives the attached Rigidbody2D's transform when there is one and falls back to
            // the collider's; this stub always returns the collider's transform.
            get { return m_Collider != null ? m_Collider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        // A zero direction is a point test. A ray starting inside a collider hits it at distance 0
        // (Unity's queriesStartInColliders). Equal distances go to the lowest z, as Unity's 2D queries do.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestZ = 0f;
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in PhysicsWorld.Colliders<Collider2D>(layerMask))
            {
                Bounds b = c.bounds;
                float t;
                Vector2 normal;
                if (dir == Vector2.zero)
                {
                    if (!PhysicsWorld.ContainsXY(b, origin))
                    {
                        continue;
                    }
                    t = 0f;
                    normal = Vector2.zero;
                }
                else
                {
                    Vector3 n3;
                    if (!PhysicsWorld.RayBox(new Vector3(origin.x, origin.y, 0f), new Vector3(dir.x, dir.y, 0f), b.min, b.max, 2, out t, out n3))
                    {
                        continue;
                    }
                    normal = n3;
                    if (t < 0f)
                    {
                        t = 0f;
                        normal = -dir;
                    }
                    if (t > distance)
                    {
                        continue;
                    }
                }
                float z = b.center.z;
                if (best.m_Collider == null || t < best.distance || (t == best.distance && z < bestZ))
                {
                    best = new RaycastHit2D { m_Collider = c, point = origin + dir * t, normal = normal, distance = t };
                    bestZ = z;
                }
            }
            return best;
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            return OverlapAreaAll(pointA, pointB, layerMask).FirstOrDefault();
        }

        // Colliders whose XY bounds meet the rectangle (touching counts), lowest z first.
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 lo = Vector2.Min(pointA, pointB), hi = Vector2.Max(pointA, pointB);
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in PhysicsWorld.Colliders<Collider2D>(layerMask))
            {
                Bounds b = c.bounds;
                if (b.min.x <= hi.x && b.max.x >= lo.x && b.min.y <= hi.y && b.max.y >= lo.y)
                {
                    found.Add(c);
                }
            }
            return found.OrderBy(c => c.bounds.center.z).ToArray();
        }
    }
}
