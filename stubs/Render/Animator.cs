// Stand-in for the Unity engine (not Unity's code): Animator parameters, controller clips with animation events, humanoid bones.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand
    }

    /// Host side: AddClip maps a trigger to a clip of a length in seconds and its animation events
    /// (method name at a time); Animator.SetTrigger plays it.
    public class RuntimeAnimatorController : Object
    {
        internal sealed class Clip
        {
            internal float length;
            internal (string method, float time)[] events;
        }

        internal readonly Dictionary<int, Clip> clips = new Dictionary<int, Clip>();

        public void AddClip(string trigger, float length, params (string method, float time)[] events) =>
            clips[Animator.StringToHash(trigger)] = new Clip { length = length, events = events.OrderBy(e => e.time).ToArray() };
    }

    public class Animator : Behaviour
    {
        // Every Animator made, dropped once destroyed; StepAll walks this instead of the scene.
        static readonly List<Animator> animators = new List<Animator>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<HumanBodyBones, Transform> bones = new Dictionary<HumanBodyBones, Transform>();
        readonly Dictionary<Transform, Quaternion> restPose = new Dictionary<Transform, Quaternion>();
        RuntimeAnimatorController controller;
        RuntimeAnimatorController.Clip clip;
        float clipTime;

        public Animator() { animators.Add(this); }

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; clip = null; }
        }

        /// Stable across runs (FNV-1a), unlike string.GetHashCode.
        public static int StringToHash(string name)
        {
            uint h = 2166136261u;
            foreach (char c in name) { h ^= c; h *= 16777619u; }
            return (int)h;
        }

        public void SetFloat(int id, float value) => floats[id] = value;

        /// Eases toward value, dampTime being roughly the time it takes.
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float now = GetFloat(id);
            floats[id] = dampTime <= 0f ? value : now + (value - now) * (1f - MathF.Exp(-deltaTime / dampTime));
        }

        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetBool(int id, bool value) => bools[id] = value;

        /// Also true for a trigger still waiting (Unity keeps triggers as bools).
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        public bool GetBool(string name) => GetBool(StringToHash(name));

        /// Plays the controller's clip for this trigger, which consumes it; without a clip it stays set.
        public void SetTrigger(int id)
        {
            if (controller != null && controller.clips.TryGetValue(id, out RuntimeAnimatorController.Clip c))
            {
                clip = c;
                clipTime = 0f;
                bools.Remove(id);
            }
            else bools[id] = true;
        }

        public bool isHuman => bones.Count > 0;
        public Transform GetBoneTransform(HumanBodyBones bone) => bones.TryGetValue(bone, out Transform t) ? t : null;

        /// Host extra: the rig's bone map (null removes the bone).
        public void SetBone(HumanBodyBones bone, Transform t)
        {
            if (t == null) bones.Remove(bone);
            else { bones[bone] = t; restPose[t] = t.localRotation; }
        }

        /// Advances running clips by deltaTime * speed (a paused or frozen one waits) and sends their events that came due, in order, to the
        /// Animator's GameObject; a clip ends at its length.
        internal static void StepAll(float deltaTime)
        {
            animators.RemoveAll(a => a == null);
            foreach (Animator a in animators.ToArray())
            {
                // Like Unity's, an active Animator writes its pose every frame, before LateUpdate's
                // additions; the stand-in's pose is the rig's rest pose.
                if (a != null && a.enabled && a.gameObject.activeInHierarchy)
                    foreach (var bone in a.restPose) if (bone.Key != null) bone.Key.localRotation = bone.Value;
                if (a != null && a.clip != null && a.enabled && a.gameObject.activeInHierarchy && deltaTime * a.speed > 0f) a.Step(deltaTime * a.speed);
            }
        }

        void Step(float dt)
        {
            RuntimeAnimatorController.Clip c = clip;
            float from = clipTime, to = from + dt;
            clipTime = to;
            if (to >= c.length) clip = null;
            // An event fires in the step whose span (from, to] holds its time; the first step includes 0.
            foreach (var e in c.events)
                if ((e.time > from || from == 0f && e.time >= 0f) && e.time <= to) Host.Send(gameObject, e.method, null);
        }
    }
}
