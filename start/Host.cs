/*
 * Runs the game as a text console. Boot loads scene 0 and steps one frame. Run then turns each
 * command into a click, a drag event, engine frames, a pause broadcast or a quit, and answers with
 * Screen. Screen lists only the UI that is active, enabled and not hidden by a transparent canvas
 * group. When a ball exists, it also prints the ball's height and the next two floors below it,
 * each with a twelve-slot ring map built from box-collider angles measured around the ball's own
 * angle. Time moves only through wait, which steps frames.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GamePlay.HelixJump.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The console host: starts the game, takes the player's commands, steps the frames and prints
    /// what the screen shows.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Set only by the quit command; Main stops reading input once it is true.
        /// </summary>
        public bool quit { get; private set; }

        /// <summary>Starts the game with its saved progress in the given file.</summary>
        public static Host Boot(string prefsPath)
        {
            Engine.Reset();
            PlayerPrefs.path = prefsPath;
            // Clearing and refilling the build list makes index 0 always Scene0 and index 1 always
            // Scene1, whatever an earlier boot left there.
            SceneManager.buildScenes.Clear();
            SceneManager.buildScenes.Add(Scene0.Build);
            SceneManager.buildScenes.Add(Scene1.Build);
            Engine.LoadScene(0, Scene0.Build);
            Engine.Step();
            return new Host();
        }

        /// <summary>Carries out one command line and gives the screen after it. Only wait lets time pass.</summary>
        public string Run(string line)
        {
            // Splits into at most two parts, the command and the rest as its argument, so "click
            // Home" gives arg "Home". A blank line gives no words, FirstOrDefault gives null, and
            // the current screen is returned.
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words.FirstOrDefault())
            {
                case null:
                    return Screen();
                case "click":
                    // A failed click answers with this message only, not the screen.
                    if (!Click(arg)) return $"no {arg} on the screen\n";
                    break;
                // A drag or wait whose number does not parse with invariant culture, such as "drag
                // x", matches no case and falls to the unknown-command reply. Only the first live,
                // active and enabled IDragHandler gets one event, with a purely horizontal delta.
                case "drag" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var dx):
                    var tower = Engine.Live<MonoBehaviour>().FirstOrDefault(b => b is IDragHandler && b.isActiveAndEnabled);
                    if (tower == null) return "nothing to drag\n";
                    ExecuteEvents.Execute(tower.gameObject, new PointerEventData(null) {delta = new Vector2(dx, 0)}, ExecuteEvents.dragHandler);
                    break;
                case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    // The frame count is seconds / FrameTime rounded. With a frame time f, "wait
                    // 1" steps round(1/f) frames, while a wait under half a frame, or a negative
                    // one, steps none.
                    for (var i = Mathf.RoundToInt(seconds / Engine.FrameTime); i > 0; i--) Engine.Step();
                    break;
                case "pause":
                case "resume":
                    // Both commands send the same message, with true for pause and false for
                    // resume.
                    Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                    break;
                case "quit":
                    // Quit tells the game first, then saves prefs, and answers "bye" without a
                    // screen.
                    Engine.Broadcast("OnApplicationQuit");
                    PlayerPrefs.Save();
                    quit = true;
                    return "bye\n";
                default:
                    return $"unknown command: {line.Trim()}\n";
            }
            return Screen();
        }

        /// <summary>
        /// Tries in order: a shown Button with that name, then a shown Toggle, then a tap. The tap
        /// finds the first live visible Transform with that name and walks it and its parents until
        /// one handles a pointer click; pointerEnter stays the named object. The answer is false if
        /// nothing matched; a null target skips the loop.
        /// </summary>
        private static bool Click(string name)
        {
            var button = Shown<Button>().FirstOrDefault(b => b.name == name);
            if (button != null)
            {
                button.onClick.Invoke();
                return true;
            }
            var toggle = Shown<Toggle>().FirstOrDefault(t => t.name == name);
            if (toggle != null)
            {
                // Flips the toggle's value rather than calling a handler, so a click on an "on"
                // toggle turns it off.
                toggle.isOn = !toggle.isOn;
                return true;
            }
            // A tap: the pointer-click handler at or above the object.
            var target = Engine.Live<Transform>().FirstOrDefault(t => t.name == name && Visible(t.gameObject));
            for (var t = target; t != null; t = t.parent)
            {
                var data = new PointerEventData(null) {pointerEnter = target.gameObject};
                if (ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerClickHandler)) return true;
            }
            return false;
        }

        /// <summary>
        /// Shown means active, enabled and not hidden by a zero-alpha canvas group on itself or any
        /// ancestor.
        /// </summary>
        private static IEnumerable<T> Shown<T>() where T : MonoBehaviour =>
            Engine.Live<T>().Where(c => c.isActiveAndEnabled && Visible(c.gameObject));

        // A canvas group at alpha 0 hides its objects unless its animator is fading it in.
        private static bool Visible(GameObject go)
        {
            // Every level from the object up to the root is checked, so a hidden ancestor hides
            // its whole subtree.
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                var animator = t.GetComponent<Animator>();
                if (group != null && group.alpha <= 0 && (animator == null || !animator.enabled)) return false;
            }
            return true;
        }

        /// <summary>
        /// A child named Text or lock is reported under its parent's name: Text under CurLevel
        /// reads "CurLevel", and lock under Endless reads "Endless/lock".
        /// </summary>
        private static string Label(Component c) =>
            c.name == "Text" || c.name == "lock" ? c.transform.parent.name + (c.name == "lock" ? "/lock" : "") : c.name;

        /// <summary>What the screen shows: texts, buttons, toggles, images, slider, the ball and the
        /// two floors below it.</summary>
        public string Screen()
        {
            var s = new StringBuilder();
            s.AppendLine($"-- {Time.time:F2}s");
            // Texts inside a button are left out, since the button line already names the button.
            s.AppendLine("texts: " + string.Join(" ", Shown<Text>().Where(t => t.GetComponentInParent<Button>() == null)
                                                                    .Select(t => $"{Label(t)}=\"{t.text}\"")));
            s.AppendLine("buttons: " + string.Join(" ", Shown<Button>().Select(b => $"[{b.name}]")));
            s.AppendLine("toggles: " + string.Join(" ", Shown<Toggle>().Select(t => $"{t.name}={(t.isOn ? "on" : "off")}")));
            // Images with no sprite are skipped.
            s.AppendLine("images: " + string.Join(" ", Shown<Image>().Where(i => i.sprite != null).Select(i => $"{Label(i)}={i.sprite.name}")));
            foreach (var slider in Shown<Slider>()) s.AppendLine($"slider: {slider.name}={slider.value:F2}");
            var ball = Engine.Live<Ball>().FirstOrDefault();
            // With no ball, as in the menu scene, the screen ends after the UI lines.
            if (ball == null) return s.ToString();
            var y = ball.transform.position.y;
            s.AppendLine($"ball: y={y:F2}");
            // Only floors that still have children and lie more than 0.1 below the ball count.
            // Destination-tagged objects below it join as "end". All are sorted from highest down
            // and two are kept. With the ball at 1.2 and floors at 1.15, 0 and -3, floor 1 is y=0
            // and floor 2 is y=-3.
            var below = Engine.Live<Floor>().Where(f => f.transform.childCount > 0 && f.transform.position.y < y - 0.1f)
                              .Select(f => (f.transform.position.y, ring: Ring(f, ball.transform.position)))
                              .Concat(Engine.Live<Transform>().Where(t => t.CompareTag("Destination") && t.position.y < y - 0.1f)
                                            .Select(t => (t.position.y, ring: "end")))
                              .OrderByDescending(f => f.y).Take(2).ToArray();
            for (var i = 0; i < below.Length; i++) s.AppendLine($"floor {i + 1}: y={below[i].y:F2} {below[i].ring}");
            return s.ToString();
        }

        /// <summary>
        /// Measures the angle about the vertical axis so that a point at (0, y, -r), where the ball
        /// starts, is 0 degrees. A point at x=-1.5, z=0 gives atan2(1.5, 0) = 90 degrees.
        /// </summary>
        private static float Angle(Vector3 p) => (float)Math.Atan2(-p.x, -p.z) * Mathf.Rad2Deg;

        /// <summary>
        /// The floor's twelve 30-degree slots around the ring, starting at the ball: what the ball
        /// would meet there (S safe, D danger, '.' nothing). `drag 40` turns slot 1 to the ball.
        /// </summary>
        private static string Ring(Floor floor, Vector3 ball)
        {
            // Each enabled box collider becomes the world angle of its box centre, and a tag
            // containing "Danger" marks it as danger, so sectors and cones both count.
            var pieces = floor.GetComponentsInChildren<BoxCollider>().Where(b => b.enabled)
                              .Select(b => (angle: Angle(b.transform.TransformPoint(b.center)), danger: b.tag.Contains("Danger"))).ToArray();
            var slots = new List<char>();
            for (var slot = 0; slot < 12; slot++)
            {
                // Slot k is sampled at the ball's angle + 30k, offset by -11, 0 and +11 degrees. A
                // piece hits if any sample is within 15 degrees of it, and the Repeat(... + 180,
                // 360) - 180 step wraps the gap into -180..180. A piece at 40 degrees hits slot 1
                // (sample 30, gap -10) and also slot 2 (sample 49, gap 9).
                var hits = pieces.Where(p => new[] {-11f, 0f, 11f}.Any(o =>
                    Math.Abs(Mathf.Repeat(Angle(ball) + slot * 30 + o - p.angle + 180, 360) - 180) < 15)).ToArray();
                // Danger wins over safe when one slot holds both.
                slots.Add(hits.Length == 0 ? '.' : hits.Any(h => h.danger) ? 'D' : 'S');
            }
            return new string(slots.ToArray());
        }
    }
}
