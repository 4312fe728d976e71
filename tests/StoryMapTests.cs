/*
 * Builds a map scene with seven zigzag nodes and a sign, with bare canvases for every level scene
 * and HomeScene, then drives it through simulated taps and frame ticks. The tests cover the
 * opening story pages leading to the map, a newly unlocked node shown once, the sign walking node
 * by node to a tapped level, and the rating prompt. Walk records the route by checking the sign's
 * position each frame against the point 0.8 above each node. Map progress is set through
 * UnlockManager, sharedData and MapPageManager.lvInCount before the scene loads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryMapTests
{
    // The map: seven zigzag nodes lv1..lv7, the sign, the tap input wired to the view, Home and More.
    static void AddMapScene()
    {
        Player.AddScene("MapScene", () =>
        {
            Transform canvas = Scenes.Canvas();
            MapPageManager map = Scenes.Go("MapPage").AddComponent<MapPageManager>();
            MapPageViewController view = map.viewController = Scenes.Go("MapView").AddComponent<MapPageViewController>();
            view.container = Scenes.Go("Container", view.transform).transform;
            view.roadLvs = Scenes.Go("RoadLvs", view.container).transform;
            for (int i = 1; i <= 7; i++)
            {
                // lv i sits at x = 1.6i - 6.4, with y 1 for odd i and -1 for even i: lv1 at (-4.8,
                // 1), lv4 at (0, -1), lv7 at (4.8, 1). Nodes start gray with colliders off, and
                // Open counts a node only once it is white with its collider on.
                GameObject lv = Scenes.Go("lv" + i, view.roadLvs, i * 1.6f - 6.4f, i % 2 * 2 - 1);
                lv.AddComponent<SpriteRenderer>().color = Color.gray;
                lv.AddComponent<BoxCollider2D>().enabled = false;
            }
            view.sign = Scenes.Go("Sign", view.container).transform;
            map.togetherParticle = Scenes.Go("Together").AddComponent<ParticleSystem>();
            // Taps reach the map only through this input manager's onTouch, which calls the view.
            Scenes.Go("Input").AddComponent<SpriteLayerInputManager>().onTouch.AddListener(view.OnClick);
            map.uiController = Scenes.Go("MapUI", canvas, 0, 0, true).AddComponent<MapUIController>();
            map.uiController.btnHome = Scenes.Ui<UIEffect>("HomeBtn", canvas, -6, 3.5f);
            map.uiController.btnMoreGame = Scenes.Ui<UIEffect>("MoreGameBtn", canvas, 6, 3.5f);
        });
        // Every level scene and HomeScene is a bare canvas, so the tests can see from the log
        // which one loaded.
        foreach (string s in MyScenesConfigs.LevelScenes.Append("HomeScene")) Player.AddScene(s, () => Scenes.Canvas());
    }

    static Transform Node(int lv) => GameObject.Find("RoadLvs/lv" + lv).transform;

    /// <summary>
    /// A tap is a press and release on the node's screen point, followed by one frame.
    /// </summary>
    static void Tap(int lv)
    {
        Vector2 p = Host.Screen(Node(lv).position);
        Player.MouseDown(p);
        Player.MouseUp(p);
        Player.Tick();
    }

    // The nodes the sign stands over, in order, until the level scene loads; lv1 tapped on the way does nothing.
    static List<int> Walk(int lv)
    {
        Tap(lv);
        List<int> seen = new List<int>();
        Transform sign = GameObject.Find("Sign").transform;
        // Sampling runs at most 150 frames, one tick each, and also ends when Sign can no longer
        // be found.
        for (int f = 0; f < 150 && GameObject.Find("Sign"); f++, Player.Tick())
        {
            if (f == 20) Tap(1);
            for (int i = 1; i <= 7; i++)
            {
                // A node is recorded when the sign comes within 0.01 of the point 0.8 above it,
                // and not again while the sign stays there. LastOrDefault gives 0 on an empty
                // list, which matches no node, so the first node is always kept.
                if (Vector3.Distance(sign.position, Node(i).position + new Vector3(0, 0.8f)) < 0.01f && seen.LastOrDefault() != i) seen.Add(i);
            }
        }
        return seen;
    }

    static bool Open(int lv) => Node(lv).GetComponent<Collider2D>().enabled && Node(lv).GetComponent<SpriteRenderer>().color == Color.white;
    static bool Rating() => GameObject.Find("RateUsWhy(Clone)");

    /// <summary>
    /// Within two seconds each of the six pages plays its voice, shows its text and offers the next
    /// button. After the last page the map loads with no module logged.
    /// </summary>
    [Fact]
    public void StoryPagesWithVoicesThenMap()
    {
        Host.Start();
        AddMapScene();
        Player.AddScene("StoryScene", () =>
        {
            Transform canvas = Scenes.Canvas();
            StoryPageManager page = Scenes.Go("StoryPage").AddComponent<StoryPageManager>();
            page.story = Scenes.Ui<Image>("Story", canvas);
            page.storySlide = Scenes.Ui<Image>("StorySlide", canvas);
            page.textIamge = Scenes.Ui<Image>("Text", canvas, 0, -3);
            Button next = Scenes.Ui<Button>("NextBtn", canvas, 6, -3);
            next.onClick.AddListener(page.OnClickNext);
            page.btnNext = next.GetComponent<RectTransform>();
            next.gameObject.SetActive(false);
            foreach (string n in "1 2_1 2_2 3 4_1 4_2".Split(' ')) page.preloadSprites.Add("Story/StartStory/story" + n + ".png");
            for (int i = 1; i <= 4; i++) page.preloadSprites.Add("Story/StartStory/start_story" + i + ".png");
        });
        Player.LoadScene("StoryScene");
        StoryPageManager story = GameObject.Find("StoryPage").GetComponent<StoryPageManager>();
        foreach (string voice in "1 2_1 2_2 3 4_1 4_2".Split(' '))
        {
            Player.Run(2);
            Assert.Equal("sound Voice/StartStory/story" + voice, Player.Log.Last(l => l.StartsWith("sound Voice")));
            Assert.EndsWith("story" + voice + ".png", story.textIamge.sprite.name);
            Assert.True(story.btnNext.gameObject.activeSelf);
            Player.Click(story.btnNext.gameObject);
        }
        Player.Run(1);
        Assert.Contains("scene MapScene", Player.Log);
        Assert.Empty(ModuleManager.Instance.modules);
        Host.NoErrors();
    }

    /// <summary>
    /// With map level 3 unlocked and UnlockedMap set, node 3 starts closed, and a tap on locked
    /// node 6 plays no button sound. Node 3 is then revealed with the shiny sound, which does not
    /// repeat on the second visit. Walking to 3 passes 1, 2, 3, loads HairDecorationScene and saves
    /// currentLv 3.
    /// </summary>
    [Fact]
    public void MapShowsNewNodeOnceWalksToItAndGoesHome()
    {
        Host.Start();
        AddMapScene();
        UnlockManager.instance.SetUnlockMapLevel(3);
        BasePageManager.sharedData["UnlockedMap"] = 3;
        Player.LoadScene("MapScene");
        Player.Tick();
        Assert.True(Open(2) && !Open(3) && !Node(4).GetComponent<Collider2D>().enabled);
        Tap(6);
        Player.Run(1.5f);
        Assert.DoesNotContain("sound UI/button_common", Player.Log);
        Assert.True(Open(3));
        Assert.Contains("sound UI/shiny", Player.Log);
        Assert.Equal("comb1.0_map ad", ModuleManager.Instance.modules.Single());
        Player.Click(GameObject.Find("HomeBtn"));
        Player.Run(1.1f);
        Assert.Contains("scene HomeScene", Player.Log);
        Player.LoadScene("MapScene");
        Player.Run(1.5f);
        Assert.Equal(1, Player.Log.Count(l => l == "sound UI/shiny"));
        Assert.Equal(new[] { 1, 2, 3 }, Walk(3));
        Assert.Contains("scene HairDecorationScene", Player.Log);
        Assert.Equal(3, PlayerPrefs.GetInt("currentLv"));
        Host.NoErrors();
    }

    /// <summary>
    /// From currentLv 5 the walk to 2 passes 5, 4, 3, 2. The second load starts from 2, so the walk
    /// to 4 passes 2, 3, 4; level n loads LevelScenes[n - 1].
    /// </summary>
    [Fact]
    public void SignWalksBackAndForwardNodeByNode()
    {
        Host.Start();
        AddMapScene();
        UnlockManager.instance.SetUnlockMapLevel(7);
        UnlockManager.currentLv = 5;
        foreach (var (to, path) in new[] { (2, new[] { 5, 4, 3, 2 }), (4, new[] { 2, 3, 4 }) })
        {
            Player.LoadScene("MapScene");
            Player.Run(1.5f);
            Assert.Equal(path, Walk(to));
            Assert.Contains("scene " + MyScenesConfigs.LevelScenes[to - 1], Player.Log);
        }
        Host.NoErrors();
    }

    [Fact]
    public void MapAsksForRatingEveryThirdEntryUntilRated()
    {
        Host.Start();
        AddMapScene();
        for (int n = 0; n <= 9; n++)
        {
            MapPageManager.lvInCount = n;
            Player.LoadScene("MapScene");
            Player.Run(0.6f);
            Assert.Equal(n == 3 || n == 6, Rating());
            if (n == 6) Player.Click(GameObject.Find("RateBtn"));
        }
        Assert.True(UnlockManager.instance.GetRateused());
        Assert.Contains(Player.Log, l => l.StartsWith("url market://"));
        Host.NoErrors();
    }
}
