/*
 * The map scene's page manager. It registers itself as the static Instance and has the view set up
 * its nodes during Init. Once loading is removed, it starts the UI and node animations and may
 * show a rating prompt.
 */
using DG.Tweening;
using UnityEngine;

public class MapPageManager : GamePageManager
{
	public static MapPageManager Instance = null;

	public static int lvInCount;
    public MapPageViewController viewController;
	public MapUIController uiController;
	public ParticleSystem togetherParticle;

	private void Awake()
	{
		Instance = this;
	}

	protected override void Init()
	{
        viewController.Init();
	}

	protected override void OnLoadingRemoved()
	{
		// Module entry is skipped when the player arrives from StoryScene.
		if (Loading.prevSceneName !="StoryScene")
		ModuleManager.Instance.EnterModule("comb1.0_map", !PluginManager.Instance.IsAdRemovedByIAP);

		//界面显示动画
		StartCoroutine(uiController.ShowUI());
		StartCoroutine(viewController.ShowAnim());

        //评星引导弹窗
        if (lvInCount > 0 && lvInCount % 3 == 0 && !UnlockManager.instance.GetRateused())
        {
            // Shown when lvInCount is a positive multiple of 3 (3, 6, 9…) and rating has not been
            // used yet.
            RateUsWhy.ShowRateUsWhy(GameObject.Find("/Canvas").transform, null);
        }
    }
}
