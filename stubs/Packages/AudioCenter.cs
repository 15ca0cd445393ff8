// Device stand-in for Audio Center (native sound on the phone): loadSound gives each sound an id,
// playSound records the play.
using System.Collections.Generic;

public static class AudioCenter
{
    /// <summary>The names given to loadSound; a sound's id is its index here.</summary>
    public static readonly List<string> Loaded = new List<string>();
    /// <summary>The ids played, in order.</summary>
    public static readonly List<int> Played = new List<int>();

    public static int loadSound(string name, string extension)
    {
        Loaded.Add(name + extension);
        return Loaded.Count - 1;
    }

    public static void playSound(int soundId) { Played.Add(soundId); }
}
