/*
 * Places a block in the Sandbox and checks how it takes damage, the damage number and health bar,
 * the boss bar for a Striker, removal after a fall, and the script editor with the commands it
 * stores. PlaceBlock selects the Block and looks down to put one at (0, 0, 3.1); Script builds on
 * it the editor input for a whole script. More sends further commands to the same running game, so
 * the order of Run and More calls sets what each check sees.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Object damage, the script editor and object scripts.</summary>
public class ObjectTests
{
    const string PlaceBlock = "click Sandbox\nwait 0.2\npress Alpha1\naxis Mouse Y -1.5 0.2\npress Mouse0\n";

    /// <summary>
    /// Adds every line first so each line number exists, types each line trimmed, then indents one
    /// step per two leading spaces, rounded down; e.g. ("if hit", "  move 0 1 0") gives two Add
    /// line clicks, two type commands and one click Indent 2.
    /// </summary>
    static string Script(params string[] lines) => PlaceBlock + "press F\n"
        + string.Concat(lines.Select((l, i) => "click Add line\n")) + string.Concat(lines.Select((l, i) => $"type {i + 1} {l.Trim()}\n"))
        + string.Concat(lines.Select((l, i) => string.Concat(Enumerable.Repeat($"click Indent {i + 1}\n", (l.Length - l.TrimStart().Length) / 2))))
        + "click Done\n";

    [Fact]
    public void ShotsLessDefenceShowNumberAndBarThenHide()
    {
        var output = Run(PlaceBlock + "press Alpha4\nwait 0.1\npress Mouse0\nwait 0.1\nshow");
        // The HG1 shot takes 8 after defence, 30 - 8 = 22, and the damage number reads 8.
        Assert.Contains("  Obj Obj at (0.0, 0.0, 3.1), health 22/30", output);
        var text = Scene.Find<DamageText>();
        var bar = Scene.Find<HpBar>();
        Assert.Equal("8", text.Text.text);
        Assert.Equal(22f / 30, bar.HealthBar.fillAmount, 3);
        // Within 1.2 s the number rises more than a unit and fades below half alpha; by 1.5 s it
        // is hidden while the bar stays, and the bar hides within the next 4 s.
        float y = text.transform.position.y;
        More("wait 1.2");
        Assert.True(text.transform.position.y > y + 1);
        Assert.True(text.Text.color.a < 0.5f);
        More("wait 0.3");
        Assert.False(text.gameObject.activeSelf);
        Assert.True(bar.gameObject.activeSelf);
        More("wait 4");
        Assert.False(bar.gameObject.activeSelf);

        // Defence never lowers a hit below 1; at 0 the object goes away.
        var block = Scene.Find<ObjScript>();
        // Defence would cut a 1-point hit to nothing, but the floor of 1 still takes 22 to 21.
        block.GetDamage(1);
        Assert.Equal(21, block.curHealth);
        // The 23-point hit ends the remaining 21 health, and the block is deactivated.
        block.GetDamage(23);
        Assert.False(block.gameObject.activeSelf);
    }

    [Fact]
    public void BossBarTakesTheHitInsteadOfAHealthBar()
    {
        // Striker1 from inventory slot 4 is placed; 1.1 s later its boss bar is full, and one HG1
        // shot lowers it to 0.98.
        var output = Run("click Sandbox\nwait 0.2\npress E\ndrag inventory:4 hotbar:3\npress E\naxis Mouse Y -0.5 0.2\npress Mouse0\nwait 1.1\nshow\n"
            + "press Alpha4\nwait 0.1\npress Mouse0\nwait 0.1\nshow");
        Assert.Contains("boss bar: 1.00", output);
        Assert.Contains("Striker1(Clone) at", output);
        Assert.Contains("boss bar: 0.98", Last(output, "boss bar"));
        // The hit goes to the boss bar, so no per-object health bar exists outside the prefabs.
        Assert.Null(Scene.Find<HpBar>());
    }

    [Fact]
    public void FallenObjectsAreRemoved()
    {
        // The check runs every 5 s from the object's enabling.
        Run(PlaceBlock + "wait 4");
        // The block is enabled early in the run, so 4 s plus 0.5 later the 5 s check hasn't come
        // yet; it falls within the next 0.6 s and removes the block lying at -31.
        var block = Scene.Find<ObjScript>();
        block.transform.position = new Vector3(0, -31, 0);
        More("wait 0.5");
        Assert.True(block.gameObject.activeSelf);
        More("wait 0.6");
        Assert.False(block.gameObject.activeSelf);
    }

    [Fact]
    public void EditorEditsAndStoresLines()
    {
        var output = Run(PlaceBlock + "press F\nshow\nclick Add line\nclick Add line\nclick Add line\ntype 1 if hit\ntype 2 move 0 1 0\n"
            + "type 3 scale 2 2 2\n" + string.Concat(Enumerable.Repeat("click Indent 2\n", 12)) + "click Outdent 2\nclick Outdent 3\nshow\n"
            + "click Delete 3\nclick Done\nshow\npress F\nshow\nclick Delete 1\nclick Delete 1\nclick Done\nshow");
        // At indent 9 the text gets 18 leading spaces, two per step, and the width drops from 600
        // to 465, 15 per step.
        string Nine = "line 2: " + new string(' ', 18) + "move 0 1 0 (indent 9, width 465)";
        Assert.Contains("panels: ScriptEditor", output);
        Assert.Contains("cursor free", output);
        Assert.Contains(Nine, output);
        Assert.Contains("line 3: scale 2 2 2 (indent 0, width 600)", output);
        Assert.Contains("cursor locked", Last(output, "scene: "));
        Assert.Contains(Nine, output.Substring(output.LastIndexOf("> press F"), output.LastIndexOf("> click Delete 1") - output.LastIndexOf("> press F")));
        var block = Scene.Find<ObjScript>();
        // Deleting both remaining lines and clicking Done leaves no commands.
        Assert.Empty(block.Commands);
        // An empty script is stored but not started: the block stays put.
        More("wait 0.5");
        Assert.Equal(0, block.transform.position.y, 3);
    }

    [Fact]
    public void ScriptCommandsAct()
    {
        // Without a delay the script's passes repeat, so in 0.2 s the moves add up to 3 to 5 units
        // while the scale stays 2: scale sets rather than multiplies.
        Run(Script("move 0 1 0", "scale 2 2 2", "rotate 0 45 0") + "wait 0.2");
        var block = Scene.Find<ObjScript>().transform;
        Assert.InRange(block.position.y, 3, 5);
        Assert.Equal(2, block.localScale.x);
        Assert.NotEqual(Quaternion.identity.y, block.rotation.y);

        // With delay 1 first, only one move of 1 fits in 1.5 s.
        Run(Script("delay 1", "move 0 1 0") + "wait 1.5");
        Assert.Equal(1, Scene.Find<ObjScript>().transform.position.y, 3);

        // A lone "if" holds no test: the script goes on.
        Run(Script("if", "move 0 1 0") + "wait 0.2");
        Assert.InRange(Scene.Find<ObjScript>().transform.position.y, 3, 5);

        // destroy takes effect with no wait at all.
        Run(Script("destroy"));
        Assert.False(Scene.Find<ObjScript>().gameObject.activeSelf);
    }

    [Fact]
    public void IfHitRunsItsBlockOnlyAfterAShot()
    {
        // Only move sits under if hit; after 1 s without a shot the block hasn't moved, and the
        // shot lets it rise by exactly 1 while taking 8 health.
        var output = Run(Script("if hit", "  move 0 1 0", "scale 2 2 2") + "press Alpha4\nwait 1\nshow\npress Mouse0\nwait 0.5\nshow");
        Assert.Contains("  Obj Obj at (0.0, 0.0, 3.1), health 30/30", output);
        Assert.Contains("  Obj Obj at (0.0, 1.0, 3.1), health 22/30", Last(output, "  Obj"));
        // The unindented scale line runs too.
        Assert.Equal(2, Scene.Find<ObjScript>().transform.localScale.y);
    }

    [Fact]
    public void FiredBulletsHurtThePlayer()
    {
        // The block fires along +z; the player walks round it into the line of fire.
        var output = Run(PlaceBlock + "axis Horizontal 1 0.25\naxis Vertical 1 1\naxis Horizontal -1 0.25\nshow\n"
            + "axis Mouse X 4.5 0.4\naxis Mouse Y 0.5 0.2\npress F\nclick Add line\ntype 1 fire\nclick Done\nwait 1\nshow");
        // Walking right, forward and back left ends 4.9 units in front of the block along +z, in
        // its line of fire.
        Assert.Contains("player: (0.0, 1.0, 8.0)", output);
        Assert.DoesNotContain("HP: 100 / 100", Last(output, "HP: "));
    }
}
