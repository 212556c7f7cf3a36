/*
 * Checks enemy behaviour by placing enemies in the Sandbox or starting the stadium's waves with
 * Play.Run, then stepping frames straight through Engine.Frame and reading live components, the
 * player's HP and the GameManager's boss list and bar. Place builds the command text that moves an
 * inventory item to hotbar slot 3 and places it ahead. One, Wait and Hp act on whatever the last
 * Run left running, so in each test they come after a Run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using static Scene;

/// <summary>Enemies placed in the Sandbox, the stadium's waves and the boss bar.</summary>
public class EnemyTests
{
    /// <summary>Sandbox: inventory item N to hotbar 3, placed ahead with the view lowered by the mouse.</summary>
    static string Place(int item, float look = 0.1f) =>
        $"click Sandbox\nwait 0.1\npress E\ndrag inventory:{item} hotbar:3\npress E\npress Alpha3\naxis Mouse Y -1 {look}\npress Mouse0\n";
    /// <summary>
    /// Takes the first live object, in Engine.Objects order, that has a T; LINQ's First throws
    /// InvalidOperationException when none has one, which fails the test.
    /// </summary>
    static T One<T>() => Live.Select(o => o.GetComponent<T>()).First(c => c != null);
    static void Wait(float seconds)
    {
        // The int counter is compared with the float quotient, so this runs the quotient rounded
        // up in whole frames, a little longer than asked when the time isn't a multiple of
        // Game.FrameTime.
        for (int i = 0; i < seconds / Game.FrameTime; i++) Engine.Frame(Game.FrameTime);
    }
    /// <summary>
    /// Reads the first space-separated word of the HP text as the current health; int.Parse throws
    /// if that word isn't a whole number.
    /// </summary>
    static int Hp => int.Parse(GameManager.instance.HpText.text.Split(' ')[0]);

    [Fact]
    public void Crawl1WalksInToSixUnitsAfterFiveSecondsAndFires()
    {
        // At 4.8 s the crawler still stands where it landed, 10.2 ahead; the walk in is expected
        // only after that.
        Assert.Contains("Crawl1(Clone) at (0.0, 0.5, 10.2)", Run(Place(1) + "wait 4.8\nshow"));
        Wait(5);
        Assert.InRange(One<Crawl1>().dirVec.magnitude, 5, 6);
        Assert.Equal(90, Hp); // 2 a second since the AI started
        // Walking while it falls keeps the fall's speed as gravity gives it.
        One<Crawl1>().transform.position += Vector3.up * 50;
        // Lifted 50 units, it is still in the air half a second later, so its walking runs while
        // it falls.
        Wait(0.5f);
        Assert.InRange(One<Crawl1>().rigid.velocity.y, -6, 0);
    }

    [Fact]
    public void Drone1RisesKeepsItsBandAndAimsItsGun()
    {
        Run(Place(2) + "wait 5");
        var drone = One<Drone1>();
        Assert.True(drone.transform.position.y > 4);
        Wait(5);
        Assert.InRange(drone.dirVec.magnitude, 5, 9);
        // A dot product above 0.99 puts the muzzle offset within about 8 degrees of dirVec, since
        // cos 8.1° ≈ 0.99.
        Assert.True(Vector3.Dot((drone.bulletPoint.position - drone.transform.position).normalized, drone.dirVec.normalized) > 0.99f);
        Assert.Equal(90, Hp);
    }

    [Fact]
    public void Drone2HoldsOffTheGroundAndFiresHomingMissiles()
    {
        Run(Place(3) + "wait 5.2");
        // One<BulletScript> takes the first live bullet, so at each check the first one found must
        // be a homing one.
        Assert.True(One<BulletScript>().DoTrace);
        Wait(5);
        Assert.True(One<BulletScript>().DoTrace);
        var drone = One<Drone2>();
        // The distance band and the height band must both still hold ten seconds after placing.
        Assert.InRange(drone.dirVec.magnitude, 5, 9);
        Assert.InRange(drone.transform.position.y, 3.5f, 5);
    }

    [Fact]
    public void StrikerSweepsItsLasersKeepsItsBandAndLaunchesMissiles()
    {
        // Looking down for 0.2 s instead of 0.1 pitches the view lower, so the Striker is placed
        // nearer the player.
        Run(Place(4, 0.2f) + "wait 6");
        var striker = One<Striker>();
        // Single fails unless the boss list holds exactly one entry, and Same needs that entry to
        // be this very Striker.
        Assert.Same(striker, GameManager.instance.BossList.Single());
        Assert.True(striker.laser.All(l => l.enabled) && Hp < 100);
        Wait(8);
        Assert.InRange(striker.dirVec.magnitude, 7, 12);
        // Saves the position so the Striker can be put back after the fall check; the tuple
        // assignment below also zeroes its velocity, so the count that follows starts from a body
        // at rest.
        var at = striker.transform.position;
        striker.transform.position += Vector3.up * 50;
        Wait(0.5f);
        Assert.InRange(striker.rigid.velocity.y, -6, 0);
        (striker.transform.position, striker.rigid.velocity) = (at, Vector3.zero);
        // The rolls go laser, laser, laser, then two volleys of three homing missiles.
        Wait(24);
        int flying = 0;
        // Adds up the live homing bullets in each of 150 frames, so one missile in flight for n
        // frames adds n to the total.
        for (int i = 0; i < 150; i++, Wait(Game.FrameTime))
            flying += Live.Count(o => o.GetComponent<BulletScript>()?.DoTrace == true);
        Assert.True(flying >= 6);
    }

    [Fact]
    public void WavesSpendTheirBudgetAndWaitUntilAllAreGone()
    {
        // By 5.2 s the stadium has started its first wave and the dump shows the wave notice.
        Assert.Contains("notice: 웨이브 1", Run("click stadium\nwait 5.2\nshow"));
        var enemies = Live.Where(o => o.GetComponent<EnemyBase>() != null).ToArray();
        // Prices per enemy; the wave's spend must land between 13 and 17, e.g. 5 + 4 + 4 = 13, 5 +
        // 5 + 5 = 15 or 12 + 4 = 16.
        var cost = new Dictionary<string, int> { ["Crawl1(Clone)"] = 5, ["Drone1(Clone)"] = 4, ["Drone2(Clone)"] = 12 };
        Assert.InRange(enemies.Sum(e => cost[e.name]), 13, 17);
        // The manager's enemy count must match the live enemies one for one.
        Assert.Equal(enemies.Length, GameManager.instance.Enemycount);
        // Each stands over a spawn point (15 units out on both axes); the drones have risen since.
        Assert.All(enemies, e => Assert.True(System.Math.Abs(e.transform.position.x) == 15 && System.Math.Abs(e.transform.position.z) == 15));

        // Killing all but one must not end the wave: six seconds on, it is still wave 1.
        foreach (var e in enemies.Skip(1)) e.GetComponent<ObjScript>().GetDamage(1000);
        Wait(6);
        Assert.Equal(1, GameManager.instance.Wave);
        // The last kill ends it; 5.1 s later wave 2 has begun and a gun drop is in the scene.
        enemies[0].GetComponent<ObjScript>().GetDamage(1000);
        Wait(5.1f);
        Assert.Equal(2, GameManager.instance.Wave);
        Assert.Contains(Live, o => o.tag == "GunDrop");
    }

    [Fact]
    public void BossBarShowsTheNearestBossAndHidesWhenNoneIsLeft()
    {
        // Place(4) puts one Striker ahead, then a further look down and a click place a second,
        // nearer one; the bar starts full at 1.00.
        var output = Run(Place(4) + "axis Mouse Y -1 0.1\npress Mouse0\nwait 1\nshow");
        Assert.Equal("boss bar: 1.00", Last(output, "boss bar"));
        // The second placed is the nearer.
        var bosses = GameManager.instance.BossList.Select(b => b.GetComponent<ObjScript>()).ToArray();
        // The nearer boss takes 33 and the farther 63; the bar must read 0.9, compared to three
        // decimal places, which is the nearer boss's share.
        bosses[1].GetDamage(33);
        bosses[0].GetDamage(63);
        Assert.Equal(0.9f, GameManager.instance.BossHpImage.fillAmount, 3);
        foreach (var boss in bosses) boss.GetDamage(1000);
        Wait(1);
        // With both bosses dead, the bar's parent object is hidden within a second.
        Assert.False(GameManager.instance.BossHpImage.transform.parent.gameObject.activeSelf);
    }
}
