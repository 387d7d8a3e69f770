using System.Linq;
using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BcssRuleTests : BcssPlay
    {

        static InventorySystem Game()
        {
            Boot(G);
            Do("run 1");
            return Inv;
        }

        static int Amt(int i) => Inv.slots[i]?.amount ?? 0;

        // Stacking: tops up existing stacks to 64 before new slots; gear never stacks and starts at full durability.
        [Fact]
        public void Stacking()
        {
            Game();
            Assert.True(Inv.AddItem(ItemType.Wood, 100));
            Assert.Equal(64, Amt(0));
            Assert.Equal(36, Amt(1));
            Inv.AddItem(ItemType.Stone, 5);
            Inv.AddItem(ItemType.Wood, 30);
            Assert.Equal(64, Amt(1));
            Assert.Equal(ItemType.Stone, Inv.slots[2].itemType);
            Assert.Equal(2, Amt(3));
            Inv.AddItem(ItemType.Axe, 2);
            Assert.Equal(1, Amt(4));
            Assert.Equal(ItemType.Axe, Inv.slots[5].itemType);
            Assert.Equal(12f, Inv.slots[5].durability);
            Assert.True(Inv.RemoveItem(ItemType.Stone, 5));
            Assert.Null(Inv.slots[2]);
            Assert.Equal(36, Inv.slots.Count);
        }

        // Splitting and merging by drag: Ctrl takes half (rounded down), same stacks merge up to 64, a whole stack swaps.
        [Fact]
        public void SplitAndMerge()
        {
            Game();
            Inv.AddItem(ItemType.Wood, 7);
            Inv.slots[1] = new InventorySlot(ItemType.Wood, 62);
            Inv.slots[2] = new InventorySlot(ItemType.Stone, 64);
            Inv.slots[3] = new InventorySlot(ItemType.Stone, 64);
            Do("press Tab", "hold LeftControl", "drag inventory 0 inventory 5", "release LeftControl");
            Assert.Equal(4, Amt(0));
            Assert.Equal(3, Amt(5));
            Do("drag inventory 5 inventory 1");
            Assert.Equal(64, Amt(1));
            Assert.Equal(1, Amt(5));
            Do("drag inventory 0 inventory 5");
            Assert.Null(Inv.slots[0]);
            Assert.Equal(5, Amt(5));
            Do("drag inventory 5 inventory 1");
            Assert.Equal(ItemType.Wood, Inv.slots[1].itemType);
            Assert.Equal(5, Amt(1));
            Assert.Equal(64, Amt(5));
            Do("hold LeftControl", "drag inventory 2 inventory 3", "release LeftControl");
            Assert.Equal(64, Amt(2));
            Assert.Equal(64, Amt(3));
            Assert.Equal(69, Inv.slots.Where(s => s?.itemType == ItemType.Wood).Sum(s => s.amount));
        }

        // Counting and taking run over every stack: a split stack still crafts; short of the total nothing is taken.
        [Fact]
        public void SplitStacksCount()
        {
            Game();
            Inv.AddItem(ItemType.Wood, 1);
            Inv.AddItem(ItemType.Stone, 2);
            Do("press Tab", "hold LeftControl", "drag inventory 1 inventory 5", "release LeftControl");
            Assert.Equal(1, Amt(5));
            Assert.Equal(2, Inv.GetItemCount(ItemType.Stone));
            Assert.False(Inv.RemoveItem(ItemType.Stone, 3));
            Assert.Equal(1, Amt(1));
            Do("button Tab_Crafting", "slot crafting 2");
            Assert.Equal(0, Inv.GetItemCount(ItemType.Stone));
            Assert.Equal(1, Inv.GetItemCount(ItemType.StonePickaxe));
        }

        // Full inventory: what fits is kept, the rest refused; a pickup then says "Inventory Full" and coins still come in.
        [Fact]
        public void FullInventory()
        {
            Game();
            for (int i = 1; i < 36; i++) Inv.slots[i] = new InventorySlot(ItemType.Stone, 64);
            Assert.False(Inv.AddItem(ItemType.Wood, 70));
            Assert.Equal(64, Amt(0));
            Assert.False(Inv.AddItem(ItemType.Wood, 1));
            Assert.False(Inv.AddItem(ItemType.Axe));
            Do("hold S", "run 0.4", "release S", "run 1");
            Assert.Contains("PickupText: + 0x Inventory Full", Screen());
            Assert.Equal(50, St.Coins);
            Assert.Equal(64, Amt(0));
            Assert.DoesNotContain(Inv.slots, s => s.itemType == ItemType.Axe || s.itemType == ItemType.Apple);
            // What did not fit stays in the world and comes in once there is room.
            Assert.Equal(2, Host.Objects.Count(g => (g.name == "Axe" || g.name == "Apple") && g.activeInHierarchy));
            Inv.slots[1] = Inv.slots[2] = null;
            Do("run 2");
            Assert.Contains(Inv.slots, s => s?.itemType == ItemType.Axe);
            Assert.Contains(Inv.slots, s => s?.itemType == ItemType.Apple);
            // Of a stack that only partly fits, the rest stays in the world.
            GameObject wood = GameManager.Instance.itemDatabase.GetItem(ItemType.Wood).worldPrefab;
            var drop = Object.Instantiate(wood, PlayerController.Instance.transform.position + Vector3.up, Quaternion.identity).GetComponent<DroppedItem>();
            drop.amount = 10;
            drop.Initialize(ItemType.Wood);
            Inv.slots[0].amount = 60;
            Do("run 2");
            Assert.Equal(64, Amt(0));
            Assert.Equal(6, drop.amount);
        }

        // Armour: 10 damage at 30% gives 7, a minimum of 1, pieces add up and wear; a raised shield takes all and wears.
        [Fact]
        public void ArmourAndShield()
        {
            Game();
            Inv.AddItem(ItemType.ChestArmor);
            Inv.AddItem(ItemType.Helmet);
            Inv.AddItem(ItemType.Shield);
            Eq.Equip(ItemType.ChestArmor, 0);
            St.TakeDamage(10);
            Assert.Equal(93f, St.CurrentHealth, 3);
            St.TakeDamage(1);
            Assert.Equal(92f, St.CurrentHealth, 3);
            Assert.Equal(23f, Inv.slots[0].durability);
            Eq.Equip(ItemType.Helmet, 1);
            Eq.Equip(ItemType.Shield, 2);
            St.TakeDamage(10);
            Assert.Equal(88f, St.CurrentHealth, 3);
            Assert.Equal(14f, Inv.slots[1].durability);
            Assert.Equal(10f, Inv.slots[2].durability);
            Do("mousedown right");
            St.TakeDamage(50);
            Assert.Equal(88f, St.CurrentHealth, 3);
            Assert.Equal(9f, Inv.slots[2].durability);
            Assert.Equal(22f, Inv.slots[0].durability);
            Do("mouseup right");
            St.TakeDamage(50);
            Assert.Equal(68f, St.CurrentHealth, 3);
        }

        // Thirst at zero costs ThirstDamageRate a second of game time, less worn armour; a paused game costs nothing.
        [Fact]
        public void ThirstDamage()
        {
            Game();
            Inv.AddItem(ItemType.ChestArmor);
            Eq.Equip(ItemType.ChestArmor, 0);
            St.CurrentThirst = 0;
            Do("run 0.5");
            Assert.Equal(99.3f, St.CurrentHealth, 0.01f);
            Do("press Escape");
            float health = St.CurrentHealth, wear = Inv.slots[0].durability;
            Do("run 1");
            Assert.Equal(health, St.CurrentHealth);
            Assert.Equal(wear, Inv.slots[0].durability);
        }

        // Durability: a hit wears the weapon in hand; at zero it breaks, leaves the hand and warns; items without durability keep.
        [Fact]
        public void DurabilityAndBreaking()
        {
            Game();
            Inv.AddItem(ItemType.Axe);
            Inv.AddItem(ItemType.Wood, 3);
            Do("press 1", "mouse 900 0", "click", "run 1");
            Assert.Equal(11f, Inv.slots[0].durability);
            Inv.slots[0].durability = 1f;
            Do("click", "run 1");
            Assert.Null(Inv.slots[0]);
            Assert.Null(Eq.equippedRightHandType);
            Assert.Contains("WarningText: Axe Broke!", Screen());
            Assert.DoesNotContain(Host.Objects, g => g.name == "WildNPC");
            Inv.DamageDurabilityBySlot(1, 50f);
            Assert.Equal(3, Amt(1));
            Inv.AddItem(ItemType.Shield);
            Eq.Equip(ItemType.Shield, 0);
            Inv.slots[0].durability = 1f;
            Do("mousedown right");
            St.TakeDamage(10);
            Assert.Null(Inv.slots[0]);
            Assert.Null(Eq.equippedLeftHandType);
            Assert.Equal(100f, St.CurrentHealth);
        }
    }
}
