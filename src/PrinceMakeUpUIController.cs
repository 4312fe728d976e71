/*
 * Level UI for the prince make-up scene. When the soap tool is done it switches to the face towel,
 * and it unlocks the clothes icons. Every finishToolAction credits the cloth tool. ClothToolEnable
 * opens the final tool and the cloth collider once five tools are finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrinceMakeUpUIController : LevelUIController
{
    public Transform soapTool;
    public Transform faceTowelTool;
    public BaseTool tieTool;
    public Transform clothTool;

    public RectTransform clothesIconsBar;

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

    public void SoapToolFinish()
    {
        // The towel tool appears only after the soap is done.
        soapTool.gameObject.SetActive(false);
        faceTowelTool.gameObject.SetActive(true);
    }

    public void UnlockDecorations()
    {
        UnlockToolIcons(clothesIconsBar);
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

    public void ClothToolEnable()
    {
        // Only at exactly five; any other count changes nothing.
        if (toolsFinishedCount == 5)
        {
            Image[] fImage = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<Image>();
            fImage[fImage.Length - 1].color = Color.white;         
            tools[tools.Length - 1].GetComponent<Image>().raycastTarget = true;
            tools[tools.Length - 1].transform.GetChild(0).GetComponent<Image>().color = Color.white;
            // Cloth hovers become possible only after its Collider2D is enabled here.
            PrinceMakeUpPageManager.Inatance.pageViewController.cloth.GetComponent<Collider2D>().enabled = true;
        }
    }

    private void FinishTool()
    {
        // Credits the cloth tool on every finishToolAction, whichever tool raised it.
        clothTool.GetComponent<BaseTool>().FinishTool();
    }
}
