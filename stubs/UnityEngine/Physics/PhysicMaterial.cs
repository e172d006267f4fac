// Stand-in of UnityEngine.PhysicMaterial for running the game without the engine: friction and bounciness, combined by average.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        float m_DynamicFriction = 0.6f;
        float m_StaticFriction = 0.6f;
        float m_Bounciness;

        public PhysicMaterial() { }

        public float dynamicFriction { get { return m_DynamicFriction; } set { m_DynamicFriction = value; } }
        public float bounciness { get { return m_Bounciness; } set { m_Bounciness = value; } }
    }
}
