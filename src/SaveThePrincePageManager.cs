/*
 * Holds the level's view and UI controllers behind a static Instance set in Awake, which the
 * popups reach. Init counts a level entry and initializes the view. Closing the story board starts
 * ShowUI as a coroutine on the UI controller.
 */
using UnityEngine;
using UnityEngine.Events;

public class SaveThePrincePageManager : GamePageManager
{
    public SaveThePrincePageViewControoler pageViewController;
    public SaveThePrinceUIController uiController;

    public static SaveThePrincePageManager Instance;
    private void Awake()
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
        // story board
        StoryBoardPopup.ShowStoyBoard("Story/LevelStory/story1.png", "Story/LevelStory/storyboard1.png", "Voice/Level1/storyboard1", 9.5f).onCloseEvent.AddListener(()=> 
        {
            uiController.StartCoroutine(uiController.ShowUI());
        });
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }
}
