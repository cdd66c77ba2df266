// Stand-in for the engine: animation clips that run for their length in game time, and audio sources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationState
    {
        internal float m_Played;
        public string name;
        public float length, speed = 1, time;
        public bool enabled;
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        List<AnimationState> m_States = new List<AnimationState>();
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        internal void AddClip(string clip, float length) { m_States.Add(new AnimationState { name = clip, length = length }); }
        internal override void OnCloned()
        {
            m_States = m_States.ConvertAll(s => new AnimationState { name = s.name, length = s.length, speed = s.speed, wrapMode = s.wrapMode });
        }

        public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

        public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

        public bool Play() { return m_States.Count > 0 && Play(m_States[0].name); }
        // Stops the other clips; a clip that is already playing goes on from where it is.
        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null) return false;
            foreach (AnimationState s in m_States) if (s != state) Stop(s);
            if (!state.enabled) { state.time = state.speed < 0 ? state.length : 0; state.m_Played = 0; state.enabled = true; }
            return true;
        }
        public void Stop() { foreach (AnimationState s in m_States) Stop(s); }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) Stop(s); }
        static void Stop(AnimationState s) { s.enabled = false; s.time = 0; s.m_Played = 0; }

        /// <summary>
        /// Clips here only advance their time and stop themselves; unlike Unity, which applies each
        /// clip's curves, nothing on the object moves.
        /// </summary>
        internal void Advance(float dt)
        {
            foreach (AnimationState s in m_States)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                s.m_Played += dt * Math.Abs(s.speed);
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
                if (s.m_Played >= s.length) Stop(s);
            }
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// A clip lasts 1 second here unless set, whereas Unity reads the length from the audio
        /// data.
        /// </summary>
        public float length = 1;
        internal AudioClip(string name) { m_Name = name; }
    }

    public class AudioSource : Behaviour
    {
        float m_Left;
        public AudioClip clip;
        public float pitch = 1, volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// No audio is output; the call is printed and isPlaying stays true for the clip's length,
        /// shortened by pitch.
        /// </summary>
        public void Play()
        {
            if (clip == null) return;
            Engine.Print(string.Format(Engine.Inv, "audio: play {0} pitch={1} volume={2}", clip.name, pitch, volume));
            isPlaying = true;
            m_Left = clip.length;
        }
        public void Stop()
        {
            if (isPlaying) Engine.Print("audio: stop " + (clip != null ? clip.name : ""));
            isPlaying = false;
        }
        internal void Advance(float dt)
        {
            if (!isPlaying || loop) return;
            m_Left -= dt * Math.Abs(pitch);
            if (m_Left <= 0) isPlaying = false;
        }
    }
}
