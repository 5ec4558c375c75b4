// The host's part of Robot Breakdown, what Unity does for the game: builds the objects that the game's
// scene holds, runs frames and passes the player's pointer on. Engine scenes are not written; the
// materials and sprites are blank placeholders.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Load builds the scene, Run drives it one command at a time, and Find and Screen read the scene
/// that the last Load built; the pressed field links Run and Release across commands.
/// </summary>
public static class Host
{
    /// <summary>
    /// Printed once at start-up, and returned on its own by Run for any line it cannot parse.
    /// </summary>
    public const string Usage = "commands: click PATH | press PATH | move X Y | release | wait SECONDS\n";

    // Where each part stands on the screen, in the order of Parts.
    static readonly int[] X = { 400, 400, 300, 500, 350, 450, 350, 450, 400 };
    static readonly int[] Y = { 500, 400, 400, 400, 250, 250, 150, 150, 330 };

    /// <summary>
    /// Holds the object that got the last PointerDown; Release sends it PointerUp and clears it,
    /// and Load clears it so that no release reaches an object from an older scene.
    /// </summary>
    static GameObject pressed;

    /// <summary>
    /// The level defaults to 1 and the seed to the tick count, and int.Parse throws on an argument
    /// that is not a whole number. Each input line is echoed after "&gt; " along with Run's output,
    /// until standard input ends.
    /// </summary>
    public static void Main(string[] args)
    {
        int level = args.Length > 0 ? int.Parse(args[0]) : 1;
        int seed = args.Length > 1 ? int.Parse(args[1]) : System.Environment.TickCount;
        Load(level, seed);
        System.Console.Write($"Robot Breakdown, seed {seed}. {Usage}{Screen()}");
        for (string line; (line = System.Console.ReadLine()) != null;)
        {
            System.Console.Write($"> {line}\n{Run(line)}");
        }
    }

    #region Scene
    /// <summary>
    /// Builds every object the game's scripts look up and gives each of three robots nine parts,
    /// each with a scene part, a UI panel and an inactive drag template. The single Engine.Step
    /// before returning lets callers read the round straight away; the tests count three tasks
    /// right after Load(2, 7).
    /// </summary>
    public static RobotManager Load(int level, int seed)
    {
        Engine.NewScene();
        // The same seed always gives the same round, which the tests rely on.
        Random.InitState(seed);
        pressed = null;
        var camera = Make("Main Camera", null);
        // Camera.main finds the camera by this tag, and both Screen and OnScreen use Camera.main.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<LookAtCamera>();
        Make("OffScreen", null, new Vector3(-10, -10, 10)).tag = "OffScreen";
        Make("GameManager", null).AddComponent<GameManager>().CurrentLevel = level;

        var manager = Make("RM", null);
        manager.tag = "RM";
        var rm = manager.AddComponent<RobotManager>();
        // Screen prints these names in its material column, which is how a highlighted, damaged or
        // repairable part is told apart.
        rm.HighlightedState = new Material { name = "Highlighted" };
        rm.DamagedState = new Material { name = "Damaged" };
        rm.RepairState = new Material { name = "Repairable" };
        rm.Task_Complete = manager.AddComponent<AudioSource>();
        rm.RobotHUD = Make("RobotHUD", null);
        rm.CurrentTarget = Make("CurrentTarget", rm.RobotHUD).AddComponent<Image>();
        rm.TaskPanel = Make("TaskPanel", rm.RobotHUD).transform;
        var targetList = Make("TargetList", rm.RobotHUD);
        var partsPanel = Make("PartsPanel", rm.RobotHUD);
        rm.PartsPanel = partsPanel.transform;
        rm.PartsAnim = partsPanel.AddComponent<Animator>();

        // The panel starts inactive, so Find cannot reach RepairPart/Hold until the game shows it.
        // Pressing Hold calls ActivateFuelBar, and releasing it calls DeactivateFuelBar.
        rm.RepairPart = Make("RepairPart", rm.RobotHUD);
        var repair = rm.RepairPart.AddComponent<PartRepair>();
        Make("Bar", rm.RepairPart).AddComponent<Slider>();
        repair.Status = Make("Status", rm.RepairPart).AddComponent<Text>();
        var hold = Make("Hold", rm.RepairPart);
        hold.AddComponent<Image>();
        var holdTrigger = hold.AddComponent<EventTrigger>();
        holdTrigger.triggers.Add(Entry(EventTriggerType.PointerDown, repair.ActivateFuelBar));
        holdTrigger.triggers.Add(Entry(EventTriggerType.PointerUp, repair.DeactivateFuelBar));
        rm.RepairPart.SetActive(false);

        // The templates under this inactive object are inactive in the hierarchy, so Find skips
        // them and a fresh screen lists no Dragged line.
        var prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);
        rm.PartButton = Make("PartButton", prefabs);
        rm.PartButton.AddComponent<Image>();
        rm.PartButton.AddComponent<EventTrigger>();
        var partButton = rm.PartButton.AddComponent<PartButton>();
        partButton.Icon = Make("Icon", rm.PartButton).AddComponent<Image>();
        partButton.NameText = Make("Name", rm.PartButton).AddComponent<Text>();
        rm.TaskObj = Make("TaskObj", prefabs);
        Make("Text", rm.TaskObj).AddComponent<Text>();
        // The check mark starts hidden, so a task copied from this template prints as [ ] until
        // the game enables it.
        Make("Check", rm.TaskObj).AddComponent<Image>().enabled = false;

