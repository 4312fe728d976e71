using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the views and popups: preloads its sprite paths (StreamingAssets) into loadedSprite.
/// </summary>
public class BaseView : MonoBehaviour
{
    public List<string> preloadSprites = new List<string>();
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();

    public void StartPreLoad()
    {
        foreach (string path in preloadSprites)
        {
            loadedSprite[path] = SpriteLoader.LoadSprite(path);
        }
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete()
    {
    }

    /// <summary>
    /// Loads the sprite from StreamingAssets and puts it on the renderer (kept when the file is missing).
    /// </summary>
    public IEnumerator LoadSpriteAndReplace(string path, SpriteRenderer target)
    {
        Sprite sprite = SpriteLoader.LoadSprite(path);
        if (sprite != null && target)
        {
            target.sprite = sprite;
        }
        yield break;
    }
}
