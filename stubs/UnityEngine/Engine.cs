// Stand-in for the game engine (UnityEngine): the engine's types that the scripts in src/ use,
// with only the members they call. There is no renderer: textures hold pixels, nothing is drawn.
using System;
using System.Collections;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>The engine frees the object's native memory; here the garbage collector does.</summary>
        public static void Destroy(Object o) { }
    }

    public class MonoBehaviour : Object
    {
        public void Invoke(string methodName, float time) { Player.Invoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Player.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { Player.CancelInvoke(this, methodName); }
        public void StartCoroutine(IEnumerator routine) { Player.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Player.StopCoroutines(this); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        /// <summary>RGBA, four bytes a pixel, row by row.</summary>
        public byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>The engine packs the pixels in video memory; here they stay as they are.</summary>
        public void Compress(bool highQuality) { }
    }

    public class TextAsset : Object { }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public static Vector3 zero = new Vector3(0, 0, 0);
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        public static Quaternion identity = new Quaternion();
    }

    /// <summary>Nothing is rendered, so the GUI matrix is kept but never applied.</summary>
    public struct Matrix4x4
    {
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4(); }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { B, Escape, LeftArrow, RightArrow, Menu }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum ScaleMode { ScaleToFit }

    public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight }

    /// <summary>Fed by the player from the typed input: a key or a click is down for one frame.</summary>
    public static class Input
    {
        internal static KeyCode? key;
        internal static bool click;
        internal static float mouseX, mouseY;

        public static bool GetKeyDown(KeyCode k) { return key == k; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && click; }
    }

    public static class Application
    {
        /// <summary>A folder outside the checkout; tests point it elsewhere.</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Gallery");

        public static NetworkReachability internetReachability
        {
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static void LoadLevel(string name) { Player.nextScene = name; }
        public static void Quit() { Console.WriteLine("quit"); Player.quit = true; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
