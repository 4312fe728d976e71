/*
 * Manages the hair-decoration level's second-level icon bars. All four start hidden on Awake, and
 * UnlockDecorations unlocks every icon button in them, inactive ones included. FinishTool finishes
 * whichever decoration tool owns the bar currently shown, and it is attached to the inherited
 * finishToolAction only while the component is enabled.
 */
using UnityEngine;
using DG.Tweening;

public class HairDecorationUIController : LevelUIController
{

    [Header("Icon Bar")]
    public RectTransform highlightIconsBar;  //髪挑二级菜单
    public RectTransform fringeIconsBar;  //刘海二级菜单
    public RectTransform hairBowIconsBar;  //发簪二级菜单
    public RectTransform hairTailIconsBar;//发尾二级菜单

    public BaseTool combTool;
    public BaseTool highlightTool;
    public BaseTool fringeTool;
    public BaseTool hairBowTool;
    public BaseTool hairTailTool;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removal in OnDisable so repeated enable cycles never add the handler
        // twice.
        finishToolAction += FinishTool;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        finishToolAction -= FinishTool;
    }

    protected override void Awake()
    {
        base.Awake();
        highlightIconsBar.gameObject.SetActive(false);
        fringeIconsBar.gameObject.SetActive(false);
        hairBowIconsBar.gameObject.SetActive(false);
        hairTailIconsBar.gameObject.SetActive(false);

    }

    /// <summary>
    /// 解锁装饰图标（装扮阶段）
    /// </summary>
    public void UnlockDecorations()
    {
        UnlockToolIcons(highlightIconsBar);
        UnlockToolIcons(fringeIconsBar);
        UnlockToolIcons(hairBowIconsBar);
        UnlockToolIcons(hairTailIconsBar);
    }

    private void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            // Passing true includes inactive children, so buttons in hidden bars are unlocked too.
            ToolIconButton[] iconButtons = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (ToolIconButton button in iconButtons)
            {
                button.Unlock(false);
            }
        }
    }

    private void FinishTool()
    {
        // The bar placed first under m_secondContent identifies the active tool; the comb tool is
        // not matched here.
        if (m_secondContent.GetChild(0) == highlightIconsBar)
        {
            highlightTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == fringeIconsBar)
        {
            fringeTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == hairBowIconsBar)
        {
            hairBowTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == hairTailIconsBar)
        {
            hairTailTool.FinishTool();
        }
    }
}
