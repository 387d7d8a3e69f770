// Stand-in for the Unity engine (not Unity's code): record-only ParticleSystem, legacy Animation, AudioSource and AudioClip.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);
        public void Play() => isPlaying = true;
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => isPlaying = false;

        /// A handle like Unity's: setting enabled on a copy changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    /// Legacy Animation: the host adds named clips; a played clip runs for its length in game time.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        AnimationClip playing;
        float started;

        public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;
        public AnimationClip GetClip(string name) => clips.TryGetValue(name, out AnimationClip c) ? c : null;

        public bool Play(string animation)
        {
            AnimationClip c = GetClip(animation);
            if (c == null) return false;
            playing = c;
            started = Time.time;
            return true;
        }

        public bool isPlaying => playing != null && Time.time < started + playing.length;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        /// Host extra: what played, "object: clip" in order, for the host to read and clear.
        public static readonly List<string> Played = new List<string>();
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float started;

        /// Sound runs in real time, so a clip ends after its length of unscaled time unless it loops.
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime < started + clip.length);

        public void Play()
        {
            playing = clip != null;
            started = Time.unscaledTime;
            Log(clip);
        }

        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Log(clip);

        void Log(AudioClip c)
        {
            if (c != null) Played.Add(gameObject.name + ": " + c.name);
        }
    }
}
