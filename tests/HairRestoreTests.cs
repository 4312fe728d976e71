// Level 2, hair restore: its scene and prefabs as the editor holds them, the
// play-through and its rules.
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using CT = CollisionTriggerTool;
using Hover = UnityEngine.Events.UnityAction<CollisionTriggerTool>;

/// <summary>
/// Builds level 2 by registering the level scene and the potion and dye popups with Player, then
/// drives them with Host and Player input. The level holds shampoo, shower, towel, potion, curling
/// and dye tools. Load registers everything, buys the levels, enters the level and by default taps
/// the storyboard away. The helpers then drag tools onto fixed world points, and Stir holds a tool
/// still so each frame gives one hover. Several fields are set by name through reflection, so the
/// popups and the view need public fields named exactly as these strings. The tests check the whole
/// play-through, the shampoo and shower thresholds, and the stir counts that finish the potion and
/// the dye.
/// </summary>
public class HairRestoreTests
{
    // World points: the foam row (check points x -1..3.5), water spots, hair targets.
    static Vector3 Row(float x) => new Vector3(x, 3, 0);
    /// <summary>
    /// The princess root is at x 1, so the Head and Hair targets at local (0, 1) sit at world (1,
    /// 1); the water layer at local x -1 puts its six spots at x 0 to 0.5, and Water is in their
    /// middle.
    /// </summary>
    static readonly Vector3 Water = new Vector3(0.25f, 0, 0), Head = new Vector3(1, 1, 0);
    /// <summary>
    /// Fully transparent white, the starting colour of the hidden hair layers and the water spots.
    /// </summary>
    static readonly Color Clear = new Color(1, 1, 1, 0);

    /// <summary>
    /// Makes a tool of type T whose hovers against targets go to hover; locked is passed straight
    /// to Host.Tool.
    /// </summary>
    static T Ct<T>(string n, Transform p, float x, float y, Hover hover, bool locked = false, params Collider2D[] targets) where T : CT
    {
        T t = Host.Tool<T>(n, p, x, y, locked);
        t.colliders = targets;
        t.m_OnToolHover.AddListener(hover);
        return t;
    }
    static ParticleSystem Fx(string n, Transform p) => Scenes.Go(n, p).AddComponent<ParticleSystem>();
    static Transform Off(Transform t) { t.gameObject.SetActive(false); return t; }
    static Transform Go(string n, Transform p, float x = 0, float y = -1) => Scenes.Go(n, p, x, y, true).transform;
    /// <summary>
    /// Type.GetField with only a name finds public fields alone, so the object needs a public field
    /// with exactly this name; otherwise GetField gives null and SetValue throws.
    /// </summary>
    static void Set(object o, string field, object value) => o.GetType().GetField(field).SetValue(o, value);

    // A pouring popup: the pot with the pour spot and liquid on it, bottles above pouring with their
    // Animator (1 s), each with its cap (top image) on it, and the empty ones below.
    static Transform Pouring(BasePopUp p, string bg, string[] bottles, Hover hover)
    {
        Transform t = p.transform, row = Go("Bottles", t, 0, 3);
        p.preloadSprites.Add("HairRestore/" + bg + ".png");
        Set(p, "bg", Scenes.Ui<Image>("Bg", t));
        var pot = Host.Target("Pot", t, 0, -1, 2);
        Set(p, "bottlePos", Go("BottlePos", t));
        Transform liquid = Go("Liquid", t);
        liquid.localScale = Vector3.zero;
        Set(p, "liquid", liquid);
        for (int i = 0; i < bottles.Length; i++)
        {
            // Integer division centres the row: five bottles sit at x -4, -2, 0, 2 and 4, and
            // three at -2, 0 and 2.
            float x = (i - bottles.Length / 2) * 2;
            var b = Ct<CT>("Bottle" + bottles[i], row, x, 0, hover, false, pot);
            Animator a = Scenes.Ui<Animator>("Pour", b.transform);
            (a.states["pour"], a.defaultState) = (1, "pour");
            b.toolSkeleton = Off(a.transform);
            b.tool_top_img = Scenes.Ui<Image>("Cap", b.transform, 0, 0.4f);
            // The field name is built from the bottle name, such as emptyBottle1 or
            // emptyBottlePurple.
            Set(p, "emptyBottle" + bottles[i], Off(Go("Empty" + i, t, x, -3)));
        }
        return t;
    }

