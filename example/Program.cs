// The start of the program: plays Unity's part with the stand-in in stubs/. It builds the prefabs
// and scenes (Scenes.cs), feeds typed commands to the game frame by frame and prints what the
// screen shows. Commands, one a line, from standard input or from the file named as the argument:
//   wait S | press KEY | hold KEY S | axis NAME V S | click BUTTON | type N TEXT | drag FROM TO | show | quit
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class Game
{
    /// <summary>
    /// Each simulated frame advances the engine by 0.02 seconds, so one second of wait, hold or
    /// axis is 50 frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// The argument samples runs only the TextMeshPro samples; any other first argument is opened
    /// as a command file, and with no argument commands are read from standard input.
    /// </summary>
    public static void Main(string[] args)
    {
        // With the invariant culture as the default, float.Parse in wait, hold and axis expects a
        // decimal point, and printed numbers use one, whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0 && args[0] == "samples") Samples();
        else new Game().Play(args.Length > 0 ? new StreamReader(args[0]) : Console.In);
    }

    public Game()
    {
        // Order matters: the engine is reset first, and the prefabs are built before the scene
        // builders are registered because both builders read the prefab fields. The Title scene is
        // loaded last.
        Engine.Reset();
        BuildPrefabs();
        Engine.Scenes["Title"] = BuildTitle;
        Engine.Scenes["InGame"] = BuildInGame;
        SceneManager.LoadScene("Title");
        // One frame runs before any command is read, so the title scene has had a frame before the
        // first command.
        Frames(1);
    }

    public void Play(TextReader input)
    {
        // Reading stops at end of input, on a quit command, or once a frame has set Engine.Quit.
        for (string line; !Engine.Quit && (line = input.ReadLine()) != null;)
            if (!Execute(line.Trim())) break;
        // The closing message appears only when the engine itself quit; a quit command or end of
        // input ends silently.
        if (Engine.Quit) Console.WriteLine("the program ends");
    }

    static void Frames(int count)
    {
        // A long wait stops at the first frame that sets Engine.Quit instead of running the rest.
        for (int i = 0; i < count && !Engine.Quit; i++) Engine.Frame(FrameTime);
    }
    /// <summary>
    /// Seconds are rounded to whole frames, with at least one: 1 gives 50 frames, 0.1 gives 5, and
    /// 0.005 or a negative time gives 1. A word that is not a number throws FormatException, which
    /// Execute reports.
    /// </summary>
    static int FramesIn(string seconds) => Math.Max(1, (int)Math.Round(float.Parse(seconds) / FrameTime));

    /// <summary>Runs one command; false on quit.</summary>
    public bool Execute(string line)
    {
        // Blank lines and lines beginning with # are skipped without echo and count as success, so
        // script files can carry notes.
        if (line.Length == 0 || line.StartsWith("#")) return true;
        Console.WriteLine("> " + line);
        // Words are split on spaces with empties dropped; rest keeps everything after the command
        // word, inner spaces included, for names such as Add line.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        // A missing argument throws IndexOutOfRangeException and a bad number throws
        // FormatException; both, and ArgumentOutOfRangeException, are reported below and the
        // script goes on.
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                case "show": Show(); break;
                case "wait": Frames(FramesIn(words[1])); break;
                case "press":
                case "hold":
                    // press and hold share this path; the key must name a KeyCode member, matched
                    // case-sensitively.
                    if (!Enum.TryParse(words[1], out KeyCode key)) { Console.WriteLine("unknown key: " + words[1]); break; }
                    // The key is held for the whole run and marked as pressed down once; press
                    // runs a single frame, hold runs the given seconds.
                    Engine.Held.Add(key);
                    Engine.Down.Add(key);
                    Frames(words[0] == "hold" ? FramesIn(words[2]) : 1);
                    // The key is released after the frames, so the next command starts with it up.
                    Engine.Held.Remove(key);
                    break;
                case "axis":
                    // The axis name may contain spaces: it is every word between the command and
                    // the last two. axis Mouse X 5 0.5 sets Mouse X to 5 for 25 frames, then
                    // removes it.
                    string axis = string.Join(" ", words.Skip(1).Take(words.Length - 3));
                    Engine.Axes[axis] = float.Parse(words[^2]);
                    Frames(FramesIn(words[^1]));
                    Engine.Axes.Remove(axis);
                    break;
                case "click": Click(rest); break;
                case "type":
                    Line(int.Parse(words[1])).GetChild(0).GetComponent<InputField>().text = rest.Substring(words[1].Length).Trim();
                    break;
                case "drag": Drag(words[1], words[2]); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
        {
            Console.WriteLine("cannot do: " + line);
        }
        return true;
    }

    /// <summary>
    /// The script editor's Scroll child and then its Content child, in the order BuildInGame
    /// creates them; each child of Content is one editor line. This needs GameManager.instance, so
    /// it is read in the InGame scene.
    /// </summary>
    static Transform Content => GameManager.instance.ObjScriptEdit.GetChild(0).GetChild(0);
    static Transform Line(int number) => Content.GetChild(number - 1);

    void Click(string name)
    {
        // Entries whose button compares equal to null are removed first, so the name lookup below
        // never reads a dead entry.
        buttons.RemoveAll(b => b.button == null);
        // Names are matched exactly and only among active buttons, which tells apart the two Title
        // buttons on the pause and death panels.
        var found = buttons.FirstOrDefault(b => b.button.name == name && b.button.activeInHierarchy);
        var words = name.Split(' ');
        if (found.button != null) found.click();
        else if (words.Length == 2 && GameManager.instance != null && GameManager.instance.ObjScriptEdit.gameObject.activeInHierarchy
            && new[] { "Delete", "Indent", "Outdent" }.Contains(words[0]) && int.TryParse(words[1], out int n) && n >= 1 && n <= Content.childCount)
        {
            var line = Line(n).GetComponent<EditCommandLine>();
            if (words[0] == "Delete") line.DeleteLine();
            else if (words[0] == "Indent") line.Indent();
            else line.Outdent();
        }
        else { Console.WriteLine("no such button on screen: " + name); return; }
        // One frame runs after a click so that its effects show; an unknown name runs none.
        Frames(1);
    }

    /// <summary>The event system's calls for a drag from one slot to another or to the background.</summary>
    void Drag(string from, string to)
    {
        // from and to are slot names as Slot reads them, and to may also be background. The item
        // is child 0 of the source slot, so an empty slot is refused.
        var slot = Slot(from);
        var item = slot != null && slot.childCount > 0 ? slot.GetChild(0).GetComponent<InventoryItem>() : null;
        // background is child 0 of the Inventory's parent, the InventoryBG slot that BuildInGame
        // makes first under Bag.
        var target = to == "background" ? GameManager.instance.Inventory.parent.GetChild(0) : Slot(to);
        if (item == null || target == null || !item.gameObject.activeInHierarchy || !target.gameObject.activeInHierarchy)
        {
            Console.WriteLine("cannot drag that on screen");
            return;
        }
        // The item's begin-drag, its drag, the target slot's drop and then the item's end-drag are
        // called in that order, with one shared event data carrying the dragged item.
        var data = new PointerEventData { pointerDrag = item.gameObject, position = new Vector2(960, 540) };
        ((IBeginDragHandler)item).OnBeginDrag(data);
        ((IDragHandler)item).OnDrag(data);
        target.GetComponent<InventorySlot>().OnDrop(data);
        ((IEndDragHandler)item).OnEndDrag(data);
        // One frame runs after the drop so that its result shows.
        Frames(1);
    }
    static Transform Slot(string name)
    {
        // Names look like hotbar:2 or inventory:7, numbered from 1. Another prefix, a missing or
        // non-numeric number, or one past the bar's slot count gives null: with five hotbar slots,
        // hotbar:5 is child 4 and hotbar:6 is null.
        var parts = name.Split(':');
        var bar = parts[0] == "hotbar" ? GameManager.instance.Hotbar : parts[0] == "inventory" ? GameManager.instance.Inventory : null;
        return bar != null && parts.Length == 2 && int.TryParse(parts[1], out int n) && n >= 1 && n <= bar.childCount ? bar.GetChild(n - 1) : null;
    }

    void Show()
    {
        var gm = GameManager.instance;
        // Cursor and time scale are printed in every scene; everything after them needs a
        // GameManager.
        Console.WriteLine("scene: {0}; cursor {1}; time scale {2}", Engine.CurrentScene,
            Cursor.lockState == CursorLockMode.Locked ? "locked" : "free", Time.timeScale);
        foreach (var label in Engine.Labels) Console.WriteLine("label: " + label);
        if (gm != null)
        {
            // Only panels that are active in themselves are listed, by object name.
            var panels = new[] { gm.Inventory, gm.PausePannel, gm.DeathPanel.transform, gm.ObjScriptEdit }.Where(p => p.gameObject.activeSelf);
            Console.WriteLine("panels: " + string.Join(", ", panels.Select(p => p.name)));
            // The notice text is read from the Notifier's child 0, the Notice text that
            // BuildInGame adds.
            if (gm.Notifier.gameObject.activeSelf) Console.WriteLine("notice: " + gm.Notifier.GetChild(0).GetComponent<TextMeshProUGUI>().text);
            Console.WriteLine("HP: {0}, bar {1:0.00}", gm.HpText.text, gm.HpImage.fillAmount);
            // Ammo and the boss bar are printed only while their parent panel is active.
            if (gm.AmmoText.transform.parent.gameObject.activeSelf) Console.WriteLine("ammo: " + gm.AmmoText.text);
            if (gm.BossHpImage.transform.parent.gameObject.activeSelf) Console.WriteLine("boss bar: {0:0.00}", gm.BossHpImage.fillAmount);
            // The hotbar marks the selected slot gm.index with >; the inventory passes -1, so none
            // of its slots is marked.
            Console.WriteLine("hotbar: " + Bar(gm.Hotbar, gm.index));
            Console.WriteLine("inventory: " + Bar(gm.Inventory, -1));
            // Child 1 of the crosshair is Scope and child 0 is Dot, in BuildInGame's order.
            Console.WriteLine("gun: {0}; crosshair {1}; weapon camera {2}; field of view {3}", gm.curGun != null ? gm.curGun.name : "none",
                gm.CrossHair.GetChild(1).gameObject.activeSelf ? "scope" : "dot", gm.Player.WeaponCam.activeSelf ? "on" : "off", gm.Player.MainCam.fieldOfView);
            var look = gm.camcontroll.transform.forward;
            Console.WriteLine("player: {0} looking {1}{2}; creative {3}", gm.Player.transform.position, look,
                gm.Player.isFlying ? "; flying" : "", gm.CreativeMode);
            Console.WriteLine("enemies: {0}; wave {1}", gm.Enemycount, gm.Wave);
            if (gm.ObjScriptEdit.gameObject.activeSelf)
                for (int i = 0; i < Content.childCount; i++)
                {
                    var line = Content.GetChild(i).GetComponent<EditCommandLine>();
                    // Each editor line is printed with two spaces per indent level before its
                    // text, then the indent count and the input field's width.
                    Console.WriteLine("line {0}: {1}{2} (indent {3}, width {4})", i + 1, new string(' ', 2 * line.IndentCount),
                        line.InputField.GetComponent<InputField>().text, line.IndentCount, line.InputField.sizeDelta.x);
                }
        }
        buttons.RemoveAll(b => b.button == null);
        // The listed names are exactly those that Click accepts: active registered buttons, then
        // Delete, Indent and Outdent for each editor line while the editor is open.
        var names = buttons.Where(b => b.button.activeInHierarchy).Select(b => b.button.name).ToList();
        if (gm != null && gm.ObjScriptEdit.gameObject.activeSelf)
            for (int i = 1; i <= Content.childCount; i++) names.AddRange(new[] { "Delete " + i, "Indent " + i, "Outdent " + i });
        Console.WriteLine("buttons: " + string.Join(", ", names));
        // Every active object with a tag other than Untagged is listed, with its health when it
        // carries an ObjScript.
        foreach (var go in Engine.Objects.Where(o => o.activeInHierarchy && o.tag != "Untagged"))
        {
            var obj = go.GetComponent<ObjScript>();
            Console.WriteLine("  {0} {1} at {2}{3}", go.tag, go.name, go.transform.position,
                obj != null ? string.Format(", health {0}/{1}", obj.curHealth, obj.maxHealth) : "");
        }
    }

    /// <summary>
    /// Slots are numbered from 1, and empty ones show -. For the starting hotbar with index 0 this
    /// gives &gt;1 Block | 2 ExplosiveBarrel | 3 - | 4 HG1 | 5 -.
    /// </summary>
    static string Bar(Transform bar, int selected) => string.Join(" | ", Enumerable.Range(0, bar.childCount).Select(i =>
        (i == selected ? ">" : "") + (i + 1) + " " + (bar.GetChild(i).childCount > 0 ? bar.GetChild(i).GetChild(0).GetComponent<InventoryItem>().curObj.name : "-")));

    /// <summary>The TextMeshPro sample components, used as a scene of another game would use them.</summary>
    public static void Samples()
    {
        // Each character of a1b2 is passed to the validator as if typed, with text and caret
        // updated by reference; the printed pair shows what it kept.
        string text = "";
        int caret = 0;
        var validator = new TMP_DigitValidator();
        foreach (char c in "a1b2") validator.Validate(ref text, ref caret, c);
        Console.WriteLine("digit validator, a1b2 typed: \"{0}\", caret at {1}", text, caret);

        // The label and one dropdown sit on the sample's own object; the dropdown with a
        // placeholder sits on a second object.
        var go = new GameObject("DropdownSample");
        var sample = go.AddComponent<DropdownSample>();
        // The sample's serialised fields are non-public, so they are set by reflection and looked
        // up by name; First throws if a name is not found.
        var fields = typeof(DropdownSample).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var label = go.AddComponent<TextMeshProUGUI>();
        var (without, with) = (go.AddComponent<TMP_Dropdown>(), new GameObject("Placeholder").AddComponent<TMP_Dropdown>());
        // As the inspector would set the serialised fields.
        fields.First(f => f.Name == "text").SetValue(sample, label);
        fields.First(f => f.Name == "dropdownWithoutPlaceholder").SetValue(sample, without);
        fields.First(f => f.Name == "dropdownWithPlaceholder").SetValue(sample, with);
        (without.value, with.value) = (2, 1);
        sample.OnButtonClick();
        // Line breaks in the label are flattened so the result prints on one line.
        Console.WriteLine("dropdown sample, 2 and 1 chosen: " + label.text.Replace("\n", " "));
        // -1 leaves the placeholder dropdown with no option chosen, so the second click shows what
        // the sample writes then.
        with.value = -1;
        sample.OnButtonClick();
        Console.WriteLine("dropdown sample, no selection: " + label.text);
    }
}
