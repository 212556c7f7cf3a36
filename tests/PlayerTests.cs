/*
 * Drives the player through command scripts and reads the "player:" dump, which gives position,
 * view direction and either flying or the creative flag. The Sandbox is creative and the island is
 * not, which the flying test relies on. The mouse test also steps a single frame by hand through
 * Engine.Axes and Engine.Frame, removing the axis afterwards so later frames see no input.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Moving, looking, placing, removing and picking up guns.</summary>
public class PlayerTests
{
    [Fact]
    public void WalkJumpAndFallDamage()
    {
        // Half a second forward reaches z 4.0; 0.2 s after a jump the height is between 1.5 and
        // 1.9, and a second later the player stands at 1.0 again.
        var output = Run("click Sandbox\nwait 0.2\naxis Vertical 1 0.5\nshow\npress Space\nwait 0.2\nshow\nwait 1\nshow");
        Assert.Contains("player: (0.0, 1.0, 4.0)", output);
        Assert.Matches("player: \\(0\\.0, 1\\.[5-9], 4\\.0\\)", output);
        Assert.Contains("player: (0.0, 1.0, 4.0)", Last(output, "player: "));

        // In the air there is no second jump.
        output = Run("click Sandbox\nwait 0.2\npress Space\nwait 0.3\npress Space\nwait 0.2\nshow");
        Assert.Contains("player: (0.0, 2.4, 0.0)", output);
        Assert.DoesNotContain("flying", output);
    }

    [Fact]
    public void DoubleSpaceFliesOnlyInCreativeMode()
    {
        // Two quick Spaces start flying; holding Space 1 s reaches 6.2, LeftShift then descends
        // 2.5 in half a second, and another second brings the player to the ground at 1.0, where
        // flying has ended.
        var output = Run("click Sandbox\nwait 0.2\npress Space\npress Space\nwait 0.5\nhold Space 1\nshow\n"
            + "hold LeftShift 0.5\nshow\nhold LeftShift 1\nshow");
        Assert.Contains("player: (0.0, 6.2, 0.0) looking (0.0, 0.0, 1.0); flying", output);
        Assert.Contains("player: (0.0, 3.7, 0.0) looking (0.0, 0.0, 1.0); flying", output);
        Assert.Contains("player: (0.0, 1.0, 0.0) looking (0.0, 0.0, 1.0); creative True", Last(output, "player: "));

        // The same keys on the island leave the player standing at 1.0.
        output = Run("click island\nwait 0.2\npress Space\npress Space\nwait 0.5\nhold Space 1\nshow");
        Assert.Contains("player: (0.0, 1.0, 0.0) looking (0.0, 0.0, 1.0); creative False", output);
    }

    [Fact]
    public void MouseTurnsBodyAndPitchesCameraWithinTheClamp()
    {
        // Mouse X 4.5 for 0.2 s turns the body a quarter turn to face +x; Mouse Y -100 pitches the
        // camera to its clamp, straight down.
        var output = Run("click Sandbox\nwait 0.1\naxis Mouse X 4.5 0.2\naxis Mouse Y -100 1\nshow\npress Alpha4\nwait 0.1\npress Mouse0");
        var player = GameManager.instance.Player.transform;
        Assert.Equal(1, player.forward.x, 2);
        Assert.Contains("looking (0.0, -1.0", output);
        // One frame's movement counts at any frame rate.
        Engine.Axes["Mouse X"] = 1;
        // A single 0.01 s frame with Mouse X at 1 turns exactly 1°: from facing +x, forward.z
        // becomes -sin 1° ≈ -0.0175.
        Engine.Frame(0.01f);
        Engine.Axes.Remove("Mouse X");
        Assert.Equal(-System.Math.Sin(Mathf.Deg2Rad), player.forward.z, 3);
        // Recoil kicks the camera up and decays back to nothing.
        Assert.True(GameManager.instance.camcontroll.Recoil_xOffset > 1);
        More("wait 1");
        // A second later the offset is exactly 0, not merely close to it.
        Assert.Equal(0, GameManager.instance.camcontroll.Recoil_xOffset);
    }

    [Fact]
    public void PlaceOnGroundAndOnTheSideThenRemove()
    {
        // The first block lands at (0, 0, 3.1); looking up 0.5 and placing again puts the second
        // one unit nearer, at z 2.1 and 0.3 up.
        var output = Run("click Sandbox\nwait 0.2\npress Alpha1\naxis Mouse Y -1.5 0.2\npress Mouse0\nshow\n"
            + "axis Mouse Y 0.5 0.2\npress Mouse0\nshow\npress Mouse1\nshow\npress Alpha4\npress Mouse1\nshow");
        Assert.Contains("  Obj Obj at (0.0, 0.0, 3.1), health 30/30", output);
        // The second block sits against the first one's near side.
        Assert.Contains("  Obj Obj at (0.0, 0.3, 2.1), health 30/30", output);
        // The first press Mouse1 is the removal with the Block held.
        var afterRemove = output.Substring(output.IndexOf("> press Mouse1"));
        Assert.DoesNotContain("(0.0, 0.3, 2.1)", afterRemove);
        // With a gun held the right button removes nothing.
        Assert.Contains("  Obj Obj at (0.0, 0.0, 3.1)", output.Substring(output.LastIndexOf("> show")));
    }

    [Fact]
    public void PickUpGunDropsUntilEverySlotIsFull()
    {
        Run("click Sandbox\nwait 0.2");
        var output = "";
        // Each round makes an SG1 drop 2 ahead at head height and presses F; the eight drops match
        // the eight empty slots, hotbar 3 and 5 plus inventory 5 to 10, and the error message must
        // appear exactly once.
        for (int i = 0; i < 8; i++)
        {
            ObjManager.instance.makeObj(GameManager.instance.GunDrops[1], new Vector3(0, 1.8f, 2));
            output += More("press F\nshow");
        }
        Assert.Contains("hotbar: 1 Block | 2 ExplosiveBarrel | >3 SG1 | 4 HG1 | 5 SG1", output);
        Assert.Contains("inventory: 1 Crawl1 | 2 Drone1 | 3 Drone2 | 4 Striker1 | 5 SG1 | 6 SG1 | 7 SG1 | 8 SG1 | 9 SG1 | 10 SG1", output);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "Something Went Wrong, Please Check"));
    }
}