    static GameObject MagicPopup()
    {
        var p = Scenes.Ui<MagicMedicinePopup>("MagicMedicinePopup");
        Transform t = Pouring(p, "magic_bg", new[] { "1", "2", "3", "4", "5" }, p.OnBottleHover);
        p.bottleParent = Go("Pouring", t);
        var stick = Ct<StickTool>("Stick", t, 2.5f, -1, p.OnStickToolHover, false, t.Find("Pot").GetComponent<Collider2D>());
        stick.dragZone = Host.Target("StirZone", t, 0, -1, 3);
        stick.hoverParticle = Fx("Bubbles", stick.transform);
        p.stickTool = Off(stick.transform);
        (p.particle, p.bounceParticle, p.smokeParticle) = (Fx("Sparkle", t), Fx("Bounce", t), Fx("Smoke", t));
        p.slider = Scenes.Ui<Slider>("Slider", t, 0, 4);
        // 200 stirs finish the potion: the potion test expects 199 to leave the slider at 199 and
        // the tool unfinished.
        p.slider.maxValue = 200;
        p.product = Scenes.Ui<Image>("Product", t);
        p.product.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        return p.gameObject;
    }

    static GameObject ColoringPopup()
    {
        var p = Scenes.Ui<HairColoringPopup>("HairColoringPopup");
        Transform t = Pouring(p, "coloring_bg", new[] { "Purple", "Red", "Blue" }, p.OnBottleHover);
        (p.bottle, p.bottlePourOutParent, p.rinse, p.waterDropParent) = (t.Find("Bottles"), Go("Pouring", t), Go("Rinse", t), Go("Drops", t, 0, 1));
        p.rinse.localScale = Vector3.zero;
        var group = Scenes.Ui<CanvasGroup>("BowlGroup", t, 0, -1);
        var mask = Scenes.Ui<CanvasGroup>("BowlMask", group.transform);
        group.alpha = mask.alpha = 0;
        p.bowLiquid = (RectTransform)Go("BowLiquid", mask.transform, 0, 0);
        // Sets the popup's colour images through the field names purper, red and blue.
        foreach (string c in new[] { "purper", "red", "blue" }) Set(p, c, Scenes.Ui<Image>(c, t));
        p.slider = Scenes.Ui<Slider>("Slider", t, 0, 4);
        Off(p.slider.transform);
        // It stirs while dragged over its own collider (on once dropped in).
        var stick = Ct<StickTool>("Stick", t, 3, -1, _ => p.OnStickToolDrag());
        var col = stick.gameObject.AddComponent<BoxCollider2D>();
        col.enabled = false;
        stick.colliders = new Collider2D[] { col };
        p.stickTool = Off(stick.transform);
        (p.stickParticle, p.bottleParticle) = (Fx("Stir", t), Fx("Shine", t));
        return p.gameObject;
    }