        var triggered = new Material { name = "Triggered" };
        var untriggered = new Material { name = "Untriggered" };
        rm.Robots = new RobotManager.Robot[3];
        for (int r = 0; r < 3; r++)
        {
            var robot = rm.Robots[r] = new RobotManager.Robot { RobotID = r + 1, RobotPrefab = Make("Robot" + (r + 1), null), Parts = new RobotManager.RobotPart[9] };
            robot.RobotMaterial = new Material { name = robot.RobotPrefab.name };
            robot.RobotPrefab.AddComponent<Animator>().enabled = false;
            for (int p = 0; p < 9; p++)
            {
                var type = (Parts)p;
                // The panel is a child of the scene part and carries the same name, so a path such
                // as Head/Repair matches only the panel, because only the panel has a Repair
                // child.
                var panel = Make(type.ToString(), Part(robot, type, robot.RobotPrefab, new Vector3(X[p] / 100f, Y[p] / 100f, 0.5f)), new Vector3(0, 0, 0.5f));
                Make("Image", panel).AddComponent<Image>();
                Make("Intact", panel).AddComponent<Image>();
                foreach (var name in new[] { "Replace", "Repair" })
                {
                    var choice = Make(name, panel);
                    var image = choice.AddComponent<Image>();
                    // Run refuses to click an image that is disabled or not a raycast target, so a
                    // Replace or Repair choice can be clicked only after the game turns it on.
                    image.enabled = image.raycastTarget = false;
                    choice.AddComponent<Button>();
                }
                var prefab = Part(robot, type, prefabs, default);
                var drag = prefab.AddComponent<ObjectDrag>();
                drag.TriggeredState = triggered;
                drag.UntriggredState = untriggered;
                robot.Parts[p] = new RobotManager.RobotPart
                {
                    PartID = p + 1,
                    PartType = type,
                    UIPanel = panel,
                    TargetList = r == 0 ? Make(type.ToString(), targetList).AddComponent<Image>() : rm.Robots[0].Parts[p].TargetList,
                    PartObject = prefab,
                    PartIcon = new Sprite { name = robot.RobotPrefab.name + " " + type },
                };
            }
        }
        Engine.Step();
        return rm;
    }

    /// <summary>
    /// Each part uses its robot's material, which is named after the robot, so an intact part
    /// prints as Robot2 in the material column.
    /// </summary>
    static GameObject Part(RobotManager.Robot robot, Parts type, GameObject parent, Vector3 at)
    {
        var part = Make(type.ToString(), parent, at);
        part.AddComponent<MeshRenderer>().material = robot.RobotMaterial;
        part.AddComponent<SphereCollider>().radius = 0.2f;
        part.AddComponent<RobotParts>().PartType = type;
        return part;
    }

    /// <summary>
    /// A null parent puts the object at the scene root; localPosition is set after parenting, so at
    /// is relative to the parent.
    /// </summary>
    static GameObject Make(string name, GameObject parent, Vector3 at = default)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        made.transform.localPosition = at;
        return made;
    }

    static EventTrigger.Entry Entry(EventTriggerType id, System.Action call)
    {
        var entry = new EventTrigger.Entry { eventID = id };
        // The event data is dropped, which is why Send can invoke entries with null.
        entry.callback.AddListener(data => call());
        return entry;
    }
    #endregion

    #region Pointer
    // Runs one command, then prints the screen.
    public static string Run(string line)
    {
        // Repeated spaces are ignored; an empty line has no first word and falls through to the
        // usage text.
        var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        System.Action input = null;
        int frames = 1;
        string said = "";
        switch (words.FirstOrDefault())
        {
            case "click" or "press" when words.Length == 2:
                var target = Find(words[1]);
                var image = target ? target.GetComponent<Image>() : null;
                // A missing object, an object without an Image, or an image that is disabled or
                // not a raycast target is refused. The break still leaves frames at 1, so a
                // refused click advances one frame before the screen is printed.
                if (!image || !image.enabled || !image.raycastTarget)
                {
                    said = $"nothing at {words[1]} can be clicked\n";
                    break;
                }
                input = () =>
                {
                    Input.SetMouseButton(true);
                    pressed = target;
                    Send(target, EventTriggerType.PointerDown);
                    // A click is a press followed at once by Release, which sends PointerUp only
                    // if the target is still active, and then by the Button's onClick when the
                    // object has a Button.
                    if (words[0] == "click")
                    {
                        Release();
                        target.GetComponent<Button>()?.onClick.Invoke();
                    }
                };
                break;
            case "move" when words.Length == 3 && float.TryParse(words[1], out var x) && float.TryParse(words[2], out var y):
                input = () => Input.mousePosition = new Vector3(x, y, 0);
                break;
            case "release":
                input = Release;
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], out var seconds):
                // Seconds are rounded to whole frames of Time.deltaTime; if deltaTime were 0.02,
                // "wait 0.5" would give 25 frames. A zero or negative wait gives no extra frames,
                // but the step below still runs once.
                frames = (int)System.Math.Round(seconds / Time.deltaTime);
                break;
            // Unknown commands, wrong word counts and unparsable numbers return the usage text
            // without running a frame.
            default:
                return Usage;
        }
        // The first step carries the input, and the remaining frames run without it.
        Engine.Step(input);
        for (int i = 1; i < frames; i++)
        {
            Engine.Step();
        }
        return said + Screen();
    }

    static void Release()
    {
        Input.SetMouseButton(false);
        if (pressed && pressed.activeInHierarchy)
        {
            Send(pressed, EventTriggerType.PointerUp);
        }
        pressed = null;
    }

    static void Send(GameObject target, EventTriggerType id)
    {
        // An object without an EventTrigger gets an empty list and receives nothing; entries with
        // the matching ID are invoked in list order.
        foreach (var entry in target.GetComponent<EventTrigger>()?.triggers ?? new List<EventTrigger.Entry>())
        {
            if (entry.eventID == id)
            {
                entry.callback.Invoke(null);
            }
        }
    }

    // A path of names, or of child numbers, from any active object down.
    public static GameObject Find(string path)
    {
        var names = path.Split('/');
        // Every object whose name equals the first segment is tried as a start, and the first path
        // that ends at an object active in the hierarchy wins.
        foreach (var start in Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == names[0]))
        {
            var t = start;
            foreach (var name in names.Skip(1))
            {
                // A numeric segment is always a child index, never a name; for example,
                // "PartsPanel/1" gives the second child. An index past the end or a missing name
                // yields null, which stays null through the remaining segments.
                t = t == null ? null : int.TryParse(name, out var i) ? t.Cast<Transform>().ElementAtOrDefault(i) : t.FindChild(name);
            }
            if (t && t.gameObject.activeInHierarchy)
            {
                return t.gameObject;
            }
        }
        return null;
    }
    #endregion

    #region Screen
    public static string Screen()
    {
        var rm = Object.FindObjectOfType<RobotManager>();
        var robot = rm.Robots[rm.currentRobot];
        var camera = Camera.main;
        // The seen part is the one whose panel the camera's rotation points straight at; when no
        // panel matches, the line prints "?".
        var seen = robot.Parts.FirstOrDefault(p => camera.transform.rotation == Quaternion.LookRotation(p.UIPanel.transform.position - camera.transform.position));
        var s = new StringBuilder();
        s.AppendLine($"Level {GameManager.Instance.CurrentLevel} | {string.Join(", ", rm.Robots.Select(r => r.RobotPrefab.name + (r.RobotPrefab.activeSelf ? " active" : " inactive")))}");
        s.AppendLine($"Camera looks at the {seen?.PartType.ToString() ?? "?"} panel | CurrentTarget {rm.CurrentTarget.sprite?.name}");
        s.AppendLine($"Tasks ({rm.ToDoTasks} to do):");
        foreach (Transform task in rm.TaskPanel)
        {
            s.AppendLine($"  [{(task.FindChild("Check").GetComponent<Image>().enabled ? "x" : " ")}] {task.FindChild("Text").GetComponent<Text>().text}");
        }
        s.AppendLine("Parts (panel, material, on screen):");
        foreach (var p in robot.Parts)
        {
            var part = robot.RobotPrefab.transform.FindChild(p.PartType.ToString());
            var shown = new[] { "Intact", "Replace", "Repair" }.Where(n => p.UIPanel.transform.FindChild(n).GetComponent<Image>().enabled);
            // Columns are padded to fixed widths, which is why the tests put " +" between fields;
            // the panel column joins the enabled images with "+".
            s.AppendLine($"  {p.PartType,-10} {string.Join("+", shown),-8} {part.GetComponent<MeshRenderer>().material.name,-11} at {OnScreen(part)}");
        }
        if (rm.RepairPart.activeInHierarchy)
        {
            var repair = rm.RepairPart.GetComponent<PartRepair>();
            // The bar shows value × 20, truncated, as '#' marks in a 20-wide field; for example,
            // 0.32 gives 6 marks.
            s.AppendLine($"RepairPart {repair.Part}: {repair.Status.text} [{new string('#', (int)(repair.RepairBar.value * 20)),-20}] {repair.RepairBar.value:0.00}");
        }
        s.AppendLine($"PartsPanel ({rm.PartsAnim.lastTrigger ?? "closed"}):");
        int n = 0;
        // Buttons are numbered in child order, the same order Find uses for numeric segments, so
        // "press PartsPanel/1" hits the line printed as PartsPanel/1.
        foreach (var button in rm.PartsPanel.Cast<Transform>().Select(b => b.GetComponent<PartButton>()))
        {
            s.AppendLine($"  PartsPanel/{n++} {button.NameText.text} with icon {button.Icon.sprite?.name}");
        }
        foreach (var drag in Object.FindObjectsOfType<ObjectDrag>())
        {
            var part = drag.GetComponent<RobotParts>();
            s.AppendLine($"Dragged: robot {part.RobotID}'s {part.PartType}, {drag.GetComponent<MeshRenderer>().material.name}, at {OnScreen(drag.transform)}");
        }
        s.AppendLine($"RobotHUD {(rm.RobotHUD.activeSelf ? "shown" : "hidden")} | robot's Animator {(robot.RobotPrefab.GetComponent<Animator>().enabled ? "on" : "off")} | task sound {(rm.Task_Complete.isPlaying ? "played" : "silent")}");
        return s.ToString();
    }

    static string OnScreen(Transform t)
    {
        // x and y are screen pixels, rounded to whole numbers, in the same frame that move takes;
        // z is the depth in front of the camera.
        var p = Camera.main.WorldToScreenPoint(t.position);
        return $"{p.x:0} {p.y:0} (depth {p.z:0.0})";
    }
    #endregion
}
