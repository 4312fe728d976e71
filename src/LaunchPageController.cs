/*
 * Enters the studio module and copies trimmed purchase ids into UnlockManager before its Init.
 * Once the network check reports back, it waits 5 s and loads the home scene asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LaunchPageController : MonoBehaviour
{
	void Start()
	{
        ModuleManager.Instance.EnterModule("comb1.0_studio", false);

        UnlockManager.full_version = AppConfigs.Iapid_unlockall.Trim();
        UnlockManager.all_content = AppConfigs.Iapid_decoration.Trim();
        UnlockManager.all_level = AppConfigs.Iapid_level.Trim();
        UnlockManager.no_ads = AppConfigs.Iapid_ads.Trim();
        UnlockManager.instance.Init();


        PluginManager.Instance.AddNetworkCheckCallBack( delegate(string msg)
        {
            StartCoroutine(Next());
        });
    }

    IEnumerator Next()
    {
        yield return new WaitForSeconds(5);

        SceneManager.LoadSceneAsync("HomeScene");
    }

}
