using UnityEngine;
using Xunit;

public class PoolTests
{
    [Fact]
    public void MakeObjInitialisesOnceThenReusesPutAwayInstances()
    {
        Play.Run("click Sandbox\nwait 0.1");
        var pool = ObjManager.instance;

        var first = pool.makeObj(pool.Crawl1Prf, Vector3.zero);
        // The first OnEnable and OnDisable ran: EnemyBase counts this spawn as a real one.
        Assert.False(first.GetComponent<EnemyBase>().firsttime);
        Assert.Equal(1, GameManager.instance.Enemycount);

        var second = pool.makeObj(pool.Crawl1Prf, Vector3.one);
        Assert.NotSame(first, second);

        first.transform.rotation = Quaternion.Euler(0, 90, 0);
        first.SetActive(false);
        var third = pool.makeObj(pool.Crawl1Prf, Vector3.up);
        Assert.Same(first, third);
        Assert.Equal(Vector3.up.y, third.transform.position.y);
        // Handed back at the prefab's rotation, as a new copy starts, not as it was turned.
        Assert.Equal(pool.Crawl1Prf.transform.rotation, third.transform.rotation);
        Assert.Equal(2, GameManager.instance.Enemycount);
    }
}
