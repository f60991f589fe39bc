// Stand-in for the Unity engine: the physics step's part. Finds overlapping collider bounds each frame
// and sends trigger and collision enter/exit messages; also the shared ray-box test for queries.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    // Rules: a pair is 3D with 3D or 2D with 2D, both colliders enabled on active objects, at least one
    // with an attached rigidbody (kinematic or not), not both on the same rigidbody. Bounds overlap
    // strictly: boxes that only touch along a face or edge are not in contact. A trigger on either side
    // makes it a trigger pair (OnTrigger*), else a collision pair (OnCollision*); a pair keeps its kind
    // until it ends. A pair ends when the bounds part or either side is disabled, deactivated or
    // destroyed; the Exit goes to whichever sides are still alive and active. Messages go to every
    // MonoBehaviour on the collider's object and, when it differs, on its rigidbody's object.
    // No OnTriggerStay/OnCollisionStay (the game uses none) and no layer collision matrix.
    internal static class PhysicsWorld
    {
        sealed class Contact
        {
            internal Component a;
            internal Component b;
            internal bool trigger;
            internal bool is2D;
        }

        static List<Contact> contacts = new List<Contact>();
        static Dictionary<(int, int), Contact> contactKeys = new Dictionary<(int, int), Contact>();

        internal static void Reset()
        {
            contacts.Clear();
            contactKeys.Clear();
            Physics.gravity = Physics.DefaultGravity;
        }

        #region Queries

        internal static bool InMask(Component c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        // Live colliders of one kind (Collider or Collider2D) on the mask's layers.
        internal static List<T> Colliders<T>(int layerMask) where T : Component
        {
            List<T> result = new List<T>();
            foreach (Component c in Engine.components)
            {
                T col = c as T;
                if (col != null && Live(col) && InMask(col, layerMask))
                {
                    result.Add(col);
                }
            }
            return result;
        }

        // Slab test of a ray (unit direction) against a box over the first `axes` axes. tEnter is where
        // the ray enters (negative when the origin is inside); normal is the entered face's outward normal.
        internal static bool RayBox(Vector3 origin, Vector3 dir, Vector3 lo, Vector3 hi, int axes, out float tEnter, out Vector3 normal)
        {
            tEnter = float.NegativeInfinity;
            normal = Vector3.zero;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int i = 0; i < axes; i++)
            {
                float o = origin[i], d = dir[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo[i] || o > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                }
                tExit = Math.Min(tExit, t2);
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            if (tExit < 0f)
            {
                return false;
            }
            if (enterAxis >= 0)
            {
                normal[enterAxis] = dir[enterAxis] > 0f ? -1f : 1f;
            }
            return true;
        }

        // The nearest collider the ray (or a sphere of the radius along it) meets within maxDistance.
        // Colliders the ray starts inside are not hit, as in Unity. Triggers are hit (queriesHitTriggers).
        internal static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            Vector3 o = ray.origin, d = ray.direction;
            if (d == Vector3.zero)
            {
                return false;
            }
            Vector3 grow = new Vector3(radius, radius, radius);
            foreach (Collider c in Colliders<Collider>(layerMask))
            {
                Bounds b = c.bounds;
                float t;
                Vector3 n;
                if (!RayBox(o, d, b.min - grow, b.max + grow, 3, out t, out n) || t < 0f || t > maxDistance)
                {
                    continue;
                }
                if (!found || t < hit.distance)
                {
                    hit = new RaycastHit { m_Collider = c, point = o + d * t - n * radius, normal = n, distance = t };
                    found = true;
                }
            }
            return found;
        }

        internal static bool ContainsXY(Bounds b, Vector2 p)
        {
            Vector3 lo = b.min, hi = b.max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y;
        }

        #endregion

        #region Contacts

        static bool Overlap(Bounds a, Bounds b, int axes)
        {
            Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
            for (int i = 0; i < axes; i++)
            {
                if (!(alo[i] < bhi[i] && ahi[i] > blo[i]))
                {
                    return false;
                }
            }
            return true;
        }

        static bool Live(Component c)
        {
            Collider c3 = c as Collider;
            return c3 != null ? c3.Live : ((Collider2D)c).Live;
        }

        static bool IsTrigger(Component c)
        {
            Collider c3 = c as Collider;
            return c3 != null ? c3.isTrigger : ((Collider2D)c).isTrigger;
        }

        static Component BodyOf(Component c)
        {
            Collider c3 = c as Collider;
            return c3 != null ? (Component)c3.attachedRigidbody : ((Collider2D)c).attachedRigidbody;
        }

        static (int, int) Key(Component a, Component b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        static void FindPairs(List<Component> colliders, bool is2D, List<Contact> found, Dictionary<(int, int), Contact> keys)
        {
            int n = colliders.Count;
            Bounds[] bounds = new Bounds[n];
            Component[] bodies = new Component[n];
            for (int i = 0; i < n; i++)
            {
                bounds[i] = is2D ? ((Collider2D)colliders[i]).bounds : ((Collider)colliders[i]).bounds;
                bodies[i] = BodyOf(colliders[i]);
            }
            for (int i = 0; i < n; i++)
            {
                if (bodies[i] == null)
                {
                    continue;
                }
                for (int j = 0; j < n; j++)
                {
                    // Pairs of two bodies are taken once, from the earlier one.
                    if (j == i || (bodies[j] != null && (j < i || ReferenceEquals(bodies[i], bodies[j]))))
                    {
                        continue;
                    }
                    if (!Overlap(bounds[i], bounds[j], is2D ? 2 : 3))
                    {
                        continue;
                    }
                    Component a = colliders[i], b = colliders[j];
                    var key = Key(a, b);
                    if (keys.ContainsKey(key))
                    {
                        continue;
                    }
                    Contact existing;
                    Contact contact = contactKeys.TryGetValue(key, out existing)
                        ? existing
                        : new Contact { a = a, b = b, trigger = IsTrigger(a) || IsTrigger(b), is2D = is2D };
                    found.Add(contact);
                    keys.Add(key, contact);
                }
            }
        }

        /// <summary>Runs once a frame, after FixedUpdate: sends Exit for pairs that parted, then Enter for new ones.</summary>
        internal static void Step()
        {
            List<Component> live3 = new List<Component>(), live2 = new List<Component>();
            foreach (Component c in Engine.components)
            {
                if (c is Collider && ((Collider)c).Live)
                {
                    live3.Add(c);
                }
                else if (c is Collider2D && ((Collider2D)c).Live)
                {
                    live2.Add(c);
                }
            }
            List<Contact> found = new List<Contact>();
            Dictionary<(int, int), Contact> keys = new Dictionary<(int, int), Contact>();
            FindPairs(live3, false, found, keys);
            FindPairs(live2, true, found, keys);

            List<Contact> previous = contacts;
            Dictionary<(int, int), Contact> previousKeys = contactKeys;
            contacts = found;
            contactKeys = keys;
            foreach (Contact c in previous)
            {
                if (!keys.ContainsKey(Key(c.a, c.b)))
                {
                    Send(c, false);
                }
            }
            foreach (Contact c in found.ToArray())
            {
                var key = Key(c.a, c.b);
                if (previousKeys.ContainsKey(key))
                {
                    continue;
                }
                // An earlier message may have turned one side off: no Enter, and no pair.
                if (!Live(c.a) || !Live(c.b))
                {
                    contacts.Remove(c);
                    contactKeys.Remove(key);
                    continue;
                }
                Send(c, true);
            }
        }

        static void Send(Contact c, bool enter)
        {
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter" : "Exit") + (c.is2D ? "2D" : "");
            Deliver(c.a, message, Argument(c, c.a, c.b));
            Deliver(c.b, message, Argument(c, c.b, c.a));
        }

        static object Argument(Contact c, Component self, Component other)
        {
            if (c.trigger)
            {
                return other;
            }
            if (c.is2D)
            {
                return new Collision2D { m_Collider = (Collider2D)other };
            }
            Collider s = (Collider)self, o = (Collider)other;
            Bounds sbounds = s.bounds, obounds = o.bounds;
            Vector3 lo = Vector3.Max(sbounds.min, obounds.min), hi = Vector3.Min(sbounds.max, obounds.max);
            // Normal along the axis of least overlap, from the other towards this collider.
            int axis = 0;
            Vector3 depth = hi - lo;
            for (int i = 1; i < 3; i++)
            {
                if (depth[i] < depth[axis])
                {
                    axis = i;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = sbounds.center[axis] >= obounds.center[axis] ? 1f : -1f;
            ContactPoint point = new ContactPoint { m_Normal = normal };
            return new Collision { m_Collider = o, m_Contacts = new[] { point } };
        }

        static void Deliver(Component collider, string message, object argument)
        {
            GameObject go = collider.gameObject;
            if (go == null || go.destroyed)
            {
                return;
            }
            Component body = BodyOf(collider);
            DeliverTo(go, message, argument);
            if (body != null && !ReferenceEquals(body.gameObject, go))
            {
                DeliverTo(body.gameObject, message, argument);
            }
        }

        static void DeliverTo(GameObject go, string message, object argument)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    Messages.Send(c, message, argument);
                }
            }
        }

        #endregion
    }
}
