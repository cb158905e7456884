using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GameScreen;
using Menu.LevelSelection.WheelSelector;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Plays the player's part through the engine stand-in: touches on field cells, clicks on named
    /// objects as the event system delivers them, drags of the pack wheel, keys, and a look at the
    /// screen. Frames run through the given step, in real time for the host and at once in tests.
    /// </summary>
    public class Player
    {
        private readonly Action<float> frame;

        public Player(Action<float> frame) { this.frame = frame; }

        public static float FrameTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) frame(FrameTime);
        }

        public void Wait(float seconds)
        {
            for (float passed = 0; passed < seconds; passed += FrameTime) frame(FrameTime);
        }

        private static Vector3 CellOnScreen(int x, int y)
            => Camera.main.WorldToScreenPoint(FieldScript.Instance.Field[x, y].transform.position);

        public void Tap(int x, int y) => Drag((x, y));

        /// <summary>Presses on the first cell, moves through the others a frame each, releases.</summary>
        public void Drag(params (int x, int y)[] cells)
        {
            Vector3 last = Vector3.zero;
            foreach (var (x, y) in cells)
            {
                last = CellOnScreen(x, y);
                Input.SetMouse(last, true);
                frame(FrameTime);
            }
            Input.SetMouse(last, false);
            frame(FrameTime);
        }

        public static GameObject FindObject(string name, int number = 1)
            => Engine.SceneObjectsByName(name).Where(go => go.activeInHierarchy).Skip(number - 1).FirstOrDefault();

        /// <summary>A touch on the object: pointer down, up and click to the handlers up its parents.</summary>
        public bool Click(string name, int number = 1)
        {
            GameObject target = FindObject(name, number);
            if (target == null) return false;
            Camera camera = Camera.main;
            Vector3 position = camera != null ? camera.WorldToScreenPoint(target.transform.position) : Vector3.zero;
            Input.SetMouse(position, false);
            frame(FrameTime);
            var data = new PointerEventData(null) { position = position };
            GameObject pressed = Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(pressed ?? target, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            frame(FrameTime);
            return true;
        }

        private static GameObject Send<T>(GameObject target, Action<T> call)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (T handler in handlers) call(handler);
                return t.gameObject;
            }
            return null;
        }

        /// <summary>Drags the pack wheel sideways by dx pixels over a few frames, then lets go.</summary>
        public void Spin(float dx)
        {
            RotationWheel wheel = Object.FindObjectOfType<RotationWheel>();
            if (wheel == null) return;
            var data = new PointerEventData(null) { position = Camera.main.WorldToScreenPoint(wheel.transform.position) };
            Input.SetMouse(data.position, true);
            wheel.OnPointerDown(data);
            wheel.OnBeginDrag(data);
            const int steps = 5;
            for (int i = 0; i < steps; i++)
            {
                data.delta = new Vector2(dx / steps, 0);
                data.position += data.delta;
                Input.SetMouse(data.position, true);
                wheel.OnDrag(data);
                frame(FrameTime);
            }
            Input.SetMouse(data.position, false);
            wheel.OnPointerUp(data);
            wheel.OnEndDrag(data);
            frame(FrameTime);
        }

        public void Key(KeyCode key)
        {
            Input.PressKey(key);
            frame(FrameTime);
        }

        public void Pause()
        {
            Engine.Pause(true);
            frame(FrameTime);
            Engine.Pause(false);
            frame(FrameTime);
        }

        /// <summary>The scene, every visible text, and the field a row a line from the top.</summary>
        public static string Look()
        {
            var screen = new StringBuilder("scene " + Engine.ActiveSceneName + "\n");
            foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>().Where(t => t.text.Length > 0))
                screen.Append(text.name + ": " + text.text.Replace("\n", " / ") + "\n");
            FieldScript field = FieldScript.Instance;
            if (field == null || field.Field == null) return screen.ToString();
            for (int y = field.FieldHeight - 1; y >= 0; y--)
            {
                for (int x = 0; x < field.FieldWidth; x++)
                {
                    Cell cell = field.Field[x, y];
                    screen.Append(cell.IsTipped ? '*' : cell.IsClicked ? 'T' : cell.IsStone ? '#' : cell.IsRiver ? '~' : '.');
                }
                screen.Append('\n');
            }
            return screen.ToString();
        }

        private static bool IsOnField((int x, int y) cell)
        {
            FieldScript field = FieldScript.Instance;
            if (field != null && field.Field != null && cell.x >= 0 && cell.y >= 0 && cell.x < field.FieldWidth && cell.y < field.FieldHeight)
                return true;
            Console.WriteLine("host: no cell " + cell.x + "," + cell.y);
            return false;
        }

        /// <summary>Runs one command line; false when it asks to quit.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            int[] numbers = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : 0).ToArray();
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                case "drag":
                    var cells = Enumerable.Range(0, numbers.Length / 2).Select(i => (numbers[2 * i], numbers[2 * i + 1])).ToArray();
                    if (cells.All(IsOnField)) Drag(cells);
                    break;
                case "choose":
                    Dropdown dropdown = FindObject(words[1])?.GetComponent<Dropdown>();
                    string text = string.Join(" ", words.Skip(2));
                    int option = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text == text);
                    if (option >= 0) dropdown.value = option;
                    else Console.WriteLine("host: no option " + text + " in " + words[1]);
                    break;
                case "click":
                    string name = string.Join(" ", words.Skip(1));
                    bool found = FindObject(name) != null
                        ? Click(name)
                        : words.Length > 2 && int.TryParse(words[^1], out int number) && Click(string.Join(" ", words.Skip(1).SkipLast(1)), number);
                    if (!found) Console.WriteLine("host: no active object named " + name);
                    break;
                case "spin":
                    Spin(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "key":
                    Key(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "pause":
                    Pause();
                    break;
                case "look":
                    Console.Write(Look());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("host: unknown command " + words[0]);
                    break;
            }
            return true;
        }
    }
}
