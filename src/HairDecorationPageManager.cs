/*
 * Runs the hair-decoration level page: it wires the UI controller's finish event, forwards unlocks
 * to the UI controller, and after loading shows the scene lock and a storyboard before starting
 * the UI. On finish the character object is kept alive across scene loads and passed on through
 * sharedData.
 */
using UnityEngine;

public class HairDecorationPageManager : GamePageManager
{
    public HairDecorationUIController uicontroller;
    public HairDecorationPageViewController pageViewController;

    /// <summary>
    /// Assigned in Awake; each new instance overwrites it.
    /// </summary>
    public static HairDecorationPageManager Instance;
    void Awake()
    {
        Instance = this;
    }
    protected override void Init()
    {
        MapPageManager.lvInCount++;
        pageViewController.InitSkeletonAnimation();
        uicontroller.finishLevelAction += FinishLevel;
    }

    protected override void OnUnlockContents()
    {
        uicontroller.UnlockDecorations();
    }

    protected override void OnUnlockLevels()
    {
        uicontroller.UnlockLevels();
    }
  

    protected override void OnLoadingRemoved()
    {
        ShowSceneLock(MyScenesConfigs.LevelScenes[2], () =>
        {
            StoryBoardPopup.ShowStoyBoard("Story/LevelStory/story3.png", "Story/LevelStory/storyboard3.png", "Voice/Level3/storyboard3",9).onCloseEvent.AddListener(() =>
            {
                uicontroller.StartCoroutine(uicontroller.ShowUI());
            });
        });
    }
    void FinishLevel()
    {
        // DontDestroyOnLoad applies to root objects, so the character is unparented first.
        pageViewController.character.parent = null;
        Object.DontDestroyOnLoad(pageViewController.character.gameObject);
        sharedData["CharacterLevel3"] = pageViewController.character.gameObject;
    }
    private void OnDisable()
    {
        pageViewController.character.gameObject.SetActive(false);
        uicontroller.finishLevelAction -= FinishLevel;
    }
}
