// The four store product ids.
public static class AppConfigs
{
    /// <summary>
    /// These are plain static fields, not constants, so each id can be reassigned at run time.
    /// </summary>
    public static string Iapid_unlockall = "unlock_all";
    public static string Iapid_decoration = "unlock_decorations";
    public static string Iapid_level = "unlock_levels";
    public static string Iapid_ads = "remove_ads";
}
