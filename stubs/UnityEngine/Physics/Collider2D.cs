// Stand-in for the Unity engine: 2D colliders, boxes in the XY plane tested by 2D queries and contacts.
using System;

namespace UnityEngine
{
    // Not abstract, so RequireComponent(typeof(Collider2D)) can add one: a bare Collider2D is a unit square.
    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset = Vector2.zero;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // World AABB of the local rectangle in the XY plane; no depth: z is the transform's, extent 0.
        public Bounds bounds
        {
            get
            {
                Vector2 c = m_Offset, e = LocalSize * 0.5f;
                Vector3 first = transform.TransformPoint(new Vector3(c.x - e.x, c.y - e.y, 0f));
                Vector2 lo = first, hi = first;
                for (int i = 1; i < 4; i++)
                {
                    Vector2 p = transform.TransformPoint(new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), 0f));
                    lo = Vector2.Min(lo, p);
                    hi = Vector2.Max(hi, p);
                }
                Bounds b = new Bounds();
                b.SetMinMax(new Vector3(lo.x, lo.y, transform.position.z), new Vector3(hi.x, hi.y, transform.position.z));
                return b;
            }
        }

        internal virtual Vector2 LocalSize
        {
            get { return Vector2.one; }
        }

        internal bool Live
        {
            get { return !destroyed && enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector2 LocalSize
        {
            get { return m_Size; }
        }
    }
}
