// Level 4, garland: its scene and branch popup as the editor holds them, the
// play-through and its rules.
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds level 4 by registering the map scene, the BranchPopup prefab and the GarlandScene with
/// Player, then drives the level with Host and Player input and checks what it shows and keeps.
/// Play wires each tool's hover listener to the view or popup method the level uses, and it can run
/// a setup callback before the scene loads. Comb, Cut and Swipe are the branch popup's three input
/// stages and are used in that order. The static accessors look the level up again on every call.
/// </summary>
public class GarlandTests
{
    static GarlandPageViewController View => GarlandPageManager.Instance.pageViewController;
    static GarlandUIController Ui => GarlandPageManager.Instance.uiController;
    static Vector3 Head => GameObject.Find("Head").transform.position;
    /// <summary>
    /// An instantiated prefab takes its name with "(Clone)" appended, so this finds the popup only
    /// after the branch tool or ShowBranchPoup has opened it.
    /// </summary>
    static BranchPopup Popup => GameObject.Find("BranchPopup(Clone)").GetComponent<BranchPopup>();

    // The level, its popup and a bare map; the levels bought; played to the UI after the setup.
    static void Play(System.Action before = null)
    {
        Host.Start();
        Host.Buy(UnlockManager.all_level);
        Player.AddScene("MapScene", () => Scenes.Canvas());
        Player.AddPrefab("BranchPopup", () =>
        {
            var p = Scenes.Ui<BranchPopup>("BranchPopup");
            p.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(10, 8);
            // With 10 here the slider counts swipes out of 20: the third test expects 9 counted
            // swipes to give 0.45, 10 to show knit 5 and 20 to show knit 6 and close the popup.
            p.slipedCount = 10;
            var branch = (p.branch = Scenes.Ui<Image>("Branch", p.transform)).gameObject.AddComponent<BoxCollider2D>();
            branch.size = new Vector2(3, 3);
            p.hand = Scenes.Go("Hand", p.transform, 0, 0, true).transform; p.hand.gameObject.SetActive(false);
            p.slider = Scenes.Ui<Slider>("Slider", p.transform, 0, -3); p.slider.gameObject.SetActive(false);
            var comb = Host.Tool<CollisionTriggerTool>("Comb", p.transform, 5, 1);
            comb.colliders = new Collider2D[] { branch };
            comb.m_OnToolHover.AddListener(p.OnHoverBranch);
            comb.gameObject.SetActive(false); p.tool = comb.transform;
            var clip = Host.Tool<CollisionTriggerTool>("Clip", p.transform, 0, 4);
            clip.collidersContainer = Scenes.Go("Vines", p.transform).transform;
            // Three vines at x -1.5, 0 and 1.5 (i * 1.5 - 1.5 for i = 0, 1, 2).
            for (int i = 0; i < 3; i++) Host.Target("Vine" + i, clip.collidersContainer, i * 1.5f - 1.5f, 0, 0.6f);
            clip.m_OnToolHover.AddListener(p.OnClipToolHover);
            return p.gameObject;
        });
        Player.AddScene("GarlandScene", () =>
        {
            var ui = Host.LevelCanvas<GarlandUIController>(5);
            var page = Scenes.Go("GarlandPage").AddComponent<GarlandPageManager>();
            var view = page.pageViewController = Scenes.Go("View").AddComponent<GarlandPageViewController>();
            page.uiController = ui;
            var c = view.character = Scenes.Go("Character", view.transform).transform;
            var princess = Scenes.Go("PrincessLevel4", c).AddComponent<SkeletonAnimation>();
            princess.animations["stand"] = 2; princess.animations["buttefly"] = 3;
            princess.slots.AddRange(new[] { "h0", "h1", "h2", "h3" });
            Scenes.Go("HairStyle", c, 0, 0.5f); Scenes.Go("Fringe", c, 0, 0.5f);
            view.garland = Scenes.Go("Garland", c, 0, 2).transform;
            view.garland.gameObject.SetActive(false);
            // Children are made in the order BigFlower, SmallFlower, Leaf, which lets the first
            // test pair garland child i - 1 with tool i.
            Transform Part(string n) => Scenes.Go(n, view.garland).AddComponent<SpriteRenderer>().transform;
            view.bigFlower = Part("BigFlower"); view.smallFlower = Part("SmallFlower"); view.leaf = Part("Leaf");
            view.garlandReplaceParticle = Scenes.Go("GarlandFx", view.transform).AddComponent<ParticleSystem>();
            view.butterfly = Scenes.Go("Butterflies", view.transform).transform;
            Transform Fly(int i)
            {
                var fly = Scenes.Go("Butterfly" + i, view.butterfly, -6, i);
                fly.AddComponent<SkeletonAnimation>();
                // Each butterfly starts at x -6 and y 1 to 3, with one path waypoint at (0, 2).
                fly.AddComponent<DOTweenPath>().wayPoints.Add(new Vector3(0, 2));
                return fly.transform;
            }
            view.butterfly1 = Fly(1); view.butterfly2 = Fly(2); view.butterfly3 = Fly(3);
            var head = Host.Target("Head", c, 0, 2, 2);
            string[] names = { "Branch", "BigFlower", "SmallFlower", "Leaf", "Butterfly" };
            // names, hovers and picks are parallel by index; picks has no butterfly entry, and the
            // continue below keeps the branch and butterfly from reading it.
            UnityAction<CollisionTriggerTool>[] hovers = { view.OnBranchToolHover, view.OnHoverBigFlower, view.OnHoverSmallFlower, view.OnHoverLeaf, view.OnButterflyToolHover };
            UnityAction<int>[] picks = { null, view.ChangeBigFlower, view.ChangeSmallFlower, view.ChangeLeaf };
            var t = ui.tools = new BaseTool[5];
            var bars = new RectTransform[4];
            for (int i = 0; i < 5; i++)
            {
                // The tools are stacked down the first bar from y 3 in steps of 1.5, and the last
                // argument starts every tool but the branch locked.
                var tool = Host.Tool<CollisionTriggerTool>(names[i], ui.transform.Find("Left_Anchor/FirstBar"), 0, 3 - i * 1.5f, i > 0);
                t[i] = tool;
                tool.colliders = new Collider2D[] { head };
                tool.m_OnToolHover.AddListener(hovers[i]);
                if (i == 0 || i == 4) continue;
                var bar = bars[i] = Scenes.Go(names[i] + "Bar", ui.transform, 0, 0, true).GetComponent<RectTransform>();
                tool.m_OnToolHover.AddListener(_ => ui.ShowSecondBar(bar));
                // pick and n are locals made inside the loop, so each lambda keeps its own value;
                // capturing the for variables i or k would give every icon their final values.
                var pick = picks[i];
                for (int k = 0; k < 3; k++)
                {
                    int n = k + 1; // each icon calls the change with its number
                    Scenes.Ui<Image>("icon_" + k, bar, 0, k).gameObject.AddComponent<ToolIconButton>().m_OnClick.AddListener(_ => pick(n));
                }
            }
            ui.branchTool = t[0]; ui.bigFlowerTool = t[1]; ui.smallFlowerTool = t[2]; ui.leafTool = t[3]; ui.butterflyTool = t[4];
            ui.bigFlowerIconsBar = bars[1]; ui.smallFlowerIconsBar = bars[2]; ui.leafIconsBar = bars[3];
        });
        // Runs after the scenes and prefab are registered but before the level loads, so whatever
        // it leaves, such as a kept character, is there when the level starts.
        before?.Invoke();
        Player.LoadScene("GarlandScene");
        Player.Run(12.5f);
    }

