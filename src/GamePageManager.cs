using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every page manager: preloads the scene's sprites, calls Init(), then OnLoadingRemoved()
/// once the Loading screen is gone. Uses Start/OnDestroy only; subclasses declare their own Awake.
/// </summary>
public class GamePageManager : BasePageManager
{
    public List<string> preloadSprites = new List<string>();

    // The action held back by the level lock until levels are bought.
    System.Action m_lockedAction;

    void Start()
    {
        foreach (string path in preloadSprites)
        {
            loadedSprite[path] = SpriteLoader.LoadSprite(path);
        }
        Messenger.AddListener("event_unlock_contents", OnContentsEvent);
        Messenger.AddListener("event_unlock_levels", OnLevelsEvent);

        Init();

        if (Loading.isLoading) StartCoroutine(WaitLoading());
        else OnLoadingRemoved();
    }

    IEnumerator WaitLoading()
    {
        while (Loading.isLoading) yield return null;
        OnLoadingRemoved();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_contents", OnContentsEvent);
        Messenger.RemoveListener("event_unlock_levels", OnLevelsEvent);
    }

    protected virtual void Init() { }
    protected virtual void OnLoadingRemoved() { }
    protected virtual void OnUnlockContents() { }
    protected virtual void OnUnlockLevels() { }

    void OnContentsEvent()
    {
        OnUnlockContents();
    }

    void OnLevelsEvent()
    {
        OnUnlockLevels();
        if (m_lockedAction != null && UnlockManager.instance.IsLevelsUnlocked())
        {
            System.Action action = m_lockedAction;
            m_lockedAction = null;
            action();
        }
    }

    /// <summary>
    /// Runs the action when the levels are owned; else opens the store and runs it only after the
    /// levels are bought. Closing the store unpaid goes back to the map.
    /// </summary>
    public void ShowSceneLock(string sceneName, System.Action action)
    {
        if (UnlockManager.instance.IsLevelsUnlocked())
        {
            action();
            return;
        }
        m_lockedAction = action;
        BasePopUp.Show<IapPopUp>("IapPopUp", transform).onCloseEvent.AddListener(() =>
        {
            if (m_lockedAction != null) Loading.Create("MapScene", 0.5f);
        });
    }
}
