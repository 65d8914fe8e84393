// Stand-in for the ad service (PlayHavenManager): no ads are fetched; a content request prints
// itself on one line.
using System;

public class PlayHavenManager
{
    public static PlayHavenManager instance = new PlayHavenManager();

    public void ContentRequest(string placement)
    {
        Console.WriteLine("PlayHavenManager.ContentRequest " + placement);
    }
}
