/*
 * Draws the level road and moves a sign between level nodes. Awake hides every node, activates the
 * unlocked ones and puts the sign above the current level. Init uses a one-time "UnlockedMap"
 * shared-data entry to grey out a newly unlocked node until ShowAnim has popped every node in and
 * then reveals it. OnClick reads the target level from the clicked node's name, Move walks the
 * sign node by node, and LoadNextLv saves the level and loads its scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MapPageViewController : MonoBehaviour
{
	public Transform container;
	public Transform roadLvs;
	public Transform sign;

	private bool m_haveUnlockMap;
	private int m_currentUnlockMap;

    private int m_currentLv;
    private int m_nextLv;
    List<Transform> m_pathNodes = new List<Transform>();

	private void Awake()
	{
		for (int i = 0;i < roadLvs.childCount; i++)
		{
			Transform lv = roadLvs.GetChild(i);
			lv.localScale = Vector3.zero;
		}

		int unlockLevel = UnlockManager.instance.GetUnlockMapLevel();
		// Child i is treated as level i+1, so the children must be ordered by level.
		for(int i=0;i< unlockLevel; i++)
		{
			Transform lv = roadLvs.GetChild(i);
			lv.GetComponent<Collider2D>().enabled = true;
			lv.GetComponent<SpriteRenderer>().color = Color.white;
		}

        m_currentLv = UnlockManager.currentLv;

		sign.localScale = Vector3.zero;
		// m_currentLv is 1-based; level 3 uses child index 2.
		Vector3 pos = roadLvs.GetChild(m_currentLv - 1).position;
		// The sign sits 0.8 units above its node; Move keeps the same offset.
		sign.position = new Vector2(pos.x, pos.y + 0.8f);
	}

	public void Init()
    {
        if (GamePageManager.sharedData.ContainsKey("UnlockedMap"))
        {
            m_currentUnlockMap = (int)GamePageManager.sharedData["UnlockedMap"];
            // The key is removed so the unlock reveal plays only once.
            GamePageManager.sharedData.Remove("UnlockedMap");

            m_haveUnlockMap = true;
            // Until ShowAnim finishes, the node is tinted blue-grey and its collider is off, so it
            // can't be clicked yet.
            Transform lv = roadLvs.GetChild(m_currentUnlockMap - 1);
            lv.GetComponent<SpriteRenderer>().color = new Color(150/255f, 195/255f, 227/255f);
            lv.GetComponent<Collider2D>().enabled = false;
        }
	}

	public IEnumerator ShowAnim()
    {
		for (int i = 0; i < roadLvs.childCount; i++)
		{
			roadLvs.GetChild(i).DOScale(1, 0.5f).SetEase(Ease.OutBack);
			AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
			// One node starts popping every 0.15 s, so with n nodes the unlock reveal and the sign
			// appear about 0.15·n s after the start.
			yield return new WaitForSeconds(0.15f);
		}
		if (m_haveUnlockMap)
		{
			Transform lv = roadLvs.GetChild(m_currentUnlockMap - 1);
			lv.GetComponent<SpriteRenderer>().color = Color.white;
			lv.GetComponent<Collider2D>().enabled = true;
			AudioManager.Instance.PlaySoundEffect("UI/shiny");
		}

		AudioManager.Instance.PlaySoundEffect("UI/show");
		sign.DOScale(1, 0.4f).SetEase(Ease.OutBack);
	}

	public void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        // Blocks further input while the sign travels and the scene loads.
        BlockLayer.Show("BlockLayer2");

        // Everything after the first two characters of the object name must be an integer, e.g.
        // "ab5" gives 5; any other remainder throws FormatException.
        m_nextLv = int.Parse(evt.pointerOnObject.name.Substring(2));
		MapPageManager.Instance.togetherParticle.transform.position = evt.pointerOnObject.transform.position;
		MapPageManager.Instance.togetherParticle.Play();

		AudioManager.Instance.PlaySoundEffect("UI/button_common");

		Sequence seq = DOTween.Sequence();
		Vector3 size = new Vector3(1, 1, 1);
		float addSize = 0.13f;
		float time = 0.1f;
		// A squash and stretch: 1.13×0.87, then 0.87×1.13, then back to 1×1 over a third of the
		// time, about 0.23 s in all.
		seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(size.x + addSize, size.y - addSize, 1), time));
        seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(size.x - addSize, size.y + addSize, 1), time));
        seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(size.x, size.y, 1), time/3));
        seq.Play();

        if (m_nextLv == m_currentLv)
        {
            roadLvs.GetChild(m_nextLv - 1).GetComponent<SpriteRenderer>().color = Color.white;
            LoadNextLv();
        }
        else
        {
            int minLv = Mathf.Min(m_currentLv, m_nextLv);
            int maxLv = Mathf.Max(m_currentLv, m_nextLv);

            m_pathNodes.Clear();
            // Both endpoints are included: going from level 2 to level 5 collects children 1–4
            // (levels 2, 3, 4, 5). When moving backward the list is reversed, so the sign goes
            // 5→2. The first entry is the current node, so the first step is in place.
            for (int i = minLv - 1; i < maxLv; i++)
            {
                Transform node = roadLvs.GetChild(i);
                m_pathNodes.Add(node);
            }
            if (m_nextLv < m_currentLv)
            {
                m_pathNodes.Reverse();
            }
            roadLvs.GetChild(m_currentLv - 1).GetComponent<SpriteRenderer>().color = Color.white;
            StartCoroutine(Move());
        }
	}

    /// <summary>
    /// Takes the first path node, tweens the sign there in 0.5 s, then starts itself again as a new
    /// coroutine. When the list is empty, it commits m_nextLv and loads the level.
    /// </summary>
    IEnumerator Move()
    {
        if (m_pathNodes.Count > 0)
        {
            Transform node = m_pathNodes[0];
            m_pathNodes.RemoveAt(0);

            // Kills any tween still running on the sign, such as the ShowAnim scale-in, before
            // moving it.
            sign.DOKill();
            yield return sign.DOMove(new Vector2(node.position.x, node.position.y + 0.8f), 0.5f).SetEase(Ease.Linear).WaitForCompletion();
            StartCoroutine(Move());
        }
        else
        {
            m_currentLv = m_nextLv;
            roadLvs.GetChild(m_nextLv - 1).GetComponent<SpriteRenderer>().color = Color.white;
            LoadNextLv();
        }
    }

    void LoadNextLv()
    {
        // Levels 2–7 map to scene indexes 1–6; any other value falls back to index 0.
        string scene = MyScenesConfigs.LevelScenes[0];
        if (m_nextLv == 2) scene = MyScenesConfigs.LevelScenes[1];
        if (m_nextLv == 3) scene = MyScenesConfigs.LevelScenes[2];
        if (m_nextLv == 4) scene = MyScenesConfigs.LevelScenes[3];
        if (m_nextLv == 5) scene = MyScenesConfigs.LevelScenes[4];
        if (m_nextLv == 6) scene = MyScenesConfigs.LevelScenes[5];
        if (m_nextLv == 7) scene = MyScenesConfigs.LevelScenes[6];

        UnlockManager.currentLv = m_nextLv;
        UnlockManager.instance.SaveCurrentlv();

        container.DOScale(1.3f, 3);
        Loading.Create(scene, 1.5f);
    }
}
