// The touch screen's stand-in: typed input commands, one a line, delivered to the game through the engine stand-in.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Turns typed lines into input through StandIn and StandInPointer. Each command that succeeds
    /// is followed by SettleTime of simulated frames, so output from show reflects its effects.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Each simulated frame advances 1/30 s, so SettleTime's 0.1 s is three frames' worth of
        /// time.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        /// <summary>Simulated time that runs after each command, so its effects show.</summary>
        public const float SettleTime = 0.1f;

        /// <summary>
        /// Printed for any command word Execute does not know.
        /// </summary>
        public const string Help =
@"commands (a target is an object's name or path, with #N for its Nth match, or a screen point x,y):
  click TARGET             press and release
  rightclick X,Y           press and release the right mouse button at a screen point
  hold TARGET SECONDS      press, wait, release
  drag TARGET TARGET       press on the first, move to the second, release
  type TARGET TEXT         type into an input field and end the edit
  key KEY[+KEY]            press and release keys (Unity KeyCode names: Escape, LeftControl+Z)
  wait SECONDS             let simulated time pass
  pause SECONDS            to the background, let the seconds pass on the clock, back
  tilt Z                   the device's z acceleration, -1 to 1 (the level's camera tilts with it)
  show                     the scene, what is on screen with texts and states, the board and the camera
  quit";

        /// <summary>
        /// Receives the help text, the "?" error lines and everything show prints.
        /// </summary>
        private readonly TextWriter _out;

        public Commands(TextWriter output)
        {
            _out = output;
        }

        /// <summary>Reads commands until quit, the end of input or the game quits.</summary>
        public void Run(TextReader input)
        {
            string line;
            // Stops when the game has called quit, when ReadLine returns null at the end of input,
            // or when Execute returns false for quit.
            while (!StandIn.QuitCalled && (line = input.ReadLine()) != null)
            {
                if (!Execute(line)) break;
            }
        }

        /// <summary>Runs one command; false for quit.</summary>
        public bool Execute(string line)
        {
            // The line is split into at most three words, so the last one keeps its inner spaces:
            // "type Name hello world" types "hello world".
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped, and no settle time runs for them.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            try
            {
                // A missing argument indexes past words and throws IndexOutOfRangeException, which
                // is printed below; "click" alone is one example.
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "click":
                        Click(words[1], KeyCode.Mouse0);
                        break;
                    case "rightclick":
                        Click(words[1], KeyCode.Mouse1);
                        break;
                    case "hold":
                        // The press and release are a whole number of seconds of simulated frames
                        // apart, so long-press handlers see the time pass.
                        StandInPointer.Down(Find(words[1]));
                        StandIn.Run(Number(words[2]), FrameTime);
                        StandInPointer.Up();
                        break;
                    case "drag":
                        StandInPointer.Drag(Find(words[1]), Point(words[2]));
                        break;
                    case "type":
                        // With no text given, an empty string is typed, which still ends the edit.
                        StandInPointer.Type(Find(words[1]), words.Length > 2 ? words[2] : "");
                        break;
                    case "key":
                        // Key names are matched ignoring case, so "escape" works; an unknown name
                        // throws ArgumentException, which is reported.
                        var keys = words[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
                        // Every key goes down in the same frame before any is released.
                        foreach (var key in keys) StandIn.Key(key, true);
                        StandIn.Frame(FrameTime);
                        // Released last first, a frame apart, as fingers let go (Z before LeftControl).
                        foreach (var key in keys.Reverse()) { StandIn.Key(key, false); StandIn.Frame(FrameTime); }
                        break;
                    case "wait":
                        StandIn.Run(Number(words[1]), FrameTime);
                        break;
                    case "pause":
                        StandIn.ApplicationPause(true);
                        // Thread.Sleep waits real time rather than simulated frames, so the game
                        // sees clock time pass while it is in the background.
                        Thread.Sleep(TimeSpan.FromSeconds(Number(words[1])));
                        StandIn.ApplicationPause(false);
                        break;
                    case "tilt":
                        // Only z is set; x and y are 0.
                        StandIn.Acceleration(new Vector3(0, 0, Number(words[1])));
                        break;
                    case "show":
                        Show();
                        break;
                    default:
                        // Returns before the settle step, so an unknown command lets no time pass.
                        _out.WriteLine(Help);
                        return true;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // Only these three exception kinds are reported and reading goes on; any other
                // exception propagates out of Execute and Run.
                _out.WriteLine("? " + e.Message);
                return true;
            }
            // Reached only after a command that succeeds.
            StandIn.Run(SettleTime, FrameTime);
            return true;
        }

        /// <summary>A UI click on a target, or at a screen point also a mouse press there (for raycasts into the world).</summary>
        private static void Click(string target, KeyCode button)
        {
            Vector2 point;
            // A target that is not an "x,y" point is an object and gets a UI click only, with no
            // mouse-button input.
            if (!TryPoint(target, out point))
            {
                StandInPointer.Click(Find(target));
                return;
            }
            // Only the left button also sends a UI click at the point. Both buttons then move the
            // mouse there and hold the button for one frame, so game code that reads the mouse
            // sees the press.
            if (button == KeyCode.Mouse0) StandInPointer.Click(point);
            StandIn.Mouse(point);
            StandIn.Key(button, true);
            StandIn.Frame(FrameTime);
            StandIn.Key(button, false);
        }

        private static float Number(string text)
        {
            // Invariant culture, so "0.5" parses with a dot whatever the machine's locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static bool TryPoint(string text, out Vector2 point)
        {
            var parts = text.Split(',');
            float x = 0, y = 0;
            // Needs exactly two comma-separated numbers: "10,20" gives (10, 20). Anything else,
            // such as a name with a comma, falls back to an object lookup.
            var ok = parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            // point is set even when parsing fails; callers use it only when the result is true.
            point = new Vector2(x, y);
            return ok;
        }

        /// <summary>A screen point, or the centre of a target object.</summary>
        private static Vector2 Point(string target)
        {
            Vector2 point;
            // For an object, the x and y of its transform position are used and z is dropped.
            return TryPoint(target, out point) ? point : (Vector2)Find(target).transform.position;
        }

        /// <summary>The active object with this name or path (suffix of its full path), #N for the Nth match.</summary>
        public static GameObject Find(string target)
        {
            var index = 1;
            var hash = target.LastIndexOf('#');
            // hash > 0, so a leading "#" is kept as part of the name. "Play#2" gives index 2 and
            // target "Play". A non-numeric suffix makes int.Parse throw FormatException, which
            // Execute reports.
            if (hash > 0)
            {
                index = int.Parse(target.Substring(hash + 1));
                target = target.Substring(0, hash);
            }
            // The "/" before both sides makes the match fall on whole path segments: "Play"
            // matches "Menu/Play" but not "Menu/PlayButton". Inactive and faded-out objects are
            // skipped before counting #N.
            var found = UnityEngine.Object.FindObjectsOfType<Transform>()
                .Where(t => t.gameObject.activeInHierarchy && Visible(t) && ("/" + Path(t)).EndsWith("/" + target))
                .Skip(index - 1).FirstOrDefault();
            if (found == null) throw new ArgumentException("nothing on screen is called " + target);
            return found.gameObject;
        }

        /// <summary>False under a faded-out CanvasGroup (alpha 0): not on screen.</summary>
        private static bool Visible(Transform t)
        {
            // Every ancestor is checked, so one faded group hides everything under it;
            // AnimatorPanel fades panels this way.
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0) return false;
            }
            return true;
        }

        private static string Path(Transform t)
        {
            // Root first, for example "Canvas/Menu/Play".
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        /// <summary>Prints the scene, the active objects that show text or take input (and splashes), and the board and camera when one is loaded.</summary>
        private void Show()
        {
            _out.WriteLine("scene: " + Application.loadedLevelName);
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                // State is worked out only for visible objects, and objects with nothing to report
                // are not printed.
                var state = Visible(t) ? State(t.gameObject) : null;
                if (state != null) _out.WriteLine("  " + Path(t) + state);
            }
            var editor = UnityEngine.Object.FindObjectOfType<LevelEditorController>();
            // A level editor's board takes precedence over the game's board.
            if (editor != null) _out.WriteLine("board:\n" + Board(editor.CurrentBoard));
            else if (GameController.HasInstance && GameController.GameBoard != null)
            {
                var simulation = UnityEngine.Object.FindObjectOfType<SimulationController>();
                // During a simulation, the simulation's current board is printed instead of
                // GameController's board.
                _out.WriteLine("board:\n" + Board(simulation != null && simulation.IsSimulating ? SimulationController.CurrentGameBoard : GameController.GameBoard));
                if (Camera.main != null) _out.WriteLine("camera at " + Camera.main.transform.position + ", turned " + Camera.main.transform.eulerAngles);
            }
        }

        /// <summary>The board as the game prints it, then its line-of-sight enemies, which that print leaves out.</summary>
        private static string Board(Radiant.Boxes.BoxesGameBoard board)
        {
            // Objects that are not line-of-sight enemies add an empty string, so only enemies add
            // lines.
            return board + string.Concat(board.BoardObjects.Select(o => o.Value is Radiant.Boxes.LineOfSightEnemy e
                ? "line-of-sight enemy at " + o.Key + " looking " + e.LookInDirection + " " + e.VisionLength + " tiles\n" : ""));
        }

        private static string State(GameObject go)
        {
            // The checks run in order and each component gives at most one part. InputField,
            // Toggle and Slider come before the general Selectable check that would otherwise
            // label them "[button]".
            var parts = go.GetComponents<Component>().Select(c =>
            {
                if (c is Text) return "\"" + ((Text)c).text + "\"";
                if (c is Image && ((Image)c).sprite != null) return "image " + ((Image)c).sprite.name;
                // Only a looping, playing source with a clip counts as music. SoundController's
                // music source loops and its effects source does not.
                if (c is AudioSource && ((AudioSource)c).loop && ((AudioSource)c).isPlaying && ((AudioSource)c).clip != null)
                    return "music " + ((AudioSource)c).clip.name + (((AudioSource)c).mute ? " (muted)" : "");
                // A field whose Image colour is exactly red is marked "(red)".
                if (c is InputField) return "field \"" + ((InputField)c).text + "\"" + (go.GetComponent<Image>() != null && go.GetComponent<Image>().color == Color.red ? " (red)" : "");
                if (c is Toggle) return ((Toggle)c).isOn ? "[on]" : "[off]";
                if (c is Slider) return "slider " + ((Slider)c).value;
                if (c is Selectable) return ((Selectable)c).interactable ? "[button]" : "[button, off]";
                // Handlers that are also Selectables, such as a Button, were already caught above,
                // so this line labels the other click, press and drag targets by type name.
                if (c is IPointerClickHandler || c is IPointerDownHandler || c is IBeginDragHandler || c is ParticleAutoDestruct) return "[" + c.GetType().Name + "]";
                return null;
            }).Where(p => p != null).ToArray();
            // Null tells Show to skip the object; otherwise the parts follow one leading space
            // after the path.
            return parts.Length == 0 ? null : " " + string.Join(" ", parts);
        }
    }
}