    static void Level()
    {
        var ui = Host.LevelCanvas<HairRestoreUIController>(5);
        Transform bar = ui.transform.Find("Left_Anchor/FirstBar");

        GameObject ch = Scenes.Go("Princess", null, 1, 0);
        Transform c = ch.transform;
        var view = ch.AddComponent<HairRestorePageViewController>();
        view.skeletonAnimation = ch.AddComponent<SkeletonAnimation>();
        view.skeletonAnimation.slots.AddRange(new[] { "h0", "h1", "h2", "h3" });
        foreach (string h in new[] { "brownHair", "longBrownHairBack", "longBrownHairFront", "curlyBlondHairBack", "curlyBlondHairFront", "curlyBrownHairBack", "curlyBrownHairFront" })
        {
            var r = Scenes.Go(h, c).AddComponent<SpriteRenderer>();
            // Only the short brown hair starts visible; the other six layers are clear, and the
            // tests later expect the long and curly ones at alpha 1.
            r.color = h == "brownHair" ? Color.white : Clear;
            Set(view, h, r);
        }
        (view.hairParticle, view.mouthLayer, view.waterLayer) = (Fx("HairParticle", c), Scenes.Go("Mouth", c, 0, -1).transform, Scenes.Go("Water", c, -1, 0).transform);
        for (int i = 0; i < 6; i++)
        {
            // Six water spots with their colliders off and colour clear; the shower test expects
            // them enabled and opaque once the last foam is rinsed.
            var w = Host.Target("Water" + i, view.waterLayer, i * 0.1f, 0);
            w.enabled = false;
            w.GetComponent<SpriteRenderer>().color = Clear;
        }
        Off(view.waterLayer);
        var head = Host.Target("Head", c, 0, 1, 2);
        var hair = Host.Target("Hair", c, 0, 1, 2);

        var shampoo = Host.Tool<FoamToolNoHand>("Shampoo", bar, 0, 3);
        // Ten check points at x -1 to 3.5 in steps of 0.5; the shampoo test expects eight of them,
        // 80%, to finish it.
        shampoo.checkData = new ScribbleCheckData { gridSize = new Vector2(30, 30) };
        for (int i = 0; i < 10; i++) shampoo.checkData.checkPoints.Add(new Vector2(i * 0.5f - 1, 0));
        // Loads the Foam prefab that Load registers under the same name.
        shampoo.foamPrefab = Resources.Load<Transform>("Foam");
        shampoo.foamAddContainer = Scenes.Go("Foams", c, -1, 3).transform;
        var shower = Host.Tool<FoamCleanTool>("Shower", bar, 0, 3);
        // The shower rinses the foams this shampoo has added.
        shower.foamTools = new[] { shampoo };
        var towel = Ct<CT>("Towel", bar, 0, 1.8f, view.OnTowelToolHover);
        // The towel finds its targets, the water spots, through the water layer as a container.
        towel.collidersContainer = view.waterLayer;
        towel.m_OnToolFinish.AddListener(ui.TowelToolFinish);
        var bottle = Ct<CT>("MagicBottle", bar, 0, 0.6f, view.OnMagicBottleToolHover, true, head);
        var medicine = Ct<CT>("MagicMedicine", bar, 0, 0.6f, view.OnMagicToolHover, false, hair);
        Fx("Magic", medicine.transform);
        medicine.m_OnToolFinish.AddListener(ui.MagicMedicineToolFinish);
        var curler = Ct<CT>("CurlingIron", bar, 0, -0.6f, view.OnCurlingIronToolHover, true, hair);
        curler.toolSkeleton = Off(Scenes.Ui<Animator>("Curling", curler.transform).transform);
        curler.m_OnToolFinish.AddListener(ui.CurlyToolFinish);
        var empty = Ct<CT>("EmptyBowl", bar, 0, -1.8f, view.OnEmptyBowToolHover, true, hair);
        Scenes.Ui<Image>("Brush", empty.transform).color = Color.gray;
        var full = Ct<CT>("FullBowl", bar, 0, -1.8f, view.OnFullBowToolHover, false, hair);
        // The order fixes the ui.tools indices, and 5 is the curling iron that the play-through
        // drags; shower, magic medicine and full bowl are then hidden, and the tests expect each
        // to appear once the tool before it finishes.
        ui.tools = new BaseTool[] { shampoo, shower, towel, bottle, medicine, curler, empty, full };
        (ui.shampooTool, ui.showerTool, ui.towelTool, ui.magicBottleTool) = (shampoo.transform, Off(shower.transform), towel.transform, bottle.transform);
        (ui.magicMedicineTool, ui.emptyBowTool, ui.fullBowTool) = (Off(medicine.transform), empty.transform, Off(full.transform));

        var page = Scenes.Go("HairRestorePage").AddComponent<HairRestorePageManager>();
        (page.pageViewController, page.uiController) = (view, ui);
        // Six paths: HairRestore/brown.png and HairRestore/brown_front.png, then the same pair for
        // curly_blond and curly_brown.
        page.preloadSprites.AddRange(new[] { "brown", "curly_blond", "curly_brown" }.SelectMany(n => new[] { n, n + "_front" }).Select(n => "HairRestore/" + n + ".png"));
    }

