using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's object pool: hands back a put-away instance of a prefab before it makes a new one.
/// </summary>
public class ObjManager : MonoBehaviour
{
    public static ObjManager instance;

    public GameObject commandLinePrf;
    public GameObject Crawl1Prf;
    public GameObject Drone1Prf;
    public GameObject Drone2Prf;
    public GameObject Striker1Prf;
    public GameObject Casing1Prf;
    public GameObject Casing2Prf;
    public GameObject BulletPrf;
    public GameObject BulletFireEffectPrf;
    public GameObject MissilePrf;
    public GameObject DamageTextPrf;
    public GameObject HealthBarPrf;
    public GameObject HG1Prf;

    Dictionary<GameObject, List<GameObject>> pool = new Dictionary<GameObject, List<GameObject>>();

    private void Awake()
    {
        if (instance == null)
            instance = this;
    }

    public GameObject makeObj(GameObject prefab, Vector3 position)
    {
        if (!pool.TryGetValue(prefab, out List<GameObject> made))
        {
            made = new List<GameObject>();
            pool.Add(prefab, made);
        }

        // Callers put objects away with SetActive(false), wherever they parented them.
        GameObject obj = made.Find(o => o != null && !o.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(prefab);
            // Set inactive once as the initialisation: the first-time flags in EnemyBase and
            // ParticleEffect count on this first OnEnable and OnDisable.
            obj.SetActive(false);
            made.Add(obj);
        }

        obj.transform.position = position;
        obj.transform.rotation = prefab.transform.rotation;
        obj.SetActive(true);
        return obj;
    }
}
