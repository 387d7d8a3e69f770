/*
 * Lets the player rest at a piece of furniture to restore full health. The first Health in the
 * scene is treated as the player. Update shows a prompt within range and, on E, either refuses
 * because of recent damage or starts a timed rest coroutine. The coroutine freezes movement,
 * counts down, heals, then unfreezes. OnGUI draws whatever message is current.
 */
using System.Collections;
using Evmenia.Combat;
using Evmenia.Player;
using UnityEngine;

namespace Evmenia.Rest
{
    public sealed class RestFurniture : MonoBehaviour
    {
        [SerializeField] private float useDistance = 2.5f;
        [SerializeField] private float restDuration = 4f;
        [SerializeField] private float safeTimeAfterDamage = 8f;
        private Health playerHealth;
        private ThirdPersonController playerController;
        private bool resting;
        private string message;
        private float messageUntil;
        private void Start()
        {
            playerHealth = FindFirstObjectByType<Health>();
            playerController = playerHealth != null ? playerHealth.GetComponent<ThirdPersonController>() : null;
        }

        private void Update()
        {
            // Input and distance checks pause for the whole rest, including the short period after
            // healing.
            if (resting || playerHealth == null) return;
            float distance = Vector3.Distance(transform.position, playerHealth.transform.position);
            // A refusal stays up for its moment before the prompt comes back.
            if (Time.time >= messageUntil) message = distance <= useDistance ? "E - oddychnut si na posteli" : string.Empty;
            if (distance <= useDistance && Input.GetKeyDown(KeyCode.E))
            {
                // Resting is refused if damage was taken within the last safeTimeAfterDamage
                // seconds.
                if (Time.time - playerHealth.LastDamageTime < safeTimeAfterDamage)
                {
                    message = "Neda sa oddychovat v nebezpecenstve";
                    messageUntil = Time.time + 1.8f;
                }
                else StartCoroutine(Rest());
            }
        }

        private IEnumerator Rest()
        {
            resting = true;
            if (playerController != null) playerController.CanMove = false;
            float elapsed = 0f;
            while (elapsed < restDuration)
            {
                elapsed += Time.deltaTime;
                // The countdown rounds up. After 0.3 s of a 4 s rest it shows 4, and near the end
                // it shows 1 or 0.
                message = $"Oddych... {Mathf.CeilToInt(restDuration - elapsed)}";
                yield return null;
            }
            playerHealth.HealFully();
            message = "Sily su obnovene";
            if (playerController != null) playerController.CanMove = true;
            // Keeps resting true so the completion message stays up before Update resumes writing
            // the prompt.
            yield return new WaitForSeconds(1.5f);
            resting = false;
        }

        private void OnGUI()
        {
            if (!string.IsNullOrEmpty(message))
                GUI.Box(new Rect(Screen.width * .5f - 150f, Screen.height - 70f, 300f, 32f), message);
        }
    }
}
