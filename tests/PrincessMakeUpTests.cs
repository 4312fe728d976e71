// Level 6, princess make-up: its scene and popups as the editor holds them, the
// play-through and its rules.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static PrinceMakeUpTests;

public class PrincessMakeUpTests
{
    /// <summary>
    /// Build fills these when the level 6 scene loads, and also hands the tools to the UI
    /// controller under its own field names.
    /// </summary>
    PrincessMakeUpUIController ui;
    PrincessMakeUpPageViewController view;
    CollisionTriggerTool eyelash, blusher, shadow, lipstick, clothes;

    // A bar of three icons named Name_0.. whose picks go to pick.
    internal static RectTransform Bar(string name, Transform parent, UnityAction<GameObject> pick)
    {
        RectTransform bar = Scenes.Go(name, parent, 0, 0, true).GetComponent<RectTransform>();
        for (int i = 0; i < 3; i++) Scenes.Ui<Image>(name + "_" + i, bar, i).gameObject.AddComponent<ToolIconButton>().m_OnClick.AddListener(pick);
        return bar;
    }

    // A level bar, hidden: icon i calls pick(i + 1), the editor's static argument.
    internal static RectTransform Bar(string name, Transform parent, Action<int> pick)
    {
        // The sibling index sets the number: Blusher_2 is index 2 and calls pick(3).
        RectTransform bar = Bar(name, parent, g => pick(g.transform.GetSiblingIndex() + 1));
        bar.gameObject.SetActive(false);
        return bar;
    }

    void Build()
    {
        ui = Host.LevelCanvas<PrincessMakeUpUIController>(5);
        Transform bar = ui.transform.Find("Left_Anchor/FirstBar");
        PrincessMakeUpPageManager page = Scenes.Go("PageManager").AddComponent<PrincessMakeUpPageManager>();
        view = page.pageViewController = Scenes.Go("View").AddComponent<PrincessMakeUpPageViewController>();
        page.uiController = ui;
        Transform ch = view.character = Scenes.Go("Character").transform;
        // Hair and clothing slots under princessLevel6/slots. The play-through expects h0 and,
        // once dressed, skirt no longer found.
        Transform slots = Scenes.Go("slots", Scenes.Go("princessLevel6", ch).transform).transform;
        foreach (string n in new[] { "h0", "h1", "h2", "h3", "skirt", "clothes", "loin", "belt" }) Scenes.Go(n, slots);
        Scenes.Go("HairStyleLayer", ch).AddComponent<SpriteRenderer>();
        Scenes.Go("Garland", ch);
        // Reflection gives every public SpriteRenderer or ParticleSystem field of the view its own
        // child of the character, named after the field.
        foreach (var f in typeof(PrincessMakeUpPageViewController).GetFields())
        {
            if (f.FieldType == typeof(SpriteRenderer)) f.SetValue(view, Scenes.Go(f.Name, ch).AddComponent<SpriteRenderer>());
            if (f.FieldType == typeof(ParticleSystem)) f.SetValue(view, Scenes.Go(f.Name, ch).AddComponent<ParticleSystem>());
        }
        ui.eyelashTool = eyelash = Tool("Eyelash", bar, 3, Host.Target("Eyes", ch, 0, 1.5f), view.OnEyelashToolHover);
        ui.blusherTool = blusher = Tool("Blusher", bar, 2, Host.Target("Cheeks", ch, 0, 0.8f), view.OnBlusherToolHover);
        ui.eyeShadowTool = shadow = Tool("EyeShadow", bar, 1, Host.Target("Lids", ch, 0, 2), view.OnEyeShadowToolHover);
        ui.liptickTool = lipstick = Tool("Lipstick", bar, 0, Host.Target("Mouth", ch, 0, 0.2f), view.OnLipstickToolHover);
        // The clothes target is twice the size, and the tool starts locked.
        ui.clothesTool = clothes = Tool("Clothes", bar, -1, Host.Target("Body", ch, 0, -2, 2), view.OnClothesToolHover, true);
        clothes.m_OnToolHover.AddListener(t => ui.ShowSecondBar(ui.clothesIconsBar));
        ui.tools = new BaseTool[] { eyelash, blusher, shadow, lipstick, clothes };
        // Only the first four tools call ClothesToolEnable on finishing; the clothes tool itself
        // is left out.
        for (int i = 0; i < 4; i++) ui.tools[i].m_OnToolFinish.AddListener(ui.ClothesToolEnable);
        ui.eyelashIconsBar = Bar("Eyelash", ui.transform, view.ChangeEyelash);
        ui.blusherIconsBar = Bar("Blusher", ui.transform, view.ChangeBlusher);
        ui.clothesIconsBar = Bar("Clothes", ui.transform, view.ChangeClothes);
    }

