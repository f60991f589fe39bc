// Stand-in for the Unity engine: what OnCollisionEnter/Exit(2D) receive about the other collider.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ContactPoint also carries point, separation and both colliders; this stub's carries
    /// only the normal.
    /// </summary>
    public struct ContactPoint
    {
        internal Vector3 m_Normal;

        // Points from the other collider towards this one, along the axis of least overlap.
        public Vector3 normal
        {
            get { return m_Normal; }
        }
    }

    public class Collision
    {
        internal Collider m_Collider;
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

        public ContactPoint[] contacts
        {
            get { return m_Contacts; }
        }
    }

    /// <summary>
    /// Unlike Unity's Collision2D, this one has no collider, otherCollider or contacts, only the
    /// other side's rigidbody and object.
    /// </summary>
    public class Collision2D
    {
        internal Collider2D m_Collider;

        public Rigidbody2D rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        public GameObject gameObject
        {
            get
            {
                Rigidbody2D body = rigidbody;
                return body != null ? body.gameObject : (m_Collider != null ? m_Collider.gameObject : null);
            }
        }
    }
}
