// The start: as the Unity player would, register the scenes and prefabs, load LaunchScene and run
// about 12 simulated seconds of frames, printing what the game does.
using UnityEngine;

public static class Program
{
    static int m_printed;

    public static void Main()
    {
        Scenes.AddCommonPrefabs();
        Scenes.AddLaunchScene();
        Scenes.AddHomeScene();
        Player.LoadScene("LaunchScene");
        PrintLog();

        string logo = null;
        for (int frame = 0; frame < 12 * 30; frame++)
        {
            Player.Tick();
            PrintLog();
            GameObject page = GameObject.Find("HomePage");
            if (!page) continue;
            HomePageManager home = page.GetComponent<HomePageManager>();
            string current = home.logo.AnimationState.GetCurrent(0)?.Animation.name;
            if (current != logo) System.Console.WriteLine("{0:0.00}s logo plays \"{1}\" (time scale {2})", Time.time, logo = current, home.logo.AnimationState.TimeScale);
            if (home.btnPlay.gameObject.activeSelf && frame % 30 == 0) System.Console.WriteLine("{0:0.00}s play button shown, scale {1:0.00}", Time.time, home.btnPlay.localScale.x);
        }
    }

    // The scenes loaded and sounds played since the last call.
    static void PrintLog()
    {
        for (; m_printed < Player.Log.Count; m_printed++)
        {
            string line = Player.Log[m_printed];
            if (line.StartsWith("scene ") || line.StartsWith("sound ")) System.Console.WriteLine("{0:0.00}s {1}", Time.time, line);
        }
    }
}
