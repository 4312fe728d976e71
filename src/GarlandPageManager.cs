/*
 * Runs the garland level scene and keeps itself in the static Instance. Init counts the level
 * entry, merges the character carried from level 3 and subscribes FinishLevel. After loading, it
 * shows the lock for LevelScenes[3] and then the storyboard, and the UI appears only when that
 * closes. On finish the character survives scene loads under "CharacterLevel4".
 */
using UnityEngine;

public class GarlandPageManager : GamePageManager
{
    public GarlandPageViewController pageViewController;
    public GarlandUIController uiController;

    public static GarlandPageManager Instance;
    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        // Increased every time Init runs.
        MapPageManager.lvInCount += 1;

        pageViewController.InitCharacter();

        uiController.finishLevelAction += FinishLevel;
    }

    protected override void OnLoadingRemoved()
    {
        ShowSceneLock(MyScenesConfigs.LevelScenes[ 3], delegate { 
            StoryBoardPopup.ShowStoyBoard("Story/LevelStory/story4.png", "Story/LevelStory/storyboard4.png",
                "Voice/Level4/storyboard4", 9.5f).onCloseEvent.AddListener(delegate { 
                uiController.StartCoroutine(uiController.ShowUI());
            });
        });
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockDecorations();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    private void FinishLevel()
    {
        // Unparented first, because DontDestroyOnLoad applies only to root objects.
        pageViewController.character.parent = null;
        DontDestroyOnLoad(pageViewController.character.gameObject);
        BasePageManager.sharedData["CharacterLevel4"] = pageViewController.character.gameObject;
    }

    void OnDisable()
    {
        // The kept character is hidden when this scene goes away, but it stays referenced in
        // sharedData.
        pageViewController.character.gameObject.SetActive(false);
        uiController.finishLevelAction -= FinishLevel;
    }
}
