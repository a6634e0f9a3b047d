/*
 * Wraps one pooled effect instance: Play starts its particle systems and force waves, either
 * following a Transform or fixed at a point, and LateUpdate polls Done each frame. Once everything
 * has finished, the object is moved back under the manager's effectBase, deactivated and handed to
 * EffectManager.EffectDone. Init must run first, because Play and LateUpdate both dereference
 * owningManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effect : MonoBehaviour
{
    public List<GameObject> objects = new List<GameObject>();
    public List<ParticleSystem> particles = new List<ParticleSystem>();
    public List<ForceWaveAndFade> forceWaves = new List<ForceWaveAndFade>();
    public string effectId = null;
    [System.NonSerialized]
    public EffectGroup original = null;
    private EffectManager owningManager = null;

    internal Transform owner;
    private Vector3 ownerPos = Vector3.zero;

    [System.NonSerialized]
    private ParticleSystem.Particle[] spawnedParticles = null;

    public void Init(EffectManager manager)
    {
        owningManager = manager;
    }

    void LateUpdate()
    {
        // Deactivating the object here also stops further LateUpdate calls until the next Play
        // reactivates it.
        if (Done())
        {
            transform.parent = owningManager.effectBase.transform;
            owner = null;
            gameObject.SetActive(false);
            owningManager.EffectDone(this);
        }
        else if (owner != null)
        {
            // Following happens only after Play(Transform); Play(Vector3) clears owner, so the
            // effect stays where it was placed.
            transform.position = owner.position;
            transform.localRotation = owner.rotation;
        }
    }

    public void Play(Transform parent)
    {
        owner = parent;
        transform.parent = owningManager.effectBase.transform;
        gameObject.SetActive(true);
        gameObject.transform.position = owner.position;
        gameObject.transform.localRotation = owner.rotation;
        for (int i = 0; i < particles.Count; ++i)
            particles[i].Play(true);
        for (int i = 0; i < forceWaves.Count; ++i)
            forceWaves[i].Play();
    }

    public void Play(Vector3 position)
    {
        owner = null;
        ownerPos = position;
        transform.parent = owningManager.effectBase.transform;
        gameObject.SetActive(true);
        gameObject.transform.position = ownerPos;
        gameObject.transform.localRotation = Quaternion.identity;
        for (int i = 0; i < particles.Count; ++i)
            particles[i].Play(true);
        for (int i = 0; i < forceWaves.Count; ++i)
            forceWaves[i].Play();
    }

    public void Stop()
    {
        for (int i = 0; i < particles.Count; ++i)
            particles[i].Stop(true);
    }

    public bool Done()
    {
        // A system counts as busy while it is playing or still has live particles, so after Stop
        // or SmoothFadeOut the effect waits for existing particles to expire. With both lists
        // empty this returns true, and the effect is released on its first LateUpdate.
        for (int i = 0; i < particles.Count; ++i)
        {
            if (particles[i].particleCount > 0 || particles[i].isPlaying)
                return false;
        }
        for (int i = 0; i < forceWaves.Count; ++i)
        {
            if (!forceWaves[i].Done())
                return false;
        }
        return true;
    }

    public void SmoothFadeOut()
    {
        var emissionModule = new ParticleSystem.EmissionModule();

        for (int i = 0; i < particles.Count; ++i)
        {
            // EmissionModule is a handle onto its system, so disabling it turns emission off for
            // that system while particles already emitted keep living.
            emissionModule = particles[i].emission;
            emissionModule.enabled = false;
        }
    }
}
