// The host's part: what the editor's scene and prefab files hold (LaunchScene, HomeScene and the
// prefabs every page loads), built in code through the Unity stand-in. No game logic here.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    // A new object under parent at a local position; a RectTransform when ui.
    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, bool ui = false)
    {
        // A UI object gets a RectTransform when it is built, in place of the plain Transform a
        // non-UI object gets.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Passing false keeps local values, so the localPosition set next is relative to the
        // parent; with no parent the object stays at the scene root.
        if (parent) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // A UI object carrying T.
    public static T Ui<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        // The object is always built as a UI object before T is added, so T sits next to a
        // RectTransform.
        return Go(name, parent, x, y, true).AddComponent<T>();
    }

    // The camera and the root canvas of a scene.
    public static Transform Canvas()
    {
        // The camera goes at the root, and the canvas is returned so scene builders can put UI
        // under it; BasePopUp.Show finds it again by the root path "/Canvas".
        Go("Main Camera", null, 0, 0).AddComponent<Camera>();
        return Go("Canvas", null, 0, 0, true).transform;
    }

    // The prefabs in Resources that every page uses.
    public static void AddCommonPrefabs()
    {
        // Each prefab is registered as a builder that returns a freshly made GameObject under the
        // given name.
        Player.AddPrefab("BlockLayer2", () => Ui<Image>("BlockLayer2").gameObject);
        Player.AddPrefab("Loading", () => Ui<Image>("Loading").gameObject);
        foreach (string name in new[] { "PopupParticle", "ReplaceParticle", "StepParticle", "SelectParticle" })
        {
            // Each lambda captures the loop variable, and since C# 5 foreach makes a new variable
            // on each pass, so every builder keeps its own particle name.
            Player.AddPrefab(name, () => Go(name).AddComponent<ParticleSystem>().gameObject);
        }
        Player.AddPrefab("ConfirmPopUp", () =>
        {
            // The popup's fields are filled in before it is returned, so its handlers find the
            // mask, container and text already set.
            ConfirmPopUpController popup = Ui<ConfirmPopUpController>("ConfirmPopUp");
            popup.mask = Ui<Image>("Mask", popup.transform);
            popup.container = Go("Container", popup.transform, 0, 0, true).GetComponent<RectTransform>();
            popup.txtInfo = Ui<Text>("Info", popup.container);
            // Both buttons are wired directly to the popup's own handlers, so a tap reaches
            // ConfirmPopUpController with no code between.
            Ui<Button>("YesBtn", popup.container, -1, -1).onClick.AddListener(popup.OnClickYES);
            Ui<Button>("NoBtn", popup.container, 1, -1).onClick.AddListener(popup.OnClickNO);
            return popup.gameObject;
        });
        Player.AddPrefab("IapPopUp", () =>
        {
            IapPopUp store = Ui<IapPopUp>("IapPopUp");
            Ui<Button>("FullVersionBtn", store.transform, -1, 1).onClick.AddListener(store.OnClickFullVersion);
            Ui<Button>("AllContentBtn", store.transform, 1, 1).onClick.AddListener(store.OnClickAllContent);
            Ui<Button>("AllLevelBtn", store.transform, -1, -1).onClick.AddListener(store.OnClickAllLevel);
            Ui<Button>("NoAdsBtn", store.transform, 1, -1).onClick.AddListener(store.OnClickNoAds);
            // CloseBtn goes to BasePopUp.Close, which ignores repeat taps while the popup is
            // shrinking.
            Ui<Button>("CloseBtn", store.transform, 3, 3).onClick.AddListener(store.Close);
            return store.gameObject;
        });
        Player.AddPrefab("RateUsWhy", () =>
        {
            RateUsWhy rate = Ui<RateUsWhy>("RateUsWhy");
            Ui<Button>("RateBtn", rate.transform, -1, -1).onClick.AddListener(rate.OnClickRate);
            Ui<Button>("LaterBtn", rate.transform, 1, -1).onClick.AddListener(rate.Close);
            return rate.gameObject;
        });
        Player.AddPrefab("StoryBoardPopup", () =>
        {
            StoryBoardPopup story = Ui<StoryBoardPopup>("StoryBoardPopup");
            story.picture = Ui<Image>("Picture", story.transform);
            story.text = Ui<Image>("Text", story.transform, 0, -3);
            return story.gameObject;
        });
    }

    public static void AddLaunchScene()
    {
        // A scene is registered as a builder under its name, and Main loads LaunchScene by this
        // same string, so the names must match.
        Player.AddScene("LaunchScene", () =>
        {
            Canvas();
            Go("LaunchPage").AddComponent<LaunchPageController>();
        });
    }

    public static void AddHomeScene()
    {
        Player.AddScene("HomeScene", () =>
        {
            Transform canvas = Canvas();
            HomePageManager home = Go("HomePage").AddComponent<HomePageManager>();
            // The play button starts inactive and at zero scale, and Program reports it only once
            // activeSelf turns true.
            home.btnPlay = Ui<UIEffect>("PlayBtn", canvas, 0, -2).transform;
            home.btnPlay.localScale = Vector3.zero;
            home.btnPlay.gameObject.SetActive(false);
            home.btnPlayRotate = Go("PlayIcon", home.btnPlay, 0, 0, true).transform;
            // The particle object gets both Particle2DUGUI and a ParticleSystem on the same
            // GameObject.
            Ui<Particle2DUGUI>("PlayParticle", home.btnPlay).gameObject.AddComponent<ParticleSystem>();
            home.btnRateUs = Ui<UIEffect>("RateUsBtn", canvas, -5, 3).transform;
            home.btnPrivacy = Ui<UIEffect>("PrivacyBtn", canvas, -5, -3).transform;
            home.btnStore = Ui<UIEffect>("StoreBtn", canvas, 5, 3).transform;
            // LogoClickZone is made before Logo at the same position, so Logo is the later sibling
            // under the canvas.
            Ui<Image>("LogoClickZone", canvas, 0, 2);
            home.logo = Ui<SkeletonGraphic>("Logo", canvas, 0, 2);
            home.logo.animations["begin"] = 2;
            home.logo.animations["keep"] = 1.5f;
            // Program reads the name of track 0's current animation each frame and prints each
            // change, beginning with "begin".
            home.logo.startingAnimation = "begin";
        });
    }
}
