/*
 * Each time the object is re-enabled after its first activation, plays the optional particle
 * system and deactivates the object again after Duration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
    public float Duration;
    public ParticleSystem Particle;

    bool Firsttime = true;
    private void OnEnable()
    {
        //Set inactive 를 초기화로 입력했기 때문
        if (Firsttime)
        {
            Firsttime = false;
            return;
        }

        StartCoroutine(ParticlePlay());
    }

    IEnumerator ParticlePlay()
    {
        if (Particle != null)
        {
            Particle.Play();
        }
        // Deactivating here lets the next enable replay the effect.
        yield return new WaitForSeconds(Duration);
        gameObject.SetActive(false);
    }
}