    // Level 2 bought, entered from the map; the storyboard tapped away unless kept.
    static HairRestoreUIController Load(bool keepStory = false)
    {
        Host.Start();
        Player.AddScene("MapScene", () => Scenes.Canvas());
        // LevelScenes[1] is the scene for level 2, built by Level.
        Player.AddScene(MyScenesConfigs.LevelScenes[1], Level);
        Player.AddPrefab("Foam", () => Scenes.Go("Foam").AddComponent<SpriteRenderer>().gameObject);
        Player.AddPrefab("WaterDrop", () => Scenes.Ui<Image>("WaterDrop").gameObject);
        Player.AddPrefab("MagicMedicinePopup", MagicPopup);
        Player.AddPrefab("HairColoringPopup", ColoringPopup);
        UnlockManager.currentLv = 2;
        Host.Buy(UnlockManager.all_level);
        Player.LoadScene(MyScenesConfigs.LevelScenes[1]);
        Player.Run(1);
        if (!keepStory) Click(Find<StoryBoardPopup>(), 2);
        return HairRestorePageManager.Instance.uiController;
    }

    static HairRestorePageViewController View => HairRestorePageManager.Instance.pageViewController;
    /// <summary>
    /// A leading slash makes GameObject.Find match only a root object named Canvas.
    /// </summary>
    static T Find<T>() where T : Component => GameObject.Find("/Canvas").GetComponentInChildren<T>();
    static void Click(Component c, float wait) { Player.Click(c.gameObject); Player.Run(wait); }

    static void Drag(Component tool, Vector3 at, float wait, int steps = 40) { Host.DragTo(tool, at, steps); Player.Run(wait); }

    // Held still on the point: a hover on the first frame and each step.
    static void Stir(Component tool, Vector3 at, int frames, float wait)
    {
        // This is frames - 1 steps from a point to the same point, so Stir(tool, at, 1, wait)
        // gives a single hover.
        Player.Drag(tool.gameObject, Host.Screen(at), Host.Screen(at), frames - 1);
        Player.Run(wait);
    }

    static void Pour(Transform popup, params string[] bottles)
    {
        // Each bottle waits 3 seconds after its drop, longer than the 1-second pour.
        foreach (string b in bottles) Drag(popup.Find("Bottles/Bottle" + b), popup.Find("Pot").position, 3);
    }


    [Fact]
    public void LevelTwoPlaysFromTheStoryboardToTheMap()
    {
        var ui = Load(true);
        var story = Find<StoryBoardPopup>();
        Player.Run(8.5f);
        Assert.Equal("Story/LevelStory/storyboard2_1.png", story.text.sprite.name);
        Click(story, 2);

        // Row(3.6) lies past the last check point at 3.5, so the drag covers the whole row.
        Host.DragTo(ui.shampooTool, Row(3.6f), 40);
        // Foams added past 80% send the shampoo back once.
        Assert.Equal(2, ui.shampooTool.GetComponent<UGUIDrag>().OnTweenOverAction.GetInvocationList().Length);
        Player.Run(1);
        Drag(ui.showerTool, Row(3.6f), 2);
        Drag(ui.towelTool, Water, 0);
        Stir(ui.towelTool, Water, 160, 0);

        Drag(ui.magicBottleTool, Head, 1);
        Transform magic = Find<MagicMedicinePopup>().transform;
        Pour(magic, "1", "2", "3", "4", "5");
        // 210 stirs, more than the slider's 200.
        Stir(magic.Find("Stick"), magic.Find("Pot").position, 210, 5);
        Drag(ui.magicMedicineTool, Head, 6);
        Assert.Equal(1, View.longBrownHairFront.color.a);
        Drag(ui.tools[5], Head, 6);

        Drag(ui.emptyBowTool, Head, 1);
        Transform dye = Find<HairColoringPopup>().transform;
        Pour(dye, "Purple", "Red", "Blue");
        Player.Run(2);
        // The dye stick is held on its own position, since it stirs over its own collider.
        Stir(dye.Find("Stick"), dye.Find("Stick").position, 330, 2);
        Drag(ui.fullBowTool, Head, 0);
        Stir(ui.fullBowTool, Head, 110, 1);
        Assert.Equal(1, View.curlyBlondHairBack.color.a);

        Click(ui.btnProgress, 2.5f);
        Host.OnMap(3);
        Host.NoErrors();
    }

