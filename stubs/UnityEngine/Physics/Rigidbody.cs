// Stand-in for the Unity engine: rigidbodies hold their settings; no forces act, MovePosition moves at once.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;
        [NonSerialized] Vector3 currentVelocity;

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public Vector3 velocity
        {
            get { return currentVelocity; }
            set { currentVelocity = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] float m_GravityScale = 1f;
        [NonSerialized] Vector2 currentVelocity;

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        public Vector2 velocity
        {
            get { return currentVelocity; }
            set { currentVelocity = value; }
        }
    }
}
