/*
 * Plays the title screen and the in-game manager through command scripts and checks the text of
 * each "show" dump. Last picks the final dump line with a given start, so an earlier state can't
 * satisfy a check meant for the end. Each Run starts a new Game, so the three map runs in
 * EachMapSetsUpItsMode share nothing, while the drag test goes on to call an inventory item's
 * handlers directly on the game still running.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The title screen, the game manager and its UI.</summary>
public class ManagerTests
{
    [Fact]
    public void EachMapSetsUpItsMode()
    {
        // An Escape pressed on the title screen must not carry over: the Sandbox still starts with
        // the cursor locked and time running.
        var sandbox = Run("press Escape\nclick Sandbox\nwait 0.1\nshow");
        Assert.Contains("cursor locked; time scale 1", sandbox);
        Assert.Contains("creative True", sandbox);
        // The > marks the selected slot, here slot 3, which is empty.
        Assert.Contains("hotbar: 1 Block | 2 ExplosiveBarrel | >3 - | 4 HG1 | 5 -", sandbox);
        Assert.Equal("Sandbox(Clone)", GameManager.instance.Map.name);
        // The title's manager must be gone from the scene once a map is loaded; Scene.Find leaves
        // prefabs out.
        Assert.Null(Scene.Find<TitleManager>());

        var stadium = Run("click stadium\nwait 0.1\nshow");
        Assert.Contains("hotbar: 1 HG1 | 2 - | >3 - | 4 - | 5 -", stadium);
        Assert.Contains("inventory: 1 - | 2 - | 3 - | 4 - | 5 - |", stadium);
        Assert.Contains("creative False", stadium);
        Assert.True(GameManager.instance.DoWave);
        // The first hotbar slot's item image must hold the very sprite stored as ItemImage[2].
        Assert.Same(GameManager.instance.ItemImage[2], GameManager.instance.Hotbar.GetChild(0).GetChild(0).GetComponent<Image>().sprite);

        var island = Run("click island\nwait 0.1\nshow");
        Assert.Contains("hotbar: 1 - | 2 - | >3 - | 4 - | 5 -", island);
        Assert.Contains("inventory: 1 - | 2 - | 3 - | 4 - | 5 - |", island);
        Assert.Contains("creative False", island);
        // The island is neither creative nor a wave map.
        Assert.False(GameManager.instance.DoWave);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        var output = Run("click Quit\nshow");
        // EndsWith means nothing at all, not even the later show, was printed after the end
        // message.
        Assert.EndsWith("the program ends" + System.Environment.NewLine, output);
    }

    [Fact]
    public void HotbarMovesByWheelAndKeysAndEquipsGuns()
    {
        // The wheel moves the selection one way and back before Alpha4 picks slot 4; Contains
        // accepts a match in either dump.
        var output = Run("click Sandbox\nwait 0.1\naxis Mouse ScrollWheel 0.2 0.02\nwait 0.1\nshow\n"
            + "axis Mouse ScrollWheel -0.2 0.02\npress Alpha4\nwait 0.1\nshow\npress Alpha1\nshow");
        Assert.Contains("hotbar: 1 Block | 2 ExplosiveBarrel | 3 - | >4 HG1 | 5 -", output);
        Assert.Contains("gun: HG1(Clone); crosshair dot; weapon camera on", output);
        Assert.Contains("ammo: 12 / 12", output);
        // After Alpha1 the Block is held: no gun, weapon camera off, and no ammo line printed
        // anywhere after that press.
        Assert.Contains("gun: none; crosshair dot; weapon camera off", Last(output, "gun: "));
        Assert.Contains("hotbar: >1 Block", Last(output, "hotbar: "));
        Assert.DoesNotContain("ammo: ", output.Substring(output.LastIndexOf("> press Alpha1")));
    }

    [Fact]
    public void InventoryOpensAndDragsItems()
    {
        // The drags: Crawl1 from the inventory into empty hotbar slot 3, Block from hotbar 1 onto
        // 2, swapping it with the barrel, and Drone1 dropped on the background, which leaves it in
        // inventory slot 2.
        var output = Run("click Sandbox\nwait 0.1\npress E\nshow\ndrag inventory:1 hotbar:3\ndrag hotbar:1 hotbar:2\n"
            + "drag inventory:2 background\nwait 0.1\nshow\npress E\nshow");
        Assert.Contains("scene: InGame; cursor free", output);
        Assert.Contains("panels: Inventory", output);
        Assert.Contains("hotbar: 1 ExplosiveBarrel | 2 Block | >3 Crawl1 | 4 HG1 | 5 -", output);
        Assert.Contains("inventory: 1 - | 2 Drone1 | 3 Drone2", output);
        // With the inventory closed no panel is listed; TrimEnd drops whatever follows the label.
        Assert.Equal("panels:", Last(output, "panels: ").TrimEnd());
        Assert.Contains("cursor locked", Last(output, "scene: "));

        // Let go over no slot, an item goes back into its own slot, not onto the background's centre.
        var slot = GameManager.instance.Hotbar.GetChild(0);
        // Moves the background, the inventory's parent's first child, to the screen centre, so an
        // item snapped to the background instead of its slot would end up far from the slot.
        GameManager.instance.Inventory.parent.GetChild(0).position = new Vector3(960, 540, 0);
        var item = slot.GetChild(0).GetComponent<InventoryItem>();
        // The pointer is at (100, 100), over no slot.
        var data = new UnityEngine.EventSystems.PointerEventData { pointerDrag = item.gameObject, position = new Vector2(100, 100) };
        // Calls the three drag handlers in the order begin, drag, end, without going through the
        // command reader.
        item.OnBeginDrag(data);
        item.OnDrag(data);
        item.OnEndDrag(data);
        // A short wait lets frame-driven work after the drop run before the checks.
        More("wait 0.1");
        Assert.Same(slot, item.transform.parent);
        Assert.Equal(slot.position, item.transform.position);
    }

    [Fact]
    public void PauseFreezesAndResumeRestoresTheCursor()
    {
        // Resume must bring back the state before the pause: a locked cursor in plain play, but a
        // free cursor and the inventory as the only panel when it was open at the pause, despite
        // the E pressed while paused.
        var output = Run("click Sandbox\nwait 0.1\npress Escape\npress Escape\nshow\nclick Resume\nshow\npress E\npress Escape\npress E\nclick Resume\nshow");
        Assert.Contains("cursor free; time scale 0", output);
        Assert.Contains("panels: PausePanel", output);
        Assert.Contains("buttons: Resume, Title", output);
        Assert.Contains("cursor locked; time scale 1", output);
        Assert.Contains("cursor free; time scale 1", Last(output, "scene: "));
        Assert.Equal("panels: Inventory", Last(output, "panels: ").TrimEnd());
    }

    [Fact]
    public void DamageKillsThePlayerAndTitleLoads()
    {
        // Walking off the island: below y -30 the fall costs 10 HP a frame.
        var output = Run("click island\nwait 0.1\naxis Vertical 1 3\nwait 1.9\nshow\nwait 0.5\nshow\nclick Title\nwait 0.1\nshow");
        // Ten HP a frame keeps health a multiple of ten: partway down it is 10 to 90 and the bar
        // matches, e.g. 40 with 0.40.
        Assert.Matches("HP: [1-9]0 / 100, bar 0\\.[1-9]0", output);
        Assert.Contains("panels: DeathPanel", output);
        Assert.Contains("HP: 0 / 100, bar 0.00", output);
        // The last in-game dump, with the death panel up, has a free cursor; clicking Title then
        // loads the title scene.
        Assert.Contains("cursor free", Last(output, "scene: InGame"));
        Assert.Contains("scene: Title", Last(output, "scene: "));
    }

    [Fact]
    public void FpsLabelShowsTheFrameRate()
    {
        // An exact 50 ties this check to the frame time the runner steps with rather than to real
        // time.
        Assert.Contains("label: 50 fps", Run("click Sandbox\nwait 2\nshow"));
    }
}
