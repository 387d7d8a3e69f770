/*
 * Opening a merchant passes this component to the UI's merchant panel and plays its audio source,
 * and stockItems holds the item types it deals in.
 */
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class MerchantNPC : MonoBehaviour
    {
        [Header("Merchant Stock")]
        public ItemType[] stockItems;    // Items this merchant buys/sells
        public AudioSource audioSource;
        
        public void OpenMerchant()
        {
            UIManager.Instance?.OpenMerchantPanel(this);
            audioSource.Play();
        }
    }
}
