/*
 * Drives the hair-restore level page. Awake publishes the instance as a static so popups can reach
 * uiController. Init bumps the level-entry count and prepares the view. After loading, the
 * storyboard is shown, its caption image changes after 9 s, and the level UI starts when the
 * storyboard closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class HairRestorePageManager : GamePageManager {

    public HairRestorePageViewController pageViewController;
    public HairRestoreUIController uiController;
 
    public static HairRestorePageManager Instance;

    private StoryBoardPopup storyBoard;

    void Awake()
    {
        Instance = this;
    }
    
    protected override void Init()
    {
        MapPageManager.lvInCount++;
        pageViewController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ShowSceneLock(MyScenesConfigs.LevelScenes[1], () =>
        {
            storyBoard = StoryBoardPopup.ShowStoyBoard("Story/LevelStory/story2.png","Story/LevelStory/storyboard2.png","Voice/Level2/storyboard2",14.5f);

            storyBoard.onCloseEvent.AddListener(()=>{
                uiController.StartCoroutine(uiController.ShowUI());
            });

            StartCoroutine(ChangeText());
        });
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    IEnumerator ChangeText()
    {
        yield return new WaitForSeconds(9);
        // The storyboard may be closed before the 9 s pass, in which case the caption swap is
        // skipped.
        if (!storyBoard.isClosed)
        {
            storyBoard.ChangeTxt("Story/LevelStory/storyboard2_1.png");
        }
    }
}
