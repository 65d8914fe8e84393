// Stand-in for the phone plug-in (EtceteraAndroid): there is no phone here, so each call prints
// itself on one line.
using System;
using System.IO;

public static class EtceteraAndroid
{
    public static void initTTS()
    {
        Console.WriteLine("EtceteraAndroid.initTTS");
    }

    public static void askForReviewNow(string title, string message)
    {
        Console.WriteLine("EtceteraAndroid.askForReviewNow " + title + " " + message);
    }

    /// <summary>Answers whether the file is there to be added to the phone's gallery.</summary>
    public static bool saveImageToGallery(string path, string title)
    {
        Console.WriteLine("EtceteraAndroid.saveImageToGallery " + path + " " + title);
        return File.Exists(path);
    }
}
