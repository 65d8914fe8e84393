using System;
using UnityEngine;

/// <summary>
/// The start: registers the three scenes with what their inspectors hold, then runs the player
/// from the splash on standard input. The first argument is the gallery's address.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string gallery = args.Length > 0 ? args[0] : "http://localhost:8642/";
        Player.scenes["connection"] = () => new connection { con = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) } };
        Player.scenes["Slide"] = () => new View { countString = new[] { gallery + "count.txt" }, xmlString = new[] { gallery + "gallery.xml" }, nowCountSet = 1 };
        Player.scenes["End"] = () => new end();
        Player.Run("connection", Console.In);
    }
}
