using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using StbImageSharp;
using UnityEngine;
using Xunit;

/// <summary>Starts the gallery server on stubs/gallery for the tests, and stops it after them.</summary>
public sealed class GalleryServer : IDisposable
{
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    readonly Process server;

    public GalleryServer()
    {
        // Both output streams are redirected and read in the background, so the server's request
        // log neither fills a pipe nor mixes into the test output.
        server = Process.Start(new ProcessStartInfo("python3", "-m http.server 8642 --bind 127.0.0.1 --directory " + Path.Combine(Root, "stubs", "gallery"))
            { RedirectStandardError = true, RedirectStandardOutput = true });
        server.BeginErrorReadLine();
        server.BeginOutputReadLine();
        // Polls up to 100 times, 100 ms apart, until the port takes a connection; if it never
        // does, the constructor still returns and the tests fail later.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", 8642).Dispose(); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
    }

    static string FindRoot(string dir)
    {
        // Climbs from the test binary's folder to the first parent that holds a stubs folder; past
        // the root the directory becomes null and Path.Combine throws.
        return Directory.Exists(Path.Combine(dir, "stubs")) ? dir : FindRoot(Path.GetDirectoryName(dir));
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
    }
}

public class GalleryTests : IClassFixture<GalleryServer>
{
    // Each run starts at the splash, which opens the gallery after 3 s.
    const string ToMenu = "wait 5\n";
    /// <summary>
    /// The click at 900,500 opens the menu's current folder, as the later `Sky - 1/3` screens show,
    /// and the 2 s give its first image time to arrive.
    /// </summary>
    const string OpenFolder = ToMenu + "click 900 500\nwait 2\n";

    readonly string data = Path.Combine(Path.GetTempPath(), "gallery-test-" + Guid.NewGuid().ToString("N"));

