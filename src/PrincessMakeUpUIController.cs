/*
 * Holds the level's icon bars and tools. On enable it registers FinishTool with the shared
 * finishToolAction. FinishTool finishes whichever of the blusher, eyelash or clothes tools owns
 * the bar currently shown in m_secondContent.
 */
using UnityEngine;
using DG.Tweening;

public class PrincessMakeUpUIController : LevelUIController {
	public RectTransform blusherIconsBar;
	public RectTransform eyelashIconsBar;
	public RectTransform clothesIconsBar;

	public BaseTool blusherTool;
	public BaseTool eyeShadowTool;
	public BaseTool eyelashTool;
	public BaseTool liptickTool;
	public BaseTool clothesTool;

	protected override void OnEnable() {
		base.OnEnable();
		// Subscribing here and unsubscribing in OnDisable keeps exactly one registration across
		// enable cycles.
		finishToolAction += FinishTool;
	}

	protected override void OnDisable() {
		base.OnDisable();
		finishToolAction -= FinishTool;
	}
	
	public void UnlockDecorations() {
		UnlockToolIcons(blusherIconsBar);
		UnlockToolIcons(eyelashIconsBar);
		UnlockToolIcons(clothesIconsBar);
	}

	private void UnlockToolIcons(Transform icons) {
		if(icons) {
			// Passing true also unlocks buttons on bars that are hidden at the moment.
			ToolIconButton[] buttons = icons.GetComponentsInChildren<ToolIconButton>(true);
			foreach(var b in buttons) {
				b.Unlock(false);
			}
		}
	}

	public void ClothesToolEnable() {
		// Only when the fifth tool is reached does this run: it whitens the last progress mark and
		// lets the last tool receive clicks.
		if(toolsFinishedCount == 4) {
			// 最后一个关卡完成颜色
			var jindu = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<UnityEngine.UI.Image>();
			jindu[jindu.Length-1].color = Color.white;

			tools[tools.Length-1].GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
			tools[tools.Length-1].transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.white;
		}
	}

	private void FinishTool() {
		// Eye shadow and lipstick are not matched here, because their popups finish those tools
		// when they close.
		if(m_secondContent.GetChild(0) == blusherIconsBar) {
			blusherTool.FinishTool();
		} else if(m_secondContent.GetChild(0) == eyelashIconsBar) {
			eyelashTool.FinishTool();
		} else if(m_secondContent.GetChild(0) == clothesIconsBar) {
			clothesTool.FinishTool();
		}
	}
}
