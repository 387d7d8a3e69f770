using Evmenia.CameraSystem;
using Evmenia.Character;
using Evmenia.Combat;
using Evmenia.Player;
using Evmenia.Rest;
using Evmenia.Survival;
using UMA.CharacterSystem;
using UnityEngine;

namespace Example
{
    // Scene "Evmenia" (build index 2). Ground top at y 0, north edge at z 40 (walk off it to fall), east
    // and west past x +-68 (walk out of the bounds). After "Vstupit do sveta" the camera looks north (+z):
    // with the mouse left alone W goes north, S south, A west, D east (about 2.2 m a second, 4.6 with
    // LeftShift held).
    // - Spawn: the creator stand at (0, 0, 0).
    // - Spring "Spring" (WaterReservoir, WaterSource "SpringSource"): basin x -8.5..-6.5, z -1..1.
    //   `hold A`, `run 3`, `release A` stops at its rim (x -6); E drinks, F fills, G blocks/unblocks.
    // - Bed (RestFurniture): x 6.5..7.5, z -1..1. `hold D`, `run 3`, `release D` stops at it (x 6); E rests.
    // - DamageZone (trigger): x -1.5..1.5, z -7.5..-4.5. `hold S`, `run 2.5`, `release S` stands in it.
    public static partial class Scenes
    {
        public static void BuildEvmenia()
        {
            foreach (string sex in new[] { "Male", "Female" })
            {
                var controller = new RuntimeAnimatorController { name = "Evmenia" + sex + "Exploration" };
                Host.RegisterResource("Animations/" + controller.name, controller);
            }
            Block("Ground", new Vector3(0f, -.5f, -17.5f), new Vector3(150f, 1f, 115f));

            GameObject player = Obj("Player");
            player.AddComponent<CharacterController>();
            player.AddComponent<ThirdPersonController>();
            player.AddComponent<Health>();
            player.AddComponent<PlayerInventory>().loot.Add(new PlayerInventory.LootEntry { name = "Jablko", count = 3 });
            player.AddComponent<CharacterInteractionAnimator>();
            player.AddComponent<PlayerNeeds>();
            player.AddComponent<ProceduralHuman>();
            player.AddComponent<CharacterCreatorUI>();
            // The humanoid rig sits on the avatar "Body" so it scales with the height; each bone
            // shows as a small renderer so an arm pose moves what the screen print lists.
            GameObject body = player.GetComponentInChildren<DynamicCharacterAvatar>().gameObject;
            Animator animator = body.AddComponent<Animator>();
            Transform Bone(HumanBodyBones bone, Transform parent, float x, float y)
            {
                GameObject go = Obj("Rig" + bone, parent);
                go.transform.localPosition = new Vector3(x, y, 0f);
                go.AddComponent<MeshRenderer>();
                animator.SetBone(bone, go.transform);
                return go.transform;
            }
            Transform chest = Bone(HumanBodyBones.Chest, Bone(HumanBodyBones.Hips, body.transform, 0f, .95f), 0f, .4f);
            Bone(HumanBodyBones.Head, Bone(HumanBodyBones.Neck, chest, 0f, .15f), 0f, .1f);
            Bone(HumanBodyBones.LeftLowerArm, Bone(HumanBodyBones.LeftUpperArm, chest, -.22f, .05f), 0f, -.28f);
            Bone(HumanBodyBones.RightLowerArm, Bone(HumanBodyBones.RightUpperArm, chest, .22f, .05f), 0f, -.28f);

            GameObject cam = Obj("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<ThirdPersonCamera>().target = player.transform;

            // The spring: a solid basin rim to walk up to, the surface and falling water it drives.
            GameObject spring = Obj("Spring");
            spring.transform.position = new Vector3(-7.5f, 0f, 0f);
            Block("Basin", new Vector3(-7.5f, .4f, 0f), new Vector3(2f, .8f, 2f), 0, "Untagged", spring.transform);
            GameObject surface = Block("WaterSurface", new Vector3(-7.5f, .75f, 0f), new Vector3(1.8f, .1f, 1.8f), 0, "Untagged", spring.transform);
            GameObject falling = Block("FallingWater", new Vector3(-8.3f, 1.2f, 0f), new Vector3(.2f, 1.5f, .2f), 0, "Untagged", spring.transform);
            GameObject barrier = Block("Barrier", new Vector3(-8.3f, 2f, 0f), new Vector3(.6f, .4f, .6f), 0, "Untagged", spring.transform);
            foreach (GameObject go in new[] { surface, falling, barrier }) go.GetComponent<Collider>().enabled = false;
            GameObject source = Obj("SpringSource", spring.transform);
            source.transform.position = new Vector3(-7f, .5f, 0f);
            source.AddComponent<WaterSource>();
            spring.AddComponent<WaterReservoir>().Configure(surface.transform, falling, source.transform, barrier, .75f, .1f);

            Block("Bed", new Vector3(7f, .4f, 0f), new Vector3(1f, .8f, 2f)).AddComponent<RestFurniture>();

            GameObject zone = Block("DamageZone", new Vector3(0f, 1f, -6f), new Vector3(3f, 2f, 3f));
            zone.GetComponent<Collider>().isTrigger = true;
            zone.AddComponent<DamageZone>();
        }
    }
}
