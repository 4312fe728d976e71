/*
 * Switches tool visibility as level steps finish. For the towel, magic medicine and curly steps,
 * it also whitens a finish sign and re-enables one tool's raycast and child image colour.
 */
using UnityEngine;

public class HairRestoreUIController : LevelUIController {

	public Transform shampooTool;
	public Transform showerTool;
	public Transform towelTool;
	public Transform magicBottleTool;
	public Transform magicMedicineTool;
	public Transform emptyBowTool;
	public Transform fullBowTool;

	/// <summary>
	/// The shower tool replaces the finished shampoo tool.
	/// </summary>
	public void ShampooToolFinish()
	{
		shampooTool.gameObject.SetActive(false);
		showerTool.gameObject.SetActive(true);
	}

	public void TowelToolFinish()
	{
		// Sign images are found by scene path and picked by child-order index, so the path and the
		// order of Circle's children must match the scene. Indices 2, 3 and 4 mark the towel,
		// medicine and curly steps.
		UnityEngine.UI.Image[] finishSignImgs = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<UnityEngine.UI.Image>();
		finishSignImgs[2].color = Color.white;
		// tools comes from LevelUIController; turning raycastTarget back on lets tools[3] take
		// input again.
		tools[3].GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
		tools[3].transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.white;

	}

	public void MagicBottleToolFinish()
	{
		magicBottleTool.GetComponent<BaseTool>().FinishTool();
		magicBottleTool.gameObject.SetActive(false);
		magicMedicineTool.gameObject.SetActive(true);
	}

	public void MagicMedicineToolFinish()
	{
		magicBottleTool.gameObject.SetActive(true);
		magicMedicineTool.gameObject.SetActive(false);
		// Puts the medicine tool's image back to its cached default sprite.
		magicMedicineTool.GetComponent<CollisionTriggerTool>().tool_default_Image.sprite = magicMedicineTool.GetComponent<CollisionTriggerTool>().cacheDefaultSprite;

		UnityEngine.UI.Image[] finishSignImgs = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<UnityEngine.UI.Image>();
		finishSignImgs[3].color = Color.white;
		tools[5].GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
		tools[5].transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.white;
	}

	public void CurlyToolFinish()
	{
		UnityEngine.UI.Image[] finishSignImgs = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<UnityEngine.UI.Image>();
		finishSignImgs[4].color = Color.white;
		tools[6].GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
		tools[6].transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.white;
		// For tools[6] both the first and second child images are whitened, unlike the single
		// child for the other two steps.
		tools[6].transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().color = Color.white;
	}
}
