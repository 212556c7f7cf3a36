/*
 * Base for enemies. It caches the Rigidbody and AudioSource, and it raises GameManager's
 * Enemycount on enable and lowers it on disable. Each frame it recomputes dirVec toward the player
 * and turns to face it. Subclasses override Awake, OnEnable and Update and call the base versions
 * first, since they read rigid and dirVec. Fire and Missile take projectiles from ObjManager and
 * mark them as enemy shots.
 */
using UnityEngine;

public class EnemyBase : MonoBehaviour
{
    public Transform bulletPoint;
    AudioSource Sound;
    [HideInInspector]public Rigidbody rigid;
    public bool SmoothRotation;

    /// <summary>
    /// World offset from this enemy to the player, refreshed in Update; subclasses use it for
    /// aiming and distance checks.
    /// </summary>
    [HideInInspector]public Vector3 dirVec;

    /// <summary>
    /// True until the first OnDisable; subclasses skip starting their AI while it is set.
    /// </summary>
    [HideInInspector] public bool firsttime = true;

    protected virtual void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        Sound = GetComponent<AudioSource>();
    }
    protected virtual void OnEnable()
    {
        GameManager.instance.Enemycount++;
        
    }
    void OnDisable()
    {
        GameManager.instance.Enemycount--;
        // After this, later OnEnable calls let subclasses start their AI.
        firsttime = false;
        StopAllCoroutines();
    }
    protected virtual void Update()
    {
        dirVec = GameManager.instance.Player.transform.position - transform.position;
        // Zeroing y limits the turn to the vertical axis, keeping the body upright.
        Quaternion look = Quaternion.LookRotation(new Vector3(dirVec.x, 0, dirVec.z), Vector3.up);
        if (SmoothRotation)
            transform.rotation = Quaternion.Slerp(transform.rotation, look, 2 * Time.deltaTime);
        else
            transform.rotation = look;



    }

    public void Fire(int Dmg, AudioClip audioClip)
    {
        GameObject Bullet = ObjManager.instance.makeObj(ObjManager.instance.BulletPrf, bulletPoint.position);
        BulletScript BulScr = Bullet.GetComponent<BulletScript>();
        // The heading runs from the body's pivot out through bulletPoint, so it depends on where
        // bulletPoint sits.
        Quaternion look = Quaternion.LookRotation(bulletPoint.position - transform.position, Vector3.up);
        Bullet.transform.rotation = look;

        BulScr.Damage = Dmg;
        BulScr.Speed = 50;
        BulScr.isEnemyBullet = true;

        float range = 0.5f;
        //방향더하기
        Bullet.transform.Rotate(Random.Range(-range, range), Random.Range(-range, range), 0);

        GameObject muzzleFlash = ObjManager.instance.makeObj(ObjManager.instance.BulletFireEffectPrf, bulletPoint.position);
        muzzleFlash.transform.rotation = look;
        PlayAudio(audioClip);
    }
    public void Missile(int Dmg, Vector3 FirePos)
    {
        GameObject Missile = ObjManager.instance.makeObj(ObjManager.instance.MissilePrf, FirePos);
        BulletScript MisScr = Missile.GetComponent<BulletScript>();
        MisScr.Damage = Dmg;
        MisScr.Speed = 50;
        MisScr.isEnemyBullet = true;
        MisScr.DoTrace = true;
    }
    public void PlayAudio(AudioClip audioClip)
    {
        // A null clip plays nothing; Drone1 passes null.
        if (audioClip != null)
        {
            Sound.clip = audioClip;
            Sound.Play();
        }
    }
}
