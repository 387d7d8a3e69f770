namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Every item the game knows; ItemDatabase holds one ItemData per value. Saves store the
    /// number, so new values go at the end.
    /// </summary>
    public enum ItemType
    {
        Wood,
        Stone,
        Apple,
        Axe,
        StoneAxe,
        Pickaxe,
        StonePickaxe,
        Sword,
        Shield,
        Helmet,
        ChestArmor,
        Bow,
        Arrow,
        WoodWall,
        CoinBag,
    }
}
