// Stand-in for the engine's player loop: runs the registered scenes frame by frame in real time
// (Start, Update, due invokes, coroutines, OnGUI), swaps scenes at the end of a frame, takes one
// typed command a frame (`key NAME`, `click X Y`, `wait SECONDS`) and prints a `screen:` line
// when the texts that the GUI shows change.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        class Invocation { public MonoBehaviour target; public string method; public float time, repeat; }
        class Routine { public MonoBehaviour owner; public IEnumerator body; }

        /// <summary>Each scene by name, and what makes its components as its scene file would.</summary>
        public static readonly Dictionary<string, Func<MonoBehaviour>> scenes = new Dictionary<string, Func<MonoBehaviour>>();

        internal static readonly List<WWW> downloads = new List<WWW>();
        internal static string nextScene;
        internal static bool quit;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> fresh = new List<MonoBehaviour>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();

        public static void Run(string firstScene, TextReader input)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) { lines.Add(line); }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            downloads.Clear();
            quit = false;
            Time.time = 0;
            Load(firstScene);
            Stopwatch clock = Stopwatch.StartNew();
            float waitUntil = 0;
            string shown = "";
            while (!quit)
            {
                float now = (float)clock.Elapsed.TotalSeconds;
                Time.deltaTime = now - Time.time;
                Time.time = now;
                foreach (WWW www in downloads.ToArray())
                {
                    if (www.finished) { www.isDone = true; downloads.Remove(www); }
                }

                Input.key = null;
                Input.click = GUI.clicked = false;
                if (now >= waitUntil)
                {
                    // Unlike the engine, which reads its devices every frame, input here is one
                    // typed line a frame and none until a `wait` has run out; once the input has
                    // ended and nothing is queued, the loop stops, which the engine's loop never
                    // does on its own.
                    if (lines.TryTake(out string line)) { waitUntil = Command(line, now); }
                    else if (lines.IsCompleted) { break; }
                }

                foreach (MonoBehaviour b in fresh.ToArray()) { Call(b, "Start"); }
                fresh.Clear();
                foreach (MonoBehaviour b in behaviours) { Call(b, "Update"); }
                foreach (Invocation invocation in invokes.ToArray())
                {
                    if (invocation.time > now) { continue; }
                    if (invocation.repeat < 0) { invokes.Remove(invocation); }
                    else { invocation.time += invocation.repeat; }
                    Call(invocation.target, invocation.method);
                }
                foreach (Routine routine in routines.ToArray())
                {
                    WWW waitingFor = routine.body.Current as WWW;
                    // Only a yielded WWW holds a coroutine back; any other yielded value, such as
                    // a wait the engine would honour, resumes it on the next frame here.
                    if (routines.Contains(routine) && (waitingFor == null || waitingFor.isDone)) { Step(routine); }
                }

                GUI.texts.Clear();
                foreach (MonoBehaviour b in behaviours) { Call(b, "OnGUI"); }
                string screen = string.Join(" | ", GUI.texts);
                if (screen != shown) { Console.WriteLine("screen: " + screen); }
                shown = screen;

                if (nextScene != null) { Load(nextScene); }
                Thread.Sleep(16);
            }
        }

        static float Command(string line, float now)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            NumberStyles number = NumberStyles.Float;
            CultureInfo culture = CultureInfo.InvariantCulture;
            if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out KeyCode key)) { Input.key = key; }
            else if (words.Length == 3 && words[0] == "click" && float.TryParse(words[1], number, culture, out Input.mouseX)
                && float.TryParse(words[2], number, culture, out Input.mouseY)) { Input.click = true; }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], number, culture, out float seconds)) { return now + seconds; }
            else if (words.Length > 0) { Console.WriteLine("unknown input: " + line); }
            return now;
        }

        /// <summary>The old scene's components go with their invokes and coroutines; public styles
        /// and textures left empty are filled as a scene file would fill them.</summary>
        static void Load(string name)
        {
            nextScene = null;
            behaviours.Clear();
            fresh.Clear();
            invokes.Clear();
            routines.Clear();
            MonoBehaviour b = scenes[name]();
            foreach (FieldInfo field in b.GetType().GetFields())
            {
                if (field.GetValue(b) != null) { continue; }
                if (field.FieldType == typeof(GUIStyle)) { field.SetValue(b, new GUIStyle()); }
                else if (typeof(Texture).IsAssignableFrom(field.FieldType)) { field.SetValue(b, new Texture2D(1, 1)); }
            }
            behaviours.Add(b);
            fresh.Add(b);
        }

        static void Call(MonoBehaviour target, string method)
        {
            try
            {
                MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                info?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
        }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(invocation => invocation.target == target && invocation.method == method);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            try
            {
                if (routine.body.MoveNext()) { return; }
            }
            catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
            routines.Remove(routine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(routine => routine.owner == owner);
        }
    }
}
