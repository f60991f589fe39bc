// Stand-in for the Unity engine: what OnCollisionEnter/Exit(2D) receive about the other collider.
using System;

namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_ThisCollider;
        internal Collider m_OtherCollider;

        public Vector3 point
        {
            get { return m_Point; }
        }

        // Points from the other collider towards this one, along the axis of least overlap.
        public Vector3 normal
        {
            get { return m_Normal; }
        }

        public Collider thisCollider
        {
            get { return m_ThisCollider; }
        }

        public Collider otherCollider
        {
            get { return m_OtherCollider; }
        }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        public GameObject gameObject
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.gameObject : (m_Collider != null ? m_Collider.gameObject : null);
            }
        }

        public Transform transform
        {
            get
            {
                GameObject go = gameObject;
                return go != null ? go.transform : null;
            }
        }

        // The other's velocity less this one's (stored rigidbody velocities; no forces act).
        public Vector3 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }

        public ContactPoint[] contacts
        {
            get { return m_Contacts; }
        }

        public int contactCount
        {
            get { return m_Contacts.Length; }
        }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;
        internal Vector2 m_RelativeVelocity;

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Collider2D otherCollider
        {
            get { return m_OtherCollider; }
        }

        public Rigidbody2D rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        public Rigidbody2D otherRigidbody
        {
            get { return m_OtherCollider != null ? m_OtherCollider.attachedRigidbody : null; }
        }

        public GameObject gameObject
        {
            get
            {
                Rigidbody2D body = rigidbody;
                return body != null ? body.gameObject : (m_Collider != null ? m_Collider.gameObject : null);
            }
        }

        public Transform transform
        {
            get
            {
                GameObject go = gameObject;
                return go != null ? go.transform : null;
            }
        }

        // The other's velocity less this one's (stored rigidbody velocities; no forces act).
        public Vector2 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }
    }
}
