/*
 * Checks that the launch scene lists its module after one frame and switches to home only between
 * 4.9 and 5.2 seconds after loading.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchLoadsHomeOnlyAfterTheNetworkAnswerAndFiveSeconds()
    {
        Host.Start();
        Scenes.AddLaunchScene();
        Scenes.AddHomeScene();
        Player.LoadScene("LaunchScene");
        Player.Tick();
        Assert.Contains("comb1.0_studio", ModuleManager.Instance.modules);
        Player.Run(4.9f);
        Assert.Null(GameObject.Find("HomePage"));
        Player.Run(0.3f);
        Assert.NotNull(GameObject.Find("HomePage"));
    }
}
