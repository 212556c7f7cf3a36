/*
 * Boss-type walker that adds itself to GameManager's BossList on each re-enable and starts its AI
 * five seconds later. Move walks toward the player beyond 12 units and away inside 7, and stands
 * while DoingAttack is set. Attack picks at random between three sweeping lasers and two volleys
 * of three homing missiles. Each pattern holds movement through DoingAttack. Update zeroes large
 * upward speeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Striker : EnemyBase
{
    /// <summary>
    /// Indices 0–2 are used, so three entries are needed.
    /// </summary>
    public List<LineRenderer> laser = new List<LineRenderer>();

    /// <summary>
    /// Indices 0–2 are used for missile launch points.
    /// </summary>
    public List<Transform> MissilePos = new List<Transform>();

    Animator anim;

    bool DoingAttack;

    public AudioClip LaserBeam;

    protected override void Awake()
    {
        base.Awake();

        anim = transform.GetChild(1).GetComponent<Animator>();
    }
    protected override void OnEnable()
    {
        base.OnEnable();

        if (firsttime)
            return;

        // Rebind resets the animator to its default state for the reused object.
        anim.Rebind();
        // Added on every re-enable. GameManager drops inactive entries at its next one-second
        // check.
        GameManager.instance.BossList.Add(GetComponent<EnemyBase>());

        laser[0].enabled = false;
        laser[1].enabled = false;
        laser[2].enabled = false;

        
            

        // The active check in StartAI covers the object being disabled during the five-second
        // wait.
        Invoke("StartAI", 5);
    }
    void StartAI()
    {
        if (!gameObject.activeInHierarchy)
            return;
        StartCoroutine(Attack());
        StartCoroutine(Move());
    }

    /// <summary>
    /// Ticks every 0.1 s and restarts itself until coroutines are stopped.
    /// </summary>
    IEnumerator Move()
    {
        if(DoingAttack)//공격중
        {
            anim.SetBool("Walking", false);
        }
        else if (dirVec.sqrMagnitude > 12 * 12)//멀어지면
        {
            Vector3 dir = dirVec.normalized * 3;
            // Keeps gravity's vertical speed as it is; Update caps upward speed above 5.
            dir.y = rigid.velocity.y;
            rigid.velocity = dir;
            anim.SetBool("Walking", true);
        }
        else if (dirVec.sqrMagnitude < 7 * 7)//가까우면
        {
            Vector3 dir = - dirVec.normalized * 3;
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

    IEnumerator Attack()
    {
        DoingAttack = true;
        // Coin flip between the laser and missile patterns.
        if(Random.Range(0,2) == 0)
        {
            StartCoroutine(Laser(0));
            StartCoroutine(Laser(1));
            StartCoroutine(Laser(2));
            PlayAudio(LaserBeam);
            // The lasers run about 360 frames; DoingAttack is cleared by the Laser coroutines, not
            // here.
            yield return new WaitForSeconds(6);
        }
        else
        {
            yield return new WaitForSeconds(1f);

            // Two volleys, each firing one missile from each of three points 0.16 s apart, with
            // 0.5 s between volleys. That is 1.96 s after the 1 s wind-up.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Missile(10, MissilePos[j].position);
                    yield return new WaitForSeconds(0.16f);
                }

                yield return new WaitForSeconds(0.5f);
            }
            DoingAttack = false;
        }

        // A 5 s rest follows either pattern, during which Move may walk.
        yield return new WaitForSeconds(5);
        StartCoroutine(Attack());
    }

    /// <summary>
    /// Sweeps one beam. Each step draws it from the emitter to the first hit within 100 units along
    /// the emitter's local -up and moves the hit particles there. It deals 3 damage to an
    /// Obj-tagged hit outside layer 12, or to the player, then tilts the emitter.
    /// </summary>
    IEnumerator Laser(int index)
    {
        laser[index].enabled = true;
        laser[index].widthMultiplier = 1;
        RaycastHit hit;
        ParticleSystem hitparticle = laser[index].transform.GetChild(0).GetComponent<ParticleSystem>();
        hitparticle.gameObject.SetActive(true);
        hitparticle.Play();
        // Each sweep starts from a 21° pitch.
        laser[index].transform.localRotation = Quaternion.Euler(21, 0, 0);

        // Each step waits two frame ends, so 150 steps last 300 frames and damage is per step, not
        // per second. The tilt per step shrinks from 0.675° to 0.0045°, about 51° in total, so the
        // sweep slows as it goes.
        for (int i = 0; i < 150; i++)//발사부분
        {
            laser[index].SetPosition(0, laser[index].transform.position);
            if (Physics.Raycast(laser[index].transform.position, -laser[index].transform.up, out hit, 100))
            {
                laser[index].SetPosition(1, hit.point);
                hitparticle.transform.position = hit.point;
            }
            else
            {
                laser[index].SetPosition(1, laser[index].transform.position + -laser[index].transform.up * 100);
                hitparticle.transform.position = laser[index].transform.position + -laser[index].transform.up * 100;
            }
            //회전
            laser[index].transform.Rotate(-0.0045f * (150-i), 0, 0);

            // On a miss, hit has no transform, so nothing is damaged.
            if (hit.transform != null)
            {
                if (hit.transform.tag.Equals("Obj") && hit.transform.gameObject.layer != 12)
                {
                    ObjScript obj = hit.transform.GetComponent<ObjScript>();
                    if (obj != null)
                        obj.GetDamage(3, hit.point);
                }
                else if (hit.transform.tag.Equals("Player"))
                {
                    GameManager.instance.GetDamage(3);
                }
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
        // Fade-out: width falls from 0.9 to 0.03 over 30 steps while the start point follows the
        // emitter.
        for (int i = 0; i < 30; i++)
        {
            laser[index].SetPosition(0, laser[index].transform.position);
            laser[index].widthMultiplier = (30 - i) * 0.03f;
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
        hitparticle.Stop();
        laser[index].enabled = false;
        // Each of the three beams clears this flag, which Move and Attack share.
        DoingAttack = false;
    }



    protected override void Update()
    {
        base.Update();

        // Vertical speed above 5 is set to 0, not to 5: 6 becomes 0, while 4.9 is kept.
        if(rigid.velocity.y > 5)
        {
            rigid.velocity = new Vector3(rigid.velocity.x, 0, rigid.velocity.z);
        }
    }
}
