/*
 * Runs the example program on typed command scripts and checks the printed "show" lines and the
 * active objects for firing, reloading, scoping and bullet hits. Each test starts a fresh game
 * with Run, so Shotgun and Place are only command prefixes joined before a test's own commands.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The guns' fire, reload and scope, and the bullets.</summary>
public class GunTests
{
    const string Shotgun = "click Sandbox\nwait 0.1\npress E\ndrag inventory:5 hotbar:3\npress E\npress Alpha3\nwait 0.1\n";
    /// <summary>Places hotbar slot 3's item on the ground about 5 units ahead.</summary>
    const string Place = "press Alpha3\naxis Mouse Y -1 0.2\npress Mouse0\n";

    /// <summary>
    /// Counts only objects active in the hierarchy, so pooled objects put away with
    /// SetActive(false) are left out.
    /// </summary>
    static int Live(string name) => Scene.Live.Count(o => o.name == name);

    [Fact]
    public void FiringSpendsAmmoAtTheFireDelayAndTheShotgunFiresFivePellets()
    {
        // Twelve rounds less the five fired during the one-second hold leaves 7.
        Assert.Contains("ammo: 7 / 12", Run("click Sandbox\nwait 0.1\npress Alpha4\nwait 0.1\nhold Mouse0 1\nshow"));
        Assert.True(GameManager.instance.camcontroll.Recoil_xOffset > 0);

        Assert.Contains("ammo: 4 / 5", Run(Shotgun + "press Mouse0\nshow"));
        // One press spends one shell (5 to 4) yet makes five bullets and five flashes, but only
        // one casing.
        Assert.Equal(5, Live("Bullet(Clone)"));
        Assert.Equal(5, Live("MuzzleFlash(Clone)"));
        Assert.Equal(1, Live("Casing2(Clone)"));
    }

    [Fact]
    public void MagazinesReloadAfterTheClipAndPumpActionShellByShell()
    {
        var output = Run("click Sandbox\nwait 0.1\npress Alpha4\nwait 0.1\nhold Mouse0 1\npress R\nwait 1\nshow\nwait 0.3\nshow\n"
            + "hold Mouse0 3\nwait 0.9\nshow\nwait 0.3\nshow");
        // Still 7 one second after R and 12 at 1.3 s, so the reload finishes between the two;
        // emptying the clip (0) reloads to 12 without pressing R.
        Assert.Equal(new[] { "7", "12", "0", "12" }, Ammo(output));

        // Aiming while the shells go in leaves the reload running.
        output = Run(Shotgun + "hold Mouse0 1\nshow\npress R\nwait 0.1\nshow\nhold Mouse1 0.6\nshow\nwait 0.5\nhold Mouse0 0.1\nshow");
        Assert.Equal(new[] { "3", "4", "5", "4" }, Ammo(output));

        // Put away part-full and mid-reload, the shotgun reloads again when drawn.
        output = Run(Shotgun + "hold Mouse0 1\npress R\nwait 0.1\npress Alpha1\npress Alpha3\npress R\nwait 3\nshow");
        Assert.Equal("ammo: 5 / 5", Last(output, "ammo: ").TrimEnd());
    }

    /// <summary>
    /// Takes the current count, the second space-separated word, from each "ammo: " line in print
    /// order.
    /// </summary>
    static string[] Ammo(string output) =>
        output.Split('\n').Where(l => l.StartsWith("ammo: ")).Select(l => l.Split(' ')[1]).ToArray();

    [Fact]
    public void AimingScopesUntilReleasedOrPutAway()
    {
        var output = Run("click Sandbox\nwait 0.1\npress Alpha4\nwait 0.1\nhold Mouse1 0.3\nshow\nwait 0.1\nshow\nhold Mouse1 0.3\npress Alpha1\nshow");
        Assert.Contains("crosshair scope; weapon camera off; field of view 15", output);
        Assert.Contains("gun: HG1(Clone); crosshair dot; weapon camera on; field of view 60", output);
        Assert.Equal("gun: none; crosshair dot; weapon camera off; field of view 60", Last(output, "gun: ").TrimEnd());
        // Switching to slot 1 while Mouse1 is still held also clears the scope flag.
        Assert.False(GameManager.instance.camcontroll.Scoped);
    }

    [Fact]
    public void BulletsDamageObjectsAndThePlayerAndMissilesHomeOnThePlayer()
    {
        // The bullet leaves the muzzle toward the block under the crosshair: 10 damage less defence 2.
        Assert.Contains("Obj Obj at (0.0, 0.0, 4.9), health 22/30",
            Run("click Sandbox\nwait 0.1\n" + Place.Replace("3", "1") + "press Alpha4\nwait 0.1\npress Mouse0\nwait 0.1\nshow"));

        // {0} picks the inventory slot moved to hotbar slot 3 and placed ahead; slots 1 and 3 give
        // enemies costing 2 and 20 HP.
        var enemies = "click Sandbox\nwait 0.1\npress E\ndrag inventory:{0} hotbar:3\npress E\n" + Place;
        Assert.Contains("HP: 98 / 100", Run(string.Format(enemies, 1) + "wait 5.5\nshow"));

        // Drone2's missile homes on the player: 20 damage.
        Assert.Contains("HP: 80 / 100", Run(string.Format(enemies, 3) + "wait 6\nshow"));
    }
}
