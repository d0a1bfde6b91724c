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

    /// <summary>One input line: tap NAME, type NAME TEXT, drag NAME TARGET, back, show, scroll NAME (to its end), pick DATE (in the open date picker), pause SECONDS. Returns what it prints.</summary>
    public static string Command(string line)
    {
        string[] p = line.Trim().Split(' ', 3);
        string rest = line.Trim().Substring(p[0].Length).Trim();
        switch (p[0])
        {
            case "tap":
                GameObject tapped = FindActive(rest);
                return tapped == null ? "no active object " + rest : PointerInput.Click(tapped) ? "tapped " + rest : "nothing takes a tap on " + rest;
            case "type":
                p = NameAndRest(rest);
                InputField field = FindActive(p[0])?.GetComponentInChildren<InputField>();
                if (field == null) return "no input field " + p[0];
                field.ActivateInputField();
                field.text = p[1];
                field.DeactivateInputField();
                return "typed " + p[0];
            case "drag":
                p = NameAndRest(rest);
                GameObject dragged = FindActive(p[0]), target = FindActive(p[1]);
                return dragged != null && target != null && PointerInput.Drag(dragged, target.transform.position) ? "dragged " + p[0] + " to " + p[1] : "no active objects " + rest;
            case "pause":
                EngineLoop.ApplicationPause(true);
                Thread.Sleep((int)(float.Parse(rest) * 1000));
                EngineLoop.ApplicationPause(false);
                return "resumed after " + rest + " s";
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
        return "commands: tap NAME, type NAME TEXT, drag NAME TARGET, back, show, scroll NAME, pick DD-MM-YYYY, pause SECONDS, wait SECONDS, quit";
    }

    /// <summary>"NAME REST" where NAME may hold spaces: NAME is the longest run of leading words that finds an active object.</summary>
    static string[] NameAndRest(string s)
    {
        for (int i = s.Length; i > 0; i = s.LastIndexOf(' ', i - 1))
            if (FindActive(s.Substring(0, i)) != null) return new[] { s.Substring(0, i), s.Substring(i).Trim() };
        return new[] { s, "" };
    }

    /// <summary>The active object of that name (or path end; else showing that text, under "GROUP/" if given) that is drawn last, that is on the top screen.</summary>
    public static GameObject FindActive(string name) =>
        FindActive(t => t.name == name || Path(t).EndsWith("/" + name)) ?? FindActive(t => Label(t) is string x && x != ""
            && (x == name || name.EndsWith("/" + x) && Path(t).Contains("/" + name.Substring(0, name.Length - x.Length))));

    /// <summary>What an object shows by which a tap finds it: a card's face, else its text.</summary>
    static string Label(Transform t) => t.GetComponent<Card>() is Card c ? Face(c) : t.GetComponent<Text>()?.text;

    /// <summary>A card as its face shows it: rank and suit (K♠), Joker for the printed joker, * after the wild joker's mark; back when
    /// it shows no rank (face down), null when its face is hidden.</summary>
    static string Face(Card card)
    {
        CardChildData face = card.GetChildCardData();
        CardProperties.CardIconSprites art = CardProperties.GetCardProperties.cardIconSprites;
        if (face?.bg == null || !face.bg.gameObject.activeSelf) return null;
        if (face.bg.sprite == art.joker) return "Joker";
        if (!face.text.gameObject.activeSelf || face.text.text == "") return "back";
        Sprite suit = face.smallIcon.sprite;
        return face.text.text + (suit == art.club ? "♣" : suit == art.diamond ? "♦" : suit == art.spade ? "♠" : suit == art.heart ? "♥" : "")
            + (face.jokerIcon.activeSelf ? "*" : "");
    }

    static GameObject FindActive(Func<Transform, bool> match) => Walk().LastOrDefault(t => Shown(t) && match(t))?.gameObject;

    /// <summary>Active and not under a zero scale (GameManager hides a running table so).</summary>
    static bool Shown(Transform t) => t.gameObject.activeInHierarchy && t.localScale != Vector3.zero && (t.parent == null || Shown(t.parent));

    /// <summary>The shown table and the open screens of each screen loader, with their active objects' texts, toggles, cards and buttons.</summary>
    public static string Show()
    {
        var s = new System.Text.StringBuilder();
        foreach (ScreenLoader loader in Object.FindObjectsOfType<ScreenLoader>())
        {
            Transform[] layers = loader.screenLayers.Where(l => l != null).ToArray();
            if (loader is InGameUiManager && Shown(loader.transform)) Lines(s, loader.transform.parent, t => !layers.Any(l => Under(t, l)));
            foreach (Transform layer in layers)
                for (int c = 0; c < layer.childCount; c++)
                {
                    Transform screen = layer.GetChild(c);
                    if (Shown(screen) && screen.GetComponent<ScreenLoader>() == null) Lines(s, screen, t => true);
                }
        }
        return s.ToString().TrimEnd();
    }

    /// <summary>"== ROOT", then a line for each of its shown objects that shows something: a card as the name a tap takes (GROUP/FACE),
    /// the table's card slots with their faces.</summary>
    static void Lines(System.Text.StringBuilder s, Transform root, Func<Transform, bool> keep)
    {
        s.AppendLine("== " + root.name);
        foreach (Transform t in Walk(root).Where(t => Shown(t) && keep(t)))
        {
            Card card = t.GetComponent<Card>();
            string face = card != null ? Face(card) : null;
            if (face != null && !(card is TableCards)) { s.AppendLine("  " + t.parent.name + "/" + face + ": [card]"); continue; }
            string text = face ?? (t.GetComponent<InputField>() is InputField f ? "[input] " + f.text
                : t.GetComponent<Toggle>() is Toggle g ? (g.isOn ? "[on]" : "[off]")
                : t.GetComponent<Text>() is Text x ? x.text
                : t.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text m ? m.text
                : t.GetComponent<IPointerClickHandler>() != null ? "[button]" : null);
            if (text != null && (t.GetComponentInParent<InputField>() == null || t.GetComponent<InputField>() != null)
                && !(t.parent?.GetComponentInParent<Card>() is Card owner && Under(t, owner.GetChildCardData()?.bg?.transform)))
                s.AppendLine("  " + t.name + ": " + text);
        }
    }

    static bool Under(Transform t, Transform root) => t != null && (t == root || Under(t.parent, root));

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
