using UnityEngine;

/// <summary>
/// Bullet and missile: flies along its forward and hits what a ray over each step finds.
/// </summary>
public class BulletScript : MonoBehaviour
{
    public int Damage;
    public float Speed = 100f;
    public bool isEnemyBullet;
    public bool DoTrace;

    const float LifeTime = 3f;
    float PrefabSpeed;
    float Timer;

    private void Awake()
    {
        PrefabSpeed = Speed;
    }

    private void OnEnable()
    {
        Timer = LifeTime;
    }

    private void OnDisable()
    {
        // Pooled bullets are shared by the player's gun and the enemies, and the gun sets only
        // Damage.
        isEnemyBullet = false;
        DoTrace = false;
        Speed = PrefabSpeed;
    }

    private void Update()
    {
        //유도 미사일은 플레이어 쪽으로 회전
        if (DoTrace)
        {
            Vector3 toPlayer = GameManager.instance.Player.transform.position - transform.position;
            transform.rotation = Quaternion.LookRotation(toPlayer, Vector3.up);
        }

        float step = Speed * Time.deltaTime;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, step))
        {
            if (isEnemyBullet)
            {
                if (hit.transform.tag.Equals("Player"))
                    GameManager.instance.GetDamage(Damage);
            }
            else
            {
                ObjScript obj = hit.transform.GetComponent<ObjScript>();
                if (obj != null)
                    obj.GetDamage(Damage, hit.point);
            }
            gameObject.SetActive(false);
            return;
        }
        transform.position += transform.forward * step;

        Timer -= Time.deltaTime;
        if (Timer < 0)
            gameObject.SetActive(false);
    }
}
