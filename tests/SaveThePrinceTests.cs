// Level 1, save the prince: its scene, popups and a bare MapScene, built as the editor holds them.
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The static fields are set by the scene and popup builders below when the player runs them. They
/// stay null until Build has loaded the level or the popup has opened, and each test's Build
/// replaces them.
/// </summary>
public class SaveThePrinceTests
{
    static SaveThePrinceUIController ui;
    static SaveThePrincePageViewControoler view;
    static CollisionTriggerTool scissors, herb, gauze, glass, drink, pin, cut;
    static Transform vines, mouth, strands;
    static HerbPopup herbs;
    static WaterCollectPopup water;
    static OpenBookController book;
    /// <summary>
    /// White at zero alpha, so the eyes, the book lights and the star start invisible; the full run
    /// expects the eyes to end at alpha 1.
    /// </summary>
    static Color clear = new Color(1, 1, 1, 0);

    static Image Img(string n, Transform p, float x = 0, float y = 0) => Scenes.Ui<Image>(n, p, x, y);
    /// <summary>
    /// Deactivates the component's object and returns the same component, so a construction can be
    /// wrapped in place and still assigned.
    /// </summary>
    static T Off<T>(T c) where T : Component { c.gameObject.SetActive(false); return c; }

    // A row of targets; each wound holds its hidden gauze.
    static Transform Row(string n, Transform p, float y, int count, int first = 0)
    {
        // Target names count up from first, so Row("cirrus", ch, 3, 3, 2) makes cirrus2, cirrus3
        // and cirrus4 at x 0, 1 and 2 in a row set at y 3; the exact name match below gives only
        // the wound row its gauze.
        Transform row = Scenes.Go(n, p, 0, y).transform;
        for (int i = 0; i < count; i++)
        {
            Transform t = Host.Target(n + (i + first), row, i, 0, 0.6f).transform;
            if (n == "wound") Off(Scenes.Go("Gauze", t).AddComponent<SpriteRenderer>());
        }
        return row;
    }

    static CollisionTriggerTool Tool(string n, Transform p, float x, float y, Transform targets, UnityAction<CollisionTriggerTool> hover)
    {
        // Points the tool at the container holding what it may reach, and adds the given view
        // handler to its hover event.
        CollisionTriggerTool t = Host.Tool<CollisionTriggerTool>(n, p, x, y);
        t.collidersContainer = targets;
        t.m_OnToolHover.AddListener(hover);
        return t;
    }

    static void Build(float seconds = 12)
    {
        // Every scene and popup is registered by name before LoadScene asks for level 1, and the
        // map is only a bare canvas. The default 12 seconds of play come before any test step; the
        // spell test passes 1 instead.
        Host.Start();
        Player.AddScene("MapScene", () => Scenes.Canvas());
        Player.AddScene(MyScenesConfigs.LevelScenes[0], Level);
        Player.AddPrefab("HerbPopup", Herbs);
        Player.AddPrefab("WaterCollectPopup", Water);
        Player.AddPrefab("HaircutPopup", Haircut);
        Player.LoadScene(MyScenesConfigs.LevelScenes[0]);
        Player.Run(seconds);
    }

