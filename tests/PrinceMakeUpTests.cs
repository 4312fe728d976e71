// Level 5, prince make-up: its scene and TiePopup as the editor holds them, the
// play-through and its rules.
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class PrinceMakeUpTests
{
    /// <summary>
    /// Build fills these fields when the level scene loads, and the tests reach the level's objects
    /// through them.
    /// </summary>
    PrinceMakeUpUIController ui;
    PrinceMakeUpPageViewController view;
    CollisionTriggerTool comb, duster, tie, cloth;
    SoapTool soap;
    FaceTowelTool towel;
    Transform dirt, dust;

    /// <summary>
    /// Shared with the level 6 tests: a first-bar tool whose hover is wired to the one target
    /// collider, and which can start locked as Host.Tool builds it.
    /// </summary>
    internal static CollisionTriggerTool Tool(string name, Transform bar, float y, Collider2D target, UnityAction<CollisionTriggerTool> hover, bool locked = false)
    {
        CollisionTriggerTool tool = Host.Tool<CollisionTriggerTool>(name, bar, 0, y, locked);
        tool.colliders = new[] { target };
        tool.m_OnToolHover.AddListener(hover);
        return tool;
    }

    void Build()
    {
        // Six grey circles, one for each tool placed in ui.tools below.
        ui = Host.LevelCanvas<PrinceMakeUpUIController>(6);
        Transform bar = ui.transform.Find("Left_Anchor/FirstBar");
        PrinceMakeUpPageManager page = Scenes.Go("PageManager").AddComponent<PrinceMakeUpPageManager>();
        view = page.pageViewController = Scenes.Go("View").AddComponent<PrinceMakeUpPageViewController>();
        page.uiController = ui;
        Transform v = view.transform;
        view.preloadSprites.Add("PrinceMakeUp/Hair/hair1.png");
        view.skeletonAnimation = Scenes.Go("Prince", v).AddComponent<SkeletonAnimation>();
        view.skeletonAnimation.slots.AddRange(new[] { "fa22", "fa1", "ku R1", "ku R2", "ku L1", "ku L2" });
        view.hair = Host.Target("Hair", v, 0, 3, 2).GetComponent<SpriteRenderer>();
        view.tieLayer = Host.Target("TieLayer", v, 0, 0).transform;
        BoxCollider2D clothCol = Host.Target("Cloth", v, 0, -2, 2);
        // The cloth target starts disabled and its tie hidden. The cloth tool is built locked too.
        clothCol.enabled = false;
        view.cloth = clothCol.transform;
        view.clothTie = Scenes.Go("ClothTie", v);
        view.clothTie.SetActive(false);
        view.clothReplayceParticle = Scenes.Go("ClothParticle", v).AddComponent<ParticleSystem>();
        dirt = Scenes.Go("Dirt", v).transform;
        dust = Scenes.Go("Dust", v).transform;
        // Six dust specks of size 0.5 along y -3.5, at x -2.5, -1.5 up to 2.5.
        for (int i = 0; i < 6; i++) Host.Target("Dust" + i, dust, i - 2.5f, -3.5f, 0.5f);
        // Two dirt spots at x -1 and 1 (i * 2 - 1) and y 1.5, on the soap's foam row.
        for (int i = 0; i < 2; i++) Scenes.Go("Dirt" + i, dirt, i * 2 - 1, 1.5f);

        comb = Tool("Comb", bar, 3, view.hair.GetComponent<Collider2D>(), view.OnCombToolHover);
        soap = Host.Tool<SoapTool>("Soap", bar, 0, 2);
        // Three check points one cell apart on a 50 grid.
        // SoapRubsDirtOffOnlyOnceItsFoamCoversEightyPercent shows how many must be foamed before a
        // spot goes.
        soap.checkData = new ScribbleCheckData { gridSize = new Vector2(50, 50), checkPoints = { new Vector2(-1, 0), Vector2.zero, new Vector2(1, 0) } };
        soap.foamAddContainer = Scenes.Go("Foams", v, 0, 1.5f).transform;
        soap.foamPrefab = Resources.Load<GameObject>("Foam").transform;
        soap.dirtyLayer = dirt;
        soap.clearRadius = 0.5f;
        towel = Host.Tool<FaceTowelTool>("FaceTowel", bar, 0, 2);
        towel.foamTools = new FoamToolNoHand[] { soap };
        towel.clearRadius = 0.6f;
        // The towel starts hidden; the play-through expects it shown once the soap is done.
        towel.gameObject.SetActive(false);
        // The duster has no single collider, so its targets come from the dust container.
        duster = Tool("Duster", bar, 1, null, view.OnDusterToolHover);
        duster.collidersContainer = dust;
        tie = Tool("Tie", bar, 0, view.tieLayer.GetComponent<Collider2D>(), view.OnTieToolHover);
        cloth = Tool("ClothTool", bar, -1, clothCol, view.OnClothToolHover, true);
        cloth.m_OnToolHover.AddListener(t => ui.ShowSecondBar(ui.clothesIconsBar));

        ui.soapTool = soap.transform;
        ui.faceTowelTool = towel.transform;
        ui.tieTool = tie;
        ui.clothTool = cloth.transform;
        ui.tools = new BaseTool[] { comb, soap, towel, duster, tie, cloth };
        // Every tool's finish calls ClothToolEnable. The play-through expects the cloth tool to be
        // raycastable after five finishes.
        foreach (BaseTool t in ui.tools) t.m_OnToolFinish.AddListener(ui.ClothToolEnable);
        // Icon i calls ChangeCloth(i + 1), so Clothes_2 gives clothes3.png.
        ui.clothesIconsBar = PrincessMakeUpTests.Bar("Clothes", ui.transform, view.ChangeCloth);
    }

    // The level's scene and a bare map: loaded, its storyboard tapped away and the UI in.
    internal static void Enter(int level, System.Action build)
    {
        // Level n's scene is LevelScenes[n - 1], so 5 gives index 4. MapScene is a bare canvas
        // that the progress button can leave for.
        UnlockManager.currentLv = level;
        Player.AddScene("MapScene", () => Scenes.Canvas());
        Player.AddScene(MyScenesConfigs.LevelScenes[level - 1], build);
        Player.LoadScene(MyScenesConfigs.LevelScenes[level - 1]);
        Player.Run(1);
        // After one second, the storyboard popup is under the root Canvas. Tapping it and waiting
        // two seconds brings the UI in.
        Player.Click(GameObject.Find("/Canvas").GetComponentInChildren<StoryBoardPopup>().gameObject);
        Player.Run(2);
    }

    void Load()
    {
        Host.Start();
        Host.Buy(UnlockManager.all_level);
        Player.AddPrefab("Foam", () => Scenes.Go("Foam").AddComponent<SpriteRenderer>().gameObject);
        Player.AddPrefab("TiePopup", () =>
        {
            TiePopup p = Scenes.Ui<TiePopup>("TiePopup");
            p.preloadSprites.Add("PrinceMakeUp/Tie/tie1.png");
            p.tie = Scenes.Ui<Image>("Tie", p.transform);
            p.hand = Scenes.Go("Hand", p.transform, 0, 0, true).transform;
            p.hand.gameObject.SetActive(false);
            // Ten fast rub frames per tie change: the tie test sees tie2 after 10 frames and the
            // finish on the 20th.
            p.slipedCount = 10;
            // A 6 by 6 collider on the popup, so rubs at the origin's screen point land on it.
            p.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(6, 6);
            return p.gameObject;
        });
        Enter(5, Build);
    }

    internal static void Drag(Component tool, Vector3 from, Vector3 to, int steps = 12)
    {
        Player.Drag(tool.gameObject, Host.Screen(from), Host.Screen(to), steps);
    }

    // The mouse held on the open popup, moved d pixels and back each frame.
    static void Rub(int frames, float d)
    {
        Vector2 c = Host.Screen(Vector3.zero);
        Player.MouseDown(c);
        for (int i = 0; i < frames; i++)
        {
            // Even frames move d pixels right and odd frames move back, so every frame moves by d.
            // A d of 30 counts as a fast rub and 10 does not.
            Player.MouseMove(c + new Vector2(i % 2 == 0 ? d : 0, 0));
            Player.Tick();
        }
        Player.MouseUp(c);
        Player.Tick();
    }

    static Vector3 P(float x, float y) => new Vector3(x, y, 0);

    string Tie => ui.GetComponentInChildren<TiePopup>().tie.sprite.name;
    string Cloth => view.cloth.GetComponent<SpriteRenderer>().sprite.name;

    [Fact]
    public void PrinceIsMadeUpFromTheStoryboardBackToTheMap()
    {
        Load();
        Assert.Contains("sound Voice/Level5/storyboard5", Player.Log);
        Assert.Equal("PrinceMakeUp/Hair/hair1.png", view.hair.sprite.name);
        // Holding the comb still on the hair for 71 frames swaps hair1 for hair2. A second hold
        // removes the hair and shows slot fa1.
        Drag(comb, P(0, 3), P(0, 3), 71);
        Assert.Equal("PrinceMakeUp/Hair/hair2.png", view.hair.sprite.name);
        Drag(comb, P(0, 3), P(0, 3), 71);
        Assert.True(view.hair == null && view.skeletonAnimation.skeleton.FindSlot("fa1").Visible);

        Drag(soap, P(-1.5f, 1.5f), P(1.5f, 1.5f));
        Drag(soap, P(1.5f, 1.5f), P(-1.5f, 1.5f));
        // Rubbed on past the finish, the soap still goes back to the towel once.
        Assert.Equal(2, soap.drager.OnTweenOverAction.GetInvocationList().Length);
        Player.Run(1);
        // One second later all dirt is gone, the soap is hidden and the towel is shown.
        Assert.True(dirt.childCount == 0 && !soap.gameObject.activeSelf && towel.gameObject.activeSelf);
        Drag(towel, P(-1.5f, 1.5f), P(1.5f, 1.5f));
        Assert.True(ui.isToolFinished("FaceTowel"));

        foreach (Transform d in dust) Drag(duster, d.position, d.position, 25);
        Player.Run(0.1f);
        Assert.True(dust.childCount == 0 && ui.isToolFinished("Duster"));

        Drag(tie, tie.transform.position, view.tieLayer.position, 30);
        Player.Run(1);
        // Twenty fast frames make two slipedCount rounds: tie1 to tie2, then tie3.
        Rub(20, 30);
        Assert.Equal("PrinceMakeUp/Tie/tie3.png", Tie);
        Player.Run(2);
        // Five finishes: comb, soap, towel, duster and tie.
        Assert.True(ui.isToolFinished("Tie") && view.clothTie.activeSelf && ui.toolsFinishedCount == 5);

        Assert.True(cloth.GetComponent<Image>().raycastTarget);
        Drag(cloth, cloth.transform.position, view.cloth.position);
        Player.Run(1.5f);
        Assert.Equal("PrinceMakeUp/Clothes/clothes1.png", Cloth);
        Player.Click(ui.clothesIconsBar.Find("Clothes_2").gameObject);
        Assert.Equal("PrinceMakeUp/Clothes/clothes3.png", Cloth);
        Player.Run(1);
        Player.Click(ui.btnProgress.gameObject);
        Player.Run(3);
        Host.OnMap(6);
        Host.NoErrors();
    }

    [Fact]
    public void SoapRubsDirtOffOnlyOnceItsFoamCoversEightyPercent()
    {
        Load();
        // Three frames on the right spot leave both dirt spots in place.
        Drag(soap, P(1, 1.5f), P(1, 1.5f), 3);
        Assert.Equal(2, dirt.childCount);
        // The left spot is passed at two foams of three, the right one after the third.
        Drag(soap, P(-1.5f, 1.5f), P(1.5f, 1.5f));
        Player.Tick();
        Assert.Equal("Dirt0", dirt.GetChild(0).name);
        Assert.True(dirt.childCount == 1 && !ui.isToolFinished("Soap"));
    }

    [Fact]
    public void TowelFinishesOnlyOnceTheSoapIsFinished()
    {
        Load();
        // Foam is laid without finishing the soap. The towel is then shown by hand to wipe early.
        Drag(soap, P(0, 1.5f), P(0, 1.5f), 3);
        towel.gameObject.SetActive(true);
        Player.Tick();
        Drag(towel, P(-1.5f, 1.5f), P(1.5f, 1.5f));
        Player.Run(1);
        // All foam is wiped away, yet the towel stays unfinished while the soap is not finished.
        Assert.True(soap.foamAddContainer.childCount == 0 && !ui.isToolFinished("FaceTowel"));
        soap.FinishTool();
        Drag(towel, P(0, 1.5f), P(0, 1.5f), 2);
        Assert.True(ui.isToolFinished("FaceTowel"));
    }

    [Fact]
    public void TieChangesAtEverySlipedCountFastRubsOnly()
    {
        Load();
        Drag(tie, tie.transform.position, view.tieLayer.position, 30);
        Player.Run(1);
        // Thirty slow frames of 10 pixels leave the tie unchanged.
        Rub(30, 10);
        Assert.Equal("PrinceMakeUp/Tie/tie1.png", Tie);
        Rub(10, 30);
        Assert.Equal("PrinceMakeUp/Tie/tie2.png", Tie);
        // Nine more fast frames are one short of the second round, so it is still tie2 two seconds
        // later.
        Rub(9, 30);
        Player.Run(2);
        Assert.Equal("PrinceMakeUp/Tie/tie2.png", Tie);
        Rub(1, 30);
        Player.Run(2);
        // The twentieth fast frame finishes the tie and turns off its target collider.
        Assert.True(ui.isToolFinished("Tie") && !view.tieLayer.GetComponent<Collider2D>().enabled);
    }
}
