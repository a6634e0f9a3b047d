/*
 * Describes an effect as lists of alternative variants, each variant being a list of
 * particle-system or force-wave prefabs. Each call picks one particle variant and one force-wave
 * variant independently at random, so 3 particle variants and 2 force-wave variants give 6
 * possible pairings. CreateInstance clones the chosen prefabs under a new GameObject that carries
 * an Effect. PlayEffect instead plays the chosen source objects in place.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EffectGroup
{
    [System.Serializable]
    public class EffectSections<Type>
    {
        public List<Type> effectObjects = new List<Type>();
    }

    [System.Serializable]
    public class effectSections
    {
        public List<GameObject> effectObjects = new List<GameObject>();
    }

    [System.Serializable]
    public class EffectSectionsParticles
    {
        public List<ParticleSystem> effectObjects = new List<ParticleSystem>();
    }
    [System.Serializable]
    public class EffectSectionsForceWave
    {
        public List<ForceWaveAndFade> effectObjects = new List<ForceWaveAndFade>();
    }

    public string effectId = null;
    [SerializeField]
    public List<effectSections> effects = new List<effectSections>();
    [SerializeField]
    public List<EffectSectionsParticles> particles = new List<EffectSectionsParticles>();
    [SerializeField]
    public List<EffectSectionsForceWave> forceWaves = new List<EffectSectionsForceWave>();

    public void PlayEffect(Transform parent, EffectManager effectManager)
    {

        // A value of -1 means that list is empty, and that half of the effect is skipped.
        int particleId = GetSutableId(particles);
        int forceWavesId = GetSutableId(forceWaves);

        if (particleId != -1) {
            for (int i = 0; i < particles[particleId].effectObjects.Count; ++i)
            {
                particles[particleId].effectObjects[i].Play();
            }
        }
        if (forceWavesId != -1) {
            for (int i = 0; i < forceWaves[forceWavesId].effectObjects.Count; ++i)
            {
                forceWaves[forceWavesId].effectObjects[i].Play();
            }
        }
    }

    private int GetSutableId(List<EffectSectionsParticles> info)
    {
        // Random.Range with ints excludes its upper bound, so a list of 4 variants yields an index
        // from 0 to 3; an empty list yields -1.
        return info.Count > 0 ? Random.Range(0, info.Count) : -1;
    }
    private int GetSutableId(List<EffectSectionsForceWave> info)
    {
        return info.Count > 0 ? Random.Range(0, info.Count) : -1;
    }

    public Effect CreateInstance(Transform parent, EffectManager effectManager)
    {
        // The container is named after effectId and parented under the given Transform.
        // Effect.Init runs before any child is added, so the manager reference is in place from
        // the start.
        GameObject empty = new GameObject(effectId);
        empty.transform.parent = parent;
        Effect component = empty.AddComponent<Effect>();
        component.Init(effectManager);
        component.effectId = effectId;
        int particleId = GetSutableId(particles);
        int forceWavesId = GetSutableId(forceWaves);

        if (particleId != -1)
        {
            for (int i = 0; i < particles[particleId].effectObjects.Count; ++i)
            {
                // Cloning the component's gameObject means the clone's root carries the matching
                // component. GetComponent then collects it into the instance's list, and each
                // clone sits at the container's origin.
                GameObject inst = GameObject.Instantiate(particles[particleId].effectObjects[i].gameObject);
                inst.transform.parent = empty.transform;
                inst.transform.localPosition = Vector3.zero;
                component.particles.Add(inst.GetComponent<ParticleSystem>());
            }
        }
        if (forceWavesId != -1)
        {
            for (int i = 0; i < forceWaves[forceWavesId].effectObjects.Count; ++i)
            {
                GameObject inst = GameObject.Instantiate(forceWaves[forceWavesId].effectObjects[i].gameObject);
                inst.transform.parent = empty.transform;
                inst.transform.localPosition = Vector3.zero;
                component.forceWaves.Add(inst.GetComponent<ForceWaveAndFade>());
            }
        }
        // Force waves are initialised only after every clone exists and is parented, and before
        // the caller can Play the instance.
        for (int i = 0; i < component.forceWaves.Count; ++i) {
            component.forceWaves[i].Init();
        }
        return component;
    }
}