    // The eye and mouth popups: a face preview, three sub-bars with their tabs, a close button.
    static GameObject Popup<T>(Func<T, UnityAction<GameObject>[]> picks) where T : BasePopUp
    {
        T popup = Scenes.Ui<T>(typeof(T).Name);
        // Both popup types are filled through dynamic by the same field names. A name that one
        // type lacks fails at run time, when the prefab is made.
        dynamic p = popup;
        Transform t = popup.transform;
        p.secondContent = Scenes.Go("SecondContent", t, 0, -3, true).GetComponent<RectTransform>();
        p.headBg = Scenes.Ui<Image>("HeadBg", t);
        p.proporColor = Scenes.Go("ProporColor", t).AddComponent<SpriteRenderer>();
        p.highlight = Scenes.Go("Highlight", t).AddComponent<SpriteRenderer>();
        p.figure = Scenes.Go("Figure", t).AddComponent<SpriteRenderer>();
        UnityAction<GameObject>[] pick = picks(popup);
        // pick[0], pick[1] and pick[2] go, in order, to the proportion colour, highlight and
        // figure bars.
        RectTransform[] bars = { p.proporColorIcon = Bar("ProporIcon", t, pick[0]), p.highlightIcon = Bar("HighlightIcon", t, pick[1]), p.figureIcon = Bar("FigureIcon", t, pick[2]) };
        // Each tab shows its own bar. The lambda captures that iteration's bar.
        foreach (RectTransform bar in bars) Scenes.Ui<Button>("Tab" + bar.name, t).onClick.AddListener(() => p.ShowSecondBar(bar));
        Scenes.Ui<Button>("CloseBtn", t).onClick.AddListener(popup.Close);
        return popup.gameObject;
    }

    // Levels bought, the character kept (and hidden) by level 4, the level entered.
    SpriteRenderer Load()
    {
        Host.Start();
        Host.Buy(UnlockManager.all_level);
        GameObject kept = Scenes.Go("CharacterLevel4");
        UnityEngine.Object.DontDestroyOnLoad(kept);
        // The returned hair renderer lets the play-through check that this very layer ends up
        // under the level's character.
        SpriteRenderer hair = Scenes.Go("HairStyleLayer", kept.transform).AddComponent<SpriteRenderer>();
        Scenes.Go("Garland", kept.transform);
        BasePageManager.sharedData["CharacterLevel4"] = kept;
        kept.SetActive(false);
        Player.AddPrefab("MakeUpEyePopup", () => Popup<MakeUpEyePopup>(p => new UnityAction<GameObject>[] { p.ChangeEyeShadowProporColor, p.ChangeEyeShadowHighlight, p.ChangeEyeShadowFigure }));
        Player.AddPrefab("MakeUpMouthPopup", () => Popup<MakeUpMouthPopup>(p => new UnityAction<GameObject>[] { p.ChangeProporColor, p.ChangeHighlight, p.ChangeFigure }));
        // Map level 6 is set first, and Host.OnMap(6) at the end expects it unchanged.
        UnlockManager.instance.SetUnlockMapLevel(6);
        Enter(6, Build);
        return hair;
    }

    static void Drag(CollisionTriggerTool tool)
    {
        // Drags from the tool onto the centre of its only target, then waits four seconds.
        PrinceMakeUpTests.Drag(tool, tool.transform.position, tool.colliders[0].transform.position);
        Player.Run(4);
    }

    void Click(string path) => Player.Click(ui.transform.Find(path).gameObject);

    /// <summary>
    /// Null when no sprite is set, so unset renderers compare as null.
    /// </summary>
    static string Name(SpriteRenderer r) => r.sprite ? r.sprite.name : null;

