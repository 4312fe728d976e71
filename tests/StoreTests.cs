// The store and the locks: the prince level (locked, with a locked clothes icon), the home
// page's store and the map's ad, with the billing stand-in unpaid unless the test approves.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Makes an icon that starts locked with a visible Lock child.
    /// </summary>
    static ToolIconButton Icon(Transform bar, string name)
    {
        ToolIconButton icon = Scenes.Ui<Image>(name, bar).gameObject.AddComponent<ToolIconButton>();
        icon.isLock = true;
        Scenes.Ui<Image>("Lock", icon.transform);
        return icon;
    }

    /// <summary>
    /// Locked is true only while the flag is set and the Lock child is active.
    /// </summary>
    static bool Locked(ToolIconButton icon) => icon.isLock && icon.transform.Find("Lock").gameObject.activeSelf;

    /// <summary>
    /// Looks up the store popup under the canvas; with a "/"-prefixed name it finds one of the
    /// popup's buttons instead.
    /// </summary>
    static GameObject Store(string button = "") => GameObject.Find("Canvas/IapPopUp(Clone)" + button);

    /// <summary>
    /// Clicks a store button, then plays one second.
    /// </summary>
    static void Tap(string button) { Player.Click(Store("/" + button)); Player.Run(1); }


    // PrinceMakeUpScene as the editor holds what these tests reach; the icon is returned.
    static ToolIconButton[] AddPrinceScene()
    {
        // A one-slot array lets the scene builder hand its icon out. The builder runs only when
        // the scene loads, so icon[0] stays null until then.
        ToolIconButton[] icon = new ToolIconButton[1];
        Player.AddScene("PrinceMakeUpScene", () =>
        {
            PrinceMakeUpUIController ui = Host.LevelCanvas<PrinceMakeUpUIController>(0);
            ui.clothesIconsBar = Scenes.Go("ClothesBar", ui.transform, 0, -3, true).GetComponent<RectTransform>();
            icon[0] = Icon(ui.clothesIconsBar, "Clothes1");
            PrinceMakeUpPageManager page = Scenes.Go("PrinceMakeUpPage").AddComponent<PrinceMakeUpPageManager>();
            page.uiController = ui;
            PrinceMakeUpPageViewController view = page.pageViewController = Scenes.Go("View").AddComponent<PrinceMakeUpPageViewController>();
            view.preloadSprites.Add("PrinceMakeUp/Hair/hair1.png");
            view.hair = Scenes.Go("Hair", view.transform).AddComponent<SpriteRenderer>();
            view.skeletonAnimation = Scenes.Go("Prince", view.transform).AddComponent<SkeletonAnimation>();
        });
        Player.AddScene("MapScene", () =>
        {
            Transform canvas = Scenes.Canvas();
            MapPageManager map = Scenes.Go("MapPage").AddComponent<MapPageManager>();
            MapUIController ui = map.uiController = Scenes.Go("MapUI").AddComponent<MapUIController>();
            ui.btnHome = Scenes.Ui<UIEffect>("HomeBtn", canvas, -6, 3);
            ui.btnMoreGame = Scenes.Ui<UIEffect>("MoreGameBtn", canvas, 6, 3);
            MapPageViewController view = map.viewController = Scenes.Go("MapView").AddComponent<MapPageViewController>();
            view.roadLvs = Scenes.Go("RoadLvs", view.transform).transform;
            // Seven road nodes lv1 to lv7 sit at x -3 to 3, all with colliders off.
            for (int i = 1; i <= 7; i++) Host.Target("lv" + i, view.roadLvs, i - 4, 0).enabled = false;
            view.sign = Scenes.Go("Sign", view.transform).transform;
        });
        return icon;
    }

    /// <summary>
    /// Unpaid taps on the level and content buttons leave the store open, show no storyboard and
    /// keep the icon locked. Once purchases are approved, the level button closes the store, shows
    /// the storyboard and leaves the prince scene running seven seconds later. Clicking the icon
    /// and the content button then unlocks it, and after Init and a reload both unlocks still hold.
    /// </summary>
    [Fact]
    public void UnpaidBuyIsRefusedAndApprovedBuysUnlockTheIconAndTheLevelForGood()
    {
        Host.Start();
        ToolIconButton[] icon = AddPrinceScene();
        Player.LoadScene("PrinceMakeUpScene");
        Player.Run(1);
        Tap("AllLevelBtn");
        Tap("AllContentBtn");
        Assert.NotNull(Store());
        Assert.Null(GameObject.Find("StoryBoardPopup(Clone)"));
        Assert.True(Locked(icon[0]));

        PluginManager.Instance.approvePurchases = true;
        Tap("AllLevelBtn");
        Assert.Null(Store());
        Assert.NotNull(GameObject.Find("Canvas/StoryBoardPopup(Clone)"));
        Player.Run(7);
        Assert.Equal("PrinceMakeUpScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Player.Click(icon[0].gameObject);
        Player.Run(1);
        Tap("AllContentBtn");
        Assert.False(Locked(icon[0]));

        UnlockManager.instance.Init();
        Player.LoadScene("PrinceMakeUpScene");
        Player.Run(1);
        Assert.Null(Store());
        Assert.NotNull(GameObject.Find("Canvas/StoryBoardPopup(Clone)"));
        Assert.False(Locked(icon[0]));
        Host.NoErrors();
    }

    // The full version unlocks the icons of an open popup and the level, and drops the map's ad.
    [Fact]
    public void FullVersionUnlocksAnOpenPopupTheLevelAndTheAd()
    {
        Host.Start();
        ToolIconButton[] icon = AddPrinceScene();
        ToolIconButton hair = null;
        Player.AddPrefab("HairStylePopup", () =>
        {
            HairStylePopup popup = Scenes.Ui<HairStylePopup>("HairStylePopup");
            popup.hair = Scenes.Go("Hair", popup.transform, 0, 0, true).transform;
            hair = Icon(popup.hair, "Hair1");
            popup.hairs = new[] { hair.GetComponent<Image>() };
            return popup.gameObject;
        });
        Player.LoadScene("PrinceMakeUpScene");
        Player.Run(1);
        // The popup is shown by name through the prefab registered above, which sets hair only at
        // that point.
        BasePopUp.Show<HairStylePopup>("HairStylePopup", null);
        Player.Run(1);
        Assert.True(Locked(hair));
        PluginManager.Instance.approvePurchases = true;
        Tap("FullVersionBtn");
        // One FullVersionBtn tap unlocks both the popup's hair icon and the scene's clothes icon.
        Assert.False(Locked(hair) || Locked(icon[0]));
        Assert.NotNull(GameObject.Find("Canvas/StoryBoardPopup(Clone)"));
        Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
        Host.NoErrors();
    }

    // Unpaid, the map asks for an ad; no ads bought from the home page's store, it asks for none.
    [Fact]
    public void NoAdsFromTheHomeStoreStopsTheMapsAd()
    {
        Host.Start();
        AddPrinceScene();
        Scenes.AddHomeScene();
        // Clearing the modules after the scenes are added leaves only the four entries from the
        // two passes.
        ModuleManager.Instance.modules.Clear();
        // Pass 0 taps NoAdsBtn unpaid, so the store stays open and the map logs its ad module.
        // Pass 1 approves the purchase, the store closes, and the map logs no ad.
        for (int paid = 0; paid < 2; paid++)
        {
            Player.LoadScene("HomeScene");
            Player.Run(4.5f);
            Player.Click(GameObject.Find("Canvas/StoreBtn"));
            Player.Run(1);
            PluginManager.Instance.approvePurchases = paid == 1;
            Tap("NoAdsBtn");
            Assert.Equal(paid == 1, Store() == null);
            UnlockManager.instance.Init();
            Loading.Create("MapScene", 0);
            Player.Run(1);
        }
        Assert.Equal(new[] { "comb1.0_home", "comb1.0_map ad", "comb1.0_home", "comb1.0_map" }, ModuleManager.Instance.modules);
        Host.NoErrors();
    }

    // The saved current level and the highest map level come back after Init.
    [Fact]
    public void SavedProgressComesBackAfterInit()
    {
        // Setting map level 2 after 4 does not lower what Init reads back, and currentLv returns
        // to the saved 3 after being set to 1.
        Host.Start();
        UnlockManager.currentLv = 3;
        UnlockManager.instance.SaveCurrentlv();
        UnlockManager.instance.SetUnlockMapLevel(4);
        UnlockManager.instance.SetUnlockMapLevel(2);
        UnlockManager.currentLv = 1;
        UnlockManager.instance.Init();
        Assert.Equal(3, UnlockManager.currentLv);
        Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
    }
}
