// Test helpers: a clean player for each test, and the pieces every level scene is built from (the
// level canvas, its first bar and tools), as the editor's scene files would hold them.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    // Everything cleared, the common prefabs registered.
    public static void Start()
    {
        Player.Reset();
        BasePageManager.sharedData.Clear();
        BasePageManager.loadedSprite.Clear();
        MapPageManager.lvInCount = 0;
        UnlockManager.currentLv = 1;
        Loading.prevSceneName = null;
        ModuleManager.Instance.modules.Clear();
        Scenes.AddCommonPrefabs();
    }

    // A test's own call makes the billing stand-in approve, then buys the product.
    public static void Buy(string productId)
    {
        PluginManager.Instance.approvePurchases = true;
        UnlockManager.instance.Purchase(productId, null);
        Player.Tick();
    }

    // Nothing the game ran logged an error (the player logs exceptions as Unity does).
    public static void NoErrors()
    {
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("error"));
    }

    // The level ended on the map with the given map level unlocked.
    public static void OnMap(int unlocked)
    {
        Assert.Equal("MapScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(unlocked, UnlockManager.instance.GetUnlockMapLevel());
    }

    public static Vector2 Screen(Vector3 world)
    {
        return Camera.main.WorldToScreenPoint(world);
    }

    // Drags the object from where it stands onto the world point, in the given frames.
    public static void DragTo(Component tool, Vector3 world, int steps = 10)
    {
        Player.Drag(tool.gameObject, Screen(tool.transform.position), Screen(world), steps);
    }

    // The level canvas with its LevelUIController T: Left_Anchor/FirstBar/Circle (one grey circle a
    // tool), Left_Anchor/SecondContent and the map, more-games and progress buttons.
    public static T LevelCanvas<T>(int circles) where T : LevelUIController
    {
        Transform canvas = Scenes.Canvas();
        T ui = canvas.gameObject.AddComponent<T>();
        Transform bar = Scenes.Go("FirstBar", Scenes.Go("Left_Anchor", canvas, -6, 0, true).transform, 0, 0, true).transform;
        Transform circle = Scenes.Go("Circle", bar, 0, 4, true).transform;
        for (int i = 0; i < circles; i++)
        {
            Scenes.Ui<Image>("Circle" + i, circle, i * 0.3f).color = Color.gray;
        }
        Scenes.Go("SecondContent", canvas.Find("Left_Anchor"), 2, -3, true);
        ui.btnMap = Scenes.Ui<Image>("MapBtn", canvas, -6, 3.5f).rectTransform;
        ui.btnMoreGame = Scenes.Ui<Image>("MoreGameBtn", canvas, 6, 3.5f).rectTransform;
        ui.btnProgress = Scenes.Ui<Image>("ProgressBtn", canvas, 6, 0).rectTransform;
        return ui;
    }

    // A tool of the first bar (or any parent): an Image with its icon as child 0 (grey and not
    // clickable while locked), dragged by a UGUIDrag whose trigger point is the tool's own place.
    public static T Tool<T>(string name, Transform parent, float x, float y, bool locked = false) where T : BaseTool
    {
        Image image = Scenes.Ui<Image>(name, parent, x, y);
        image.raycastTarget = !locked;
        Image icon = Scenes.Ui<Image>("Icon", image.transform);
        icon.color = locked ? Color.gray : Color.white;
        UGUIDrag drag = image.gameObject.AddComponent<UGUIDrag>();
        drag.dragTarget = image.transform;
        drag.triggerPos = image.transform;
        T tool = image.gameObject.AddComponent<T>();
        tool.tool_default_Image = icon;
        return tool;
    }

    // A world target with a collider of the given size.
    public static BoxCollider2D Target(string name, Transform parent, float x, float y, float size = 1)
    {
        BoxCollider2D col = Scenes.Go(name, parent, x, y).AddComponent<BoxCollider2D>();
        col.size = new Vector2(size, size);
        col.gameObject.AddComponent<SpriteRenderer>();
        return col;
    }
}
