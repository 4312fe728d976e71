/*
 * Level UI for the garland scene, holding tool references and decoration icon bars.
 * UnlockDecorations unlocks every icon button in the three bars, inactive ones included. While
 * enabled it listens to finishToolAction and credits the decoration tool whose bar is shown first
 * under m_secondContent. After four finished tools it opens the last tool.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarlandUIController : LevelUIController
{
    public BaseTool branchTool;
    public BaseTool bigFlowerTool;
    public BaseTool smallFlowerTool;
    public BaseTool leafTool;
    public BaseTool butterflyTool;

    [Header("Icon Bar")]
    public RectTransform bigFlowerIconsBar;
    public RectTransform smallFlowerIconsBar;
    public RectTransform leafIconsBar;

    protected override void OnEnable()
    {
        base.OnEnable();
        finishToolAction += FinishTool;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        finishToolAction -= FinishTool;
    }

    public void UnlockDecorations()
    {
        UnlockToolIcons(bigFlowerIconsBar);
        UnlockToolIcons(smallFlowerIconsBar);
        UnlockToolIcons(leafIconsBar);
    }

    private void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            ToolIconButton[] iconButtons = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (ToolIconButton iconButton in iconButtons)
            {
                iconButton.Unlock(false);
            }
        }
    }

    private void FinishTool()
    {
        // The first child of m_secondContent decides which decoration tool gets the finish. If
        // none of the bars is there, no tool is finished, but the count check below still runs.
        if (m_secondContent.GetChild(0) == bigFlowerIconsBar)
        {
            bigFlowerTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == smallFlowerIconsBar)
        {
            smallFlowerTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == leafIconsBar)
        {
            leafTool.FinishTool();
        }

        // Only at exactly four: the last progress image turns white, and the last entry of tools
        // becomes clickable with a white icon.
        if (toolsFinishedCount == 4)
        {
            Image[] fImage = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<Image>();
            fImage[fImage.Length - 1].color = Color.white;
            tools[tools.Length - 1].GetComponent<Image>().raycastTarget = true;
            tools[tools.Length - 1].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }
    }
}
