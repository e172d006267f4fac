// Stand-in of UnityEngine.ParticleSystem and LineRenderer for running the game without the engine: timing and state, no particles drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    // Plays on scaled time: emits for `duration` (forever when looping); particles outlive emission by
    // `startLifetime`. A system never played or stopped counts as started (playOnAwake) when first asked
    // about while its object is active, since the stand-in gets no activation call for built-in components.
    public class ParticleSystem : Component
    {
        enum State { Untouched, Playing, Paused, Stopped }

        State m_State;
        float m_PlayStart;     // Time.time when emission began (moved forward over pauses)
        float m_PausedElapsed;
        float m_DieTime;       // after a stop: when the last particle is gone
        float m_Duration = 5f;
        bool m_Loop = true;
        bool m_PlayOnAwake = true;
        float m_StartLifetime = 5f;

        public void Play(bool withChildren = true)
        {
            Refresh();
            if (m_State == State.Paused) m_PlayStart = Time.time - m_PausedElapsed;
            else if (m_State != State.Playing) m_PlayStart = Time.time;
            m_State = State.Playing;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }

        public void Stop(bool withChildren = true)
        {
            Refresh();
            if (m_State == State.Playing || m_State == State.Paused) m_DieTime = Time.time + m_StartLifetime;
            else if (m_State == State.Untouched) m_DieTime = Time.time;
            m_State = State.Stopped;
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }

        public void Pause(bool withChildren = true)
        {
            Refresh();
            if (m_State == State.Playing) { m_PausedElapsed = Time.time - m_PlayStart; m_State = State.Paused; }
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }

        // Removes the particles; a playing system goes on emitting.
        public void Clear(bool withChildren = true)
        {
            Refresh();
            m_DieTime = Time.time;
            if (withChildren) foreach (var c in Children()) c.Clear(false);
        }

        public bool IsAlive(bool withChildren = true)
        {
            Refresh();
            bool alive = m_State == State.Playing || m_State == State.Paused || (m_State == State.Stopped && Time.time < m_DieTime);
            if (!alive && withChildren) foreach (var c in Children()) if (c.IsAlive(false)) return true;
            return alive;
        }

        void Refresh()
        {
            if (m_State == State.Untouched && m_PlayOnAwake && gameObject.activeInHierarchy) { m_State = State.Playing; m_PlayStart = Time.time; }
            if (m_State == State.Playing && !m_Loop && Time.time - m_PlayStart >= m_Duration)
            {
                m_State = State.Stopped;
                m_DieTime = m_PlayStart + m_Duration + m_StartLifetime;
            }
        }

        IEnumerable<ParticleSystem> Children()
        {
            foreach (var c in GetComponentsInChildren<ParticleSystem>())
                if (!ReferenceEquals(c, this)) yield return c;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        float m_StartWidth = 1f, m_EndWidth = 1f;
        Color m_StartColor = Color.white, m_EndColor = Color.white;
        bool m_UseWorldSpace = true;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            var a = (Vector3[])m_Positions.Clone(); a[index] = position; m_Positions = a; // replaced, not written in place (see Renderer)
        }

        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }

        internal override Bounds InternalWorldBounds()
        {
            if (m_Positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < m_Positions.Length; i++)
            {
                Vector3 p = m_UseWorldSpace ? m_Positions[i] : transform.TransformPoint(m_Positions[i]);
                if (i == 0) { min = p; max = p; } else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
