/*
 * An enemy that waits five seconds after enabling, then walks toward its target and fires once a
 * second. Each coroutine starts a fresh copy of itself after its wait, so both loops run until the
 * object is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crawl1 : EnemyBase
{
    Animator anim;
    protected override void Awake()
    {
        base.Awake();
        anim = GetComponent<Animator>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (firsttime)
        {
            return;
        }

        Invoke("StartAI", 5f);
    }


    void StartAI()
    {
        // StartCoroutine cannot run on an inactive object, so this returns if the object was
        // deactivated before the delay ended.
        if (!gameObject.activeInHierarchy) return;

        StartCoroutine(FireLoop());
        StartCoroutine(Move());
    }


    IEnumerator Move()
    {
        // A squared length over 36 means farther than 6 units; it then moves at speed 3 but keeps
        // the vertical velocity, so gravity still acts.
        if (dirVec.sqrMagnitude > 36)
        {
            Vector3 dir = dirVec.normalized * 3f;
            dir.y = rigid.velocity.y;
            rigid.velocity = dir;
            anim.SetBool("Walking", true);
        }
        else
        {
            anim.SetBool("Walking", false);
        }

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(Move());
    }

    IEnumerator FireLoop()
    {
        Fire(2, null);

        yield return new WaitForSeconds(1f);

        StartCoroutine(FireLoop());
    }

    protected override void Update()
    {
        base.Update();

        if (rigid.velocity.y > 5f)
        {
            rigid.velocity = new Vector3(rigid.velocity.x, 0f, rigid.velocity.z);
        }
        transform.rotation = transform.rotation*Quaternion.Euler(0, 90, 0);
    }
}
