using UnityEngine;
using UnityEngine.SceneManagement;

public class ExplosiveBarrelScript : MonoBehaviour
{
    bool Exploded = false;

    [Header("Prefabs")]
    public Transform explosion;
    public Transform destroyedBarrel;

    [Header("Explosion Options")]
    public float explosionRadius = 12.5f;
    public float explosionForce = 4000f;

    private void OnEnable()
    {
        Exploded = false;

        this.gameObject.SetActive(true);
        explosion.gameObject.SetActive(false);
        destroyedBarrel.gameObject.SetActive(false);
    }

    public void Explode()
    {
        if (Exploded) return;

        destroyedBarrel.gameObject.SetActive(true);
        // Set before the scan so that this barrel's own collider, or a chained barrel that hits
        // back, returns at the top instead of recursing.
        Exploded = true;

        Vector3 Pos = transform.position;

        var Overlaps = Physics.OverlapSphere(Pos, explosionRadius);
        foreach(Collider hit in Overlaps)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            // 폭발력 부여
            if (rb != null)
            {
                rb.AddExplosionForce(explosionForce, Pos, explosionRadius);
            }

            // 데미지 부여
            if (hit.gameObject.tag.Equals("Player"))
            {
                float sqrDistance = (hit.transform.position - transform.position).sqrMagnitude;

                // Damage is (r² - d²) cast to int, then doubled. With radius 12.5 at distance 5,
                // 156.25 - 25 truncates to 131, which gives 262. The sphere also finds a player whose
                // box reaches in while its centre is farther than the radius: that takes 0, not a
                // negative hit that heals.
                GameManager.instance.GetDamage(Mathf.Max(0, (int)(explosionRadius*explosionRadius - sqrDistance)*2));
            }

            if (hit.gameObject.tag.Equals("Obj"))
            {
                float sqrDistance = (hit.transform.position - transform.position).sqrMagnitude;

                hit.GetComponent<ObjScript>().GetDamage((int)(explosionRadius * explosionRadius - sqrDistance)*2);
            }

            // 연쇄 폭발
            if (hit.gameObject.name.Equals("Barrel"))
            {
                hit.gameObject.GetComponent<ExplosiveBarrelScript>().Explode();
            }
        }

        RaycastHit hitted;

        // The explosion effect shows only when there is ground within 50 units below the barrel.
        if (Physics.Raycast(transform.position, Vector3.down, out hitted, 50f))
        {
            explosion.gameObject.SetActive(true);
        }

        this.gameObject.SetActive(false);
    }
}
