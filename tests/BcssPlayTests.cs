using System.IO;
using System.Linq;
using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class BcssPlayTests : BcssPlay
    {
        static Vector3 P => PlayerController.Instance.transform.position;
        static string Scene => SceneManager.GetActiveScene().name;

        static int Count(string name) => Host.Objects.Count(g => g.name.StartsWith(name) && g.activeInHierarchy);
        static bool Has(string name) => Count(name) > 0;

        // The value a screen line shows for an object name.
        static string Val(string name) =>
            Screen().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2).Trim();


        static void Hits(int n)
        {
            for (int i = 0; i < n; i++) Do("click", "run 1");
        }

        // Continue only with a save; Options swaps panels; New Game deletes the save; Quit.
        [Fact]
        public void MainMenu()
        {
            Boot("MainMenu");
            Assert.DoesNotContain("[ContinueButton]", Screen());
            Do("button OptionsButton");
            Assert.Contains("panels: SettingsPanel\n", Screen().Replace("\r", ""));
            Do("button BackButton");
            Assert.Contains("panels: MainPanel\n", Screen().Replace("\r", ""));
            Boot(G);
            St.Coins = 7;
            SaveSystem.Instance.Save();
            Boot("MainMenu");
            Do("button ContinueButton", "run 0.1");
            Assert.Equal(G, Scene);
            Assert.Equal(7, St.Coins);
            Boot("MainMenu");
            Do("button NewGameButton", "run 0.1");
            Assert.Equal(G, Scene);
            Assert.False(File.Exists(Path.Combine(SaveFolder, "bcss_save.json")));
            Assert.Equal(0, St.Coins);
            // The print right after a scene change shows the scene started.
            string s = Do("press Escape", "button QuitButton", "screen");
            Assert.Contains("panels: MainPanel\n", s.Replace("\r", ""));
            Assert.DoesNotContain("[ContinueButton]", s);
            Do("button QuitButton");
            Assert.True(Host.QuitRequested);
        }

        // Jump and land, walk and sprint relative to the camera, cursor locked.
        [Fact]
        public void KeyboardPlay()
        {
            Boot(G);
            Assert.Contains("cursor: hidden Locked", Screen());
            Do("run 1", "press Space", "run 0.2");
            Assert.True(P.y > 0.5f);
            Do("run 1");
            Assert.InRange(P.y, -0.05f, 0.05f);
            Assert.True(PlayerController.Instance.Grounded);
            Do("mouse 1200 0", "hold W", "run 1", "release W", "run 0.5");
            Assert.InRange(P.z, -4.5f, -3.5f);
            Assert.InRange(P.x, -0.3f, 0.3f);
            Do("mouse 600 0", "hold LeftShift", "hold W", "run 1", "release W", "release LeftShift", "run 0.5");
            Assert.InRange(P.x, -7.5f, -6f);
        }

        // The on-screen stick and the interact, hit, jump and build buttons.
        [Fact]
        public void MobilePlay()
        {
            Boot(G, mobile: true);
            Do("run 1", "button InteractButton");
            Assert.Contains("ChestPanel", Screen());
            Do("press Escape", "mouse 900 0", "button HitButton", "run 1");
            Assert.Equal("0.75", Val("EnemyHealthFill"));
            Do("mouse -900 0", "stick 0 -0.5", "run 0.3", "stick off", "run 0.5");
            Assert.InRange(P.z, -1.8f, -0.6f);
            Do("button JumpButton", "run 0.2");
            Assert.True(P.y > 0.5f);
            Do("run 1", "button BuildButton");
            Assert.True(BuildingSystem.Instance.IsBuildModeOpen);
            // Placing with nothing chosen throws in the listener; the click logs it and play goes on.
            Assert.Equal("", Do("button PlaceButton"));
            Assert.True(BuildingSystem.Instance.IsBuildModeOpen);
            // A placed wall, hovered and deleted with the touch button, gives the rotate button back.
            Inv.AddItem(ItemType.WoodWall);
            int wall = Inv.slots.FindIndex(s => s?.itemType == ItemType.WoodWall);
            Do("button InventoryButton", $"slot inventory {wall}", "run 0.2", "button PlaceButton", "mouse 0 60", "run 0.2");
            Assert.Contains("[DeleteButton]", Screen());
            Do("button DeleteButton", "run 0.2");
            Assert.Contains("[RotateButton]", Screen());
            Assert.DoesNotContain("[DeleteButton]", Screen());
        }

        // The camera turns with the mouse, follows the player and shakes when hurt.
        [Fact]
        public void TpsCamera()
        {
            Boot(G);
            Transform cam = Camera.main.transform;
            Assert.Equal(-3.9f, cam.position.z, 1);
            Do("mouse 600 0");
            Assert.Equal(-3.9f, cam.position.x, 1);
            Assert.True(cam.forward.x > 0.9f);
            Do("run 1", "mouse 600 0", "hold W", "run 1", "release W", "run 0.5");
            Assert.True(P.z < -3f);
            Assert.Equal(P.z + 3.86f, cam.position.z, 2);
            Assert.Equal(0f, AdvancedTPSCamera.Instance.fCamShakeImpulse);
            St.CurrentThirst = 0;
            Do("run 0.1");
            Assert.True(AdvancedTPSCamera.Instance.fCamShakeImpulse > 0.1f);
        }

        // Needs fall and show on the bars; thirst at zero hurts; death shows Game Over with restart and quit.
        [Fact]
        public void SurvivalStats()
        {
            Boot(G);
            Do("run 2");
            Assert.Equal("0.98", Val("HungerBarFill"));
            Assert.Equal("0.97", Val("ThirstBarFill"));
            St.CurrentThirst = 0;
            Do("run 0.5");
            Assert.True(St.CurrentHealth < 100f);
            Assert.Equal((St.CurrentHealth / 100f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Val("HealthBarFill"));
            St.CurrentHealth = 1;
            Do("run 3.5");
            Assert.Contains("GameOverText: Game Over", Screen());
            Assert.Contains("[GameOverRestartButton] [GameOverQuitButton] \n", Screen().Replace("\r", ""));
            // Escape neither pauses nor resumes behind the game-over screen.
            Do("press Escape", "press Escape");
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("cursor: visible", Screen());
            Do("button GameOverRestartButton");
            Assert.Equal(100f, St.CurrentHealth);
            Assert.DoesNotContain("GameOverPanel", Screen());
            St.CurrentHealth = 1;
            St.CurrentThirst = 0;
            Do("run 3.5", "button GameOverQuitButton");
            Assert.Equal("MainMenu", Scene);
            Assert.Equal(1f, Time.timeScale);
        }

        // Swim water refills thirst and switches to swimming; leaving switches back.
        [Fact]
        public void Swimming()
        {
            Boot(G);
            St.CurrentThirst = 40;
            Do("mouse 1200 0", "hold W", "run 2.5");
            Assert.True(PlayerController.Instance.isSwimming);
            Assert.True(St.CurrentThirst > 99f);
            Do("run 2", "release W");
            Assert.True(P.z < -13f);
            Assert.False(PlayerController.Instance.isSwimming);
        }

        // Pickups fly in; the coin bag adds coins.
        [Fact]
        public void Pickups()
        {
            Boot(G);
            Collect();
            Assert.Equal("50", Val("CoinText"));
            Assert.Equal(ItemType.Apple, Inv.slots[0].itemType);
            Assert.Equal(ItemType.Axe, Inv.slots[1].itemType);
            Assert.False(Has("CoinBag") || Has("Apple") || Has("Axe"));
        }

        // Tab opens the panel, tabs switch, drag moves, right/left click carries one, drag out drops.
        [Fact]
        public void InventoryPanel()
        {
            Boot(G);
            Inv.AddItem(ItemType.Wood, 5);
            Inv.AddItem(ItemType.Stone, 3);
            Do("press Tab");
            Assert.Contains("InventoryPanel", Screen());
            Do("button Tab_Crafting");
            Assert.Contains("CraftingPanel", Screen());
            Assert.DoesNotContain("InventoryPanel", Screen());
            // Dropped back on its own slot, the stack stays where it is.
            Do("button Tab_Inventory", "drag inventory 0 inventory 0");
            Assert.Equal(5, Inv.slots[0].amount);
            Assert.Contains("InventoryPanel", Screen());
            Do("drag inventory 0 inventory 5");
            Assert.Null(Inv.slots[0]);
            Assert.Equal(5, Inv.slots[5].amount);
            Do("drag inventory 1 inventory 5");
            Assert.Equal(ItemType.Stone, Inv.slots[5].itemType);
            Assert.Equal(ItemType.Wood, Inv.slots[1].itemType);
            Do("slot inventory 1 right", "slot inventory 1 right", "slot inventory 7");
            Assert.Equal(3, Inv.slots[1].amount);
            Assert.Equal(2, Inv.slots[7].amount);
            Do("drag inventory 7");
            Assert.Null(Inv.slots[7]);
            Assert.DoesNotContain("InventoryPanel", Screen());
            Assert.True(Has("Wood"));
            Do("press Tab", "press Tab");
            Assert.DoesNotContain("InventoryPanel", Screen());
        }

        // Hotbar keys equip and unequip a tool, eat food, start building.
        [Fact]
        public void HotbarKeys()
        {
            Boot(G);
            Collect();
            Do("press 2");
            Assert.Equal(ItemType.Axe, Eq.equippedRightHandType);
            Assert.Contains("hotbar[1]: [Axe] Axe key 2 equipped", Screen());
            Do("press 2");
            Assert.Null(Eq.equippedRightHandType);
            St.CurrentHealth = 90;
            Do("press 1");
            Assert.Equal(95f, St.CurrentHealth);
            Assert.Null(Inv.slots[0]);
            Inv.AddItem(ItemType.WoodWall, 2);
            Do("press 1");
            Assert.True(BuildingSystem.Instance.IsBuildModeOpen);
            Assert.Contains("BuildingModeHUD", Screen());
        }

        // Double-click equips into hands, head and chest; armour counts; again unequips.
        [Fact]
        public void Equipment()
        {
            Boot(G);
            foreach (ItemType t in new[] { ItemType.Axe, ItemType.Shield, ItemType.Helmet, ItemType.ChestArmor })
                Inv.AddItem(t);
            Do("press Tab");
            for (int i = 0; i < 4; i++) Do($"slot inventory {i} double");
            Assert.Equal(ItemType.Axe, Eq.equippedRightHandType);
            Assert.Equal(ItemType.Shield, Eq.equippedLeftHandType);
            Assert.Equal(ItemType.Helmet, Eq.equippedHeadType);
            Assert.Equal(ItemType.ChestArmor, Eq.equippedChestType);
            Assert.Equal(60f, Eq.GetArmorReduction());
            Do("slot inventory 2 double");
            Assert.Null(Eq.equippedHeadType);
            Assert.Equal(40f, Eq.GetArmorReduction());
        }

        // A tree warns without the axe; with it, it shows its health, falls, drops Wood and stays gone.
        [Fact]
        public void Gathering()
        {
            Boot(G);
            Collect();
            Do("mouse 600 0");
            Hits(1);
            Assert.Equal("For This Axe is required!", Val("WarningText"));
            Do("press 2");
            Hits(1);
            Assert.Equal("0.75", Val("EnemyHealthFill"));
            Hits(3);
            Assert.True(Count("Wood") >= 2);
            Do("run 1");
            Assert.False(Has("Tree"));
            Assert.Equal(8f, Inv.slots[1].durability);
            Do("press Escape", "button SaveButton");
            Boot(G);
            Do("run 0.1");
            Assert.False(Has("Tree"));
            Assert.True(Has("Rock"));
        }

        // Melee hurts a wild NPC and an enemy soldier until gone; the weapon wears.
        [Fact]
        public void Melee()
        {
            Boot(G);
            Do("run 1", "mouse 900 0");
            Hits(1);
            Assert.Equal("0.75", Val("EnemyHealthFill"));
            Hits(3);
            Assert.False(Has("WildNPC"));
            Inv.AddItem(ItemType.Sword);
            Do("press 1", "mouse -1800 0");
            Hits(1);
            Assert.Equal("0.17", Val("EnemyHealthFill"));
            Assert.Equal(7f, Inv.slots[0].durability);
            Hits(1);
            Assert.False(Has("Soldier"));
        }
    }
}
