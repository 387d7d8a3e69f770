/*
 * Simulates a water tank fed by a spring that the player can block and unblock with G when near
 * the source point. While blocked, the water amount moves from 1 toward 0 over drainSeconds, and
 * when free it refills over refillSeconds. ApplyState then mirrors the amount onto the surface
 * height, the falling water, the barrier, the particle emission and the audio volume. WaterSource
 * instances check HasUsableWater before letting the player drink. Configure wires the scene
 * objects when built from code.
 */
using Evmenia.Character;
using UnityEngine;

namespace Evmenia.Survival
{
    public sealed class WaterReservoir : MonoBehaviour
    {
        [SerializeField] private Transform surface;
        [SerializeField] private GameObject fallingWater;
        [SerializeField] private Transform sourcePoint;
        [SerializeField] private GameObject barrier;
        [SerializeField] private float fullLevel;
        [SerializeField] private float emptyLevel;
        [SerializeField] private float waterAmount = 1f;
        [SerializeField] private float drainSeconds = 38f;
        [SerializeField] private float refillSeconds = 24f;
        /// <summary>
        /// With the default 38 s drain from full, this falls to 0.12 or below after about 33.4 s.
        /// </summary>
        public bool HasUsableWater => waterAmount > .12f;
        public float WaterAmount => waterAmount;

        public void Configure(
            Transform waterSurface,
            GameObject falling,
            Transform source,
            GameObject visibleBarrier,
            float fullSurfaceLevel,
            float emptySurfaceLevel)
        {
            surface = waterSurface;
            fallingWater = falling;
            sourcePoint = source;
            barrier = visibleBarrier;
            fullLevel = fullSurfaceLevel;
            emptyLevel = emptySurfaceLevel;
        }
        private Transform player;
        private ParticleSystem[] particles;
        private AudioSource waterAudio;
        private bool sourceBlocked;
        private bool nearby;
        private string message;
        private float messageUntil;

        private void Start()
        {
            var needs = FindFirstObjectByType<PlayerNeeds>();
            player = needs != null ? needs.transform : null;
            particles = GetComponentsInChildren<ParticleSystem>(true);
            waterAudio = GetComponent<AudioSource>();
            // Applied once at start so visuals match the serialized amount before the first
            // Update.
            ApplyState();
        }

        private void Update()
        {
            // The spring can't be toggled while a creator is open, but draining or refilling still
            // continues.
            if (player == null || sourcePoint == null || CharacterCreatorUI.IsAnyCreatorOpen) nearby = false;
            else
            {
                nearby = Vector3.Distance(player.position, sourcePoint.position) <= 3.2f;
                if (nearby && Input.GetKeyDown(KeyCode.G))
                {
                    sourceBlocked = !sourceBlocked;
                    message = sourceBlocked ? "Pramen je zataraseny. Hladina zacina klesat." : "Pramen je znovu uvolneny.";
                    messageUntil = Time.time + 2.4f;
                }
            }
            float targetAmount = sourceBlocked ? 0f : 1f;
            float duration = sourceBlocked ? drainSeconds : refillSeconds;
            // The step is 1/duration per second. Max(1, …) keeps it finite when a duration is zero
            // or negative, capping the rate at one full tank per second.
            waterAmount = Mathf.MoveTowards(waterAmount, targetAmount, Time.deltaTime / Mathf.Max(1f, duration));
            ApplyState();
        }

        private void ApplyState()
        {
            if (surface != null)
            {
                // Only the world position's y is replaced.
                var surfacePosition = surface.position;
                surfacePosition.y = Mathf.Lerp(emptyLevel, fullLevel, waterAmount);
                surface.position = surfacePosition;
                // The surface is hidden once nearly empty, so a flat plane doesn't sit at the
                // bottom.
                surface.gameObject.SetActive(waterAmount > .015f);
            }
            // Flow needs both an open spring and some water. Particles and falling water stay off
            // during refilling while the amount is 0.02 or below.
            bool flowing = !sourceBlocked && waterAmount > .02f;
            if (fallingWater != null) fallingWater.SetActive(flowing);
            if (barrier != null) barrier.SetActive(sourceBlocked);
            if (particles != null) foreach (var system in particles) {
                var emission = system.emission;
                emission.enabled = flowing;
            }
            // Volume runs from 0.08 silent-ish when not flowing up to 0.92 at a full flowing tank.
            if (waterAudio != null) waterAudio.volume = Mathf.Lerp(.08f, .92f, flowing ? waterAmount : 0f);
        }

        private void OnGUI()
        {
            if (!nearby) return;
            string line = Time.time < messageUntil ? message : (sourceBlocked ? "G - odstranit zatarasu pramena" : "G - zatarasit pramen");
            GUI.Box(new Rect(Screen.width * .5f - 180f, Screen.height - 108f, 360f, 32f), line);
        }
    }
}