    static void Level()
    {
        ui = Host.LevelCanvas<SaveThePrinceUIController>(4);
        // The first tool bar is looked up under the path LevelCanvas builds, and all six first-bar
        // tools are parented to it.
        Transform canvas = ui.transform, bar = canvas.Find("Left_Anchor/FirstBar");
        Transform ch = Scenes.Go("Character", null, 1, 0).transform;
        view = Scenes.Go("PageView").AddComponent<SaveThePrincePageViewControoler>();
        view.characterLayer = ch;
        view.hand = Off(Scenes.Go("Hand", view.transform).transform);
        (view.openEyes = Scenes.Go("OpenEyes", ch).AddComponent<SpriteRenderer>()).color = clear;
        view.hairPackLayer = Host.Target("HairPack", ch, -1, 3).transform;
        vines = Row("cirrus", ch, 3, 3, 2);
        // cirrus1 is added as a sprite beside the three vine targets made by Row.
        Scenes.Go("cirrus1", vines, 1, 0.8f).AddComponent<SpriteRenderer>();
        mouth = Host.Target("Mouth", ch, 1, 1.5f).transform;

        // Gauze shares the herb's slot and FilledGlass shares the glass's slot, both starting
        // inactive; the tests expect each to appear as the tool before it finishes and hides.
        scissors = Tool("Scissors", bar, 0, 3, vines, view.OnScissorToolHover);
        scissors.hoverParticle = Scenes.Go("CutParticle", scissors.transform).AddComponent<ParticleSystem>();
        herb = Tool("Herb", bar, 0, 1.5f, mouth, view.OnHerbToolHover);
        gauze = Off(Tool("Gauze", bar, 0, 1.5f, Row("wound", ch, -1, 5), view.OnMedicineToolHover));
        CollisionTriggerTool tweezers = Tool("Tweezers", bar, 0, 0, Row("thorn", ch, -3, 5), view.OnTweezersTool);
        glass = Tool("Glass", bar, 0, -1.5f, mouth, view.OnEmptyGlassToolHover);
        drink = Off(Tool("FilledGlass", bar, 0, -1.5f, mouth, view.OnGlassFilledToolHover));
        // The drink animation sits on an inactive child of the filled glass, reached through
        // toolSkeleton; the full run counts four gulp sounds after the drink.
        Animator anim = Off(Scenes.Go("Drink", drink.transform, 0, 0, true).AddComponent<Animator>());
        anim.states["drink"] = 4;
        anim.defaultState = "drink";
        drink.toolSkeleton = anim.transform;
        // The order matters to the full run, which finishes the first five entries directly, plays
        // only the drink, and expects toolsFinishedCount to reach 6.
        ui.tools = new BaseTool[] { scissors, herb, gauze, tweezers, glass, drink };
        ui.herbTool = herb.transform;
        ui.medicineTool = gauze.transform;
        ui.glassTool = glass.transform;
        ui.glassFilledTool = drink.transform;

        // The second bar comes in from the right (pixel units under a 0.01 anchor).
        Transform right = Scenes.Go("Right_Anchor", canvas, 5, 0, true).transform;
        // With the 0.01 scale, OtherTools at 300 sits 3 units right of the anchor, and the hair
        // pin at -150 sits 1.5 units below OtherTools.
        right.localScale = Vector3.one * 0.01f;
        ui.otherTools = Off(Scenes.Go("OtherTools", right, 300, 0, true).GetComponent<RectTransform>());
        pin = Off(Tool("HairPin", ui.otherTools, 0, -150, view.hairPackLayer, view.OnHairPackToolHover));
        // Finishing the hair pin hides the UI hand through the controller.
        pin.m_OnToolFinish.AddListener(ui.HideHand);
        ui.hairPackTool = pin.GetComponent<RectTransform>();
        ui.hand = Off(Img("UIHand", canvas)).rectTransform;

        Image closed = Off(Img("Book", canvas));
        // The closed book carries a BaseTool as well as a Button; the tests open it by clicking
        // bookTool, which runs OnClickCloseBook.
        closed.gameObject.AddComponent<BaseTool>();
        closed.gameObject.AddComponent<Button>().onClick.AddListener(ui.OnClickCloseBook);
        ui.bookTool = closed.rectTransform;
        (ui.bookLight = Off(Img("BookLight", closed.transform))).color = clear;

        book = Off(Scenes.Ui<OpenBookController>("OpenBook", canvas));
        // The open book starts inactive and fully transparent.
        book.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        ui.openBook = book.GetComponent<RectTransform>();
        book.content = Scenes.Go("Content", book.transform, 0, 0, true).transform;
        book.num = Scenes.Go("Num", book.content, 0, 0, true).GetComponent<RectTransform>();
        book.lights = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            // The six spell points lie on a circle of radius 2, one every 1.0472 rad (about 60
            // degrees), starting at the top: P0 at (0, 2), P1 at about (1.73, 1), P3 at (0, -2).
            // Stroke drags between them by child index.
            Scenes.Go("P" + i, book.num, 2 * Mathf.Sin(i * 1.0472f), 2 * Mathf.Cos(i * 1.0472f), true);
            (book.lights[i] = Img("Light" + i, book.content)).color = clear;
        }
        (book.circle = Img("Circle", book.content)).fillAmount = 0;
        (book.star = Img("Star", book.content)).color = clear;
        book.hand = Off(Img("Hand", book.transform)).rectTransform;
        book.mask = Img("Mask", book.transform);
        book.flowerSkeleton = Off(Scenes.Ui<SkeletonGraphic>("Flower", book.transform));
        book.flowerSkeleton.animations["animation"] = 2;

