/*
 * Plays short procedural arm gestures for gathering, eating, drinking and chopping. Each gesture
 * is added on top of the animated pose. A public Play method records the action, its start time
 * and its length. LateUpdate then bends the humanoid arm bones by an amount that rises and falls
 * over that time. Only one action runs at a time, and starting another replaces the current one.
 */
using UnityEngine;

namespace Evmenia.Player
{
    public sealed class CharacterInteractionAnimator : MonoBehaviour
    {
        private enum Action { None, Gather, Eat, Drink, Chop }
        private Animator animator;
        private Transform rightUpperArm;
        private Transform rightLowerArm;
        private Transform leftUpperArm;
        private Transform leftLowerArm;
        private Action action;
        private float actionStart;
        private float actionDuration;

        public void PlayGather() { Begin(Action.Gather, .62f); }
        public void PlayEat() { Begin(Action.Eat, .95f); }
        public void PlayDrink() { Begin(Action.Drink, 1.05f); }
        public void PlayChop() { Begin(Action.Chop, .78f); }

        /// <summary>
        /// Calling this during a running action restarts timing from now with the new action.
        /// </summary>
        private void Begin(Action nextAction, float duration)
        {
            action = nextAction;
            actionStart = Time.time;
            actionDuration = duration;
        }

        /// <summary>
        /// Runs every LateUpdate while an action is active. It needs a humanoid Animator with all
        /// four arm bones, or it returns false.
        /// </summary>
        private bool FindBones()
        {
            if (animator == null) animator = GetComponentInChildren<Animator>(true);
            if (animator == null || !animator.isHuman) return false;
            rightUpperArm = animator.GetBoneTransform(HumanBodyBones.RightUpperArm);
            rightLowerArm = animator.GetBoneTransform(HumanBodyBones.RightLowerArm);
            leftUpperArm = animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            leftLowerArm = animator.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            return rightUpperArm != null && rightLowerArm != null && leftUpperArm != null && leftLowerArm != null;
        }

        /// <summary>
        /// Running in LateUpdate applies the offsets after the Animator has written its pose for
        /// the frame.
        /// </summary>
        private void LateUpdate()
        {
            if (action == Action.None || !FindBones()) return;
            float phase = (Time.time - actionStart) / actionDuration;
            // An action ends once its duration has elapsed, so later frames skip all work.
            if (phase >= 1f) { action = Action.None; return; }
            // A half sine wave goes from 0 to 1 and back to 0. At phase 0.5 the full offset
            // applies, and at phase 0.25 about 0.71 of it.
            float envelope = Mathf.Sin(phase * Mathf.PI);
            switch (action)
            {
                case Action.Gather:
                    AddPose(rightUpperArm, new Vector3(-48f, 8f, -22f) * envelope);
                    AddPose(rightLowerArm, new Vector3(-58f, 0f, 4f) * envelope);
                    break;
                case Action.Eat:
                    AddPose(rightUpperArm, new Vector3(-72f, 12f, -28f) * envelope);
                    AddPose(rightLowerArm, new Vector3(-105f, 0f, 8f) * envelope);
                    break;
                case Action.Drink:
                    AddPose(rightUpperArm, new Vector3(-78f, 8f, -24f) * envelope);
                    AddPose(rightLowerArm, new Vector3(-118f, 0f, 12f) * envelope);
                    break;
                case Action.Chop:
                    // The swing curve peaks slightly after mid-phase and has not returned to zero
                    // at the end. The outer envelope still fades it out.
                    float swing = Mathf.Sin(phase * Mathf.PI * .92f);
                    AddPose(rightUpperArm, new Vector3(-96f * swing, 8f, -18f) * envelope);
                    AddPose(leftUpperArm, new Vector3(-88f * swing, -8f, 18f) * envelope);
                    AddPose(rightLowerArm, new Vector3(-42f, 0f, 8f) * envelope);
                    AddPose(leftLowerArm, new Vector3(-38f, 0f, -8f) * envelope);
                    break;
            }
        }

        /// <summary>
        /// Multiplying the local rotation adds the offset relative to the bone's current pose
        /// instead of replacing it.
        /// </summary>
        private static void AddPose(Transform bone, Vector3 euler) { bone.localRotation *= Quaternion.Euler(euler); }
    }
}
