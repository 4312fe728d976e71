// The tool framework's rules in a small level scene: tools A (hovering, its trigger point 1 right
// of the pointer), B and C (destroyed when dropped) in the first bar; tools = A, B; world
// targets Off (disabled) and On.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ToolRulesTests
{
    LevelUIController ui;
    CollisionTriggerTool a;
    BaseTool b, c;
    /// <summary>
    /// Collects the collider name from each hover event on A, in the order they fire.
    /// </summary>
    List<string> hovers = new List<string>();

    /// <summary>
    /// The field assignments run inside the "Tools" scene callback, so they are set only once
    /// LoadScene calls it. ShowUI then runs for one second of play time before any test acts.
    /// </summary>
    void Load()
    {
        Host.Start();
        Player.AddScene("Tools", () =>
        {
            ui = Host.LevelCanvas<LevelUIController>(3);
            Transform bar = ui.transform.Find("Left_Anchor/FirstBar");
            a = Host.Tool<CollisionTriggerTool>("A", bar, 0, 2);
            a.drager.triggerPos = Scenes.Go("Tip", a.transform, 1, 0, true).transform;
            b = Host.Tool<BaseTool>("B", bar, 0, 0);
            c = Host.Tool<BaseTool>("C", bar, 0, -2);
            c.drager.backEffect = UGUIDrag.DragBackEffect.Destroy;
            ui.tools = new[] { a, b };
            Host.Target("Off", null, 0, -2).enabled = false;
            a.colliders = new Collider2D[] { GameObject.Find("Off").GetComponent<Collider2D>(), Host.Target("On", null, 3, -4) };
            a.m_OnToolHover.AddListener(t => hovers.Add(t.currentCollider.name));
        });
        Player.AddScene("MapScene", () => Scenes.Go("Map"));
        Player.LoadScene("Tools");
        ui.StartCoroutine(ui.ShowUI());
        Player.Run(1);
    }

    /// <summary>
    /// Running one second after the drag lets drop handling and any tween back finish before the
    /// caller asserts.
    /// </summary>
    static void Drop(Component tool, float x, float y)
    {
        Host.DragTo(tool, new Vector3(x, y));
        Player.Run(1);
    }


    [Fact]
    public void HoverOnlyOverAnEnabledTargetUnderTheTriggerPoint()
    {
        Load();
        // The trigger point sits 1 to the right of the drop point. Here it lands at (0,-2), on the
        // disabled Off; the next drop puts it at (4,-4), beside On at (3,-4). Only the drop at
        // (2,-4) puts it at (3,-4).
        Drop(a, -1, -2);
        Drop(a, 3, -4);
        Assert.Empty(hovers);
        Drop(a, 2, -4);
        Assert.NotEmpty(hovers);
        Assert.All(hovers, h => Assert.Equal("On", h));
        Host.NoErrors();
    }

    [Fact]
    public void DroppedToolTweensBackOrIsDestroyed()
    {
        Load();
        int over = 0;
        // moved starts at home, so reading zero afterwards shows the move action fired with the
        // drop point.
        Vector3 home = b.transform.position, moved = home;
        b.drager.OnDragTargetMoveAction += d => moved = d.dragTarget.position;
        b.drager.OnTweenOverAction += d => over++;
        c.drager.OnTweenOverAction += d => over += 10;
        Drop(b, 0, 0);
        Assert.Equal(Vector3.zero, moved);
        Assert.Equal(home, b.transform.position);
        // C uses the Destroy back effect. Unity's == reports it as null once it is destroyed,
        // after half a second.
        Host.DragTo(c, Vector3.zero);
        Player.Run(0.5f);
        Assert.True(c == null);
        Player.Run(0.5f);
        // B adds 1 and C adds 10, so 11 means each tween-over action fired exactly once.
        Assert.Equal(11, over);
        Host.NoErrors();
    }

    // Each tool counts once; btnProgress comes in only with every tool of tools finished, and its
    // tap ends the level once: the next map level unlocked, back to the map.
    [Fact]
    public void ToolsFinishOnceAndProgressEndsTheLevelOnce()
    {
        Load();
        UnlockManager.currentLv = 2;
        int finished = 0, done = 0;
        a.m_OnToolFinish.AddListener(() => finished++);
        ui.finishLevelAction += () => done++;
        // C is not in ui.tools yet still raises the count to 2, while B being unfinished keeps
        // btnProgress at x 200.
        a.FinishTool();
        a.FinishTool();
        c.FinishTool();
        Player.Run(1);
        Assert.Equal(1, finished);
        Assert.Equal(2, ui.toolsFinishedCount);
        Assert.Equal(200, ui.btnProgress.anchoredPosition.x);
        b.FinishTool();
        Player.Run(1);
        Assert.True(ui.isToolFinished("B"));
        Assert.Equal(6, ui.btnProgress.anchoredPosition.x, 3);
        Player.Click(ui.btnProgress.gameObject);
        // A second level-done request after the click must not raise done past 1.
        ui.DelayLevelDone(0);
        Player.Run(3);
        Assert.Equal(1, done);
        // Level 3 is currentLv 2 plus one, and sharedData holds the same value.
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(3, BasePageManager.sharedData["UnlockedMap"]);
        Assert.NotNull(GameObject.Find("Map"));
        Host.NoErrors();
    }
}
