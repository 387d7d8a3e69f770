/*
 * Spread spawns one randomly chosen prefab one unit above this object. Through Initialize it
 * starts a DroppedItem's pickup delay with the item's own type, then kicks any Rigidbody upward
 * with a random impulse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class GainScript : MonoBehaviour
{
    public List<GameObject> prefabs;
    public void Spread()
    {
        int rnd = Random.Range(0, prefabs.Count);

        GameObject spawn = Instantiate(
            prefabs[rnd],
            transform.position + Vector3.up ,
            Quaternion.identity
        );

        // Optional initialization
        DroppedItem dropped = spawn.GetComponent<DroppedItem>();
        if (dropped != null)
            dropped.Initialize(dropped.itemType);

        // Optional physics kick
        Rigidbody rb = spawn.GetComponent<Rigidbody>();
        if (rb != null)
            rb.AddForce(new Vector3(Random.Range(-2f, 2f), Random.Range(3f, 5f), Random.Range(-2f, 2f)), ForceMode.Impulse);
    }
    }
}
