/*
 * Tracks thirst and hunger, which drain over time, faster while sprinting. It deals periodic
 * health damage once either reaches zero. V and B consume water or an apple from the inventory.
 * Drink is public so water sources can refill thirst directly. A shared notice line and two meter
 * bars are drawn with OnGUI. All of this pauses while a character creator is open.
 */
using Evmenia.Combat;
using Evmenia.Character;
using Evmenia.Player;
using UnityEngine;

namespace Evmenia.Survival
{
    public sealed class PlayerNeeds : MonoBehaviour
    {
        [SerializeField] private float maximumThirst = 100f;
        [SerializeField] private float thirstLossPerSecond = .12f;
        [SerializeField] private float maximumHunger = 100f;
        [SerializeField] private float hungerLossPerSecond = .075f;
        public float Thirst => thirst;
        public float MaximumThirst => maximumThirst;
        public float Hunger => hunger;
        public float MaximumHunger => maximumHunger;
        private ThirdPersonController movement;
        private PlayerInventory inventory;
        private Health health;
        private CharacterInteractionAnimator interactionAnimator;
        private float thirst;
        private float hunger;
        private float nextDehydrationDamage;
        private float nextStarvationDamage;
        private string notice;
        private float noticeUntil;

        private void Awake()
        {
            movement = GetComponent<ThirdPersonController>();
            inventory = GetComponent<PlayerInventory>();
            health = GetComponent<Health>();
            interactionAnimator = GetComponent<CharacterInteractionAnimator>();
            thirst = maximumThirst;
            hunger = maximumHunger;
        }

        private void Update()
        {
            if (CharacterCreatorUI.IsAnyCreatorOpen) return;
            // Moving faster than walk speed plus 0.2 drains both needs at 1.7×. Thirst then falls
            // about 0.204 per second instead of 0.12.
            float effortMultiplier = movement != null && movement.PlanarVelocity.magnitude > movement.WalkSpeed + .2f ? 1.7f : 1f;
            thirst = Mathf.Max(0f, thirst - thirstLossPerSecond * effortMultiplier * Time.deltaTime);
            hunger = Mathf.Max(0f, hunger - hungerLossPerSecond * effortMultiplier * Time.deltaTime);
            if (Input.GetKeyDown(KeyCode.V)) DrinkFromInventory();
            if (Input.GetKeyDown(KeyCode.B)) EatFromInventory();
            // Damage ticks at most every 4 s. Because the next-tick time starts at 0, the first
            // tick lands the moment thirst hits zero.
            if (thirst <= 0f && health != null && Time.time >= nextDehydrationDamage)
            {
                health.Damage(2f);
                nextDehydrationDamage = Time.time + 4f;
                ShowNotice("Dehydratacia ubera zdravie");
            }
            if (hunger <= 0f && health != null && Time.time >= nextStarvationDamage)
            {
                health.Damage(1.5f);
                nextStarvationDamage = Time.time + 5f;
                ShowNotice("Hlad ubera zdravie");
            }
        }

        public void Drink(float amount)
        {
            // Negative amounts are treated as zero, and the result is capped at the maximum.
            thirst = Mathf.Min(maximumThirst, thirst + Mathf.Max(0f, amount));
            if (interactionAnimator != null) interactionAnimator.PlayDrink();
            ShowNotice("Smad bol doplneny");
        }

        private void DrinkFromInventory()
        {
            // Each consumed inventory water restores 28 thirst and also plays the drink gesture
            // and notice through Drink.
            if (inventory != null && inventory.TryConsumeWater()) { Drink(28f); return; }
            ShowNotice("V inventari nemas vodu");
        }

        private void EatFromInventory()
        {
            // One "Jablko" item restores 28 hunger, capped at the maximum.
            if (inventory != null && inventory.TryRemoveLoot("Jablko", 1)) { hunger = Mathf.Min(maximumHunger, hunger + 28f); if (interactionAnimator != null) interactionAnimator.PlayEat(); ShowNotice("Zjedol si jablko"); return; }
            ShowNotice("V inventari nemas jedlo");
        }

        /// <summary>
        /// Each call replaces any current notice and shows it for 1.8 s.
        /// </summary>
        public void ShowNotice(string text)
        {
            notice = text;
            noticeUntil = Time.time + 1.8f;
        }

        private void OnGUI()
        {
            if (CharacterCreatorUI.IsAnyCreatorOpen) return;
            // A zero maximum yields an empty bar instead of dividing by zero.
            float thirstRatio = maximumThirst > 0f ? thirst / maximumThirst : 0f;
            GUI.Box(new Rect(16f, 80f, 220f, 28f), $"VODA  {Mathf.CeilToInt(thirst)} / {Mathf.CeilToInt(maximumThirst)}");
            GUI.Box(new Rect(20f, 104f, 212f, 8f), GUIContent.none);
            Color previousColor = GUI.color;
            // Below a quarter full, the bar turns red.
            GUI.color = thirstRatio < .25f ? new Color(.85f, .2f, .12f) : new Color(.12f, .55f, .82f);
            GUI.DrawTexture(new Rect(22f, 106f, 208f * thirstRatio, 4f), Texture2D.whiteTexture);
            GUI.color = previousColor;

            float hungerRatio = maximumHunger > 0f ? hunger / maximumHunger : 0f;
            GUI.Box(new Rect(16f, 118f, 220f, 28f), $"JEDLO  {Mathf.CeilToInt(hunger)} / {Mathf.CeilToInt(maximumHunger)}");
            GUI.Box(new Rect(20f, 142f, 212f, 8f), GUIContent.none);
            GUI.color = hungerRatio < .25f ? new Color(.85f, .2f, .12f) : new Color(.32f, .68f, .2f);
            GUI.DrawTexture(new Rect(22f, 144f, 208f * hungerRatio, 4f), Texture2D.whiteTexture);
            GUI.color = previousColor;
            if (Time.time < noticeUntil) GUI.Box(new Rect(Screen.width * .5f - 145f, Screen.height - 112f, 290f, 30f), notice);
        }
    }
}