    // The comb over the branch for the frames (a hover each), then home.
    static void Comb(BranchPopup p, int frames)
    {
        Vector2 at = Host.Screen(p.branch.transform.position);
        // The drag moves one pixel across all its frames, which keeps the comb over the branch: 69
        // frames leave knit 1, and one more gives knit 2.
        Player.Drag(p.tool.gameObject, at, at + new Vector2(1, 0), frames);
        Player.Run(0.7f);
    }

    // Cuts vines; after the last, the clip shrinks away and taps are taken.
    static void Cut(BranchPopup p, int count)
    {
        Transform vines = p.transform.Find("Vines");
        for (int i = 0; i < count; i++)
        {
            // Each pass aims at whichever child is last under Vines at that moment; three passes
            // reach knit 3 with three vines.
            Host.DragTo(p.transform.Find("Clip").GetComponent<BaseTool>(), vines.GetChild(vines.childCount - 1).position);
            Player.Run(1);
        }
        Player.Run(0.7f);
    }

    // A tap on the popup, held and moved px pixels a frame for count frames.
    static void Swipe(int count, float px)
    {
        Vector2 at = Host.Screen(Vector3.zero);
        Player.MouseDown(at);
        // The loop makes count + 1 moves, alternating between px to the right and the start, so
        // each move is px pixels; the tests expect count of them to be counted, and Swipe(0, 0) is
        // a plain tap.
        for (int i = 0; i <= count; i++)
        {
            Player.Tick();
            Player.MouseMove(at + new Vector2(i % 2 == 0 ? px : 0, 0));
        }
        Player.MouseUp(at); Player.Tick();
    }

