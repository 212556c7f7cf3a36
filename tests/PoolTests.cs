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

        first.SetActive(false);
        var third = pool.makeObj(pool.Crawl1Prf, Vector3.up);
        Assert.Same(first, third);
        Assert.Equal(Vector3.up.y, third.transform.position.y);
        Assert.Equal(2, GameManager.instance.Enemycount);
    }
}
