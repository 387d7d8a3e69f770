/*
 * PlaceableObject tags a placed building with its item type and prefab name, and PlacedObjectData
 * is a serializable record of those plus position and euler rotation.
 */
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class PlaceableObject : MonoBehaviour
    {
        public ItemType itemType;
        public string prefabName; // Used to retrieve from ObjectPool or instantiate
    }

    [System.Serializable]
    public class PlacedObjectData
    {
        public string prefabName;
        public ItemType itemType;
        public Vector3 position;
        public Vector3 eulerAngles;
    }
}
