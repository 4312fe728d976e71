/// <summary>
/// Scene names.
/// </summary>
public static class MyScenesConfigs
{
    // The level scenes in map order (node lv1 is index 0).
    public static string[] LevelScenes =
    {
        "SaveThePrinceScene", "HairRestoreScene", "HairDecorationScene", "GarlandScene",
        "PrinceMakeUpScene", "PrincessMakeUpScene"
    };
}
