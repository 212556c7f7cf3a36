/*
 * A debris piece that returns to its starting local position whenever it is disabled, and plays a
 * random impact clip on hard collisions.
 */
using UnityEngine;

public class DebrisScript : MonoBehaviour
{
    [Header("Audio")]
    public AudioClip[] debrisSounds;
    public AudioSource audioSource;

    private Rigidbody rigid;
    private Vector3 OriginalPos;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();

        OriginalPos = transform.localPosition;
    }

    private void OnEnable()
    {
        
    }

    private void OnDisable()
    {
        transform.localPosition = OriginalPos;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only impacts faster than 50 units per second make a sound.
        if(collision.relativeVelocity.magnitude > 50f)
        {
            audioSource.clip = debrisSounds[Random.Range(0, debrisSounds.Length)];
            audioSource.Play();
        }
    }
}
