/*
 * Drives the character's Animator from the movement controller's state each frame. Animator
 * controllers are loaded once from Resources in Awake. Update then lazily finds a child Animator
 * and swaps in the male or female controller to match the ProceduralHuman's sex. It freezes
 * animation while any character creator is open. Otherwise it maps planar speed onto a blend
 * value.
 */
using Evmenia.Character;
using UnityEngine;

namespace Evmenia.Player
{
    [RequireComponent(typeof(ThirdPersonController))]
    public sealed class CharacterAnimationDriver : MonoBehaviour
    {
        private static readonly int Speed = Animator.StringToHash("Speed");
        private static readonly int Grounded = Animator.StringToHash("Grounded");
        private ThirdPersonController movement;
        private ProceduralHuman human;
        private Animator animator;
        private RuntimeAnimatorController maleController;
        private RuntimeAnimatorController femaleController;

        private void Awake()
        {
            movement = GetComponent<ThirdPersonController>();
            human = GetComponent<ProceduralHuman>();
            maleController = Resources.Load<RuntimeAnimatorController>("Animations/EvmeniaMaleExploration");
            femaleController = Resources.Load<RuntimeAnimatorController>("Animations/EvmeniaFemaleExploration");
        }

        private void Update()
        {
            // The Animator is looked up again every frame until one exists, including inactive
            // children, so a model spawned later is still picked up.
            if (animator == null) { animator = GetComponentInChildren<Animator>(true); if (animator == null) return; }
            // A missing ProceduralHuman falls back to the male controller.
            var requiredController = human != null && human.sex == ProceduralHuman.BodySex.Woman ? femaleController : maleController;
            // The controller is assigned only when it differs, so the Animator is not reset every
            // frame.
            if (requiredController != null && animator.runtimeAnimatorController != requiredController)
            {
                animator.runtimeAnimatorController = requiredController;
                animator.applyRootMotion = false;
            }
            // Speed is zeroed and playback stopped so the preview pose holds still in the creator.
            if (Evmenia.Character.CharacterCreatorUI.IsAnyCreatorOpen)
            {
                animator.speed = 0f;
                animator.SetFloat(Speed, 0f);
                return;
            }
            animator.speed = 1f;
            float speed = movement.PlanarVelocity.magnitude;
            // Walking speeds map to 0–0.45 and faster speeds to 0.45–1. With walk 2.2 and sprint
            // 4.6, a speed of 3.4 gives 0.45 + 0.5 × 0.55 = 0.725.
            float normalizedSpeed = speed <= movement.WalkSpeed
                ? Mathf.InverseLerp(0f, movement.WalkSpeed, speed) * .45f
                : Mathf.Lerp(.45f, 1f, Mathf.InverseLerp(movement.WalkSpeed, movement.SprintSpeed, speed));
            // The damped overload smooths the parameter toward its target over about 0.14 s
            // instead of snapping.
            animator.SetFloat(Speed, normalizedSpeed, .14f, Time.deltaTime);
            animator.SetBool(Grounded, movement.IsGrounded);
        }
    }
}
