using System.Linq;
using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BcssWorldTests : BcssPlay
    {

        static int N(ItemType t) => InventorySystem.Instance.slots.Where(s => s != null && s.itemType == t).Sum(s => s.amount);

        static void Start(params string[] more)
        {
            Boot(G);
            Collect();
            Do(more);
        }

        static int Coins => PlayerStats.Instance.Coins;

        static Vector3 At(string name) => GameObject.Find(name).transform.position;

        [Fact] // Ranged: a shot uses one arrow and kills the WildNPC, one from the spawn hurts the Soldier; "No ammo!" without arrows
        public void Ranged()
        {
            Start("mouse -300 0", "press E", "slot merchant 11", "slot merchant 4", "slot merchant 4", "press Escape", "mouse 1200 0", "press 3",
                "mousedown", "run 0.5", "mouseup", "run 0.5");
            Assert.Equal(1, N(ItemType.Arrow));
            Assert.Contains("EnemyNameText: WildNPC", Screen());
            Assert.Null(GameObject.Find("WildNPC"));
            Do("mouse -1800 0", "run 1", "mousedown", "run 0.5", "mouseup", "run 0.5");
            Assert.Contains("EnemyHealthFill: 0.33", Screen());
            string s = Do("run 1", "mousedown", "run 0.2", "screen");
            Assert.Contains("WarningText: No ammo!", s);
        }

        [Fact] // Crafting: a recipe uses its ingredients and adds its result; one short of them is off
        public void Crafting()
        {
            Start("mouse -300 0", "press E", "slot merchant 0", "slot merchant 0", "slot merchant 1", "press Tab", "button Tab_Crafting");
            string s = Do("slot crafting 0", "screen");
            Assert.Contains("PickupText: + 1x WoodWall", s);
            Assert.Contains("[CraftButton] [CraftButton] [CraftButton (off)] [CraftButton]", s);
            Assert.Equal(1, N(ItemType.Wood));
            Assert.Equal(1, N(ItemType.WoodWall));
            Assert.Equal("button is disabled", Do("slot crafting 2"));
            Assert.Equal(1, N(ItemType.Stone));
        }

        [Fact] // Building: snapped valid ghost, placing uses one wall, the same spot is refused, hover and delete, cancel
        public void Building()
        {
            Start("mouse -300 0", "press E", "slot merchant 2", "slot merchant 2", "press Escape", "press 3", "run 0.2");
            Assert.Contains("WallPanel at (-4.00, 1.00, 4.00) size (1.00, 2.00, 0.20) GhostValid", Screen());
            Do("click", "run 0.2");
            Assert.Equal(1, N(ItemType.WoodWall));
            Assert.Contains("DeleteHintText: RMB to Delete: WoodWall", Screen());
            Do("press 3", "run 0.2");
            Assert.Contains("GhostInvalid", Screen());
            Do("click", "run 0.2");
            Assert.Equal(1, N(ItemType.WoodWall));
            Assert.Single(BuildingSystem.Instance.PlacedObjects);
            Do("press X", "press B", "mouse 0 60", "run 0.2", "click right", "run 0.1");
            Assert.Empty(BuildingSystem.Instance.PlacedObjects);
            Assert.DoesNotContain("WallPanel", Screen());
            Assert.DoesNotContain("BuildingModeHUD", Do("press X", "screen"));
        }

        [Fact] // Chest: items go in and out by drag, double-click and the pickup cursor
        public void Chest()
        {
            Start("press E");
            ChestStorage c = Object.FindFirstObjectByType<ChestStorage>();
            Assert.Contains("ChestPanel", Screen());
            Do("drag chestinv 0 chest 0");
            Assert.Equal(ItemType.Apple, c.slots[0].itemType);
            Assert.Equal(0, N(ItemType.Apple));
            Do("slot chest 0", "slot chest 0");
            Assert.Null(c.slots[0]);
            Assert.Equal(1, N(ItemType.Apple));
            Do("drag chestinv 1 chest 3", "drag chest 3 chestinv 5");
            Assert.Null(c.slots[3]);
            Assert.Equal(ItemType.Axe, InventorySystem.Instance.slots[5].itemType);
            Do("slot chestinv 0 right", "slot chest 2");
            Assert.Equal(ItemType.Apple, c.slots[2].itemType);
            Do("slot chest 2 right", "slot chestinv 7");
            Assert.Equal(ItemType.Apple, InventorySystem.Instance.slots[7].itemType);
            Assert.Null(c.slots[2]);
        }

        [Fact] // Merchant: buying takes coins and adds the item, short coins warn, selling pays
        public void Merchant()
        {
            Start("mouse -300 0", "press E", "slot merchant 0");
            Assert.Equal(47, Coins);
            Assert.Equal(1, N(ItemType.Wood));
            Assert.Contains("WarningText: Not enough coins!", Do("slot merchant 10", "screen"));
            Assert.Equal(47, Coins);
            Assert.Equal(0, N(ItemType.ChestArmor));
            Do("button SellTabButton", "slot merchant 0");
            Assert.Equal(0, N(ItemType.Apple));
            Assert.Equal(49, Coins);
        }

        [Fact] // Door: E opens and closes it, at most once a second; shut, it stops the player again
        public void Door()
        {
            Boot(G);
            Vector3 closed = At("DoorHandle");
            Do("mouse 300 0", "run 1", "press E");
            DoorScript d = Object.FindFirstObjectByType<DoorScript>();
            Assert.True(d.isOpened);
            Vector3 open = At("DoorHandle");
            Assert.True(Vector3.Distance(open, closed) > 0.3f);
            Do("run 0.5", "press E");
            Assert.True(d.isOpened);
            Do("run 1", "press E");
            Assert.False(d.isOpened);
            Assert.True(Vector3.Distance(At("DoorHandle"), closed) < 0.01f);
            Do("hold W", "run 0.8", "release W");
            Assert.True(At("Player").z < 1.3f);
        }

        [Fact] // Day and night: at sunset the clock, sky and lamp turn to night; Sleep skips to the next morning
        public void DayNight()
        {
            Boot(G);
            DayNightManager.Instance.time = 75500f;
            string s = Do("run 0.5", "screen");
            Assert.Contains("TimeText: 21:", s);
            Assert.Contains("Lamp 1.00", s);
            Assert.Equal(0f, RenderSettings.skybox.GetFloat("_Exposure"));
            s = Do("button SleepButton", "screen");
            Assert.Contains("TimeText: 06:0", s);
            Assert.Contains("DayText: DAY 1", s);
            Assert.DoesNotContain("Lamp", Do("run 0.2", "screen").Split("lights:")[1].Split('\n')[0]);
        }

        [Fact] // Spread: sunset throws one of the GainScript prefabs up as a pickup, which lands on the ground
        public void Spread()
        {
            Boot(G);
            DayNightManager.Instance.time = 75590f;
            Do("run 0.2");
            GameObject g = Host.Objects.Single(o => o.name.EndsWith("(Clone)") && o.GetComponent<DroppedItem>() != null);
            Assert.True(g.transform.position.y > 1.1f);
            Assert.Equal(-5f, g.transform.position.x, 0.5f);
            Assert.StartsWith(g.GetComponent<DroppedItem>().itemType + "(", g.name);
            Do("run 3");
            Assert.Equal(0.2f, g.transform.position.y, 0.05f);
        }

        [Fact] // Save and Continue: pause-menu save, quit, Continue brings the game back
        public void SaveContinue()
        {
            Start("mouse -300 0", "press E", "slot merchant 0", "press Escape", "hold D", "run 0.5", "release D");
            Vector3 p = At("Player");
            float t = DayNightManager.Instance.time;
            Assert.Contains("SaveNotificationText: Game Saved.", Do("press Escape", "button SaveButton", "screen"));
            Do("button QuitButton", "button ContinueButton", "run 0.1");
            Assert.Equal(p.ToString(), At("Player").ToString());
            Assert.Equal(47, Coins);
            Assert.Equal(1, N(ItemType.Wood));
            Assert.Equal(1, N(ItemType.Axe));
            Assert.True(DayNightManager.Instance.time >= t);
            Assert.Contains("CoinText: 47", Screen());
        }

        [Fact] // Pause: Escape closes a panel first, then pauses; options swap with the pause panel; Escape resumes
        public void Pause()
        {
            Boot(G);
            Do("run 1", "press E", "press Escape");
            Assert.DoesNotContain("ChestPanel", Screen());
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("PausePanel", Do("press Escape", "screen"));
            Assert.Equal(0f, Time.timeScale);
            string s = Do("button OptionsButton", "screen");
            Assert.Contains("SettingsPanel", s);
            Assert.DoesNotContain("PausePanel", s);
            Assert.Contains("PausePanel", Do("button SettingsBackButton", "screen"));
            Assert.DoesNotContain("PausePanel", Do("press Escape", "screen"));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact] // Prompts and notices: the interact prompt faces the chest only; the tree and rock warn; warning and pickup text hide after 2 s
        public void Prompts()
        {
            Boot(G);
            Assert.Contains("InteractPromptText: E", Do("run 1", "screen"));
            Assert.DoesNotContain("InteractPrompt", Do("mouse 600 0", "run 0.2", "screen"));
            string s = Do("run 0.5", "click", "run 0.5", "screen");
            Assert.Contains("WarningText: For This Axe is required!", s);
            Assert.DoesNotContain("WarningPanel", Do("run 2", "screen"));
            Assert.Contains("WarningText: For This Pickaxe is required!", Do("mouse -1050 0", "click", "run 0.5", "screen"));
            Do("mouse 450 0", "hold S", "run 0.4", "release S", "run 1");
            Assert.Contains("PickupPanel", Screen());
            Assert.DoesNotContain("PickupPanel", Do("run 2.1", "screen"));
        }
    }
}
