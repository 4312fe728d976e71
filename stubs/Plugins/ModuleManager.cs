// Stand-in for the studio's native plugin bridge (not the real plugins): records the ad modules entered.
using System.Collections.Generic;
using UnityEngine;

public class ModuleManager
{
    public static ModuleManager Instance = new ModuleManager();

    // "name ad" when an ad was asked for, else "name".
    public List<string> modules = new List<string>();

    public void EnterModule(string name, bool showAd)
    {
        string entry = showAd ? name + " ad" : name;
        modules.Add(entry);
        Debug.Log("module " + entry);
    }
}
