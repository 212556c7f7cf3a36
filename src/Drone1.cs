/*
 * Flying enemy that does nothing on its first enable; on each later enable it climbs with a fading
 * upward speed for five seconds, then runs two self-restarting coroutines. One fires a bullet
 * every second and the other steers relative to the player every 0.1 seconds. The gun is re-aimed
 * each frame along the dirVec that EnemyBase.Update computes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Drone1 : EnemyBase
{
    Transform Gun;

    protected override void Awake()
    {
        base.Awake();
        // Relies on the prefab hierarchy: the gun is the first child, two levels below the second
        // child.
        Gun = transform.GetChild(1).GetChild(0).GetChild(0);
    }
    protected override void OnEnable()
    {
        base.OnEnable();

        // firsttime stays true until OnDisable first runs, so the AI starts only on a re-enable.
        if (firsttime)
            return;

        StartCoroutine(StartAI());
    }

    IEnumerator StartAI()
    {
        rigid.velocity = Vector3.up * 3;

        // Each 0.5 s step keeps 70% of the vertical speed: 3, 2.1, 1.47, and about 0.08 after ten
        // steps.
        for(int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.5f);
            rigid.velocity = new Vector3(rigid.velocity.x, rigid.velocity.y * 0.7f, rigid.velocity.z);
        }

        StartCoroutine(FireLoop());
        StartCoroutine(Move());
    }

    protected override void Update()
    {
        base.Update();
        Gun.rotation = Quaternion.LookRotation(dirVec, Vector3.up) * Quaternion.Euler(0, -90, 0);
    }

    IEnumerator Move()
    {
        // Squared distances are compared. Beyond 9 units it closes at speed 5, and within 5 units
        // it backs off at 5. In between, each tick keeps only 20% of the current velocity.
        if (dirVec.sqrMagnitude > 9 * 9)
        {
            rigid.velocity = dirVec.normalized * 5;
        }
        else if (dirVec.sqrMagnitude < 5 * 5)
        {
            rigid.velocity = -dirVec.normalized * 5;
        }
        else
        {
            rigid.velocity *= 0.2f;
        }
        yield return new WaitForSeconds(0.1f);
        // Restarts itself, so it runs until OnDisable stops all coroutines.
        StartCoroutine(Move());
    }

    IEnumerator FireLoop()
    {
        Fire(2, null);

        yield return new WaitForSeconds(1f);

        StartCoroutine(FireLoop());
    }
}
