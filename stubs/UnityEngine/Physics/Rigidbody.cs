// Stand-in for the Unity engine: rigidbodies hold their settings; no forces act, MovePosition moves at once.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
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
    }
}
