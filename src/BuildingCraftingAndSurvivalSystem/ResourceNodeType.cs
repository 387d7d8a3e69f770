namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Trees need an axe and rocks a pickaxe (ResourceNode.TakeHit).
    /// </summary>
    public enum ResourceNodeType
    {
        Tree,
        Rock,
    }
}
