using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads PNG images from StreamingAssets as sprites.
/// </summary>
public static class SpriteLoader
{
    public enum ResourceType { StreamingAssets }

    // Null (and a log line) when the file is missing.
    public static Sprite LoadSprite(string path)
    {
        string file = Path.Combine(Application.streamingAssetsPath, path);
        if (!File.Exists(file))
        {
            Debug.Log("missing image " + path);
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(file));
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = path;
        return sprite;
    }

    // Puts the image into the target's SpriteRenderer or Image, then calls back.
    public static IEnumerator LoadTexture(ResourceType type, string path, GameObject target, Action callback = null)
    {
        Sprite sprite = LoadSprite(path);
        if (sprite != null)
        {
            SpriteRenderer spriteRenderer = target.GetComponent<SpriteRenderer>();
            Image image = target.GetComponent<Image>();
            if (spriteRenderer != null) spriteRenderer.sprite = sprite;
            else if (image != null) image.sprite = sprite;
        }
        if (callback != null) callback();
        yield break;
    }

    public static IEnumerator LoadTexture(ResourceType type, string path, Image target, Action callback = null)
    {
        return LoadTexture(type, path, target.gameObject, callback);
    }
}
