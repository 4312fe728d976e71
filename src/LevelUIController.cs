using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The level's canvas UI (on the root Canvas): the map, more-games and progress buttons, the first
/// tool bar (Left_Anchor/FirstBar) and the content that second bars are shown in
/// (Left_Anchor/SecondContent). Counts the finished tools; when every one of tools is finished,
/// btnProgress comes in and a tap on it ends the level.
/// </summary>
public class LevelUIController : MonoBehaviour
{
    // The first bar, in order.
    public BaseTool[] tools = new BaseTool[0];
    public RectTransform btnMap;
    public RectTransform btnMoreGame;
    public RectTransform btnProgress;
    [HideInInspector] public int toolsFinishedCount;

    // An icon of the open second bar was picked.
    public System.Action finishToolAction;
    // The level is done, before the map loads.
    public System.Action finishLevelAction;

    protected Transform m_secondContent;

    Transform m_firstBar;
    Vector3 m_firstBarPos;
    Vector2 m_mapPos, m_moreGamePos, m_progressPos;
    Vector3[] m_toolScales;
    readonly List<BaseTool> m_finishedTools = new List<BaseTool>();
    readonly List<string> m_finishedNames = new List<string>();
    bool m_progressShown;
    bool m_levelDone;

    protected virtual void Awake()
    {
        m_firstBar = transform.Find("Left_Anchor/FirstBar");
        m_secondContent = transform.Find("Left_Anchor/SecondContent");

        // Everything starts out of sight; ShowUI brings it in.
        if (btnMap)
        {
            m_mapPos = btnMap.anchoredPosition;
            btnMap.anchoredPosition = new Vector2(m_mapPos.x, 200);
            EventTriggerListener.Get(btnMap.gameObject).OnClick += OnMapClick;
        }
        if (btnMoreGame)
        {
            m_moreGamePos = btnMoreGame.anchoredPosition;
            btnMoreGame.anchoredPosition = new Vector2(m_moreGamePos.x, 200);
        }
        if (btnProgress)
        {
            m_progressPos = btnProgress.anchoredPosition;
            btnProgress.anchoredPosition = new Vector2(200, m_progressPos.y);
            EventTriggerListener.Get(btnProgress.gameObject).OnClick += OnProgressClick;
        }
        if (m_firstBar)
        {
            m_firstBarPos = m_firstBar.localPosition;
            m_firstBar.localPosition = m_firstBarPos + Vector3.left * 300;
        }
        m_toolScales = new Vector3[tools.Length];
        for (int i = 0; i < tools.Length; i++)
        {
            m_toolScales[i] = tools[i].transform.localScale;
            tools[i].transform.localScale = Vector3.zero;
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    // The buttons and the first bar come in, then the tools pop in one by one.
    public IEnumerator ShowUI()
    {
        if (btnMap) btnMap.DOAnchorPosY(m_mapPos.y, 0.5f).SetEase(Ease.OutBack);
        if (btnMoreGame) btnMoreGame.DOAnchorPosY(m_moreGamePos.y, 0.5f).SetEase(Ease.OutBack);
        if (m_firstBar) m_firstBar.DOLocalMove(m_firstBarPos, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < tools.Length; i++)
        {
            tools[i].transform.DOScale(m_toolScales[i], 0.3f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void HideFirstBar()
    {
        if (m_firstBar) m_firstBar.DOLocalMove(m_firstBarPos + Vector3.left * 300, 0.5f);
    }

    /// <summary>
    /// Moves the bar into the second content, parking the bar shown before under the canvas,
    /// hidden, so the open bar is always child 0.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        while (m_secondContent.childCount > 0)
        {
            Transform preBar = m_secondContent.GetChild(0);
            preBar.SetParent(transform);
            preBar.gameObject.SetActive(false);
        }
        bar.gameObject.SetActive(true);
        bar.SetParent(m_secondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        bar.DOKill();
        bar.DOAnchorPosX(0, 1f).SetDelay(0.1f).SetEase(Ease.InOutBack);
    }

    // Called once per tool by BaseTool.FinishTool.
    internal void AddFinishedTool(BaseTool tool)
    {
        toolsFinishedCount++;
        m_finishedTools.Add(tool);
        m_finishedNames.Add(tool.name);
        if (!m_progressShown && btnProgress && tools.Length > 0
            && System.Array.TrueForAll(tools, t => m_finishedTools.Contains(t)))
        {
            m_progressShown = true;
            btnProgress.DOAnchorPosX(m_progressPos.x, 0.5f).SetEase(Ease.OutBack);
        }
    }

    public bool isToolFinished(string name)
    {
        return m_finishedNames.Contains(name);
    }

    // Levels bought: nothing in the level UI waits for them (GamePageManager lifts the scene lock).
    public void UnlockLevels()
    {
    }

    /// <summary>
    /// Once: after the seconds, unlocks the next map level (noted in "UnlockedMap" when new),
    /// raises finishLevelAction and goes back to the map.
    /// </summary>
    public void DelayLevelDone(float seconds)
    {
        if (m_levelDone) return;
        m_levelDone = true;
        StartCoroutine(LevelDone(seconds));
    }

    IEnumerator LevelDone(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        int next = UnlockManager.currentLv + 1;
        if (next <= MyScenesConfigs.LevelScenes.Length && next > UnlockManager.instance.GetUnlockMapLevel())
        {
            UnlockManager.instance.SetUnlockMapLevel(next);
            BasePageManager.sharedData["UnlockedMap"] = next;
        }
        if (finishLevelAction != null) finishLevelAction();
        Loading.Create("MapScene", 1);
    }

    void OnMapClick(GameObject go, PointerEventData eventData)
    {
        Loading.Create("MapScene", 1);
    }

    void OnProgressClick(GameObject go, PointerEventData eventData)
    {
        if (m_progressShown) DelayLevelDone(0.5f);
    }
}
