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

    public class AnimationClip : Object { }

    /// Legacy Animation: clips by name (the host adds none); Play plays a clip that is there.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

        public AnimationClip GetClip(string name) => clips.TryGetValue(name, out AnimationClip c) ? c : null;
        public bool Play(string animation) => GetClip(animation) != null;
    }

    public class AudioClip : Object
    {
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float startTime;

        /// Sound runs in real time, so a clip ends after its length of unscaled time unless it loops.
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime < startTime + clip.length);

        public void Play()
        {
            playing = clip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
