using System.Collections.Generic;
using System.Reflection;
using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    // Scene 1, EvmeniaSurvivalTutorialBase: the world and systems (GameUi.cs builds the UI).
    // The player stands at (0,0,0) facing +z, the camera 4 m behind him; `mouse X 0` turns the
    // camera by X * 0.15 degrees (600 = a quarter turn right). A ring around the spawn is reached
    // by turning only (hits wait 0.7 s after the start): E uses what the view centre points at
    // within 2.8 m, a left click hits what it points at within about 1.5 m, the bow shoots at it.
    // The view line runs over the player from the camera behind him, so what stands opposite a
    // target must stay under it: nothing stands opposite the 3 m tree (mouse -600 0 is empty), and
    // the others are at most 2 m tall.
    //   Chest    (0, 0.7, 2.2)       ahead          E
    //   Merchant (-1.6, 0.9, 1.6)    mouse -300 0   E; sells Wood, Stone, walls, food, gear, bow, arrows
    //   Door     (1.6, 1, 1.6)       mouse 300 0    E; its DoorHandle moves when it swings
    //   Tree     (1.8, 1.5, 0)       mouse 600 0    needs the Axe, drops Wood (60 HP)
    //   Rock     (-1.76, 0.8, 0.73)  mouse -450 0   needs the Pickaxe, drops Stone
    //   WildNPC  (1.1, 0.9, -1.1)    mouse 900 0    20 HP
    //   Soldier  (-1.1, 0.9, -1.1)   mouse -900 0   enemy, 30 HP
    // Behind, 2.8 to 3.2 m: a CoinBag (50 coins), an Apple and an Axe; `hold S`, `run 0.4`,
    // `release S`, `run 1` brings them flying in, then `hold W`, `run 0.4`, `release W` walks back.
    // Swim water from z -9 to -13 (mouse 1200 0, hold W, run 2.2). A GainScript at (-5, 0, 6), out
    // of the spawn's pickup reach, throws up an Apple or Wood at sunset (21:00, a minute into a new
    // game) and sunrise; the HUD's SleepButton sleeps to the next morning.
    public static partial class Scenes
    {
        const int GroundLayer = 8, InteractLayer = 9, HitLayer = 10, PlaceLayer = 11, PlayerLayer = 12, ItemLayer = 13;

        public static void BuildGame()
        {
            GameUi ui = BuildGameUi();
            LayerMask.DefineLayer(GroundLayer, "Ground");
            LayerMask.DefineLayer(InteractLayer, "Interactable");
            LayerMask.DefineLayer(HitLayer, "Hittable");
            LayerMask.DefineLayer(PlaceLayer, "Placeable");
            LayerMask.DefineLayer(PlayerLayer, "Player");
            LayerMask.DefineLayer(ItemLayer, "Item");

            // Prefabs live under an inactive root: they never run, and their clones are active.
            GameObject prefabRoot = Obj("Prefabs");
            prefabRoot.SetActive(false);
            Transform pr = prefabRoot.transform;

            var db = ScriptableObject.CreateInstance<ItemDatabase>();
            var items = new Dictionary<ItemType, ItemData>();
            foreach (ItemType t in System.Enum.GetValues(typeof(ItemType)))
            {
                var d = ScriptableObject.CreateInstance<ItemData>();
                d.itemType = t;
                d.itemName = t.ToString();
                d.name = t.ToString();
                // Blank placeholder art, named so the screen print can tell the icons apart.
                d.icon = new Sprite { name = t.ToString() };
                d.buyPrice = 10;
                d.sellPrice = 5;
                items[t] = d;
                db.items.Add(d);
            }
            void Stack(ItemType t, int buy, int sell)
            {
                items[t].isStackable = true;
                items[t].buyable = buy > 0;
                items[t].sellable = true;
                items[t].buyPrice = buy;
                items[t].sellPrice = sell;
            }
            void Gear(ItemType t, EquipmentSlot slot, float dur, float dmg, int buy, params string[] triggers)
            {
                ItemData d = items[t];
                d.isEquippable = true;
                d.equipmentSlot = slot;
                d.maxDurability = dur;
                d.attackDamage = dmg;
                d.animatorTriggers = triggers;
                d.buyable = d.sellable = true;
                d.buyPrice = buy;
                d.sellPrice = buy / 2;
            }
            Stack(ItemType.Wood, 3, 2);
            Stack(ItemType.Stone, 3, 2);
            Stack(ItemType.WoodWall, 5, 2);
            Stack(ItemType.Apple, 5, 2);
            Stack(ItemType.Arrow, 2, 1);
            items[ItemType.Apple].isEatable = true;
            items[ItemType.Apple].healthRestoreAmount = 5f;
            Gear(ItemType.Axe, EquipmentSlot.RightHand, 12, 15, 15, "Chop");
            Gear(ItemType.StoneAxe, EquipmentSlot.RightHand, 20, 20, 25, "Chop");
            Gear(ItemType.Pickaxe, EquipmentSlot.RightHand, 12, 15, 15, "Mine");
            Gear(ItemType.StonePickaxe, EquipmentSlot.RightHand, 20, 20, 25, "Mine");
            Gear(ItemType.Sword, EquipmentSlot.RightHand, 8, 25, 30, "Slash", "Stab");
            Gear(ItemType.Shield, EquipmentSlot.LeftHand, 10, 5, 25);
            Gear(ItemType.Helmet, EquipmentSlot.Head, 15, 5, 20);
            Gear(ItemType.ChestArmor, EquipmentSlot.Chest, 25, 5, 60);
            Gear(ItemType.Bow, EquipmentSlot.RightHand, 30, 20, 30, "Aim");
            items[ItemType.Bow].isRanged = true;
            items[ItemType.Shield].armorReduction = 10f;
            items[ItemType.Helmet].armorReduction = 20f;
            items[ItemType.ChestArmor].armorReduction = 30f;
            items[ItemType.WoodWall].isPlaceable = true;

            foreach (ItemData d in items.Values)
                if (d.itemType != ItemType.WoodWall) d.worldPrefab = Pickup(d, pr);
            // A projectile is also the arrow's pickup; the bow finds its ammo by this prefab.
            items[ItemType.Arrow].worldPrefab.AddComponent<SpawnedRangedItemProjectile>();
            var bow = items[ItemType.Bow].worldPrefab.AddComponent<RangedWeaponController>();
            bow.itemData = items[ItemType.Bow];
            bow.projectilePrefab = items[ItemType.Arrow].worldPrefab;
            bow.aimLayerMask = (1 << 0) | (1 << GroundLayer) | (1 << InteractLayer) | (1 << HitLayer) | (1 << PlaceLayer);
            // The wall's pivot is its foot, so it stands on the aimed ground point.
            GameObject wall = Obj("WoodWall", pr);
            wall.layer = PlaceLayer;
            Block("WallPanel", new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 0.2f), PlaceLayer, "Untagged", wall.transform);
            wall.AddComponent<PlaceableObject>().itemType = ItemType.WoodWall;
            wall.GetComponent<PlaceableObject>().prefabName = "WoodWall";
            items[ItemType.WoodWall].worldPrefab = wall;

            // Inactive until the keys are set: GameManager.Awake builds its actions from them.
            GameObject gmGo = Obj("GameManager");
            gmGo.SetActive(false);
            var gm = gmGo.AddComponent<GameManager>();
            gm.controllerType = Mobile ? ControllerType.Mobile : ControllerType.PC;
            gm.itemDatabase = db;
            gm.Keycode_Interact = KeyCode.E;
            gm.Keycode_Jump = KeyCode.Space;
            gm.Keycode_Inventory = KeyCode.Tab;
            gm.Keycode_Sprint = KeyCode.LeftShift;
            gm.Keycode_CancelBuildMode = KeyCode.X;
            gm.Keycode_BuildMode = KeyCode.B;
            gmGo.SetActive(true);

            var crafting = gm.gameObject.AddComponent<CraftingSystem>();
            crafting.recipes.Add(Recipe(ItemType.WoodWall, 1, (ItemType.Wood, 1)));
            crafting.recipes.Add(Recipe(ItemType.StoneAxe, 1, (ItemType.Wood, 1), (ItemType.Stone, 1)));
            crafting.recipes.Add(Recipe(ItemType.StonePickaxe, 1, (ItemType.Wood, 1), (ItemType.Stone, 2)));
            crafting.recipes.Add(Recipe(ItemType.Arrow, 5, (ItemType.Wood, 1), (ItemType.Stone, 1)));

            var audio = gm.gameObject.AddComponent<AudioManager>();
            audio.audioSource = gm.gameObject.AddComponent<AudioSource>();
            audio.musicSource = gm.gameObject.AddComponent<AudioSource>();

            var save = gm.gameObject.AddComponent<SaveSystem>();
            save.placeablePrefabs.Add(new PlaceablePrefabEntry { prefabName = "WoodWall", prefab = wall });

            var build = gm.gameObject.AddComponent<BuildingSystem>();
            build.PlacementLayers = 1 << GroundLayer;
            build.ObstacleLayers = (1 << 0) | (1 << InteractLayer) | (1 << HitLayer) | (1 << PlaceLayer) | (1 << PlayerLayer);
            build.PlaceableDetectLayer = 1 << PlaceLayer;
            build.GhostMaterial_Valid = Mat("GhostValid");
            build.GhostMaterial_Invalid = Mat("GhostInvalid");
            build.DeleteHighlightMaterial = Mat("DeleteHighlight");
            build.DeleteHintText = ui.DeleteHintText;
            build.DeleteHintButtonMobile = ui.DeleteHintButtonMobile;
            build.BuildRotateButtonMobile = ui.BuildRotateButtonMobile;

            Block("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f), GroundLayer);

            // The player: stats, inventory and equipment live on him.
            GameObject player = Obj("Player");
            player.tag = "Player";
            player.layer = PlayerLayer;
            var cc = player.AddComponent<CharacterController>();
            cc.radius = 0.3f;
            cc.height = 1.8f;
            cc.center = new Vector3(0f, 0.9f, 0f);
            player.AddComponent<PlayerStats>();
            player.AddComponent<InventorySystem>();
            var eq = player.AddComponent<PlayerEquipment>();
            eq.RightHandPoint = Point("RightHandPoint", player.transform, new Vector3(0.35f, 1.1f, 0.3f));
            eq.LeftHandPoint = Point("LeftHandPoint", player.transform, new Vector3(-0.35f, 1.1f, 0.3f));
            eq.ChestPoint = Point("ChestPoint", player.transform, new Vector3(0f, 1.3f, 0f));
            eq.HeadPoint = Point("HeadPoint", player.transform, new Vector3(0f, 1.75f, 0f));
            var anim = player.AddComponent<Animator>();
            var rac = new RuntimeAnimatorController { name = "PlayerController" };
            // Swings send the hit at their peak and free the player at their end.
            foreach (string t in new[] { "Punch", "Use", "Chop", "Mine", "Slash", "Stab", "Aim" })
                rac.AddClip(t, 0.6f, ("OnHitEvent", 0.3f), ("OnHitEnd", 0.55f));
            foreach (string t in new[] { "GetImpact", "GetHit", "Die", "SwimStart", "SwimEnd" })
                rac.AddClip(t, 0.4f);
            anim.runtimeAnimatorController = rac;
            var pc = player.AddComponent<PlayerController>();
            pc.GroundLayers = 1 << GroundLayer;
            pc.InteractableLayers = 1 << InteractLayer;
            pc.HittableLayers = 1 << HitLayer;
            pc.animator = anim;

            GameObject camGo = Obj("Main Camera");
            camGo.tag = "MainCamera";
            camGo.AddComponent<Camera>();
            camGo.AddComponent<AdvancedTPSCamera>();
            gm.MainCamera_TPS = camGo;

            // Interactables.
            GameObject chest = Block("Chest", new Vector3(0f, 0.7f, 2.2f), new Vector3(1f, 1.4f, 1f), InteractLayer, "Interactable");
            chest.AddComponent<ChestStorage>().audioSource = chest.AddComponent<AudioSource>();
            GameObject merchant = Block("Merchant", new Vector3(-1.6f, 0.9f, 1.6f), new Vector3(0.8f, 1.8f, 0.8f), InteractLayer, "Interactable");
            var npc = merchant.AddComponent<MerchantNPC>();
            npc.audioSource = merchant.AddComponent<AudioSource>();
            npc.stockItems = new[] { ItemType.Wood, ItemType.Stone, ItemType.WoodWall, ItemType.Apple, ItemType.Arrow, ItemType.Axe, ItemType.Pickaxe, ItemType.Sword,
                ItemType.Shield, ItemType.Helmet, ItemType.ChestArmor, ItemType.Bow };
            GameObject doorGo = Block("Door", new Vector3(1.6f, 1f, 1.6f), new Vector3(1.2f, 2f, 0.2f), InteractLayer, "Interactable");
            var door = doorGo.AddComponent<DoorScript>();
            door.MainCollider = doorGo.GetComponent<BoxCollider>();
            // A trigger copy stays aimable while the solid collider is off.
            doorGo.AddComponent<BoxCollider>().isTrigger = true;
            door.obstacle = doorGo.AddComponent<NavMeshObstacle>();
            door.audioSource = doorGo.AddComponent<AudioSource>();
            // The handle's place shows the door's swing on the screen print.
            Block("DoorHandle", new Vector3(2.1f, 1f, 1.5f), new Vector3(0.1f, 0.1f, 0.1f), 0, "Untagged", doorGo.transform)
                .GetComponent<Collider>().enabled = false;

            // Hittables.
            Node("Tree", new Vector3(1.8f, 1.5f, 0f), new Vector3(0.6f, 3f, 0.6f), ResourceNodeType.Tree, ItemType.Axe, ItemType.Wood, items);
            Node("Rock", new Vector3(-1.76f, 0.8f, 0.73f), new Vector3(0.8f, 1.6f, 0.8f), ResourceNodeType.Rock, ItemType.Pickaxe, ItemType.Stone, items);
            Block("WildNPC", new Vector3(1.1f, 0.9f, -1.1f), new Vector3(0.6f, 1.8f, 0.6f), HitLayer).AddComponent<WildNPC>().maxHealth = 20f;
            var soldier = Block("Soldier", new Vector3(-1.1f, 0.9f, -1.1f), new Vector3(0.6f, 1.8f, 0.6f), HitLayer).AddComponent<SoldierController>();
            soldier.isEnemy = true;
            soldier.maxHealth = 30;

            // Pickups lying about.
            Drop(items[ItemType.CoinBag], new Vector3(0.4f, 0.2f, -2.8f), 50);
            Drop(items[ItemType.Apple], new Vector3(-0.4f, 0.2f, -2.9f), 1);
            Drop(items[ItemType.Axe], new Vector3(0f, 0.2f, -3.2f), 1);

            GameObject water = Block("SwimWater", new Vector3(0f, 0.5f, -11f), new Vector3(4f, 1f, 4f), 4, "WaterForSwimming");
            water.GetComponent<Collider>().isTrigger = true;

            var gain = Obj("GainSpot").AddComponent<GainScript>();
            gain.transform.position = new Vector3(-5f, 0f, 6f);
            gain.prefabs = new List<GameObject> { items[ItemType.Apple].worldPrefab, items[ItemType.Wood].worldPrefab };

            // Day and night.
            GameObject sun = Obj("Sun");
            var dn = Obj("DayNightManager").AddComponent<DayNightManager>();
            dn.Sun = sun.AddComponent<Light>();
            dn.SunTransform = sun.transform;
            var lamp = Obj("Lamp");
            lamp.transform.position = new Vector3(0f, 3f, 4f);
            dn.lights = new List<Light> { lamp.AddComponent<Light>() };
            dn.lights[0].enabled = false;
            dn.fog = Obj("Fog").AddComponent<ParticleSystem>();
            dn.posibilityForAtNight = 50;
            // A day lasts two minutes, so sunset (21:00) comes one minute into a new game.
            dn.speed = 720;
            dn.skyboxMaterial = Mat("Skybox");
            RenderSettings.skybox = dn.skyboxMaterial;
            dn.timetext = ui.TimeText;
            dn.daytext = ui.DayText;
            dn.ambienceColorNight = new Color(0.1f, 0.1f, 0.2f);
            dn.EventToInvokeWhenSunRise = new UnityEngine.Events.UnityEvent();
            dn.EventToInvokeWhenSunSet = new UnityEngine.Events.UnityEvent();
            dn.EventToInvokeWhenSunRise.AddListener(gain.Spread);
            dn.EventToInvokeWhenSunSet.AddListener(gain.Spread);
            ui.SleepButton.onClick.AddListener(dn.Sleep);
        }

        static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

        static Transform Point(string name, Transform parent, Vector3 local)
        {
            Transform t = Obj(name, parent).transform;
            t.localPosition = local;
            return t;
        }

        /// <summary>
        /// An item's world prefab: a small block with a solid collider, a pickup trigger and a body;
        /// gear is kinematic so it stays in the hand (dropping it turns the body dynamic).
        /// </summary>
        static GameObject Pickup(ItemData d, Transform prefabs)
        {
            GameObject go = Block(d.itemType.ToString(), Vector3.zero, Vector3.one * 0.4f, ItemLayer, "Untagged", prefabs);
            var trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 6.25f;
            var drop = go.AddComponent<DroppedItem>();
            drop.itemType = d.itemType;
            drop.pickupTrigger = trigger;
            drop.collider = go.GetComponent<BoxCollider>();
            go.GetComponent<Rigidbody>().isKinematic = d.isEquippable;
            return go;
        }

        static void Drop(ItemData d, Vector3 pos, int amount)
        {
            GameObject go = Object.Instantiate(d.worldPrefab, pos, Quaternion.identity);
            go.name = d.itemType.ToString();
            var drop = go.GetComponent<DroppedItem>();
            drop.amount = amount;
            drop.Initialize(d.itemType);
        }

        static void Node(string name, Vector3 pos, Vector3 size, ResourceNodeType type, ItemType tool, ItemType drop,
            Dictionary<ItemType, ItemData> items)
        {
            GameObject go = Block(name, pos, size, HitLayer);
            var n = go.AddComponent<ResourceNode>();
            n.resourceType = type;
            n.requiresTool = true;
            n.requiredTool = tool;
            n.dropItemType = drop;
            n.droppedItemPrefab = items[drop].worldPrefab;
            n.minDropAmount = 2;
            n.audioSource = go.AddComponent<AudioSource>();
            // nodeId is private and serialized: the editor would have set it; the save keys on it.
            typeof(ResourceNode).GetField("nodeId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(n, name);
        }

        static CraftingRecipe Recipe(ItemType result, int amount, params (ItemType type, int amount)[] ingredients)
        {
            var r = ScriptableObject.CreateInstance<CraftingRecipe>();
            r.recipeName = result.ToString();
            r.resultItemType = result;
            r.resultAmount = amount;
            foreach (var (type, n) in ingredients)
                r.ingredients.Add(new RecipeIngredient { itemType = type, amount = n });
            return r;
        }
    }
}
