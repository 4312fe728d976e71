/*
 * Lets a drag lay foam on a fixed grid of check points, and lets other tools wipe it off. AddFoam
 * maps the pointer into the container's local space and spawns one foam for each uncovered point
 * in range. The foam is stored in foamsDictionary under that point's coordinates. RemoveFoam drops
 * the entries within a radius and shrinks each foam before destroying it. At 80% coverage the tool
 * finishes, and after its return tween it reports to the shampoo flow. Start must run before
 * adding or removing, since it fills the point list and the dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class FoamToolNoHand : BaseTool
{
    [Space]
    [Header("Foam Tool Setting")]
    public ScribbleCheckData checkData;
    public Transform foamPrefab;
    public Transform foamAddContainer;

    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;

    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;

    /// <summary>
    /// Check point positions in foamAddContainer's local space, taken from checkData in Start.
    /// </summary>
    protected List<Vector2> foamZonePoints;
    /// <summary>
    /// Keyed "x-y" by check point, so each point holds at most one foam and the entry count is the
    /// coverage count.
    /// </summary>
    protected Dictionary<string, Transform> foamsDictionary;

    /// <summary>
    /// Id of the add-foam track while it plays; empty means none is running, which allows a new one
    /// to start.
    /// </summary>
    private string m_addFoamSoundId = string.Empty;
    protected override void Start()
    {
        base.Start();
        foamZonePoints = checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
    }

    protected override void OnClickTool()
    {
        base.OnClickTool();
    }

    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // Uses the mouse position rather than eventData.
        AddFoam(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }

    public override void ResetStatus()
    {
        ResetAnim();
        // When keepStatus is set, the laid foam survives a reset.
        if (!keepStatus)
        {
            removeAllFoams();
        }
    }

    public override void InitStatus()
    {

    }

    private void removeAllFoams()
    {
        // Index iteration holds because each child is only tweened here; its Destroy waits for the
        // 0.25 s shrink.
        for (int i = 0; i < foamAddContainer.childCount; i++)
        {
            RemoveFoarmAnim(foamAddContainer.GetChild(i));
        }
        ClearFoamData();
    }

    public virtual void AddFoam(Vector3 worldPos)
    {
        Vector2 foamZonePos = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 point = foamZonePoints[i];
            string key = point.x + "-" + point.y;
            // Match distance is gridSize.x * 0.01, e.g. a gridSize.x of 50 gives 0.5 local units.
            // A point that already has foam is skipped, so repeated strokes don't stack foam.
            if (!foamsDictionary.ContainsKey(key) && Vector2.Distance(foamZonePos, point) < checkData.gridSize.x * 0.01f)
            {
                Transform foamInst = Instantiate(foamPrefab);
                foamInst.parent = foamAddContainer;
                // Jitter is up to ±randomOffset per axis. The foam is already parented, so its z
                // is -childCount * 0.01: the first foam sits at -0.01, the third at -0.03, each
                // nearer the camera than earlier ones.
                foamInst.localPosition = new Vector3(point.x + Random.Range(-randomOffset, randomOffset),
                    point.y + Random.Range(-randomOffset, randomOffset),
                    -foamAddContainer.childCount * 0.01f);
                foamsDictionary[key] = foamInst;
                CheckToolDone();

                if (addFoamSound)
                {
                    AudioManager.Instance.PlaySoundEffect(addFoamSound);
                }
                else if (!string.IsNullOrEmpty(addFoamSoundPath) && m_addFoamSoundId.Equals(string.Empty))
                {
                    m_addFoamSoundId = AudioManager.Instance.PlayMusic(addFoamSoundPath);
                    StartCoroutine(ClearAddFoamSound());
                }
            }
        }
    }

    public virtual void CheckToolDone()
    {
        int foamsCount = foamZonePoints.Count;
        // Done at 80% coverage, e.g. 8 of 10 points; this runs again on every later add, so
        // OnToolBack is taken off before it is added, to be called once.
        if (foamsDictionary.Count >= foamsCount * 0.8f)
        {
            FinishTool();
            m_drag.OnTweenOverAction -= OnToolBack;
            m_drag.OnTweenOverAction += OnToolBack;
        }
    }

    public virtual void OnToolBack(UGUIDrag drag)
    {
        // Removing the handler makes this run once, even though CheckToolDone re-adds it on each
        // later foam.
        m_drag.OnTweenOverAction -= OnToolBack;
        HairRestorePageManager.Instance.uiController.ShampooToolFinish();
    }

    private IEnumerator ClearAddFoamSound()
    {
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.StopMusicByGUID(m_addFoamSoundId);
        m_addFoamSoundId = string.Empty;
    }

    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        Vector2 foamZonePos = foamAddContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            Vector2 point = foamZonePoints[i];
            string key = point.x + "-" + point.y;
            if (foamsDictionary.ContainsKey(key) && Vector2.Distance(foamZonePos, point) < radius)
            {
                RemoveFoarmAnim(foamsDictionary[key]);
                // The entry goes at once while the visual shrinks for 0.25 s, so isCleared can be
                // true before the last foam disappears.
                foamsDictionary.Remove(key);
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
        foam.DOScale(0, 0.25f).OnComplete(delegate {
            Destroy(foam.gameObject);
        });
    }

    public void ClearFoamData()
    {
        foamsDictionary.Clear();
    }

    public bool isCleared()
    {
        if (foamsDictionary.Count == 0)
            return true;
        return false;
    }

}
