/*
 * A harvestable world object with health. TakeHit checks the required tool, plays hit effects,
 * lowers health, starts a shake and shows the health panel, and at zero starts Deplete. Deplete
 * records the node id with the save system, drops a random number of pickups, then topples a tree
 * or shrinks anything else before destroying the object. On later loads, Start removes a node that
 * is already recorded and gives every other node a random yaw.
 */
using UnityEngine;
using System.Collections;

namespace BuildingCraftingAndSurvivalSystem
{

public class ResourceNode : MonoBehaviour
{
    [Header("Node Settings")]
    public ResourceNodeType resourceType;
    public float maxHealth = 60f;
    public float currentHealth;

    [Header("Persistence")]
    [SerializeField] private string nodeId;

    [Header("Required Tool (optional)")]
    public bool requiresTool = false;
    public BuildingCraftingAndSurvivalSystem.ItemType requiredTool;

    [Header("Drops")]
    public BuildingCraftingAndSurvivalSystem.ItemType dropItemType;
    public int minDropAmount = 1;
    public int maxDropAmount = 3;
    public GameObject droppedItemPrefab; 

    [Header("Effects")]
    public ParticleSystem hitParticle;
    public AudioSource audioSource;
    public AudioClip[] hitClips;
    public AudioClip destroyClip;
    public GameObject debrisPrefab;

    /// <summary>
    /// Set at the start of Deplete, so later hits, including ones during the fall, are ignored.
    /// </summary>
    private bool _depleted = false;
    // Where the node rests; every shake starts and ends here, even one that starts mid-shake.
    private Vector3 _restLocalPos;

    void Awake()
    {
        currentHealth = maxHealth;
        _restLocalPos = transform.localPosition;
    }

    /// <summary>
    /// The random yaw replaces the whole rotation, so any X or Z tilt from placement is lost.
    /// </summary>
    void Start()
    {
        if (SaveSystem.Instance != null && SaveSystem.Instance.IsNodeDestroyed(nodeId))
        {
            Destroy(gameObject);
            return;
        }
        float randomY = UnityEngine.Random.Range(0f, 360f);
        transform.rotation = Quaternion.Euler(0f, randomY, 0f);
    }

    public void TakeHit(float damage, BuildingCraftingAndSurvivalSystem.ItemType? usedTool)
    {
        if (_depleted) return;

        // Comparison of nullables: a hit with no tool (null) never matches, so it is refused the
        // same way as a wrong tool.
        if (requiresTool && usedTool != requiredTool)
        {
            UIManager.Instance?.ShowWarning("For This " + requiredTool.ToString() + " is required!");
            return;
        }

        if (hitParticle != null) hitParticle.Play();
        
        if (audioSource != null && hitClips != null && hitClips.Length > 0)
        {
            audioSource.PlayOneShot(hitClips[UnityEngine.Random.Range(0, hitClips.Length)]);
        }

        // Health floors at 0. For example, 60 health taking 25 per hit reads 35, then 10, then 0
        // on the third hit.
        currentHealth -= damage;
        currentHealth = Mathf.Max(currentHealth, 0);
        // Each hit starts its own shake; overlapping shakes all offset from the stored rest
        // position, so whichever finishes last puts the node back there.
        StartCoroutine(ShakeObject(0.3f, 0.04f));

        string nodeName = resourceType.ToString();
        UIManager.Instance?.ShowEnemyHealthPanel(nodeName, currentHealth, maxHealth);

        if (currentHealth <= 0f)
        {
            StartCoroutine(Deplete());
        }
    }

