/*
 * Drives the game from standard input. Main takes the data folder and an optional seed, registers
 * the three scene builders with Engine, builds the asset registry and then the loader scene, and
 * runs half a second of frames before reading commands. Each input line is echoed, split on spaces
 * and passed to Command. Command either acts at once or prepares an action that Engine.Step runs
 * inside one 1/60-second frame. Find resolves slash-separated paths against Engine.Roots, and Ball
 * takes a spawned ball from the pools. A failing command is reported through Engine.Report, and
 * the loop goes on until quit, end of input or Engine.QuitRequested.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using HedgehogTeam.EasyTouch;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The Unity player's part: starts the game's first scene, runs the frames, and turns typed
/// commands into taps, keys and contacts, printing what the game logs, toasts, plays and sends.
/// Usage: dotnet run --project example -- --data DIR [--seed N]
/// </summary>
public static class Program
{
    /// <summary>
    /// Fixed time step: Run and every single-frame command advance time by this much.
    /// </summary>
    private const float Frame = 1f / 60;

    public static int Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        // The flag needs a following value; if it is missing or is the last word, the program
        // exits with code 2 before anything is set up.
        if (data < 0 || data + 1 >= args.Length)
        {
            Console.Error.WriteLine("usage: example --data DIR [--seed N]");
            return 2;
        }
        // The folder is made absolute and created before any scene runs; the data command later
        // reads gameData_1.json from this same path.
        Application.persistentDataPath = Path.GetFullPath(args[data + 1]);
        Directory.CreateDirectory(Application.persistentDataPath);
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0)
        {
            // Seeding UnityEngine.Random makes random draws repeat from run to run; the word after
            // --seed is parsed as an int.
            UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        }
        // Each builder is registered under the name that the scene command passes to
        // SceneManager.LoadScene.
        Engine.AddScene("CannonShot_GameScene", Scenes.GameScene);
        Engine.AddScene("RankDemo", Scenes.RankDemo);
        Engine.AddScene("EasyTouchDemo", Scenes.EasyTouchDemo);
        // Every simple tap prints what EasyTouch picked and the names of its cameras, so the
        // effect of a tap command shows up in the output.
        EasyTouch.On_SimpleTap += gesture => Console.WriteLine("tap picked " + (gesture.pickedObject == null ? "nothing" : gesture.pickedObject.name)
            + ", cameras: " + string.Join(", ", EasyTouch.Cameras.Select(c => c.name)));
        // RegisterAssets runs first, so the Resources paths exist before the Loading scene is
        // built.
        Engine.Build(Scenes.RegisterAssets);
        Engine.Build(Scenes.Loading);
        // 0.5 seconds at 1/60 is 30 frames of startup before the first command is read.
        Run(0.5f);
        string line;
        // Besides the quit command, the loop ends on end of input or once the game has asked to
        // quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Each command is echoed so it appears next to the output it causes.
            Console.WriteLine("> " + line);
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // An exception from one command is reported and the next line is read, so a bad path
            // or argument does not end the session.
            try
            {
                Command(words);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
        Console.WriteLine("quit");
        return 0;
    }

    private static void Run(float seconds)
    {
        // The step count is seconds / Frame rounded: wait 1 runs 60 steps, and wait 0.01 rounds
        // 0.6 up to 1 step. A quit request stops the loop early.
        for (int i = 0; i < Math.Round(seconds / Frame) && !Engine.QuitRequested; i++)
        {
            Engine.Step(Frame);
        }
    }

    /// <summary>An object by the names from a scene root, joined by '/'; an active one first.</summary>
    private static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // OrderBy sorts false before true, so active roots come first. The sort is stable, so
        // among equals the first listed root wins.
        Transform found = Engine.Roots.Where(r => r.name == parts[0]).OrderBy(r => !r.activeSelf).Select(r => r.transform).FirstOrDefault();
        foreach (string part in parts.Skip(1))
        {
            // Each later part must name a direct child, chosen by the same active-first rule. Once
            // a step finds nothing, found stays null for the remaining parts.
            found = found?.Cast<Transform>().Where(c => c.name == part).OrderBy(c => !c.gameObject.activeSelf).FirstOrDefault();
        }
        // A path that matches nothing throws, and Main's loop reports it.
        return found?.gameObject ?? throw new ArgumentException("no object at " + path);
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any locale.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Runs a command; a tap, click or contact happens inside the next frame, as input does.</summary>
    private static void Command(string[] words)
    {
        // input stays null for key, mouseup and scene; those commands still get the single frame
        // step at the end.
        Action input = null;
        switch (words[0])
        {
            case "click":
                // Objects are resolved now, so a bad path throws before any frame runs; the action
                // only performs the input.
                GameObject clicked = Find(words[1]);
                input = () => Click(clicked);
                break;
            case "call":
                GameObject called = Find(words[1]);
                input = () => Call(called, words[2], words.Skip(3).ToArray());
                break;
            case "wait":
                // wait returns without the extra single frame that the other commands get.
                Run(Number(words[1]));
                return;
            case "key":
                // The word must match a KeyCode member name, or Enum.Parse throws.
                Engine.Press(Enum.Parse<KeyCode>(words[1]));
                break;
            case "mouseup":
                Engine.ReleaseMouse();
                break;
            case "land":
                // The tong is chosen by its index in the game's Tongs array. Engine.Touch is
                // called with true for the tong and then for its TongDi child, both in the same
                // frame.
                GameObject tong = MonoSingleton<CannonShot_GameCol>.Instance.Tongs[int.Parse(words[1])];
                GameObject landing = Ball();
                input = () =>
                {
                    Engine.Touch(landing, tong, true);
                    Engine.Touch(landing, tong.transform.Find("TongDi").gameObject, true);
                };
                break;
            case "hit":
            case "leave":
                GameObject ball = Ball();
                GameObject other = Find(words[1]);
                // hit and leave share this case; the flag passed to Engine.Touch is true only for
                // hit.
                input = () => Engine.Touch(ball, other, words[0] == "hit");
                break;
            case "drag":
                Scrollbar bar = Find(words[1]).GetComponent<Scrollbar>();
                input = () => bar.value = Number(words[2]);
                break;
            case "scroll":
                ScrollRect view = Find(words[1]).GetComponent<ScrollRect>();
                // The third and fourth words form the scroll delta as x and y.
                input = () => view.Scroll(new Vector2(Number(words[2]), Number(words[3])));
                break;
            case "tap":
                GameObject tapped = Find(words[1]);
                input = () => EasyTouch.Tap(tapped);
                break;
            case "scene":
                SceneManager.LoadScene(words[1]);
                break;
            case "show":
                // With a path, only that subtree is printed; without one, each root is printed,
                // and Show skips any that are inactive.
                foreach (GameObject root in words.Length > 1 ? new[] { Find(words[1]) } : Engine.Roots.ToArray())
                {
                    Show(root.transform, "");
                }
                return;
            case "data":
                // The file name is fixed, and File.ReadAllText throws if the file does not exist.
                Console.WriteLine(File.ReadAllText(Path.Combine(Application.persistentDataPath, "gameData_1.json")));
                return;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
        // Commands that did not return advance exactly one frame, running input inside it when it
        // is set.
        Engine.Step(Frame, input);
    }

    private static void Click(GameObject go)
    {
        // A click is refused, with the reason printed, when there is no Button, when the object is
        // inactive in the hierarchy, or when the button is not interactable; only otherwise is
        // onClick invoked.
        Button button = go.GetComponent<Button>();
        if (button == null)
        {
            Console.WriteLine(go.name + " is not a button");
        }
        else if (!go.activeInHierarchy)
        {
            Console.WriteLine(go.name + " is not active");
        }
        else if (!button.interactable)
        {
            Console.WriteLine(go.name + " is not interactable");
        }
        else
        {
            button.onClick.Invoke();
        }
    }

    /// <summary>TYPE.METHOD [ARG…]: a public method of a component, as the scene's event wiring calls it.</summary>
    private static void Call(GameObject go, string target, string[] args)
    {
        string[] parts = target.Split('.');
        // Only components on go itself match, by their short type name before the dot; First
        // throws if none matches.
        Component component = go.GetComponentsInChildren<Component>(true).First(c => c.gameObject == go && c.GetType().Name == parts[0]);
        // The first public method with that name and the same parameter count as the given words
        // is used. Overloads with equal counts are not told apart.
        MethodInfo method = component.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length == args.Length);
        // Each word is converted to its parameter's type with invariant culture, so "3" becomes 3
        // for an int parameter; a type that Convert cannot reach throws.
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(component, values);
    }

    /// <summary>The oldest ball in flight: from the game's pool, else from the skin shop's.</summary>
    private static GameObject Ball()
    {
        foreach (string name in new[] { "Ball", "BallSkin" })
        {
            // The Ball pool is tried before BallSkin, and Spawned[0] is taken from the first pool
            // that has any.
            if (PoolManager.Pools.TryGetValue(name, out SpawnPool pool) && pool.Spawned.Count > 0)
            {
                return pool.Spawned[0].gameObject;
            }
        }
        throw new InvalidOperationException("no ball in flight");
    }

    /// <summary>An active object and its active children, with their texts, fills, colours and positions.</summary>
    private static void Show(Transform t, string indent)
    {
        GameObject go = t.gameObject;
        // An inactive object is left out together with its whole subtree.
        if (!go.activeInHierarchy)
        {
            return;
        }
        string line = indent + go.name;
        if (go.GetComponent<Text>() is Text text)
        {
            line += " \"" + text.text + "\"";
        }
        if (go.GetComponent<Image>() is Image image)
        {
            // Only values that differ from a default are printed: fill below 1, colour other than
            // white, nonzero rotation, scale other than one, and size other than 100 by 100.
            line += image.fillAmount < 1 ? " fill=" + image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture) : "";
            line += image.sprite != null ? " sprite=" + image.sprite.name : "";
            line += image.overrideSprite != null ? " override=" + image.overrideSprite.name : "";
        }
        // Colour is taken from a UI Graphic, else from a SpriteRenderer, else from a Renderer's
        // shared material; the first non-null one wins.
        Color? color = go.GetComponent<Graphic>()?.color ?? (go.GetComponent<SpriteRenderer>()?.color ?? go.GetComponent<Renderer>()?.sharedMaterial?.color);
        if (color != null && !color.Value.Equals(Color.white))
        {
            line += " color=" + color.Value;
        }
        line += go.GetComponent<Renderer>() is Renderer r && !r.enabled ? " hidden" : "";
        line += go.GetComponent<Collider>() is Collider c && !c.enabled ? " collider-off" : "";
        line += go.GetComponent<Button>() is Button b && !b.interactable ? " locked" : "";
        line += go.GetComponent<Animator>()?.state is string state ? " anim=" + state : "";
        // The value is rounded to two places, so 0.456 becomes 46 / 100 = 0.46.
        line += go.GetComponent<Scrollbar>() is Scrollbar bar ? " value=" + Mathf.Round(bar.value * 100) / 100 : "";
        line += go.GetComponent<VideoPlayer>()?.url is string url ? " url=" + url : "";
        line += go.GetComponent<Rigidbody>() is Rigidbody body ? " v=" + body.velocity : "";
        // Position is in world space, while rotation and scale are local.
        line += " pos=" + t.position;
        line += t.localRotation.eulerAngles != Vector3.zero ? " rot=" + t.localRotation.eulerAngles : "";
        line += t.localScale != Vector3.one ? " scale=" + t.localScale : "";
        line += t is RectTransform rect && rect.sizeDelta != new Vector2(100, 100) ? " size=" + rect.sizeDelta : "";
        Console.WriteLine(line);
        // Each level of children adds two more spaces of indent.
        foreach (Transform child in t)
        {
            Show(child, indent + "  ");
        }
    }
}
