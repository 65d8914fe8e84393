// Stand-in for the analytics service (GoogleAnalytics): nothing is sent; a logged screen prints
// itself on one line.
using System;

public class GoogleAnalytics : UnityEngine.Object
{
    public static GoogleAnalytics instance = new GoogleAnalytics();

    public void LogScreen(string title)
    {
        Console.WriteLine("GoogleAnalytics.LogScreen " + title);
    }
}
