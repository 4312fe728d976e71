/*
 * Drives the home scene through the test player and checks the player's log of sounds, URLs,
 * scenes and quits. Each test resets the host and registers the home scene and a bare story scene.
 * It then loads home, lets the intro run and taps objects by name. Counting exact log lines is how
 * repeated sounds or quits are caught.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// Plays on for the given seconds after loading. The default 4.2 gets past the intro, while
    /// TapsDuringTheIntroDoNothing passes 3.5 so that its taps land before the intro ends.
    /// </summary>
    static void Home(float seconds = 4.2f)
    {
        Host.Start();
        Scenes.AddHomeScene();
        // StoryScene is only a bare canvas, so the Play button has a scene to load.
        Player.AddScene("StoryScene", () => Scenes.Canvas());
        Player.LoadScene("HomeScene");
        Player.Run(seconds);
    }

    static void Click(string name) => Player.Click(GameObject.Find(name));
    static int Count(string line) => Player.Log.Count(l => l == line);

    [Fact]
    public void IntroThenLogoPrivacyStoreAndPlay()
    {
        Home();
        HomePageManager home = GameObject.Find("HomePage").GetComponent<HomePageManager>();
        Assert.Equal("keep", home.logo.AnimationState.GetCurrent(0).Animation.name);
        Assert.True(home.btnPlay.gameObject.activeSelf);
        Assert.Contains("comb1.0_home", ModuleManager.Instance.modules);
        Click("LogoClickZone");
        Player.Run(0.6f);
        // Two logo voices: one from the intro and one from this tap. When the taps come too early,
        // only one is counted.
        Assert.Equal(2, Count("sound Voice/HomePage/logo"));
        Click("PrivacyBtn");
        Assert.Contains("url https://www.studio.example/privacy/", Player.Log);
        Click("StoreBtn");
        Player.Run(0.6f);
        // The popup is a prefab clone, so it is found by its (Clone) name and its close button by
        // path.
        Player.Click(GameObject.Find("IapPopUp(Clone)/CloseBtn"));
        Player.Run(0.5f);
        Assert.Null(GameObject.Find("IapPopUp(Clone)"));
        Click("PlayBtn");
        Player.Run(1.3f);
        Assert.Contains("sound Voice/HomePage/play", Player.Log);
        Assert.Contains("scene StoryScene", Player.Log);
        Host.NoErrors();
    }

    [Fact]
    public void TapsDuringTheIntroDoNothing()
    {
        Home(3.5f);
        foreach (string b in new[] { "PlayBtn", "PrivacyBtn", "StoreBtn", "RateUsBtn", "LogoClickZone" }) Click(b);
        Player.Run(2);
        Assert.Equal(1, Count("sound Voice/HomePage/logo"));
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("url") || l == "scene StoryScene");
        Assert.Null(GameObject.Find("IapPopUp(Clone)"));
        Assert.Null(GameObject.Find("RateUsWhy(Clone)"));
    }

    [Fact]
    public void EscapeAsksOnceNoClosesYesQuits()
    {
        Home();
        // Two Escape presses one frame apart must still open only one confirm popup, as the Single
        // check below requires.
        Player.KeyDown(KeyCode.Escape);
        Player.Tick();
        Player.KeyDown(KeyCode.Escape);
        Player.Run(1.3f);
        Assert.Single(GameObject.Find("Canvas").GetComponentsInChildren<ConfirmPopUpController>());
        Click("NoBtn");
        Player.Run(1.5f);
        Assert.Null(GameObject.Find("ConfirmPopUp(Clone)"));
        Player.KeyDown(KeyCode.Escape);
        Player.Run(1.3f);
        Click("YesBtn");
        Player.Run(1.2f);
        // Quit is logged only after a delay: not yet at 1.2 seconds after Yes, and exactly once by
        // 1.5.
        Assert.DoesNotContain("quit", Player.Log);
        Player.Run(0.3f);
        Assert.Equal(1, Count("quit"));
        Host.NoErrors();
    }

    [Fact]
    public void RateUsLaterThenRate()
    {
        Home();
        Click("RateUsBtn");
        Player.Run(0.6f);
        Click("LaterBtn");
        Player.Run(0.5f);
        Assert.Null(GameObject.Find("RateUsWhy(Clone)"));
        Assert.False(UnlockManager.instance.GetRateused());
        Click("RateUsBtn");
        Player.Run(0.6f);
        Click("RateBtn");
        Player.Run(0.5f);
        Assert.Null(GameObject.Find("RateUsWhy(Clone)"));
        Assert.True(UnlockManager.instance.GetRateused());
        Assert.Contains(Player.Log, l => l.StartsWith("url market://"));
        Host.NoErrors();
    }
}
