// Stand-in of UnityEngine.Collision and ContactPoint for running the game without the engine: what Physics reports on a contact.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_ThisCollider, m_OtherCollider;
        internal float m_Separation;

        // Points from the other collider towards this one (as in Unity).
        public Vector3 normal { get { return m_Normal; } }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts;

        // The other collider, its rigidbody, and the other body's velocity minus this body's, before the contact was resolved.
        public Collider collider { get { return m_Collider; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        // As in Unity: the rigidbody's object when the other collider has one, else the collider's.
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
    }
}