    [Fact]
    public void PrincessIsMadeUpFromTheCarriedCharacterBackToTheMap()
    {
        SpriteRenderer hair = Load();
        // The level took over the carried hair layer, and neither slot h0 nor CharacterLevel4 is
        // found any more.
        Assert.Same(hair.transform, view.character.Find("HairStyleLayer"));
        Assert.Null(GameObject.Find("Character/princessLevel6/slots/h0"));
        Assert.Null(GameObject.Find("CharacterLevel4"));

        Drag(eyelash);
        // Eyelash_1 picks 2, giving jie_mao_2 on both eyes. Blusher_2 picks 3, giving sai_hong_3
        // on both cheeks.
        Click("Left_Anchor/SecondContent/Eyelash/Eyelash_1");
        Drag(blusher);
        Click("Left_Anchor/SecondContent/Blusher/Blusher_2");
        Assert.True(Name(view.rightEyelash) == "PrincessMakeUp/Eyelash/jie_mao_2.png" && Name(view.leftEyelash) == Name(view.rightEyelash));
        Assert.True(Name(view.leftBlusher) == "PrincessMakeUp/Blusher/sai_hong_3.png" && Name(view.rightBlusher) == Name(view.leftBlusher));

        Drag(shadow);
        MakeUpEyePopup eye = ui.GetComponentInChildren<MakeUpEyePopup>();
        // For each sub-bar, the test opens its tab and then picks icon 1, so figure2 and
        // highlight2 follow.
        foreach (string bar in new[] { "ProporIcon", "HighlightIcon", "FigureIcon" })
        {
            Player.Click(eye.transform.Find("Tab" + bar).gameObject);
            Player.Click(eye.secondContent.Find(bar + "/" + bar + "_1").gameObject);
        }
        Player.Click(eye.transform.Find("CloseBtn").gameObject);
        Player.Run(1);
        Assert.Equal("PrincessMakeUp/EyeShadow/Figure/figure2.png", Name(view.rightEyeShadowFigure));
        Assert.True(Name(view.leftEyeShadowHighlight) == "PrincessMakeUp/EyeShadow/Highlight/highlight2.png" && view.leftEyeShadowPropor.sprite);

        Drag(lipstick);
        MakeUpMouthPopup mouth = ui.GetComponentInChildren<MakeUpMouthPopup>();
        Player.Click(mouth.secondContent.Find("ProporIcon/ProporIcon_0").gameObject);
        Player.Click(mouth.transform.Find("CloseBtn").gameObject);
        Player.Run(1);
        // Four make-up finishes unlock the clothes tool.
        Assert.True(ui.isToolFinished("Lipstick") && ui.toolsFinishedCount == 4 && clothes.GetComponent<Image>().raycastTarget);

        Drag(clothes);
        // Dressing sets cloth_1 and leaves the skirt slot no longer found.
        Assert.True(Name(view.cloth) == "PrincessMakeUp/Clothes/cloth_1.png" && GameObject.Find("Character/princessLevel6/slots/skirt") == null);
        Click("Left_Anchor/SecondContent/Clothes/Clothes_2");
        Assert.Equal("PrincessMakeUp/Clothes/cloth_3.png", Name(view.cloth));
        Player.Run(1);
        Player.Click(ui.btnProgress.gameObject);
        Player.Run(3);
        Host.OnMap(6);
        Host.NoErrors();
    }

    [Fact]
    public void MakeUpPopupsClosedWithoutAPickChangeNothing()
    {
        Load();
        // Both face renderers get one known sprite first, so any change made on close would show.
        Sprite face = view.lipstickFigure.sprite = view.rightEyeShadowFigure.sprite = SpriteLoader.LoadSprite("PrincessMakeUp/Clothes/cloth_6.png");
        // The popups are opened directly, with no tool drag, and closed with nothing picked.
        BasePopUp[] popups = { BasePopUp.Show<MakeUpEyePopup>("MakeUpEyePopup", null), BasePopUp.Show<MakeUpMouthPopup>("MakeUpMouthPopup", null) };
        Player.Run(1);
        foreach (BasePopUp p in popups) p.Close();
        Player.Run(1);
        // Closing without a pick finishes no tool and leaves both sprites as set.
        Assert.True(ui.toolsFinishedCount == 0 && view.lipstickFigure.sprite == face && view.rightEyeShadowFigure.sprite == face);
    }

    [Fact]
    public void IconNumberPlusOneNamesTheFileTheLipsGetOnClose()
    {
        Load();
        MakeUpMouthPopup m = BasePopUp.Show<MakeUpMouthPopup>("MakeUpMouthPopup", null);
        Player.Run(1);
        // ProporIcon_0 becomes propor_color1 and FigureIcon_2 becomes figure3: the icon index plus
        // one. The lips get them once the popup closes.
        Player.Click(m.secondContent.Find("ProporIcon/ProporIcon_0").gameObject);
        Player.Click(m.transform.Find("TabFigureIcon").gameObject);
        Player.Click(m.secondContent.Find("FigureIcon/FigureIcon_2").gameObject);
        m.Close();
        Player.Run(1);
        Assert.Equal("PrincessMakeUp/Lipstick/ProporColor/propor_color1.png", Name(view.lipstickPropor));
        Assert.Equal("PrincessMakeUp/Lipstick/Figure/figure3.png", Name(view.lipstickFigure));
        Assert.True(ui.isToolFinished("Lipstick"));
    }
}
