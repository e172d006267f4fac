// Stand-in of UnityEngine.Rigidbody for running the game without the engine: plain state in fields, stepped by Physics.InternalStep.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 m_Velocity, m_AngularVelocity;
        float m_Mass = 1f, m_Drag, m_AngularDrag = 0.05f, m_MaxAngularVelocity = 7f;
        bool m_UseGravity = true, m_IsKinematic, m_DetectCollisions = true;

        // Forces and moves gathered until the next step.
        Vector3 m_Force, m_Acceleration, m_Impulse, m_VelocityChange;
        Vector3 m_Torque, m_AngularAcceleration, m_AngularImpulse, m_AngularVelocityChange;
        internal bool m_HasMovePosition; // dropped by a placement (Transform.position)
        bool m_HasMoveRotation;
        Vector3 m_MovePosition;
        Quaternion m_MoveRotation;

        // Set by Physics during a step: the body's velocity as seen by contacts (a kinematic body's comes
        // from its MovePosition/MoveRotation), the velocity before contacts, and 1/inertia (solid sphere).
        internal Vector3 m_StepVelocity, m_StepAngularVelocity, m_PreContactVelocity;
        internal float m_InvInertia = 1f, m_InertiaRadius;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 1e-7f); } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool detectCollisions { get { return m_DetectCollisions; } set { m_DetectCollisions = value; } }

        // Setting teleports the body at once.
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void MovePosition(Vector3 position) { m_MovePosition = position; m_HasMovePosition = true; }
        public void MoveRotation(Quaternion rot) { m_MoveRotation = rot; m_HasMoveRotation = true; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += force; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_Impulse += force; break;
                default: m_VelocityChange += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Torque += torque; break;
                case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
                case ForceMode.Impulse: m_AngularImpulse += torque; break;
                default: m_AngularVelocityChange += torque; break;
            }
        }

        // No sleeping in the stand-in.
        public void WakeUp() { }

        internal bool IsDynamic { get { return !m_IsKinematic; } }

        // First half of a step: kinematic bodies take their moves (their velocity for contacts comes from the move);
        // dynamic bodies take teleports, forces, gravity and drag into their velocities.
        internal void InternalBeginStep(float dt, Vector3 gravity)
        {
            Transform t = transform;
            if (m_IsKinematic)
            {
                m_StepVelocity = m_HasMovePosition ? (m_MovePosition - t.position) / dt : Vector3.zero;
                m_StepAngularVelocity = m_HasMoveRotation ? AngularStep(t.rotation, m_MoveRotation) / dt : Vector3.zero;
                if (m_HasMovePosition) t.position = m_MovePosition;
                if (m_HasMoveRotation) t.rotation = m_MoveRotation;
            }
            else
            {
                if (m_HasMovePosition) t.position = m_MovePosition;
                if (m_HasMoveRotation) t.rotation = m_MoveRotation;
                float invMass = 1f / m_Mass;
                m_Velocity += ((m_UseGravity ? gravity : Vector3.zero) + m_Force * invMass + m_Acceleration) * dt
                              + m_Impulse * invMass + m_VelocityChange;
                m_Velocity *= Clamp01(1f - m_Drag * dt);
                m_AngularVelocity += (m_Torque * dt + m_AngularImpulse) * m_InvInertia + m_AngularAcceleration * dt + m_AngularVelocityChange;
                m_AngularVelocity *= Clamp01(1f - m_AngularDrag * dt);
                ClampAngularVelocity();
                m_StepVelocity = m_Velocity;
                m_StepAngularVelocity = m_AngularVelocity;
            }
            m_PreContactVelocity = m_StepVelocity;
            m_Force = m_Acceleration = m_Impulse = m_VelocityChange = Vector3.zero;
            m_Torque = m_AngularAcceleration = m_AngularImpulse = m_AngularVelocityChange = Vector3.zero;
            m_HasMovePosition = m_HasMoveRotation = false;
        }

        // Second half, after contacts: a dynamic body moves with its velocities.
        internal void InternalEndStep(float dt)
        {
            if (m_IsKinematic) return;
            ClampAngularVelocity();
            Transform t = transform;
            t.position = t.position + m_Velocity * dt;
            t.rotation = Rotated(t.rotation, m_AngularVelocity * dt);
        }

        internal void ClampAngularVelocity()
        {
            float w = m_AngularVelocity.magnitude;
            if (w > m_MaxAngularVelocity && w > 0f) m_AngularVelocity *= m_MaxAngularVelocity / w;
        }

        // Velocity of the body's material at a world point (for contacts).
        internal Vector3 PointVelocity(Vector3 point)
        {
            return m_StepVelocity + Vector3.Cross(m_StepAngularVelocity, point - transform.position);
        }

        // A dynamic body's velocities changed by a contact.
        internal void ApplyContactChange(Vector3 dv, Vector3 dw)
        {
            m_Velocity += dv; m_AngularVelocity += dw;
            m_StepVelocity = m_Velocity; m_StepAngularVelocity = m_AngularVelocity;
        }

        static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }

        // q rotated by the rotation vector r (axis * radians), in world space.
        static Quaternion Rotated(Quaternion q, Vector3 r)
        {
            float a = r.magnitude;
            if (a < 1e-9f) return q;
            float s = (float)Math.Sin(a * 0.5f) / a;
            return new Quaternion(r.x * s, r.y * s, r.z * s, (float)Math.Cos(a * 0.5f)) * q;
        }

        // The rotation vector (axis * radians) taking 'from' to 'to', the short way.
        static Vector3 AngularStep(Quaternion from, Quaternion to)
        {
            Quaternion d = to * Quaternion.Inverse(from);
            if (d.w < 0f) d = new Quaternion(-d.x, -d.y, -d.z, -d.w);
            Vector3 v = new Vector3(d.x, d.y, d.z);
            float s = v.magnitude;
            if (s < 1e-9f) return Vector3.zero;
            float angle = 2f * (float)Math.Atan2(s, d.w);
            return v * (angle / s);
        }
    }
}
