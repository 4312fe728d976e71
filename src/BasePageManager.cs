using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data shared by the pages across scene loads.
/// </summary>
public class BasePageManager : MonoBehaviour
{
    // "UnlockedMap" (int), "CharacterLevel3"/"CharacterLevel4" (GameObject).
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();
    // Preloaded sprites by StreamingAssets path.
    public static Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
}