        IEnumerator Deplete()
        {
            _depleted = true;

            SaveSystem.Instance?.MarkNodeDestroyed(nodeId);

            if (audioSource != null && destroyClip != null) audioSource.PlayOneShot(destroyClip);
            if (debrisPrefab != null) Instantiate(debrisPrefab, transform.position, Quaternion.identity);

            // The integer Random.Range excludes its upper bound, hence the +1: with 1 and 3 the
            // drop is 1, 2 or 3 items.
            int amount = UnityEngine.Random.Range(minDropAmount, maxDropAmount + 1);
            GiveResources(amount);

            if (resourceType == ResourceNodeType.Tree)
            {
                float duration = 0.6f;
                float elapsed = 0f;

                Quaternion startRotation = transform.rotation; // Фиксируем стартовое вращение!!
                // The tree tips 90 degrees either way about its own Z axis, relative to the
                // rotation it had when it fell.
                float dir = UnityEngine.Random.value > 0.5f ? 90f : -90f;
                Quaternion endRotation = startRotation * Quaternion.Euler(0f, 0f, dir); // Вычисляем целевое вращение относительно стартового!!

                while (elapsed < duration)
                {
                    elapsed += Time.deltaTime;
                    float t = elapsed / duration;
                    // Squaring t eases in: at half the time the tree has made a quarter of the
                    // turn. Quaternion.Lerp clamps a last-frame t above 1, and the exact end
                    // rotation is set after the loop.
                    float smoothT = t * t; // Ускорение падения к концу
                    transform.rotation = Quaternion.Lerp(startRotation, endRotation, smoothT); // Плавно поворачиваем дерево
                    yield return null;
                }

                transform.rotation = endRotation; 
                Destroy(gameObject, 1.0f);
                yield break; 
            }
            else 
            {
                float elapsed = 0f;
                float duration = 0.5f;

                Vector3 originalScale = transform.localScale;

                while (elapsed < duration)
                {
                    elapsed += Time.deltaTime;
                    // Vector3.Lerp clamps t, so an overshooting last frame still ends at zero
                    // scale.
                    transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, elapsed / duration);
                    yield return null;
                }

                Destroy(gameObject, 0.5f);
            }
        }

    IEnumerator ShakeObject(float duration, float magnitude)
    {
        Vector3 originalLocalPos = _restLocalPos;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percent = elapsed / duration;

            // Amplitude fades linearly: with 0.04 over 0.3 seconds, the offset is at most 0.02
            // halfway through.
            float currentMagnitude = magnitude * (1f - percent);

            Vector3 randomOffset = UnityEngine.Random.insideUnitSphere * currentMagnitude;
            transform.localPosition = originalLocalPos + randomOffset;

            yield return null;
        }

        transform.localPosition = originalLocalPos;
    }

    /// <summary>
    /// Drops are world pickups, not direct inventory additions, and nothing drops when no
    /// InventorySystem exists.
    /// </summary>
    void GiveResources(int amount)
    {
        if (InventorySystem.Instance == null) return;
        SpawnDroppedItems(amount);
    }

    void SpawnDroppedItems(int amount)
    {
        if (droppedItemPrefab == null) return;

        for (int i = 0; i < amount; i++)
        {
            // Each drop starts half a unit up and within 0.25 of the centre on X and Z, then gets
            // an upward impulse of 3 to 5 and a sideways one of up to 2 per axis, so the drops
            // scatter.
            Vector3 spawnPos = transform.position 
                               + new Vector3(
                                    UnityEngine.Random.Range(-0.25f, 0.25f), 
                                    0f, 
                                    UnityEngine.Random.Range(-0.25f, 0.25f)
                               ) 
                               + Vector3.up * 0.5f;

            GameObject itemObj = Instantiate(droppedItemPrefab, spawnPos, UnityEngine.Random.rotation);
            
            var dropped = itemObj.GetComponent<DroppedItem>();
            if (dropped != null) 
            {
                dropped.Initialize(dropItemType);
            }
            
            var rb = itemObj.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.AddForce(new Vector3(
                    UnityEngine.Random.Range(-2f, 2f), 
                    UnityEngine.Random.Range(3f, 5f), 
                    UnityEngine.Random.Range(-2f, 2f)
                ), ForceMode.Impulse);
            }
        }
    }
}

}
