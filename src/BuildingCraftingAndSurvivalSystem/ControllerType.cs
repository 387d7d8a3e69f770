namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// PC is keyboard-and-mouse play; Mobile reads the on-screen stick and buttons.
    /// </summary>
    public enum ControllerType
    {
        PC,
        Mobile,
    }
}