        // Next finds the talk box's button by the path Talk/NextBtn, so these two names must stay
        // as they are.
        TalkUIController talk = ui.talkUIController = Off(Scenes.Ui<TalkUIController>("Talk", canvas, 0, -3));
        talk.portrait = Img("Portrait", talk.transform, -4, 0);
        talk.text = Scenes.Ui<Text>("Text", talk.transform);
        Button next = Scenes.Ui<Button>("NextBtn", talk.transform, 4, 0);
        next.onClick.AddListener(talk.OnClickNext);
        talk.btnNext = next.GetComponent<RectTransform>();

        // The page manager gets the view and the UI controller built above.
        SaveThePrincePageManager page = Scenes.Go("PageManager").AddComponent<SaveThePrincePageManager>();
        page.pageViewController = view;
        page.uiController = ui;
    }

    static GameObject Herbs()
    {
        // Builds the herb popup and records it in herbs. Each herb's trigger tool holds only its
        // own hidden InBowl collider, so herb i counts only when dropped on bowl slot i.
        HerbPopup p = herbs = Scenes.Ui<HerbPopup>("HerbPopup");
        p.hand = Scenes.Go("Hand", p.transform).AddComponent<SpriteRenderer>().transform;
        p.bowl = Scenes.Go("Bowl", p.transform, 2, -1).transform;
        p.herbContent = Scenes.Go("HerbContent", p.bowl).transform;
        p.juice = Scenes.Go("Juice", p.bowl).transform;
        p.herbsContainer = Scenes.Go("Herbs", p.transform, -3, 0).transform;
        for (int i = 0; i < 3; i++)
        {
            // Herb i stands at y = 1.5i - 1.5, giving -1.5, 0 and 1.5; its bowl slot stands at x =
            // 0.4i - 0.4, giving -0.4, 0 and 0.4.
            BoxCollider2D h = Host.Target("Herb" + i, p.herbsContainer, 0, 1.5f * i - 1.5f, 0.6f);
            h.gameObject.AddComponent<SpriteDrag>();
            SpriteCollisionTriggerTool t = h.gameObject.AddComponent<SpriteCollisionTriggerTool>();
            t.cols = new Collider2D[] { Host.Target("InBowl" + i, p.herbContent, 0.4f * i - 0.4f, 0, 0.3f) };
            t.cols[0].GetComponent<SpriteRenderer>().enabled = false;
            t.m_OnHover.AddListener(p.OnHerbHover);
        }
        BoxCollider2D stick = Host.Target("Stick", p.transform, 3.5f, 1, 0.5f);
        // The stick's collider starts disabled. Dragging it inside the bowl's Zone reports to
        // MakeMedicine, and the grinding test drags it only after all three herbs are in.
        stick.enabled = false;
        stick.gameObject.AddComponent<SpriteDrag>();
        SpriteDragTool grind = stick.gameObject.AddComponent<SpriteDragTool>();
        grind.dragZone = Host.Target("Zone", p.bowl, 0, 0, 1.5f);
        grind.m_OnDrag.AddListener(p.MakeMedicine);
        p.stick = stick.transform;
        (p.slider = Off(Scenes.Ui<Slider>("Slider", p.transform, 0, 3))).maxValue = 100;
        return p.gameObject;
    }

    static GameObject Water()
    {
        // Records the popup in water; its water image starts empty.
        WaterCollectPopup p = water = Scenes.Ui<WaterCollectPopup>("WaterCollectPopup");
        (p.water = Img("Water", p.transform, 0, -2)).fillAmount = 0;
        p.hand = Off(Img("Hand", p.transform)).transform;
        for (int i = 0; i < 10; i++)
        {
            // Ten droplets sit at y 2 and x = 0.5i - 2.25, from -2.25 to 2.25 in steps of 0.5. d
            // is declared inside the loop, so each tap hands OnClickDroplet its own droplet. Each
            // path has one point at (0, -2).
            Image d = Img("Drop" + i, p.transform, 0.5f * i - 2.25f, 2);
            d.gameObject.AddComponent<UITouchScale>().onClick.AddListener(() => p.OnClickDroplet(d.transform));
            d.gameObject.AddComponent<DOTweenPath>().wayPoints.Add(new Vector3(0, -2));
        }
        return p.gameObject;
    }

    static GameObject Haircut()
    {
        // Six strands sit at x = 0.5i - 1.25, from -1.25 to 1.25. Only Strand0 starts with its
        // collider enabled, and the full run drags the pink scissors to them in child order.
        HaircutPopup p = Scenes.Ui<HaircutPopup>("HaircutPopup");
        p.longHair = Img("LongHair", p.transform);
        p.line = Img("Line", p.transform);
        strands = Scenes.Go("Strands", p.transform, 0, 0, true).transform;
        for (int i = 0; i < 6; i++)
        {
            BoxCollider2D c = Img("Strand" + i, strands, 0.5f * i - 1.25f, 0).gameObject.AddComponent<BoxCollider2D>();
            c.size = Vector2.one * 0.4f;
            c.enabled = i == 0;
        }
        // The pink scissors start inactive and reach only the strands.
        p.tool = (cut = Off(Tool("PinkScissors", p.transform, -4, 0, strands, p.OnPinkScissorsToolHover))).transform;
        return p.gameObject;
    }

    /// <summary>
    /// Mouse converts both world positions to screen points and drags the object over the given
    /// number of steps.
    /// </summary>
    static void Drag(Component tool, Transform target) => Host.DragTo(tool, target.position, 1);
    static void Mouse(Transform t, Vector3 to, int steps) => Player.Drag(t.gameObject, Host.Screen(t.position), Host.Screen(to), steps);
    /// <summary>
    /// Stroke drags on the open book from one spell point to another, picked by their index under
    /// num.
    /// </summary>
    static void Stroke(int from, int to, int steps = 5) => Player.Drag(book.gameObject,
        Host.Screen(book.num.GetChild(from).position), Host.Screen(book.num.GetChild(to).position), steps);
    /// <summary>
    /// Plays for the given time, then clicks the dialogue's next button.
    /// </summary>
    static void Next(float seconds)
    {
        Player.Run(seconds);
        Player.Click(GameObject.Find("Talk/NextBtn"));
    }
    /// <summary>
    /// Counts exact log entries, so "Effect/ding" matches only "sound Effect/ding".
    /// </summary>
    static int Count(string sound) => Player.Log.Count(l => l == "sound " + sound);

    /// <summary>
    /// The glass is swapped for the filled glass by hand, which leaves only the drink to play.
    /// After the dialogue come the haircut, the hair pin, the book and one full lap of the spell;
    /// then five more dialogue pages lead to the map. Each of those waits two seconds beyond its
    /// listed time.
    /// </summary>
    [Fact]
    public void FromTheSixthToolToTheMapWithLevel2Unlocked()
    {
        Build();
        foreach (BaseTool t in ui.tools.Take(5)) t.FinishTool();
        glass.gameObject.SetActive(false);
        drink.gameObject.SetActive(true);
        Player.Tick();
        Drag(drink, mouth);
        Player.Run(6);
        Assert.Equal(4, Count("Effect/gulp"));
        Assert.True(glass.gameObject.activeSelf && !drink.gameObject.activeSelf);
        Assert.Equal(6, ui.toolsFinishedCount);
        Next(8);
        Player.Run(4);
        foreach (Transform s in strands.Cast<Transform>().ToArray())
        {
            Drag(cut, s);
            Player.Run(0.2f);
        }
        Player.Run(2);
        Drag(pin, view.hairPackLayer);
        Player.Run(4);
        Player.Click(ui.bookTool.gameObject);
        Player.Run(3);
        // The strokes run 0→1, 1→2 … 5→0; (i + 1) % 6 wraps the last one back to point 0.
        for (int i = 0; i < 6; i++) Stroke(i, (i + 1) % 6);
        Player.Run(7);
        Assert.Equal(1, view.openEyes.color.a);
        Assert.Equal(8, ui.toolsFinishedCount);
        // After the level the stored map level reads 1; once the map has loaded, sharedData holds
        // 2.
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
        foreach (float l in new[] { 3, 3, 6.5f, 4, 5 }) Next(l + 2);
        Player.Run(3);
        Host.OnMap(2);
        Assert.Equal(2, BasePageManager.sharedData["UnlockedMap"]);
        Host.NoErrors();
    }

    /// <summary>
    /// The scissors must still be unfinished before each of the three cuts and finished after the
    /// third. Every cut target is then destroyed, which Unity's overloaded == reports as null.
    /// </summary>
    [Fact]
    public void TheThirdVineFinishesTheScissors()
    {
        Build();
        Transform[] cuts = vines.GetComponentsInChildren<Collider2D>().Select(c => c.transform).ToArray();
        for (int i = 0; i < 3; i++)
        {
            Assert.False(ui.isToolFinished("Scissors"));
            Drag(scissors, cuts[i]);
            Player.Run(2.5f);
        }
        Assert.True(ui.isToolFinished("Scissors"));
        Assert.Equal(1, ui.toolsFinishedCount);
        Assert.All(cuts, c => Assert.True(c == null));
    }

    [Fact]
    public void GrindingCompletesOnceAt100()
    {
        Build();
        // Using the herb on the mouth opens the herb popup, which the builder records in herbs.
        Drag(herb, mouth);
        Player.Run(1);
        for (int i = 0; i < 3; i++)
        {
            // Each herb goes to the bowl slot with its own index, in a two-step drag.
            Mouse(herbs.herbsContainer.Find("Herb" + i), herbs.herbContent.Find("InBowl" + i).position, 2);
            Player.Run(1);
        }
        Player.Run(2);
        Vector3 from = herbs.stick.position;
        // A 380-step drag outward brings the slider to 95 with no flash. The 100-step drag back
        // brings it to 100, and the flash plays exactly once.
        Mouse(herbs.stick, from + Vector3.one * 0.5f, 380);
        Assert.Equal(95, herbs.slider.value);
        Assert.Equal(0, Count("Effect/theStarsFlash"));
        Mouse(herbs.stick, from, 100);
        Assert.Equal(100, herbs.slider.value);
        Assert.Equal(1, Count("Effect/theStarsFlash"));
        Player.Run(2);
        Assert.True(ui.isToolFinished("Herb") && gauze.gameObject.activeSelf && !herb.gameObject.activeSelf);
    }

    [Fact]
    public void ASpellStrokeStartsOnTheCurrentPointAndMatchesOncePerDrag()
    {
        // Build(1) plays one second, then ShowCloseBook is called directly and the closed book is
        // clicked to open the spell.
        Build(1);
        ui.ShowCloseBook();
        Player.Run(1.5f);
        Player.Click(ui.bookTool.gameObject);
        Player.Run(3);
        // A 1→2 stroke before point 0 is done adds nothing. The first 0→1 stroke fills one sixth,
        // and repeating it adds nothing more. After 1→2, the ding has sounded twice, once per
        // accepted stroke.
        Stroke(1, 2);
        Assert.Equal(0, book.circle.fillAmount);
        Stroke(0, 1, 10);
        Stroke(0, 1);
        Assert.Equal(1 / 6f, book.circle.fillAmount);
        Stroke(1, 2);
        Assert.Equal(2, Count("Effect/ding"));
        // Strokes 2→3 through 5→0 close the circle; the extra 5→0 after it is done must raise no
        // errors.
        for (int i = 2; i < 6; i++) Stroke(i, (i + 1) % 6);
        Player.Run(3);
        Stroke(5, 0);
        Host.NoErrors();
    }

    [Fact]
    public void TheGlassFillsAtTenDroplets()
    {
        Build();
        // Using the empty glass on the mouth opens the water popup, recorded in water.
        Drag(glass, mouth);
        Player.Run(1);
        // A falling droplet ignores taps.
        foreach (int i in new[] { 0, 0, 1, 2, 3, 4, 5, 6, 7, 8 }) Player.Click(GameObject.Find("Drop" + i));
        Player.Run(3);
        // Ten taps reach only nine droplets, so the fill reads 0.9 to four places; the glass stays
        // unfinished until Drop9.
        Assert.Equal(0.9f, water.water.fillAmount, 4);
        Assert.False(ui.isToolFinished("Glass"));
        Player.Click(GameObject.Find("Drop9"));
        Player.Run(3);
        Assert.True(ui.isToolFinished("Glass") && drink.gameObject.activeSelf && !glass.gameObject.activeSelf);
    }
}
