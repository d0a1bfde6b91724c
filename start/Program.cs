// The start: the engine's part of the program. Builds the first scene's boot object from its view, runs frames
// paced to real time, and reads touch input as lines on stdin (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        int i = Array.IndexOf(args, "--prefs");
        if (i >= 0 && i + 1 < args.Length) PlayerPrefs.Folder = args[i + 1];
        i = Array.IndexOf(args, "--link");
        if (i >= 0 && i + 1 < args.Length) Application.absoluteURL = args[i + 1];
        Boot();
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        while (!Application.HasQuit)
        {
            if (lines.TryTake(out string line))
            {
                if (line.Trim() == "quit") break;
                if (line.StartsWith("wait ")) { RunFor(float.Parse(line.Substring(5))); continue; }
                Console.WriteLine(Command(line));
            }
            else if (lines.IsCompleted) break;
            RunFor(FrameTime);
        }
        return 0;
    }

    /// <summary>The first scene: one boot object holding the app-wide singletons.</summary>
    public static GameObject Boot() => Object.Instantiate(Resources.Load<GameObject>("Scenes/Boot"));

    /// <summary>Runs frames for the given seconds of real time.</summary>
    public static void RunFor(float seconds)
    {
        var clock = Stopwatch.StartNew();
        do
        {
            float start = (float)clock.Elapsed.TotalSeconds;
            EngineLoop.Frame(FrameTime);
            int rest = (int)((FrameTime - ((float)clock.Elapsed.TotalSeconds - start)) * 1000);
            if (rest > 0) Thread.Sleep(rest);
        } while (clock.Elapsed.TotalSeconds < seconds);
    }

    /// <summary>One input line: tap NAME, type NAME TEXT, back, show, scroll NAME (to its end), pick DATE (in the open date picker). Returns what it prints.</summary>
    public static string Command(string line)
    {
        string[] p = line.Trim().Split(' ', 3);
        switch (p[0])
        {
            case "tap":
                GameObject tapped = FindActive(p.Length > 1 ? p[1] : "");
                return tapped != null && PointerInput.Click(tapped) ? "tapped " + p[1] : "no active object " + line.Substring(3).Trim();
            case "type":
                InputField field = FindActive(p.Length > 1 ? p[1] : "")?.GetComponentInChildren<InputField>();
                if (field == null) return "no input field " + (p.Length > 1 ? p[1] : "");
                field.text = p.Length > 2 ? p[2] : "";
                field.onEndEdit.Invoke(field.text);
                return "typed " + p[1];
            case "back":
                Input.PressKey(KeyCode.Escape);
                return "back";
            case "show":
                return Show();
            case "scroll":
                ScrollRect list = FindActive(p.Length > 1 ? p[1] : "")?.GetComponentInChildren<ScrollRect>();
                if (list == null) return "no list " + (p.Length > 1 ? p[1] : "");
                list.verticalNormalizedPosition = 0;
                return "scrolled " + p[1] + " to its end";
            case "pick":
                DatePicker picker = Object.FindObjectsOfType<DatePicker>().LastOrDefault();
                if (picker == null || p.Length < 2) return "no date picker open";
                picker.Pick(DateTime.ParseExact(p[1], "dd-MM-yyyy", null));
                return "picked " + p[1];
        }
        return "commands: tap NAME, type NAME TEXT, back, show, scroll NAME, pick DD-MM-YYYY, wait SECONDS, quit";
    }

    /// <summary>The active object of that name (or path end; else showing that text, under "GROUP/" if given) that is drawn last, that is on the top screen.</summary>
    public static GameObject FindActive(string name) =>
        FindActive(t => t.name == name || Path(t).EndsWith("/" + name)) ?? FindActive(t => t.GetComponent<Text>() is Text x && x.text != ""
            && (x.text == name || name.EndsWith("/" + x.text) && Path(t).Contains("/" + name.Substring(0, name.Length - x.text.Length))));

    static GameObject FindActive(Func<Transform, bool> match) => Walk().LastOrDefault(t => t.gameObject.activeInHierarchy && match(t))?.gameObject;

    /// <summary>The open screens of each screen loader, with their active objects' texts and buttons.</summary>
    public static string Show()
    {
        var s = new System.Text.StringBuilder();
        foreach (ScreenLoader loader in Object.FindObjectsOfType<ScreenLoader>())
            foreach (Transform layer in loader.screenLayers.Where(l => l != null))
                for (int c = 0; c < layer.childCount; c++)
                {
                    Transform screen = layer.GetChild(c);
                    if (!screen.gameObject.activeInHierarchy || screen.GetComponent<ScreenLoader>() != null) continue;
                    s.AppendLine("== " + screen.name);
                    foreach (Transform t in Walk(screen).Where(t => t.gameObject.activeInHierarchy))
                    {
                        string text = t.GetComponent<InputField>() is InputField f ? "[input] " + f.text
                            : t.GetComponent<Text>() is Text x ? x.text
                            : t.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text m ? m.text
                            : t.GetComponent<IPointerClickHandler>() != null ? "[button]" : null;
                        if (text != null && (t.GetComponentInParent<InputField>() == null || t.GetComponent<InputField>() != null))
                            s.AppendLine("  " + t.name + ": " + text);
                    }
                }
        return s.ToString().TrimEnd();
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    static System.Collections.Generic.IEnumerable<Transform> Walk(Transform root = null)
    {
        var roots = root != null ? new[] { root } : Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
        foreach (Transform r in roots)
        {
            yield return r;
            for (int c = 0; c < r.childCount; c++)
                foreach (Transform t in Walk(r.GetChild(c))) yield return t;
        }
    }
}
