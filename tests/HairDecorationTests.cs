// Level 3, hair decoration: its scene and popups as the editor holds them, the
// play-through and its rules.
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Type = HairDecorationPageViewController.HairType;

/// <summary>
/// Builds level 3 by registering the map scene, the hair style and hair knit popups and the
/// HairDecorationScene with Player, then drives them with Host and Player input. In the
/// play-through, clicking a style icon is followed by the knit popup, whose comb strokes set the
/// hair style. The view then picks highlight, fringe, bow and tail sprites by icon number, and it
/// picks the bow and tail files by braid type as well. The first test plays through to the map and
/// checks the character kept for level 4. The second calls the view's change methods directly to
/// check which sprites are loaded.
/// </summary>
public class HairDecorationTests
{
    static HairDecorationPageViewController View => HairDecorationPageManager.Instance.pageViewController;
    static HairDecorationUIController Ui => HairDecorationPageManager.Instance.uicontroller;
    static Vector3 Head => GameObject.Find("Head").transform.position;

    // The level, its popups and a bare map; the levels bought; played to the level's UI.
    static void Play()
    {
        Host.Start();
        Host.Buy(UnlockManager.all_level);
        Player.AddScene("MapScene", () => Scenes.Canvas());
        Player.AddPrefab("HairStylePopup", () =>
        {
            var p = Scenes.Ui<HairStylePopup>("HairStylePopup");
            p.hair = Scenes.Go("Hair", p.transform, 0, 0, true).transform;
            p.hairs = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                // Icons Hair1 to Hair4 sit at x -3, -1, 1 and 3 (i * 2 - 3) and start at scale
                // zero; icon is declared inside the loop, so each click passes its own transform.
                Transform icon = (p.hairs[i] = Scenes.Ui<Image>("Hair" + (i + 1), p.hair, i * 2 - 3)).transform;
                icon.localScale = Vector3.zero;
                icon.gameObject.AddComponent<ToolIconButton>().m_OnClick.AddListener(_ => p.OnClickHairIcon(icon));
            }
            return p.gameObject;
        });
        Player.AddPrefab("HairKnitPopup", () =>
        {
            var p = Scenes.Ui<HairKnitPopup>("HairKnitPopup");
            p.preloadSprites.Add("HairDecoration/shutou/shu_tou1.png");
            var hair = Host.Target("Hair", p.transform, 0, 0, 3);
            p.hair = hair.GetComponent<SpriteRenderer>();
            var comb = Host.Tool<CollisionTriggerTool>("Comb", p.transform, 5, 0);
            comb.colliders = new Collider2D[] { hair };
            comb.m_OnToolHover.AddListener(p.OnHoverHair);
            comb.gameObject.SetActive(false); p.tool = comb.transform;
            return p.gameObject;
        });
        Player.AddScene("HairDecorationScene", () =>
        {
            var ui = Host.LevelCanvas<HairDecorationUIController>(5);
            var page = Scenes.Go("HairDecorationPage").AddComponent<HairDecorationPageManager>();
            var view = page.pageViewController = Scenes.Go("View").AddComponent<HairDecorationPageViewController>();
            page.uicontroller = ui;
            var c = view.character = Scenes.Go("Character", view.transform).transform;
            var princess = view.skeletonAnimation = Scenes.Go("PrincessLevel3", c).AddComponent<SkeletonAnimation>();
            princess.animations["stand"] = 2;
            princess.slots.AddRange(new[] { "h0", "h1", "h2", "h3" });
            SpriteRenderer Part(string n) => Scenes.Go(n, c).AddComponent<SpriteRenderer>();
            ParticleSystem Fx(string n) => Scenes.Go(n, view.transform).AddComponent<ParticleSystem>();
            view.hairStyle = Part("HairStyle"); view.highlight = Part("Highlight"); view.fringe = Part("Fringe");
            view.hairBow = Part("HairBow"); view.hairTail = Part("HairTail");
            view.singleBraidReplaceParticle = Fx("Fx1"); view.doubleBraidReplaceParticle = Fx("Fx2");
            view.singleTailReplaceParticle = Fx("Fx3"); view.doubleTailReplaceParticle = Fx("Fx4");
            view.FringeReplaceParticle = Fx("Fx5");
            var head = Host.Target("Head", c, 0, 1, 2);
            string[] names = { "Comb", "Highlight", "Fringe", "HairBow", "HairTail" };
            UnityAction<CollisionTriggerTool>[] hovers = { view.OnHoverComb, view.OnHoverHighlight, view.OnHoverFringe, view.OnHoverHairBow, view.OnHoverHairTail };
            // picks is parallel to names; the comb and fringe have none, and the fringe's icons
            // get a lambda that calls ChangeFringe with the icon's number instead.
            UnityAction<GameObject>[] picks = { null, view.ChangeHighlight, null, view.ChangeHairBow, view.ChangeHairTail };
            var t = ui.tools = new BaseTool[5];
            var bars = new RectTransform[5];
            for (int i = 0; i < 5; i++)
            {
                // Every tool but the comb starts locked.
                var tool = Host.Tool<CollisionTriggerTool>(names[i], ui.transform.Find("Left_Anchor/FirstBar"), 0, 3 - i * 1.5f, i > 0);
                t[i] = tool;
                tool.colliders = new Collider2D[] { head };
                tool.m_OnToolHover.AddListener(hovers[i]);
                if (i == 0) continue;
                var bar = bars[i] = Scenes.Go(names[i] + "Bar", ui.transform, 0, 0, true).GetComponent<RectTransform>();
                // Only the fringe, bow and tail show their bar from this hover; the highlight gets
                // no such listener, and the first test waits 8 seconds after its drag instead of
                // 1.
                if (i > 1) tool.m_OnToolHover.AddListener(_ => ui.ShowSecondBar(bar));
                for (int k = 0; k < 3; k++)
                {
                    int n = k + 1; // the fringe icons call ChangeFringe with their number
                    // For the other tools the pick receives the icon's GameObject, so clicking
                    // icon_2 gives sprite 3 for every part, as the first test checks.
                    Scenes.Ui<Image>("icon_" + k, bar, 0, k).gameObject.AddComponent<ToolIconButton>().m_OnClick.AddListener(picks[i] ?? (_ => view.ChangeFringe(n)));
                }
            }
            ui.combTool = t[0]; ui.highlightTool = t[1]; ui.fringeTool = t[2]; ui.hairBowTool = t[3]; ui.hairTailTool = t[4];
            ui.highlightIconsBar = bars[1]; ui.fringeIconsBar = bars[2]; ui.hairBowIconsBar = bars[3]; ui.hairTailIconsBar = bars[4];
        });
        Player.LoadScene("HairDecorationScene");
        Player.Run(11.5f);
    }

    [Fact]
    public void StyleBraidAndDecorationsThenTheCharacterIsKeptForLevel4()
    {
        Play();
        UnlockManager.currentLv = 3;
        var view = View; var ui = Ui;
        Host.DragTo(ui.combTool, Head);
        Player.Run(4);
        Player.Click(GameObject.Find("Hair2"));
        Player.Run(3);
        // The braid: 210 strokes over the hair, three steps of 70.
        var knit = GameObject.Find("HairKnitPopup(Clone)").GetComponent<HairKnitPopup>();
        Vector2 at = Host.Screen(knit.hair.transform.position);
        // A one-pixel drag over 210 frames keeps the comb on the hair for all 210 strokes.
        Player.Drag(knit.tool.gameObject, at, at + new Vector2(1, 0), 210);
        Player.Run(2);
        // The style follows the icon clicked, Hair2, and the skeleton's h0 slot is expected hidden
        // once a style is worn.
        Assert.Equal("HairDecoration/hair/hair2.png", view.hairStyle.sprite.name);
        Assert.False(view.skeletonAnimation.skeleton.FindSlot("h0").Visible);

        SpriteRenderer[] parts = { null, view.highlight, view.fringe, view.hairBow, view.hairTail };
        // These are the paths for style 2, a double braid: highlight, bow and tail carry the
        // hair2_ prefix, and the fringe does not.
        string[] paths = { null, "tiaoran/hair2_tiao", "liuhai/liu_hai", "fashi/hair2_fa_shi", "fawei/hair2_fa_wei" };
        for (int i = 1; i < 5; i++)
        {
            Host.DragTo(ui.tools[i], Head);
            Player.Run(i == 1 ? 8 : 1);
            Assert.Equal("HairDecoration/" + paths[i] + "1.png", parts[i].sprite.name);
            Player.Click(ui.transform.Find("Left_Anchor/SecondContent").GetChild(0).GetChild(2).gameObject);
            Assert.Equal("HairDecoration/" + paths[i] + "3.png", parts[i].sprite.name);
            // The comb plus i tools are finished: 2 after the highlight and 5 after the tail.
            Assert.Equal(i + 1, ui.toolsFinishedCount);
        }
        Player.Run(1);
        Player.Click(ui.btnProgress.gameObject);
        Player.Run(2.5f);
        Host.OnMap(4);
        // The character kept under CharacterLevel3 still wears the hair2 style.
        var kept = (GameObject)BasePageManager.sharedData["CharacterLevel3"];
        Assert.Equal("HairDecoration/hair/hair2.png", kept.transform.Find("HairStyle").GetComponent<SpriteRenderer>().sprite.name);
        Host.NoErrors();
    }

    // An icon "..._n" picks sprite n + 1 and the one shown is not loaded again; styles 1, 3 and 4 are
    // single braids, 2 a double one, others keep the type; bow and tail are named by the braid
    // type, so only a change of type loads them again.
    [Fact]
    public void IconIndexAndBraidTypeChoosePartsAndOnlyATypeChangeReloadsBowAndTail()
    {
        Play();
        var view = View;
        Host.DragTo(Ui.combTool, Head);
        Player.Run(3);
        // The assignment sets the style index and passes 1 to ChangeHairStyle in one step.
        view.ChangeHairStyle(view.currentHairStyleIndex = 1);
        Assert.Equal(Type.SingleBraid, view.hairType);
        // A highlight and a bow shown by their tools follow a change of style.
        Host.DragTo(Ui.tools[1], Head);
        Player.Run(4);
        Host.DragTo(Ui.tools[3], Head);
        // Style 2 is a double braid, so both parts shown so far switch to their hair2_ files with
        // sprite 1.
        view.ChangeHairStyle(view.currentHairStyleIndex = 2);
        Assert.Equal("HairDecoration/tiaoran/hair2_tiao1.png", view.highlight.sprite.name);
        Assert.Equal("HairDecoration/fashi/hair2_fa_shi1.png", view.hairBow.sprite.name);
        // From here on the style changes without setting currentHairStyleIndex.
        view.ChangeHairStyle(1);
        // bow_1 picks sprite 2, named without the hair2_ prefix for a single braid (fa_shi2), and
        // tail_0 picks sprite 1.
        view.ChangeHairBow(new GameObject("bow_1"));
        view.ChangeHairTail(new GameObject("tail_0"));
        Sprite bow = view.hairBow.sprite;
        Assert.Equal("HairDecoration/fashi/fa_shi2.png", bow.name);
        // icon_1 asks for the sprite 2 already shown, and style 4 is again a single braid, so the
        // same Sprite object must remain.
        view.ChangeHairBow(new GameObject("icon_1"));
        view.ChangeHairStyle(4);
        Assert.Same(bow, view.hairBow.sprite);
        // A change to a double braid reloads the bow and tail under hair2_ and keeps the chosen
        // numbers, 2 and 1.
        view.ChangeHairStyle(2);
        Assert.Equal(Type.DoubleBraid, view.hairType);
        Assert.Equal("HairDecoration/fashi/hair2_fa_shi2.png", view.hairBow.sprite.name);
        Assert.Equal("HairDecoration/fawei/hair2_fa_wei1.png", view.hairTail.sprite.name);
        // Style 5 is none of 1 to 4, so the type stays DoubleBraid.
        view.ChangeHairStyle(5);
        Assert.Equal(Type.DoubleBraid, view.hairType);
    }
}
