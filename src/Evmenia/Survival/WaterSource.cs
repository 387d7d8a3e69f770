/*
 * Lets the player drink from or collect water at a spot within range. It links to a WaterReservoir
 * in a parent, if any, and to the first PlayerNeeds and its PlayerInventory. An empty reservoir
 * blocks both actions. OnGUI shows the prompt or a short-lived result message while the player is
 * near.
 */
using UnityEngine;

namespace Evmenia.Survival
{
    public sealed class WaterSource : MonoBehaviour
    {
        [SerializeField] private float useDistance = 3f;
        [SerializeField] private float drinkAmount = 35f;
        private PlayerNeeds playerNeeds;
        private PlayerInventory inventory;
        private Transform player;
        private WaterReservoir reservoir;
        private bool nearby;
        private string temporaryMessage;
        private float messageUntil;

        private void Start()
        {
            reservoir = GetComponentInParent<WaterReservoir>();
            playerNeeds = FindFirstObjectByType<PlayerNeeds>();
            if (playerNeeds == null) return;
            player = playerNeeds.transform;
            inventory = player.GetComponent<PlayerInventory>();
        }

        private void Update()
        {
            if (player == null || Evmenia.Character.CharacterCreatorUI.IsAnyCreatorOpen) { nearby = false; return; }
            nearby = Vector3.Distance(player.position, transform.position) <= useDistance;
            if (!nearby) return;
            // The empty notice is renewed every frame with a 0.2 s expiry, so it disappears soon
            // after water returns or the player leaves. E and F are ignored meanwhile.
            if (reservoir != null && !reservoir.HasUsableWater)
            {
                temporaryMessage = "Nadrz je prazdna";
                messageUntil = Time.time + .2f;
                return;
            }
            // Drinking adds drinkAmount directly through PlayerNeeds. This code does not lower the
            // reservoir.
            if (Input.GetKeyDown(KeyCode.E)) playerNeeds.Drink(drinkAmount);
            if (Input.GetKeyDown(KeyCode.F))
            {
                // A false result from AddWater, or no inventory, is reported as a full container.
                bool gathered = inventory != null && inventory.AddWater(1);
                temporaryMessage = gathered ? "Nabral si jednu davku vody" : "Nadoba na vodu je plna";
                messageUntil = Time.time + 1.8f;
            }
        }

        private void OnGUI()
        {
            if (!nearby) return;
            string line = Time.time < messageUntil ? temporaryMessage : "E - napit sa   |   F - nabrat vodu";
            GUI.Box(new Rect(Screen.width * .5f - 165f, Screen.height - 72f, 330f, 32f), line);
        }
    }
}