    [Fact]
    public void ShampooFinishesAtEightyPercentAndTheShowerWhenEveryFoamIsRinsed()
    {
        var ui = Load();
        Transform foams = View.transform.Find("Foams");
        // Reaching x 2 passes the seven check points -1 to 2, which is 70%, so the shampoo is not
        // finished and the shower stays hidden.
        Drag(ui.shampooTool, Row(2), 1);
        Assert.Equal(7, foams.childCount);
        Assert.False(ui.showerTool.gameObject.activeSelf);
        // x 2.5 adds the eighth point, 80% of ten.
        Drag(ui.shampooTool, Row(2.5f), 1);
        Assert.True(ui.isToolFinished("Shampoo") && ui.showerTool.gameObject.activeSelf);

        // With one foam still left, the shower stays unfinished and the water stays hidden.
        Drag(ui.showerTool, Row(2), 1);
        Assert.Equal(1, foams.childCount);
        Assert.False(ui.isToolFinished("Shower") || View.waterLayer.gameObject.activeSelf);
        Drag(ui.showerTool, Row(2.5f), 2);
        var water = View.waterLayer.GetComponentInChildren<BoxCollider2D>();
        Assert.True(ui.isToolFinished("Shower") && water.enabled && water.GetComponent<SpriteRenderer>().color.a == 1);
        Host.NoErrors();
    }

    [Fact]
    public void PotionsTakeEveryBottleThenTheirStirs()
    {
        var ui = Load();
        View.ShowMagicMedicinePopup(ui.magicBottleTool);
        Player.Run(1);
        var magic = Find<MagicMedicinePopup>();
        Pour(magic.transform, "1", "2", "3", "4");
        // The stick appears only after all five bottles are poured.
        Assert.False(magic.stickTool.gameObject.activeSelf);
        Pour(magic.transform, "5");
        Player.Run(1);
        Stir(magic.stickTool, magic.stickTool.position, 199, 3);
        // Each held frame is one stir, so 199 frames give 199.
        Assert.Equal(199, magic.slider.value);
        Assert.False(ui.isToolFinished("MagicBottle"));
        // The 200th stir completes the potion; the popup is then destroyed and compares false.
        Stir(magic.stickTool, magic.stickTool.position, 1, 5);
        Assert.True(!magic && ui.isToolFinished("MagicBottle") && ui.magicMedicineTool.gameObject.activeSelf);

        // The dye: three bottles, then a drop every 41 stirs, eight drops.
        View.ShowHairColoringPopup(ui.emptyBowTool);
        Player.Run(1);
        var dye = Find<HairColoringPopup>();
        Pour(dye.transform, "Purple", "Red");
        Assert.False(dye.stickTool.gameObject.activeSelf);
        Pour(dye.transform, "Blue");
        Player.Run(2);
        // 7 × 41 + 40 = 327 stirs complete seven of eight drops, 0.875, and stop one stir short of
        // the eighth.
        Stir(dye.stickTool, dye.stickTool.position, 7 * 41 + 40, 2);
        Assert.Equal(0.875f, dye.slider.value);
        // Stirred faster than a drop falls, the late drop completes nothing again.
        Stir(dye.stickTool, dye.stickTool.position, 1, 0);
        // The held stir makes 328, that is 8 × 41, and 41 more follow by direct calls within the
        // same frame.
        for (int i = 0; i < 41; i++) dye.OnStickToolDrag();
        Player.Run(2);
        Assert.Equal(2, Player.Log.Count(l => l == "sound Effect/theStarsFlash")); // the potion's and the dye's
        Assert.True(!dye && ui.isToolFinished("EmptyBowl") && ui.fullBowTool.gameObject.activeSelf);
        Host.NoErrors();
    }
}
