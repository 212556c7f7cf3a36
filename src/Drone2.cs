/*
 * Flying enemy with the same climb-out and gun aiming as Drone1, but it launches a homing missile
 * every five seconds and steers every 0.2 seconds. Move builds the new velocity in a field before
 * applying it. A 4-unit downward raycast adds lift whenever any collider lies below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Drone2 : EnemyBase
{
    Transform Gun;

    /// <summary>
    /// Scratch value for Move. It starts from the Rigidbody's current velocity, so the
    /// middle-distance branch damps that velocity.
    /// </summary>
    private Vector3 velocity;


    protected override void Awake()
    {
        base.Awake();
        Gun = transform.GetChild(1).GetChild(0).GetChild(0);
    }
    protected override void OnEnable()
    {
        base.OnEnable();

        if (firsttime)
            return;

        StartCoroutine(StartAI());
    }

    IEnumerator StartAI()
    {
        rigid.velocity = Vector3.up * 3;

        for (int i = 0; i < 10; i++)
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
        velocity = rigid.velocity;

        // Beyond 9 units it closes at speed 5; within 5 units it retreats at 5; otherwise it keeps
        // 20% of its speed.
        if (dirVec.sqrMagnitude > 9 * 9)
        {
            velocity = dirVec.normalized * 5;
        }
        else if (dirVec.sqrMagnitude < 5 * 5)
        {
            velocity = -dirVec.normalized * 5;
        }
        else
        {
            velocity *= 0.2f;
        }

        RaycastHit hit;

        // A hit within 4 units below replaces only the vertical part with 2. Horizontal steering
        // from the branch above is kept.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 4))
        {
            velocity.y = 2f;
        }

        rigid.velocity = velocity;
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(Move());
    }

    IEnumerator FireLoop()
    {
        // Damage 20 from bulletPoint. EnemyBase.Missile also sets speed 50 and homing (DoTrace).
        Missile(20, bulletPoint.position);

        yield return new WaitForSeconds(5f);

        StartCoroutine(FireLoop());
    }
}
