namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Where an equippable item goes; PlayerEquipment keeps one item per slot.
    /// </summary>
    public enum EquipmentSlot
    {
        RightHand,
        LeftHand,
        Chest,
        Head,
    }
}
