// Commands.cs: the typed commands that drive the game (wait, tap, hold, key, click, press, release, leave, swipe, show, quit).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each input command that gets as far as its input steps ends by stepping two frames so the game
/// can react before the next line runs; commands that fail while parsing report an error and step
/// nothing.
/// </summary>
public static class Commands
{
    public static void Execute(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the empty
        // pieces between repeated spaces, so "  wait   1.5" becomes ["wait", "1.5"]; blank lines
        // and lines whose first word starts with # are skipped.
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        try
        {
            switch (a[0])
            {
                case "wait": EngineHost.Run(Seconds(a, 1)); break;
                case "tap": Mouse(true); Frames(1); Mouse(false); Frames(2); break;
                // A hold of zero seconds still keeps the button down for one frame, so the press
                // and the release always land in different frames.
                case "hold": float held = Seconds(a, 1); Mouse(true); if (held > 0f) EngineHost.Run(held); else Frames(1); Mouse(false); Frames(2); break;
                case "key":
                    // Enum.TryParse also accepts numeric text such as "32", so the int.TryParse
                    // test rejects bare numbers and only key names pass; case is ignored, so
                    // "space" and "Space" both work.
                    if (a.Length < 2 || !Enum.TryParse(a[1], true, out KeyCode key) || int.TryParse(a[1], out _)) { Error("unknown key: " + string.Join(" ", a.Skip(1))); break; }
                    // The optional third word is the hold time; without it the key stays down for
                    // one frame, like "tap".
                    float pressed = a.Length > 2 ? Seconds(a, 2) : 0f;
                    EngineHost.SetKey(key, true);
                    if (pressed > 0f) EngineHost.Run(pressed); else Frames(1);
                    EngineHost.SetKey(key, false); Frames(2);
                    break;
                case "click":
                    var target = Find(a);
                    if (target == null) break;
                    Pointer<IPointerDownHandler>(target, (h, d) => h.OnPointerDown(d)); Frames(1);
                    Pointer<IPointerUpHandler>(target, (h, d) => h.OnPointerUp(d)); Frames(1);
                    // onClick is invoked directly after the pointer down and up, and only if the
                    // target still exists and is active after those frames, since their handlers
                    // may have hidden or destroyed it.
                    if (target && target.activeInHierarchy && target.GetComponent<Button>() is Button b) b.onClick.Invoke();
                    Frames(2);
                    break;
                case "press": Single<IPointerDownHandler>(a, (h, d) => h.OnPointerDown(d)); break;
                case "release": Single<IPointerUpHandler>(a, (h, d) => h.OnPointerUp(d)); break;
                case "leave": Single<IPointerExitHandler>(a, (h, d) => h.OnPointerExit(d)); break;
                case "swipe":
                    if (a.Length < 2 || (a[1] != "left" && a[1] != "right")) { Error("usage: swipe left|right"); break; }
                    // For "right" the drag runs from 10% to 90% of the screen width; for "left" it
                    // runs from 90% to 10%, because to is always 1 - from.
                    float from = a[1] == "right" ? 0.1f : 0.9f, to = 1f - from;
                    EngineHost.SetMousePosition(new Vector3(Screen.width * from, Screen.height / 2f, 0f));
                    Mouse(true); Frames(1);
                    // Five more positions follow, one per frame: for "right" on a 1080-pixel-wide
                    // screen x goes 108, then 280.8, 453.6, 626.4, 799.2 and 972.
                    for (int i = 1; i <= 5; i++) { EngineHost.SetMousePosition(new Vector3(Screen.width * (from + (to - from) * i / 5f), Screen.height / 2f, 0f)); Frames(1); }
                    Mouse(false); Frames(2);
                    break;
                case "show": Show(); break;
                // A line that is exactly "quit" never gets here, because the caller's read loop
                // stops first; "quit" with extra words lands here and does nothing.
                case "quit": break;
                default: Error("unknown command: " + a[0] + " (wait S, tap, hold S, key K [S], click NAME [N], press/release/leave NAME, swipe left|right, show, quit)"); break;
            }
        }
        catch (FormatException e)
        {
            // Seconds throws FormatException for a missing, unreadable or negative time, and that
            // becomes a plain error line rather than a logged exception.
            Error(e.Message);
        }
        catch (Exception e)
        {
            // Any other exception from game code is logged with its stack trace, and the caller
            // goes on with the next line.
            Debug.LogException(e);
        }
    }

    static float Seconds(string[] a, int i)
    {
        // The invariant culture makes "0.5" parse the same on every system locale; a negative
        // value fails the s >= 0 test and falls through to the throw.
        if (a.Length > i && float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s >= 0f) return s;
        throw new FormatException(a[0] + ": expected a number of seconds");
    }

    static void Mouse(bool down) => EngineHost.SetMouseButton(0, down);

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineHost.Step();
    }

    static void Error(string text) => EngineHost.Print("error", text);

    // The N-th (from 1) active object named NAME or NAME(Clone), in hierarchy order.
    static GameObject Find(string[] a)
    {
        if (a.Length < 2) { Error(a[0] + ": expected an object name"); return null; }
        int n = 1;
        // The optional third word is a 1-based index, so "click Coin 2" picks the second match; a
        // failed int.TryParse leaves n at 0, which the n < 1 test also rejects.
        if (a.Length > 2 && (!int.TryParse(a[2], out n) || n < 1)) { Error(a[0] + ": expected a number from 1, not " + a[2]); return null; }
        // Instantiated prefabs get a "(Clone)" suffix, so both names match; destroyed objects fail
        // Unity's bool check and inactive ones are skipped.
        var found = EngineHost.LiveObjects().Where(g => g && g.activeInHierarchy && (g.name == a[1] || g.name == a[1] + "(Clone)")).ToList();
        if (found.Count >= n) return found[n - 1];
        Error(found.Count == 0 ? "no active object named " + a[1] : "only " + found.Count + " active object(s) named " + a[1]);
        return null;
    }

    static void Pointer<T>(GameObject go, Action<T, PointerEventData> send) where T : class
    {
        // The target can be destroyed or hidden by the frames stepped between the down and up
        // events, in which case nothing is sent.
        if (!go || !go.activeInHierarchy) return;
        // Every matching handler on the object gets its own new event data with no event system
        // attached.
        foreach (var h in go.GetComponents<T>()) send(h, new PointerEventData(null));
    }

    static void Single<T>(string[] a, Action<T, PointerEventData> send) where T : class
    {
        var target = Find(a);
        if (target == null) return;
        Pointer(target, send);
        Frames(2);
    }

    static void Show()
    {
        // ToList takes a snapshot of the live objects before anything is printed.
        foreach (var go in EngineHost.LiveObjects().ToList())
        {
            if (!go || !go.activeInHierarchy) continue;
            // An object with both a Text and a Button prints two lines, the text line first.
            if (go.GetComponent<Text>() is Text t) EngineHost.Print(null, "text " + go.name + ": " + t.text);
            if (go.GetComponent<Button>()) EngineHost.Print(null, "button " + go.name);
        }
    }
}