    [Fact]
    public void BranchFlowersAndButterfliesThenTheCharacterIsKeptForLevel6()
    {
        Play();
        UnlockManager.currentLv = 4;
        var view = View; var ui = Ui;
        Host.DragTo(ui.branchTool, Head);
        Player.Run(1.5f);
        var p = Popup;
        Comb(p, 70);
        Cut(p, 3);
        // A tap shows knit 4 and the slider; twenty 30-pixel swipes are twice slipedCount, which
        // reaches knit 6 and closes the popup, after which the garland is expected to show.
        Swipe(0, 0);
        Swipe(20, 30);
        Player.Run(1.5f);
        Assert.True(view.garland.gameObject.activeSelf);

        for (int i = 1; i < 4; i++)
        {
            var part = view.garland.GetChild(i - 1).GetComponent<SpriteRenderer>();
            Host.DragTo(ui.tools[i], Head);
            Player.Run(1);
            Assert.Matches("^Garland/" + part.name + "/.*1.png", part.sprite.name);
            // Clicks icon_2, which calls the change with 3, in the bar found as SecondContent's
            // first child.
            Player.Click(ui.transform.Find("Left_Anchor/SecondContent").GetChild(0).GetChild(2).gameObject);
            Assert.Matches("^Garland/" + part.name + "/.*3.png", part.sprite.name);
        }
        Host.DragTo(ui.tools[4], Head);
        Player.Run(6.5f);
        Assert.Equal(5, ui.toolsFinishedCount);
        Player.Click(ui.btnProgress.gameObject);
        Player.Run(2.5f);
        Host.OnMap(5);
        // The character kept under CharacterLevel4 must still have its Garland child active.
        Assert.True(((GameObject)BasePageManager.sharedData["CharacterLevel4"]).transform.Find("Garland").gameObject.activeSelf);
        Host.NoErrors();
    }

    // Level 3's kept character (a hidden root): its active parts replace the same-named local ones
    // in their place, the rest goes with it, and the skeleton's hair slots are hidden.
    [Fact]
    public void CarriedPartsReplaceTheLocalOnesByName()
    {
        GameObject kept = null;
        Transform style = null;
        Play(() =>
        {
            kept = Scenes.Go("Character");
            style = Scenes.Go("HairStyle", kept.transform, 3, 3).transform;
            Scenes.Go("Fringe", kept.transform).SetActive(false);
            Scenes.Go("PrincessLevel3", kept.transform);
            Object.DontDestroyOnLoad(kept);
            kept.SetActive(false);
            BasePageManager.sharedData["CharacterLevel3"] = kept;
        });
        Transform c = View.character;
        // The same transform, not a copy: the kept HairStyle takes the local one's place and its
        // local position (0, 0.5, 0), not the (3, 3) it was made at.
        Assert.Same(style, c.Find("HairStyle"));
        Assert.Equal(new Vector3(0, 0.5f, 0), style.localPosition);
        // Still five children (PrincessLevel4, HairStyle, Fringe, Garland, Head), because the
        // inactive kept Fringe and PrincessLevel3 do not stay.
        Assert.Equal(5, c.childCount);
        Assert.True(c.Find("Fringe").gameObject.activeSelf);
        // A destroyed Unity object compares false, so this checks that the kept root is gone.
        Assert.False(kept);
        Assert.False(c.Find("PrincessLevel4").GetComponent<SkeletonAnimation>().skeleton.FindSlot("h0").Visible);
    }

    // The comb's 70th stroke shows knit 2, the last vine cut knit 3, the tap knit 4 and the slider;
    // only fast swipes count: slipedCount of them show knit 5, twice as many knit 6 and close.
    [Fact]
    public void BranchStepsThroughCombCutTapAndFastSwipes()
    {
        Play();
        View.ShowBranchPoup(Ui.branchTool.transform);
        Player.Run(1.5f);
        var p = Popup;
        char Knit() => p.branch.sprite ? p.branch.sprite.name[30] : '1'; // branch_knit<n>.png
        Comb(p, 69);
        Assert.Equal('1', Knit());
        Comb(p, 1);
        Assert.Equal('2', Knit());
        Cut(p, 2);
        Assert.Equal('2', Knit());
        Cut(p, 1);
        Assert.Equal('3', Knit());
        Swipe(0, 0);
        Assert.Equal('4', Knit());
        // Moves of 15 pixels count nothing, while moves of 30 pixels do.
        Swipe(10, 15);
        Assert.Equal(0, p.slider.value);
        Swipe(9, 30);
        // Nine counted swipes out of 2 × slipedCount = 20 give 0.45.
        Assert.Equal(0.45f, p.slider.value, 3);
        Assert.Equal('4', Knit());
        Swipe(1, 30);
        Assert.Equal('5', Knit());
        Swipe(10, 30);
        Assert.Equal('6', Knit());
        Player.Run(1.5f);
        Assert.False(p);
        Assert.True(Ui.isToolFinished("Branch"));
    }

    // Only the fourth finished tool unlocks the butterflies; a second pick in a bar counts nothing.
    [Fact]
    public void TheFourthFinishedToolUnlocksTheButterflies()
    {
        Play();
        var ui = Ui;
        // Wearing the garland and finishing the branch tool directly skips the popup, so one tool
        // is done before the loop starts.
        View.WearGarland();
        ui.branchTool.FinishTool();
        for (int i = 1; i < 4; i++)
        {
            Host.DragTo(ui.tools[i], Head);
            Player.Run(1);
            // Two different icons are clicked in each bar, and the count still rises by one for
            // each tool.
            for (int k = 0; k < 2; k++) Player.Click(ui.transform.Find("Left_Anchor/SecondContent").GetChild(0).GetChild(k).gameObject);
            Assert.Equal(i + 1, ui.toolsFinishedCount);
            // The butterfly tool's image takes raycasts only once four tools are finished, at i =
            // 3.
            Assert.Equal(i == 3, ui.tools[4].GetComponent<Image>().raycastTarget);
        }
    }
}
