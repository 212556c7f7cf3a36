using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The explosive barrel, its debris and the effects.</summary>
public class BarrelTests
{
    // Barrel A on the ground 11.4 ahead (pitch 9° down), then HG1 aims at its middle.
    const string PlaceA = "click Sandbox\nwait 0.1\npress Alpha2\naxis Mouse Y -0.9 0.1\npress Mouse0\n";
    const string ShootA = "axis Mouse Y 0.2 0.1\npress Alpha4\nwait 0.1\nhold Mouse0 0.3\nwait 0.1\n";

    static GameObject[] Made(string name) => Engine.Objects.Where(o => o.name == name).ToArray();

    [Fact]
    public void ShotBarrelExplodesPushesDamagesAndSetsOffOthers()
    {
        // Barrel B 62° right at 12.6: 12.4 from A, whose blast leaves it 16 health, so only the
        // chain sets it off; its box is in the player's range, its centre is not. A block beside A.
        var output = Run(PlaceA + "axis Mouse X 6.2 0.1\naxis Mouse Y 0.087 0.1\npress Mouse0\n"
            + "press Alpha1\naxis Mouse X -9.2 0.1\npress Mouse0\naxis Mouse X 3 0.1\n" + ShootA + "show");
        // A: (int)(12.5² - (11.36² + 1)) * 2 = 52. B, beyond the radius, neither hurts nor heals.
        Assert.Contains("HP: 48 / 100", output);
        Assert.DoesNotContain("  Obj ", output.Substring(output.LastIndexOf("> show")));
        foreach (var barrel in Made("ExplosiveBarrel(Clone)").Select(b => b.transform))
        {
            Assert.False(barrel.GetChild(0).gameObject.activeSelf);
            Assert.True(barrel.GetChild(1).gameObject.activeSelf);
            Assert.True(barrel.GetChild(2).gameObject.activeSelf);
            Assert.True(barrel.GetChild(2).GetChild(1).GetComponent<Rigidbody>().velocity.y > 20);
        }
    }

    [Fact]
    public void HardLandingPlaysADebrisSoundAndHiddenDebrisGoesBack()
    {
        Run(PlaceA + ShootA + "wait 17");
        var debris = Made("DestroyedBarrel").Last().transform;
        var played = Enumerable.Range(0, 3).Select(i => debris.GetChild(i).GetComponent<AudioSource>().played).ToArray();
        // The light lid comes down from 300 up at about 77 units/s; the heavy staves landed at 4 and
        // slide on the ground.
        Assert.InRange(debris.GetChild(0).position.y, 0, 1);
        Assert.Empty(played[0]);
        Assert.Contains(Assert.Single(played[1]), debris.GetChild(1).GetComponent<DebrisScript>().debrisSounds);
        Assert.Empty(played[2]);
        debris.gameObject.SetActive(false);
        Assert.Equal(new Vector3(-0.5f, 0, 0), debris.GetChild(0).localPosition);
        Assert.Equal(Vector3.zero, debris.GetChild(1).localPosition);
    }

    [Fact]
    public void EffectsHideAfterTheirDurationAndPlayAgainWhenReused()
    {
        Run("click Sandbox\nwait 0.1\npress Alpha4\nwait 0.1\npress Mouse0\nwait 0.5\npress Mouse0\nwait 0.5");
        // The 0.1 s flash hid before the second shot, which took it again; it hid once more.
        var flash = Assert.Single(Made("MuzzleFlash(Clone)"));
        Assert.False(flash.activeSelf);
        Assert.True(flash.GetComponent<ParticleSystem>().isPlaying);
        // A casing lasts 1 s: the first was still out at the second shot, and only it is gone now.
        Assert.Equal(new[] { false, true }, Made("Casing1(Clone)").Select(c => c.activeSelf));
    }
}
