/*
 * Runs the prince make-up level scene and keeps itself in the static Inatance. Init counts the
 * level entry and starts the view's preload. After loading, it shows the lock for LevelScenes[4]
 * and then the storyboard, and the UI appears only when that closes. Unlock hooks are passed on to
 * the UI controller.
 */
using UnityEngine;

public class PrinceMakeUpPageManager : GamePageManager
{
    public PrinceMakeUpUIController uiController;
    public PrinceMakeUpPageViewController pageViewController;

    public static PrinceMakeUpPageManager Inatance;
    private void Awake()
    {
        Inatance = this;
    }

    protected override void Init()
    {
        MapPageManager.lvInCount += 1;

        pageViewController.StartPreLoad();
    }

    protected override void OnLoadingRemoved()
    {
        ShowSceneLock(MyScenesConfigs.LevelScenes[4], delegate {
            StoryBoardPopup.ShowStoyBoard("Story/LevelStory/story5.png","Story/LevelStory/storyboard5.png",
                "Voice/Level5/storyboard5",6).onCloseEvent.AddListener(delegate {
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
}
