// The start: builds the scene, then plays the engine's part. Each line of standard input is one of
// the player's commands (click PATH, type PATH TEXT, key escape, wait SECONDS, pause, resume, show);
// the end of input quits the app.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The scene is built and one engine frame runs before the first command is read, so commands
    /// see a fully set-up scene.
    /// </summary>
    public static void Main()
    {
        Scene.Build();
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // Each command is echoed before its own output or error, so the transcript pairs every
            // command with what it printed.
            Console.WriteLine("> " + line);
            string error = Run(line);
            if (error != null) Console.WriteLine(error);
        }
        Engine.Quit();
    }

    /// <summary>Runs one command; returns what went wrong, or null.</summary>
    public static string Run(string line)
    {
        // The split is at the first space only, so rest keeps its spaces: "type Profile/Panel/Name
        // Ann Lee" gives the command "type" and rest "Profile/Panel/Name Ann Lee".
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "click":
                // Find yields null for a path that is unknown or not visible, and the
                // null-conditional then leaves button null.
                Button button = Find(rest)?.GetComponent<Button>();
                if (button == null) return "no visible button at " + rest;
                // Interactability is checked inside the frame, so clicking a visible but
                // switched-off button prints no error and does nothing.
                Engine.Frame(() => { if (button.interactable) button.onClick.Invoke(); });
                return null;
            case "type":
                // The path ends at the next space and the remainder is the text; "type Code" with
                // no text sets the field to an empty string.
                string[] parts = rest.Split(' ', 2);
                InputField field = Find(parts[0])?.GetComponent<InputField>();
                if (field == null) return "no visible input field at " + parts[0];
                Engine.Frame(() =>
                {
                    if (!field.interactable) return;
                    field.text = parts.Length > 1 ? parts[1] : string.Empty;
                    // onEndEdit gets the new text, the same call the field makes when an edit is
                    // finished, so its listeners run.
                    field.onEndEdit.Invoke(field.text);
                });
                return null;
            case "key":
                if (rest != "escape") return "the only key is escape";
                Engine.PressKey(KeyCode.Escape);
                Engine.Frame();
                return null;
            case "wait":
                float seconds;
                // The invariant culture makes "0.5" parse on any system locale, while "0,5" is
                // rejected.
                if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) return "wait takes seconds";
                Engine.Run(seconds);
                return null;
            case "pause":
            case "resume":
                // One call serves both commands: true for "pause", false for "resume".
                Engine.Pause(words[0] == "pause");
                return null;
            case "show":
                foreach (string shown in Show()) Console.WriteLine(shown);
                return null;
            default:
                return "unknown command: " + words[0];
        }
    }

    /// <summary>
    /// An object counts as visible only if it is active in the hierarchy and no Canvas on it or on
    /// any ancestor is disabled. Welcome, for example, is active but its Canvas starts disabled, so
    /// its buttons cannot be found.
    /// </summary>
    static bool Visible(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return false;
        }
        return true;
    }

    /// <summary>A name, or name#k for the k-th of the active siblings that share it.</summary>
    static string Segment(Transform t)
    {
        // Root objects have no parent, so their siblings are the engine's roots.
        List<Transform> siblings = t.parent == null ? Engine.Roots.ToList() : t.parent.Cast<Transform>().ToList();
        // Inactive siblings are left out of the numbering, except t itself, so hidden objects do
        // not shift the numbers of the shown ones.
        List<Transform> same = siblings.Where(s => s.name == t.name && (s.gameObject.activeSelf || s == t)).ToList();
        // The suffix is 1-based and added only when a name repeats. Three active siblings named
        // Card become Card#1, Card#2 and Card#3.
        return same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name;
    }

    /// <summary>
    /// The walk is depth-first and pre-order, so a parent comes before its children. Each child's
    /// path is its parent's path plus "/" and its own segment.
    /// </summary>
    static IEnumerable<(Transform, string)> Tree(Transform t, string path)
    {
        yield return (t, path);
        foreach (Transform child in t)
            foreach (var sub in Tree(child, path + "/" + Segment(child))) yield return sub;
    }

    static IEnumerable<(Transform, string)> All()
    {
        // Every path starts with the segment of its root, as in "Home/PlayComputer".
        return Engine.Roots.SelectMany(r => Tree(r, Segment(r)));
    }

    public static GameObject Find(string path)
    {
        // The first visible object with the exact path wins, in walk order. Hidden objects that
        // share the path are passed over.
        return All().Where(p => p.Item2 == path && Visible(p.Item1.gameObject)).Select(p => p.Item1.gameObject).FirstOrDefault();
    }

    /// <summary>Each visible text, button and sprite by its path; a run of like lines once, with its count.</summary>
    public static List<string> Show()
    {
        List<string> lines = new List<string>();
        foreach (var (t, path) in All())
        {
            if (!Visible(t.gameObject)) continue;
            // Face-down cards are all alike, so they are printed without their number.
            string bare = string.Join("/", path.Split('/').Select(s => s.Split('#')[0]));
            Text text = t.GetComponent<Text>();
            Button button = t.GetComponent<Button>();
            InputField input = t.GetComponent<InputField>();
            SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
            // One object can give several lines, always in the order text, input field, button,
            // sprite.
            if (text != null) lines.Add(path + " = " + text.text);
            if (input != null) lines.Add(path + " [input" + (input.interactable ? "" : ", off") + "] " + input.text);
            // Only buttons on objects named Card lose their numbers, so a hand of face-down cards
            // prints identical lines that the loop below merges.
            if (button != null) lines.Add((t.name == "Card" ? bare : path) + " [button" + (button.interactable ? "" : ", off") + "]");
            if (sprite != null && sprite.sprite != null) lines.Add(path + " <" + sprite.sprite.name + ">");
        }
        List<string> shown = new List<string>();
        // Only adjacent equal lines merge. Three "Table/PlayerCards/Card [button]" lines in a row
        // print once with " x3", but equal lines with others between them stay separate.
        for (int i = 0; i < lines.Count; )
        {
            int run = 1;
            while (i + run < lines.Count && lines[i + run] == lines[i]) run++;
            shown.Add(run > 1 ? lines[i] + " x" + run : lines[i]);
            i += run;
        }
        return shown;
    }
}
