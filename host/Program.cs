// The start: plays the Unity player's part. It creates the boot object with the game's GlobalManager
// (kept across scenes), runs frames until Application.Quit or the frame count given, and the game logs.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        new GameObject("GlobalManager").AddComponent<GlobalManager>();
        int ran = UnityPlayer.Run(frames);
        Debug.Log("host: " + ran + " frames run" + (UnityPlayer.QuitRequested ? ", the game quit" : ""));
        return 0;
    }
}