    string Run(string input, params string[] args)
    {
        Application.persistentDataPath = data;
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The player reads this reader on a background thread; the end of the string completes its
        // input, which ends the run after the last command.
        Console.SetIn(new StringReader(input));
        try { Program.Main(args); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    static void InOrder(string output, params string[] parts)
    {
        int at = 0;
        foreach (string part in parts)
        {
            // Each part is searched from where the previous one starts, not where it ends, so a
            // part listed twice in a row matches the same spot.
            at = output.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(at >= 0, "missing in order: " + part + "\n" + output);
        }
    }

    static string LastScreen(string output)
    {
        // Throws if no screen line was printed; Trim drops the line end and trailing spaces.
        return output.Split('\n').Last(line => line.StartsWith("screen: ")).Trim();
    }

    [Fact]
    public void SplashMakesTheSaveFolderAndOpensTheGallery()
    {
        string output = Run("wait 4\n");
        InOrder(output, "screen: Connecting...", "EtceteraAndroid.initTTS");
        Assert.True(Directory.Exists(Path.Combine(data, "AnimPic")));
    }

    [Fact]
    public void SplashThatWasOfflineOpensTheGalleryWhenTheNetworkComesBack()
    {
        // The program runs in a network namespace of its own; 3 s after "No Connection..." it gets
        // an interface, so the gallery would open after the 5 s quit that was queued offline.
        ProcessStartInfo start = new ProcessStartInfo("unshare", "-n dotnet " + typeof(Program).Assembly.Location)
            { RedirectStandardInput = true, RedirectStandardOutput = true };
        // On Linux, .NET places LocalApplicationData under XDG_DATA_HOME, so the child's
        // persistentDataPath lands in this test's folder.
        start.Environment["XDG_DATA_HOME"] = Directory.CreateDirectory(data).FullName;
        using Process app = Process.Start(start);
        app.StandardInput.Write("wait 10\n");
        app.StandardInput.Close();
        // The new namespace has only loopback, which GetIsNetworkAvailable does not count, so the
        // splash first reports no connection.
        Assert.StartsWith("screen: No Connection...", app.StandardOutput.ReadLine());
        Thread.Sleep(3000);
        // Adds a veth pair inside the app's namespace and brings both ends up, giving it an
        // interface that counts as a network.
        Process.Start("nsenter", "-t " + app.Id + " -n sh -c \"ip link add v0 type veth peer name v1 && ip link set v0 up && ip link set v1 up\"").WaitForExit();
        string output = app.StandardOutput.ReadToEnd();
        InOrder(output, "screen: Connecting...", "EtceteraAndroid.initTTS");
        Assert.DoesNotContain("quit", output);
    }

    [Fact]
    public void GalleryLoadShowsTheFirstFolder()
    {
        Assert.Contains("screen: Sky | Pic: 3\n", Run(ToMenu));
    }

    [Fact]
    public void WithoutACountFileAndWithAFolderWithoutANameTheMenuShowsTheFoldersBeforeIt()
    {
        // tests/bad has no count.txt: gallery.xml's count_pic gives the length.
        string output = Run(ToMenu, Path.Combine(GalleryServer.Root, "tests", "bad") + "/");
        Assert.Equal("screen: Kept | Pic: 3", LastScreen(output));
    }

    [Fact]
    public void ArrowButtonsBrowseTheFolders()
    {
        string output = Run(ToMenu + "click 1800 500\nwait 1\nclick 100 500\nwait 1\n");
        InOrder(output, "screen: Sky | Pic: 3\n", "screen: Sea | Pic: 2\n", "screen: Sky | Pic: 3\n");
    }

    [Fact]
    public void OpeningAFolderShowsItsFirstImageAndLogsTheScreens()
    {
        string output = Run(OpenFolder + "key Escape\nwait 1\nclick 1800 500\nwait 1\nclick 900 500\nwait 2\n");
        InOrder(output, "GoogleAnalytics.LogScreen Sky\n", "GoogleAnalytics.LogScreen Sky Image: ", "screen: Sky - 1/3 | Size: 64x48 pixel",
            "GoogleAnalytics.LogScreen Sea\n", "screen: Sea - 1/2 | Size: 40x30 pixel");
        // The second folder waits for its own list; the first folder's finished request is not read.
        Assert.DoesNotContain("Sea - 1/3", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void KeysAndButtonsBrowseTheImagesAndStopAtBothEnds()
    {
        string output = Run(OpenFolder + "key LeftArrow\nwait 1\nkey RightArrow\nwait 1\nclick 1800 500\nwait 1\nkey RightArrow\nwait 1\n");
        InOrder(output, "screen: Sky - 2/3 | Size: 48x64 pixel", "screen: Sky - 3/3 | Size: 80x40 pixel");
        // Splitting gives one more piece than there are matches: logs for images 1, 2 and 3 make
        // four pieces, so the presses at both ends logged nothing.
        Assert.Equal(3, output.Split("LogScreen Sky Image: ").Length - 1);
        Assert.Equal("screen: Sky - 3/3 | Size: 80x40 pixel", LastScreen(output));
    }

    [Fact]
    public void DownloadButtonSavesAJpegOfTheImage()
    {
        string output = Run(OpenFolder + "click 1800 50\nwait 3\n");
        string saved = Directory.GetFiles(Path.Combine(data, "AnimPic"), "*.jpg").Single();
        ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(saved), ColorComponents.RedGreenBlueAlpha);
        Assert.Equal((64, 48), (image.Width, image.Height));
        InOrder(output, "| Saving...", "EtceteraAndroid.saveImageToGallery " + saved, "did save to gallery: True", "| Image saved in AnimPic folder");
        Assert.Equal("screen: Sky - 1/3 | Size: 64x48 pixel", LastScreen(output));
    }

    [Fact]
    public void EscapeGoesBackThenAsksToQuitAndOkEndsTheApp()
    {
        string dialog = "screen: Sky | Pic: 3 | Are you sure you want to quit? | Cancel | OK\n";
        // Once the dialog shows, 800,630 presses Cancel and 1100,630 presses OK, as the screens
        // expected below show.
        string output = Run(OpenFolder + "key Escape\nwait 1\nkey Escape\nwait 1\nclick 800 630\nwait 1\nkey Escape\nwait 1\nclick 1100 630\nwait 5\n");
        InOrder(output, "screen: Sky - 1/3", "screen: Sky | Pic: 3\n", "EtceteraAndroid.askForReviewNow", dialog, "screen: Sky | Pic: 3\n", dialog, "screen: \n", "quit");
    }

    [Fact]
    public void SideMenuOpensItsLinks()
    {
        string output = Run(ToMenu + "key B\nwait 2\nclick 1740 220\nwait 1\n");
        Assert.Contains("OpenURL https://vk.com/wallpaper_gallery", output);
    }

    [Fact]
    public void AnAdIsRequestedThirtySecondsAfterTheGalleryOpens()
    {
        // B at 20 s prints the side menu's state: the request must come after it, and only once.
        string output = Run("wait 20\nkey B\nwait 15\n");
        InOrder(output, "True\n", "PlayHavenManager.ContentRequest pause_menu");
        // The 15 s after B take the run past the 30 s mark; Assert.Single fails on a second
        // request within that time.
        Assert.Single(output.Split('\n'), line => line == "PlayHavenManager.ContentRequest pause_menu");
    }
}
