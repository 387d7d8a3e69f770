/*
 * Rule tests for the building, crafting and survival game: each test boots a fresh game through
 * Game, then mixes direct calls on the game's singletons (CraftingSystem, UIManager, PlayerStats,
 * BuildingSystem, DayNightManager, SaveSystem) with command strings passed to Do. Assertions read
 * item counts through N, chest and inventory slots, coins, warning text, the build ghost's
 * transform and material, and the clock's lighting values. Fill is the common way to leave no
 * empty slot, so a test can see what happens when a result or purchase has nowhere to go.
 * SaveRestore changes many values, saves, reloads the scene and compares each one.
 */
using System.IO;
using System.Linq;
using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class BcssSystemRuleTests : BcssPlay
    {

        static int N(ItemType t) => Inv.GetItemCount(t);

        /// <summary>
        /// Every test starts here, so each works on a newly booted game, and the 0.1 s run comes
        /// before any singleton such as CraftingSystem.Instance is read.
        /// </summary>
        static void Game()
        {
            Boot(G);
            Do("run 0.1");
        }

        // Fills every empty inventory slot with an unstackable item.
        static void Fill()
        {
            while (Inv.slots.Contains(null)) Inv.AddItem(ItemType.Helmet);
        }

        /// <summary>
        /// Picks the first recipe whose result is the given type; First throws
        /// InvalidOperationException when no recipe makes it, so a renamed or removed recipe fails
        /// the test at this call.
        /// </summary>
        static CraftingRecipe Recipe(ItemType t) => CraftingSystem.Instance.recipes.First(r => r.resultItemType == t);

        [Fact] // Crafting: short ingredients craft nothing; a result that does not fit refunds them; freed space counts
        public void CraftRefund()
        {
            Game();
            CraftingSystem c = CraftingSystem.Instance;
            Inv.AddItem(ItemType.Wood, 5);
            // Five wood alone is not enough for arrows: TryCraft returns false and the count stays
            // at 5, so nothing is taken for a craft that cannot start.
            Assert.False(c.TryCraft(Recipe(ItemType.Arrow)));
            Assert.Equal(5, N(ItemType.Wood));
            Inv.AddItem(ItemType.Stone, 5);
            // Fill takes every empty slot, so with wood and stone now in hand the arrows have
            // nowhere to go; the asserts show both ingredients back at 5 and no arrow left behind.
            Fill();
            Assert.False(c.TryCraft(Recipe(ItemType.Arrow)));
            Assert.Equal(5, N(ItemType.Wood));
            Assert.Equal(5, N(ItemType.Stone));
            Assert.Equal(0, N(ItemType.Arrow));
            // Removing 4 of the 5 wood leaves one; the wall recipe succeeds with it, wood drops to
            // 0 and the wall still lands in the full inventory, so the slot emptied by spending
            // the last wood counts as room for the result.
            Inv.RemoveItem(ItemType.Wood, 4);
            Assert.True(c.TryCraft(Recipe(ItemType.WoodWall)));
            Assert.Equal(0, N(ItemType.Wood));
            Assert.Equal(1, N(ItemType.WoodWall));
        }

        [Fact] // Chest: AddItem tops up stacks first; double-click moves what fits; drags stack to the max or swap; a cancelled cursor goes back
        public void ChestTransfers()
        {
            Game();
            ChestStorage c = Object.FindFirstObjectByType<ChestStorage>();
            // 60 + 10 wood: the first call puts 60 in slot 0, the second tops slot 0 up to 64, the
            // stack limit these asserts show, and puts the remaining 6 in slot 1.
            c.AddItem(ItemType.Wood, 60);
            Assert.True(c.AddItem(ItemType.Wood, 10));
            Assert.Equal(64, c.slots[0].amount);
            Assert.Equal(6, c.slots[1].amount);
            // The inventory's 60 wood sit in slot 0 and Fill makes every other slot a helmet, so
            // only 4 more wood fit anywhere.
            Inv.AddItem(ItemType.Wood, 60);
            Fill();
            UIManager.Instance.OpenChestPanel(c);
            // Double-clicking chest slot 0 moves only the 4 that fit: inventory wood 60 → 64,
            // chest slot 0 64 → 60.
            Do("slot chest 0", "slot chest 0");
            Assert.Equal(64, N(ItemType.Wood));
            Assert.Equal(60, c.slots[0].amount);
            // Dragging inventory slot 0 (64 wood) onto chest slot 1 (6 wood) moves 58 to reach 64
            // and leaves 6 behind.
            Do("drag chestinv 0 chest 1");
            Assert.Equal(64, c.slots[1].amount);
            Assert.Equal(6, Inv.slots[0].amount);
            // The full wood stack dropped on the helmet in inventory slot 1 cannot stack with it,
            // so the two swap places.
            Do("drag chest 1 chestinv 1");
            Assert.Equal(ItemType.Wood, Inv.slots[1].itemType);
            Assert.Equal(ItemType.Helmet, c.slots[1].itemType);
            // Two right-clicks put wood from chest slot 0 on the cursor; Escape cancels the
            // pickup, slot 0 is back at 60 and no pickup stays active.
            Do("slot chest 0 right", "slot chest 0 right", "press Escape");
            Assert.Equal(60, c.slots[0].amount);
            Assert.False(UIInventorySlot.PickupActive);
        }

        [Fact] // Merchant: buy takes the price and adds one; short coins or a full inventory leave the balance; sell pays per unit
        public void MerchantTrades()
        {
            Game();
            UIManager ui = UIManager.Instance;
            PlayerStats ps = PlayerStats.Instance;
            ps.Coins = 12;
            // 12 coins and a price of 5: coins become 7 and one arrow goes into the first free
            // slot.
            ui.MerchantBuy(ItemType.Arrow, 5);
            Assert.Equal(7, ps.Coins);
            Assert.Equal(1, N(ItemType.Arrow));
            // A price of 30 against 7 coins is refused with a warning, leaving coins and items as
            // they were.
            ui.MerchantBuy(ItemType.Sword, 30);
            Assert.Equal(7, ps.Coins);
            Assert.Equal(0, N(ItemType.Sword));
            Assert.Equal("Not enough coins!", ui.WarningText.text);
            // After Fill, an apple for 5 is refused although 7 coins would pay for it: coins stay
            // and the warning names the full inventory.
            Fill();
            ui.MerchantBuy(ItemType.Apple, 5);
            Assert.Equal(7, ps.Coins);
            Assert.Equal(0, N(ItemType.Apple));
            Assert.Equal("Inventory full!", ui.WarningText.text);
            // The two arrows stack onto the bought one, giving 3; MerchantSell(0, 1) sells one
            // from slot 0 for 1 coin (3 → 2 arrows, 7 → 8 coins), while slot 99, outside the
            // inventory, changes nothing.
            Inv.AddItem(ItemType.Arrow, 2);
            ui.MerchantSell(0, 1);
            ui.MerchantSell(99, 1);
            Assert.Equal(2, N(ItemType.Arrow));
            Assert.Equal(8, ps.Coins);
        }

        [Fact] // Building: the ghost snaps x and z to the grid on the ground, turns with the wheel, is invalid over an obstacle and refuses to place there
        public void BuildPlacement()
        {
            Game();
            BuildingSystem b = BuildingSystem.Instance;
            // With a 0.7 grid the ghost's z of 6.3 is 9 × 0.7, and x and y sit at 0, on the
            // ground.
            b.SnapGridSize = 0.7f;
            Inv.AddItem(ItemType.WoodWall, 2);
            // After pressing 1 and a short run the ghost exists as a WoodWall(Clone) object, found
            // by name in Host.Objects.
            Do("press 1", "run 0.1");
            Transform g = Host.Objects.First(o => o.name == "WoodWall(Clone)").transform;
            Vector3 p = g.position;
            Assert.Equal(0f, p.y, 0.01f);
            Assert.Equal(0f, p.x, 0.001f);
            Assert.Equal(6.3f, p.z, 0.001f);
            // One wheel step turns the ghost by 15°, and with nothing in the way it shows the
            // valid material.
            Do("scroll 1");
            Assert.Equal(15f, g.eulerAngles.y, 0.1f);
            Assert.StartsWith("GhostValid", g.GetComponentInChildren<Renderer>().material.name);
            // The chest moved 0.6 above the ghost becomes an obstacle: after the next update the
            // ghost shows the invalid material, the click places nothing and both walls stay in
            // the inventory.
            GameObject.Find("Chest").transform.position = p + Vector3.up * 0.6f;
            Do("run 0.1", "click");
            Assert.StartsWith("GhostInvalid", g.GetComponentInChildren<Renderer>().material.name);
            Assert.Empty(b.PlacedObjects);
            Assert.Equal(2, N(ItemType.WoodWall));
        }

        [Fact] // Day and night: the hour sets sun, exposure and ambient; sunset and sunrise fire once each; midnight, reached exactly, reads 00:00 and counts a day; Sleep goes to 06:00
        public void Clock()
        {
            Game();
            DayNightManager d = DayNightManager.Instance;
            int rise = 0, set = 0;
            d.EventToInvokeWhenSunRise.AddListener(() => rise++);
            d.EventToInvokeWhenSunSet.AddListener(() => set++);
            // Times are seconds since midnight: 43190 is just before 12:00, where the sun's
            // intensity is 2.
            d.time = 43190f;
            Do("run 0.1");
            Assert.Equal(2f, d.Sun.intensity, 0.02f);
            // 27900 is 07:45, where the skybox exposure is 0.5.
            d.time = 27900f;
            Do("run 0.1");
            Assert.Equal(0.5f, RenderSettings.skybox.GetFloat("_Exposure"), 0.02f);
            // 75500 is 20:58:20; three seconds of running pass sunset, which fires once, and the
            // night has exposure 0 and an ambient red under 0.3.
            d.time = 75500f;
            Do("run 3");
            Assert.Equal(1, set);
            Assert.Equal(0f, RenderSettings.skybox.GetFloat("_Exposure"));
            Assert.True(RenderSettings.ambientLight.r < 0.3f);
            // 86376 is 24 s short of 86400; the 0.03 s run reaches midnight, which counts the day
            // to 1, shows 00:00 and sets the sun to intensity 1.
            d.time = 86376f;
            Do("run 0.03");
            Assert.Equal(1, d.day);
            Assert.Equal("00:00", d.timetext.text);
            Assert.Equal(1f, d.Sun.intensity, 0.02f);
            // 21500 is 05:58:20; the run passes 06:00 (21600), sunrise fires once, and sunset has
            // not fired again.
            d.time = 21500f;
            Do("run 0.2");
            Assert.Equal(1, rise);
            Assert.Equal(1, set);
            // Sleeping at 01:00 goes to 06:00 the same day; at 80000 (22:13:20) it moves to the
            // next day, day 2, and the day label follows.
            d.time = 3600f;
            d.Sleep();
            Assert.Equal(1, d.day);
            Assert.Equal(21600f, d.time);
            d.time = 80000f;
            d.Sleep();
            Assert.Equal(2, d.day);
            Assert.Equal("DAY 2", d.daytext.text);
        }

        [Fact] // Save: the file goes under the test's folder; loading the scene restores the player, items, buildings, chest, clock and nodes
        public void SaveRestore()
        {
            Game();
            PlayerController.Instance.transform.position = new Vector3(3f, 0f, -2f);
            PlayerStats.Instance.CurrentHealth = 40f;
            PlayerStats.Instance.Coins = 33;
            Inv.AddItem(ItemType.Stone, 7);
            Inv.AddItem(ItemType.Sword);
            Inv.AddItem(ItemType.WoodWall);
            PlayerEquipment.Instance.Equip(ItemType.Sword, 1);
            // With stone, sword and wall added in that order, pressing 3 and clicking places the
            // wall, so it leaves the inventory and becomes the single placed object whose position
            // is kept in wall.
            Do("press 3", "run 0.1", "click", "run 0.1");
            Vector3 wall = Bs.PlacedObjects.Single().position;
            Object.FindFirstObjectByType<ChestStorage>().AddItem(ItemType.Apple, 4);
            DayNightManager.Instance.day = 3;
            DayNightManager.Instance.time = 50000f;
            // Only Tree is marked destroyed, so after loading Tree is gone while Rock, never
            // marked, is still there.
            SaveSystem.Instance.MarkNodeDestroyed("Tree");
            SaveSystem.Instance.Save();
            Assert.True(File.Exists(Path.Combine(SaveFolder, "bcss_save.json")));
            // Reloading the scene and running 0.1 s brings the state back from the saved file; the
            // asserts compare with the values set before Save.
            SceneManager.LoadScene(G);
            Do("run 0.1");
            Assert.Equal(new Vector3(3f, 0f, -2f), PlayerController.Instance.transform.position);
            Assert.Equal(40f, PlayerStats.Instance.CurrentHealth, 0.5f);
            Assert.Equal(33, PlayerStats.Instance.Coins);
            Assert.Equal(7, N(ItemType.Stone));
            Assert.Equal(ItemType.Sword, PlayerEquipment.Instance.equippedRightHandType);
            Assert.Equal(0, N(ItemType.WoodWall));
            Assert.Equal(wall, Bs.PlacedObjects.Single().position);
            // Exactly one WoodWall(Clone) stands at the saved spot, so loading rebuilds the wall
            // once and does not duplicate it.
            Assert.Single(Host.Objects, o => o.name == "WoodWall(Clone)" && o.transform.position == wall);
            Assert.Equal(4, Object.FindFirstObjectByType<ChestStorage>().slots[0].amount);
            Assert.Equal(3, DayNightManager.Instance.day);
            // The clock keeps running after the reload, so the restored 50000 may have moved up by
            // as much as 200 at this check.
            Assert.InRange(DayNightManager.Instance.time, 50000f, 50200f);
            Assert.Null(GameObject.Find("Tree"));
            Assert.NotNull(GameObject.Find("Rock"));
        }

        /// <summary>
        /// Shortcut used by SaveRestore for BuildingSystem.Instance.
        /// </summary>
        static BuildingSystem Bs => BuildingSystem.Instance;
    }
}
