/*
 * Toggles a door between open and closed on each accepted TryToOpen call, with at most one toggle
 * per second. Opening disables the nav-mesh obstacle and the main collider, then plays an
 * animation clip or, without one, turns the door 95 degrees. Closing reverses this, and the
 * collider is restored either at once or by ActivateColliderBack at the end of the close clip.
 */
using System.Collections;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class DoorScript : MonoBehaviour
{
    public bool isOpened;
    private Animation anim;

    public UnityEngine.AI.NavMeshObstacle obstacle;
    public BoxCollider MainCollider;

    public AudioSource audioSource;
    public AudioClip door_Open, door_Close;

    float LastTimeTry;

    private void Start()
    {
        anim = GetComponent<Animation>();
    }

    IEnumerator OpenTheDoor()
    {
        // Pulling the last attempt back one second lets the retry half a second later pass the
        // cooldown: after an attempt at 10.0, running this at 10.2 makes the check at 10.7 compare
        // against 9.
        LastTimeTry -= 1;
        yield return new WaitForSeconds(0.5f);
        TryToOpen();
    }
    public void ActivateColliderBack()
    {
        if (MainCollider != null)
            MainCollider.enabled = true;

    }

    public void TryToOpen()
    {
        // Calls within one second of the last accepted one are ignored; for example, a call at 5.0
        // is accepted and one at 5.6 is dropped.
        if (Time.time > LastTimeTry + 1.0f)
        {
            LastTimeTry = Time.time;

            if (!isOpened)
            {
                isOpened = true;
                if (obstacle != null)
                    obstacle.enabled = false;

                if (anim != null && anim.GetClip("Door_Open") != null)
                    anim.Play("Door_Open");
                else
                    transform.localRotation *= Quaternion.Euler(0, 95, 0);

                if (audioSource != null && door_Open != null)
                    audioSource.PlayOneShot(door_Open);


                // MainCollider stays off while open; closing turns it back on.
                if (MainCollider != null)
                    MainCollider.enabled = false;
            }
            else
            {
                isOpened = false;
                if (obstacle != null)
                    obstacle.enabled = true;

                if (anim != null && anim.GetClip("Door_Close") != null)
                    anim.Play("Door_Close");
                else
                    transform.localRotation *= Quaternion.Euler(0, -95, 0);

                if (audioSource != null && door_Close != null)
                    audioSource.PlayOneShot(door_Close);

                // The close clip's ActivateColliderBack event turns the collider on at its end;
                // without the clip the door is shut at once and solid again.
                if (MainCollider != null)
                    MainCollider.enabled = anim == null || anim.GetClip("Door_Close") == null;
            }
        }
    }
	}
}
