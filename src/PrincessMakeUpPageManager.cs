/*
 * Runs the princess make-up level. Awake publishes the static Instance that popups and tools use.
 * Init swaps in the carried-over character. After loading, a scene lock and then a storyboard play
 * before the UI is shown.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

public class PrincessMakeUpPageManager : GamePageManager {
	public PrincessMakeUpPageViewController pageViewController;
	public PrincessMakeUpUIController uiController;

	public static PrincessMakeUpPageManager Instance;

	private void Awake()
	{
		// Set in Awake so other objects can reach the controllers before Init runs.
		Instance = this;
	}

	protected override void Init() {
		MapPageManager.lvInCount ++;
		// 影子替换主角角色
		pageViewController.InitCharacter();
	}

	protected override void OnLoadingRemoved() {
		this.ShowSceneLock(MyScenesConfigs.LevelScenes[5], () =>
		{
			StoryBoardPopup.ShowStoyBoard("Story/LevelStory/story6.png", "Story/LevelStory/storyboard6.png", "Voice/Level6/storyboard6", 7.8f).onCloseEvent.AddListener(delegate ()
			{
				// The coroutine runs on uiController, so it is tied to that object's lifetime
				// rather than this manager's.
				uiController.StartCoroutine(uiController.ShowUI());
			});
		});
	}

	protected override void OnUnlockContents() {
		uiController.UnlockDecorations();
	}

	protected override void OnUnlockLevels() {
		uiController.UnlockLevels();
	}
}
