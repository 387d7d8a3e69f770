/*
 * Central sound player that other systems reach through the static Instance. Every effect goes
 * through the one audioSource as an overlapping one-shot, except swimming, which takes over that
 * source's clip as a loop until StopSwimming. musicSource is only held here, and none of the shown
 * methods touch it.
 */
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Oyun Sesleri, Adým Sesleri, Âlet Sesleri, UI Sesleri ve Arkaplan Müziklerini Yöneten Sýnýf
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the AudioManager that woke last is the one callers reach; callers use
        /// ?. because it may still be null.
        /// </summary>
        public static AudioManager Instance;

        [Header("AudioSource")]
        public AudioSource audioSource;          // Genel efekt sesleri

        [Header("Background Music")]
        public AudioSource musicSource;          // Arkaplan müziði için

        [Header("Gameplay Sounds")]
        public AudioClip clip_Item_Pickup;
        public AudioClip clip_Coin;
        public AudioClip clip_Item_Break;
        public AudioClip clip_Craft;
        public AudioClip clip_Build_Place;
        public AudioClip clip_Equip;
        public AudioClip clip_UI_Click;
        public AudioClip[] clip_Footsteps;       // Rastgele adým sesi çalmak için array
        public AudioClip clip_Swimming;
        public AudioClip[] clip_WeaponSwings;
        public AudioClip clip_drinking;
        public AudioClip clip_eating;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Every Play helper goes through here, so a missing clip or source makes the call do
        /// nothing. PlayOneShot lets several clips overlap on the one source without replacing its
        /// assigned clip.
        /// </summary>
        public void Play(AudioClip clip, float volume = 1f)
        {
            if (clip != null && audioSource != null)
            {
                audioSource.PlayOneShot(clip, volume);
            }
        }

        public void PlayFootstep()
        {
            // Random.Range with int arguments excludes the upper bound, so with 4 clips the index
            // is 0 to 3; an empty or unassigned array plays nothing.
            if (clip_Footsteps != null && clip_Footsteps.Length > 0)
            {
                Play(clip_Footsteps[Random.Range(0, clip_Footsteps.Length)], 0.6f);
            }
        }

        public void PlayCraft()
        {
            Play(clip_Craft, 1f);
        }

        public void PlayBuildPlace()
        {
            Play(clip_Build_Place, 1f);
        }

        public void PlayPickup()
        {
            Play(clip_Item_Pickup, 1f);
        }

        public void PlayCoin()
        {
            Play(clip_Coin, 1f);
        }

        public void PlayItemBreak()
        {
            Play(clip_Item_Break, 1f);
        }

        public void PlayDrinking()
        {
            Play(clip_drinking, 1f);
        }

        public void PlayEating()
        {
            Play(clip_eating, 1f);
        }

        public void PlayEquip()
        {
            Play(clip_Equip, 1f);
        }

        public void PlayUIClick()
        {
            Play(clip_UI_Click, 1f);
        }

        public void PlayWeaponSwing()
        {
            if (clip_WeaponSwings != null && clip_WeaponSwings.Length > 0)
            {
                // Swings play at a quarter of full volume, quieter than footsteps at 0.6 and the
                // other effects at 1.
                Play(clip_WeaponSwings[Random.Range(0, clip_WeaponSwings.Length)], 0.25f);
            }
        }

        public void PlaySwimming()
        {
            if (clip_Swimming != null && audioSource != null)
            {
                // The clip restarts only when it differs or has stopped, so this can be called
                // every frame while swimming without resetting the loop to its start.
                if (audioSource.clip != clip_Swimming || !audioSource.isPlaying)
                {
                    audioSource.clip = clip_Swimming;
                    audioSource.loop = true;
                    audioSource.Play();
                }
            }
        }

        public void StopSwimming()
        {
            // The source is stopped only when the swimming clip is the one assigned, so a source
            // left on some other clip is untouched.
            if (audioSource != null && audioSource.clip == clip_Swimming)
            {
                audioSource.loop = false;
                audioSource.Stop();
            }
        }
    }
}
