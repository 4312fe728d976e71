/*
 * Lets the player paint foam by dragging a hand over a grid of check points, and lets other tools
 * wipe it away again. Clicking selects the tool through the shared BaseTool.currentTool; Update
 * then follows the held pointer, AddFoam spawns one foam per nearby free point into
 * foamsDictionary, and CheckToolDone finishes the tool at 90% coverage. RemoveFoam and isCleared
 * let a cleaning tool remove foam by radius and test for an empty dictionary. Start must run
 * first, since it builds the point list and the dictionary.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FoamTool : BaseTool
{
    [Space]
    [Header("Foam Tool Setting")]
    public ScribbleCheckData checkData;
    public Image hand;
    public Transform foamPrefab;
    public Transform foamAddContainer;
    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;
    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f,randomScale = 0.5f;
    /// <summary>
    /// Local positions in foamAddContainer where foam may appear, taken from checkData in Start.
    /// </summary>
    private List<Vector2> foamZonePoints;
    /// <summary>
    /// Maps a point's "x-y" key to the foam on it, so each point holds at most one foam; its Count
    /// is the coverage used by CheckToolDone and isCleared.
    /// </summary>
    private Dictionary<string, Transform> foamsDictionary;
    private Vector3 m_cacheHandPos;
    /// <summary>
    /// Empty while no path-based add sound is pending; otherwise its id, which blocks another start
    /// until ClearAddFoamSound resets it.
    /// </summary>
    private string m_addFoamSoundId = string.Empty;
    protected override void Start()
    {
        base.Start();
        m_cacheHandPos = hand.transform.localPosition;
        foamZonePoints = checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
    }

    /// <summary>
    /// Clicking toggles selection: a new tool deselects any other FoamTool, puts its hand on top of
    /// its siblings at the cached spot and fades it in from transparent over 0.5 s; clicking the
    /// current tool again deselects it.
    /// </summary>
    protected override void OnClickTool()
    {
        base.OnClickTool();
        if (this != BaseTool.currentTool)
        {
            AudioManager.Instance.PlaySoundEffect("Voice/Level2/shampoo");
            DisableCurrentFoamTool();
            PlayRotateAnim();
            BaseTool.currentTool = this;
            hand.gameObject.SetActive(true);
            hand.transform.SetAsLastSibling();
            hand.DOKill();
            hand.transform.localPosition = m_cacheHandPos;
            hand.color = new Color(1, 1, 1, 0);
            hand.DOFade(1, 0.5f);
        }
        else
        {
            DisableCurrentFoamTool();
        }
    }
    /// <summary>
    /// Acts only when the current tool is a FoamTool; currentTool is cleared at once so Update
    /// stops reacting, while the hand fades over 0.5 s and is deactivated afterwards.
    /// </summary>
    public static void DisableCurrentFoamTool()
    {
        if (BaseTool.currentTool != null && BaseTool.currentTool is FoamTool)
        {
            BaseTool.currentTool.ResetAnim();
            FoamTool foamTool = BaseTool.currentTool as FoamTool;
            foamTool.hand.DOKill();
            foamTool.hand.DOFade(0, 0.5f).OnComplete(() =>
           {
               foamTool.hand.gameObject.SetActive(false);
           });
            BaseTool.currentTool = null;
        }
    }

    public override void ResetStatus()
    {
        ResetAnim();
        // Unless keepStatus is set, all spawned foams shrink away and the dictionary empties, so
        // isCleared turns true even while foams are still animating.
        if (!keepStatus)
        {
            for (int i = 0; i < foamAddContainer.childCount; i++)
            {
                RemoveFoarmAnim(foamAddContainer.GetChild(i));
            }
            hand.DOKill();
            hand.DOFade(0, 0.5f).OnComplete(() =>
            {
                hand.gameObject.SetActive(false);
            });
            if (BaseTool.currentTool != null && BaseTool.currentTool is FoamTool)
            {
                BaseTool.currentTool = null;
            }
            ClearFoamData();
        }
    }
    public override void InitStatus()
    {
    }

    public void AddFoam(Vector3 worldPos)
    {
        // Works in foamAddContainer local space; e.g. with gridSize.x 40 a free point gets foam
        // when the pointer is within 0.4 units of it, so one call can fill several points.
        Vector2 point = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 checkPoint = foamZonePoints[i];
            // Keys come from the float text, e.g. point (1.5, -2) gives "1.5--2".
            string keyStr = checkPoint.x + "-" + checkPoint.y;
            if (!foamsDictionary.ContainsKey(keyStr) && Vector2.Distance(point, checkPoint) < checkData.gridSize.x * 0.01f)
            {
                Transform foam = Instantiate(foamPrefab);
                foam.parent = foamAddContainer;
                foam.localScale = Vector3.zero;
                foam.localPosition = new Vector3(checkPoint.x + Random.Range(-randomOffset, randomOffset),
                    checkPoint.y + Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * .01f);
                // Grows from zero to the prefab's x scale plus up to randomScale either way,
                // uniformly on all axes, over 0.3 s.
                foam.DOScale(foamPrefab.localScale.x + Random.Range(-randomScale, randomScale), 0.3f);
                foamsDictionary[keyStr] = foam;
                CheckToolDone();
                if (addFoamSound)
                {
                    AudioManager.Instance.PlaySoundEffect(addFoamSound);
                }
                else if (!string.IsNullOrEmpty(addFoamSoundPath))
                {
                    // The path sound starts through PlayMusic only when none is pending and is
                    // stopped a second later, so rapid adds do not stack copies.
                    if (m_addFoamSoundId.Equals(string.Empty))
                    {
                        m_addFoamSoundId = AudioManager.Instance.PlayMusic(addFoamSoundPath);
                        StartCoroutine(ClearAddFoamSound());
                    }
                }
            }
        }
    }
    IEnumerator ClearAddFoamSound()
    {
        yield return new WaitForSeconds(1f);
        if (!m_addFoamSoundId.Equals(string.Empty))
        {
            AudioManager.Instance.StopMusicByGUID(m_addFoamSoundId);
            m_addFoamSoundId = string.Empty;
        }
    }
    private void CheckToolDone()
    {
        int total = foamZonePoints.Count;

        // With 40 points, the 36th foam (40 * 0.9) triggers finishing.
        if (foamsDictionary.Count >= total * 0.9f)
        {
            // Deselected, the tool no longer handles the mouse-up, so the drag ends here.
            if (!string.IsNullOrEmpty(m_dragingToolSoundId))
            {
                AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
                m_dragingToolSoundId = null;
            }
            m_isMouseMoved = false;
            DisableCurrentFoamTool();
            FinishTool();
        }
    }
    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        // radius is compared in container local units and only foamed points are affected, so
        // repeated calls on a bare area do nothing.
        Vector2 point = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 checkPoint = foamZonePoints[i];
            string keyStr = checkPoint.x + "-" + checkPoint.y;
            if (foamsDictionary.ContainsKey(keyStr) && Vector2.Distance(point, checkPoint) < radius)
            {
                RemoveFoarmAnim(foamsDictionary[keyStr]);
                foamsDictionary.Remove(keyStr);
            }
        }
    }
    private void RemoveFoarmAnim(Transform foam)
    {
        if (removeFoamSound)
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSound);
        }
        else if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath);
        }
        foam.DOScale(0, 0.25f).OnComplete(() =>
       {
           GameObject.Destroy(foam.gameObject);
       });

    }
    public void ClearFoamData()
    {
        foamsDictionary.Clear();
    }
    public bool isCleared()
    {
        // Also true before any foam was added, since only the count is checked.
        return foamsDictionary.Count == 0 ? true : false;
    }
    private Vector3 m_mousePressPos;
    /// <summary>
    /// True from the moment the held pointer travels over 10 pixels from its press point until
    /// release or CheckToolDone; foam is painted only while it is set.
    /// </summary>
    private bool m_isMouseMoved;
    void Update()
    {
        if (BaseTool.currentTool == this)
        {
            if (Input.GetMouseButtonDown(0))
            {
                    // A new press during an unfinished drag keeps the earlier press point.
                    if(!m_isMouseMoved)
                        m_mousePressPos = Input.mousePosition;
                m_OnToolStart.Invoke();
                if (startDragSound)
                {
                    AudioManager.Instance.PlaySoundEffect(startDragSound);
                }
                else if (!string.IsNullOrEmpty(startDragSoundPath))
                {
                    AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
                }
            }
            if (Input.GetMouseButton(0))
            {
                if (!m_isMouseMoved && Vector3.Distance(Input.mousePosition, m_mousePressPos) > 10)
                {
                    m_isMouseMoved = true;
                    if (dragingToolSound)
                    {
                        m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound, 1, true);
                    }
                    else if (!string.IsNullOrEmpty(dragingToolSoundPath))
                    {
                        m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true);
                    }
                }

                if (m_isMouseMoved)
                {
                    Vector2 handPos;
                    if (hand && RectTransformUtility.ScreenPointToLocalPointInRectangle(hand.transform.parent as RectTransform, Input.mousePosition, Camera.main, out handPos))
                    {
                        // Foam is painted only while the hand is still the last sibling, as placed
                        // on selection; if anything follows it, the hand stays put and no foam is
                        // added.
                        if(hand.transform.GetSiblingIndex() == hand.transform.parent.childCount-1)
                        {
                            hand.rectTransform.anchoredPosition = handPos;
                            AddFoam(hand.transform.position);
                        }
                    }
                    else
                    {
                        // Without a hand, or when the pointer cannot be mapped into the hand's
                        // parent rectangle, foam goes to the camera's world point for the pointer.
                        AddFoam(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                    }
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                // A click without movement plays no end sound and skips m_OnToolEnd, though the
                // press already invoked m_OnToolStart.
                if (m_isMouseMoved)
                {
                    if (endDragSound)
                    {
                        AudioManager.Instance.PlaySoundEffect(endDragSound);
                    }
                    else if (!string.IsNullOrEmpty(endDragSoundPath))
                    {
                        AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
                    }
                    if (!string.IsNullOrEmpty(m_dragingToolSoundId))
                    {
                        AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
                        m_dragingToolSoundId = null;
                    }
                    m_isMouseMoved = false;
                    m_OnToolEnd.Invoke();
                }
            }
        }

    }
}
