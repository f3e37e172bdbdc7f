// Stands in for Unity's player: one world (the scene, its frames) driven by typed commands; Program and the tests use it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using EvlaLio.Games.YLGY;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// All state is static, so there is one world at a time. Start must run before Run, Frames or
    /// Quit, because it sets the screen and pop roots that show prints from.
    /// </summary>
    public static class Session
    {
        const float FrameTime = 1 / 30f;
        /// <summary>
        /// This flag matters only to wait; Frames never sleeps.
        /// </summary>
        static bool s_realTime;
        static Transform s_screenRoot;
        static Transform s_popRoot;

        /// <summary>Boots a fresh world, clears the game's stale statics, builds the scene; returns the GameManager.</summary>
        public static GameManager Start(string logPath = "Player.log", string prefsPath = "PlayerPrefs.json", bool realTime = true)
        {
            EngineHost.Boot(logPath, prefsPath);
            // Clearing after Boot and before Build means that engine objects left in the game's
            // statics by an earlier world are null before the new scene sets them again.
            ClearStatics();
            s_realTime = realTime;
            return Scene.Build(out s_screenRoot, out s_popRoot);
        }

        /// <summary>Runs one command line; returns what it prints ("" when nothing).</summary>
        public static string Run(string command)
        {
            var line = command.Trim();
            // Only the first space splits the verb from the target: "click a b" gives the verb
            // "click" and the target "a b".
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var target = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                // A blank or all-space line does nothing and prints nothing.
                case "":
                    return "";
                case "click":
                    return Click(target);
                case "press":
                    return Point(target, true);
                case "release":
                    return Point(target, false);
                case "wait":
                    return Wait(target);
                case "show":
                    return Show(target);
                case "quit":
                    Quit();
                    return "";
                default:
                    // Verbs are case sensitive, so "Click" falls here too.
                    return $"unknown command: {line}\n";
            }
        }

        /// <summary>Runs frames without sleeping.</summary>
        public static void Frames(int count)
        {
            // Frames tick back to back at 1/30 s of game time each, however long they take.
            for (int i = 0; i < count; i++) EngineHost.Frame(FrameTime);
        }

        public static void Quit() => EngineHost.Quit();

        // Emulates Unity's domain reload: statics of the game assembly holding engine objects or delegates go back to null.
        static void ClearStatics()
        {
            var game = typeof(GameManager).Assembly;
            var types = new HashSet<Type>();
            foreach (var type in game.GetTypes())
                for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
                    if (!t.ContainsGenericParameters) types.Add(t);
            foreach (var type in types)
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsLiteral && !field.IsInitOnly
                        && (typeof(Object).IsAssignableFrom(field.FieldType) || typeof(Delegate).IsAssignableFrom(field.FieldType)))
                        field.SetValue(null, null);
        }

        static string Wait(string seconds)
        {
            // The invariant culture makes "0.5" parse the same way under any locale.
            if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return $"bad seconds: {seconds}\n";
            // The seconds are rounded to whole frames: "1" gives 30 frames, "0.1" gives 3, "0.01"
            // gives 0. A negative value runs no frames.
            var count = (int)Math.Round(value / FrameTime);
            var clock = Stopwatch.StartNew();
            for (int i = 0; i < count; i++)
            {
                EngineHost.Frame(FrameTime);
                // Each sleep is measured against the wall clock from the start of the wait, so
                // slow frames don't add up. When the loop runs behind, it skips sleeping until it
                // catches up.
                var ahead = TimeSpan.FromSeconds((i + 1) * FrameTime) - clock.Elapsed;
                if (s_realTime && ahead > TimeSpan.Zero) Thread.Sleep(ahead);
            }
            return "";
        }

        static string Click(string target)
        {
            var go = Find(target);
            // Find gives null when no active object matches, so a missing object and an object
            // without a Button both give the same message.
            var button = go == null ? null : go.GetComponent<Button>();
            if (button == null) return $"no active button: {target}\n";
            // A button inside a non-interactable CanvasGroup is refused here, even if its own
            // interactable flag is on.
            if (!IsInteractable(button)) return $"button not interactable: {target}\n";
            EventSystem(() => button.onClick.Invoke());
            return "";
        }

        static string Point(string target, bool down)
        {
            var go = Find(target);
            // Empty arrays when nothing is found let the single check below report both a missing
            // object and one that has no handler of the needed kind.
            var downHandlers = go == null ? new IPointerDownHandler[0] : go.GetComponents<IPointerDownHandler>();
            var upHandlers = go == null ? new IPointerUpHandler[0] : go.GetComponents<IPointerUpHandler>();
            if ((down ? downHandlers.Length : upHandlers.Length) == 0) return $"no active pointer handler: {target}\n";
            if (down)
                foreach (var handler in downHandlers) EventSystem(() => handler.OnPointerDown(new PointerEventData(null)));
            else
                foreach (var handler in upHandlers) EventSystem(() => handler.OnPointerUp(new PointerEventData(null)));
            return "";
        }

        // As Unity's event system does, an exception in a handler is logged and the game goes on.
        static void EventSystem(Action handle)
        {
            try
            {
                handle();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        static string Show(string target)
        {
            // The active list and the ranks are computed once, so the "#n" numbers printed here
            // are the ones that Find uses to resolve a target.
            var active = ActiveObjects();
            var ranks = Ranks(active);
            var text = new StringBuilder();
            if (target == "")
            {
                // An empty target prints the screen tree and then the pop tree. Objects outside
                // those two roots, such as the prefabs, are not printed.
                Print(text, s_screenRoot, 0, ranks);
                Print(text, s_popRoot, 0, ranks);
                return text.ToString();
            }
            var go = Find(target, active, ranks);
            if (go == null) return $"no active object: {target}\n";
            Print(text, go.transform, 0, ranks);
            return text.ToString();
        }

        static void Print(StringBuilder text, Transform transform, int depth, Dictionary<GameObject, int> ranks)
        {
            var go = transform.gameObject;
            // Inactive objects have no rank, so they and their whole subtree are left out.
            if (!ranks.TryGetValue(go, out var rank)) return;
            text.Append(' ', depth * 2).Append(go.name);
            // The topmost object of a name shows no suffix; the next one below it shows "#2".
            if (rank > 1) text.Append('#').Append(rank);
            var label = go.GetComponent<Text>();
            // Newlines in the text are escaped so that each object stays on one output line.
            if (label != null) text.Append(" text=\"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) text.Append(" sprite=").Append(image.sprite.name);
            // Fill is printed only below 1, so a full image prints no fill.
            if (image != null && image.fillAmount < 1) text.Append(" fill=").Append(image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture));
            var slider = go.GetComponent<Slider>();
            if (slider != null) text.Append(" value=").Append(slider.value.ToString("0.###", CultureInfo.InvariantCulture));
            var button = go.GetComponent<Button>();
            if (button != null) text.Append(IsInteractable(button) ? " button" : " button(off)");
            text.Append('\n');
            for (int i = 0; i < transform.childCount; i++) Print(text, transform.GetChild(i), depth + 1, ranks);
        }

        static GameObject Find(string target)
        {
            var active = ActiveObjects();
            return Find(target, active, Ranks(active));
        }

        // A target is an object's name or the end of its path ("a/b/c"); where several active objects match, the
        // topmost is taken. A name may carry "#n", the rank that show prints: the n-th active object of that name from the top.
        static GameObject Find(string target, List<GameObject> active, Dictionary<GameObject, int> ranks)
        {
            var segments = target.Split('/').Select(segment =>
            {
                var hash = segment.LastIndexOf('#');
                // "slot#2" gives the name "slot" and rank 2. A suffix that is not a number, as in
                // "a#b", stays part of the name, and rank 0 matches any rank.
                return hash >= 0 && int.TryParse(segment.Substring(hash + 1), out var rank) ? (name: segment.Substring(0, hash), rank) : (name: segment, rank: 0);
            }).ToArray();
            // Because the active list is in drawing order, LastOrDefault picks the topmost match.
            // Each candidate is compared from its own name upward against the segments from the
            // end, so "panel/btn_ok" matches any btn_ok whose parent is named panel.
            return active.LastOrDefault(go =>
            {
                var transform = go.transform;
                for (int i = segments.Length - 1; i >= 0; i--, transform = transform.parent)
                    if (transform == null || transform.name != segments[i].name || segments[i].rank > 0 && ranks[transform.gameObject] != segments[i].rank)
                        return false;
                return true;
            });
        }

        // The rank of each active object among the active objects of its name, counted from the topmost (last drawn).
        static Dictionary<GameObject, int> Ranks(List<GameObject> active)
        {
            var ranks = new Dictionary<GameObject, int>();
            var counts = new Dictionary<string, int>();
            // The objects are counted from the end of the list, so the last one drawn of each name
            // gets rank 1. Of three active objects named "slot", the topmost is 1 and the first
            // drawn is 3.
            for (int i = active.Count - 1; i >= 0; i--)
            {
                counts.TryGetValue(active[i].name, out var count);
                counts[active[i].name] = ++count;
                ranks[active[i]] = count;
            }
            return ranks;
        }

        // The active objects of the scene in drawing order (depth first, parents before children).
        static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            void Visit(Transform transform)
            {
                // Stopping at an inactive object also drops all its children, so the list holds
                // just the objects that are active in the hierarchy.
                if (!transform.gameObject.activeSelf) return;
                list.Add(transform.gameObject);
                for (int i = 0; i < transform.childCount; i++) Visit(transform.GetChild(i));
            }
            foreach (var root in EngineHost.Roots.ToList()) Visit(root.transform);
            return list;
        }

        static bool IsInteractable(Button button)
        {
            if (!button.interactable) return false;
            // Every ancestor, up to the root, is checked; a single CanvasGroup with interactable
            // off anywhere above disables the button.
            for (var t = button.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }
    }
}
