/*
 * Runs timed dissolve and reverse-dissolve effects on renderers. MakeDissolve and MakeUndissolve
 * give a renderer its own copy of its material, switched to the dissolve shader and texture. They
 * also append one entry to seven parallel lists that share an index. Each Update moves every
 * entry's progress by deltaTime over its speed and writes 1 minus progress to the shader's
 * _DissolveValue. When progress reaches its end, Update removes the entry from all lists,
 * optionally deactivates the object and runs its callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start, so GetInstance returns null before any MaterialManager has started, and
    /// the last one to start wins.
    /// </summary>
    static MaterialManager ourInstance;

    /// <summary>
    /// When this is null, both MakeDissolve and MakeUndissolve return without adding anything, so
    /// their callbacks never run.
    /// </summary>
    public Shader dissolveShader;
    public Texture dissolveTexture;

    /// <summary>
    /// Index i of every list below describes the same entry, so each add and remove must touch all
    /// seven lists in step.
    /// </summary>
    public List<Material> dissolvingMaterials = new List<Material>();
    public List<Renderer> dissolvingRenderers = new List<Renderer>();
    /// <summary>
    /// Progress of each entry; the shader receives 1 minus this value.
    /// </summary>
    public List<float> dissolvingValue = new List<float>();
    /// <summary>
    /// Seconds for a full run: speed 2 at 60 frames per second moves progress by about 0.0083 per
    /// frame.
    /// </summary>
    public List<float> dissolvingSpeed = new List<float>();
    public List<bool> dissolbeDissable = new List<bool>();
    /// <summary>
    /// True counts progress up to 1 (dissolve), false counts it down to 0 (undissolve).
    /// </summary>
    public List<bool> dissolbeDirection = new List<bool>();

    public List<Action> dissolveComplete = new List<Action>();

    public static MaterialManager GetInstance()
    {
        return ourInstance;
    }

    void Start()
    {
        ourInstance = this;
    }

    void Update()
    {
        for (int i = 0; i < dissolvingMaterials.Count; i++)
        {
            // A destroyed renderer compares equal to null, so its entry is dropped without running
            // its callback; i-- revisits the index that now holds the next entry.
            if (dissolvingRenderers[i] == null)
            {
                dissolvingRenderers.RemoveAt(i);
                dissolvingMaterials.RemoveAt(i);
                dissolvingValue.RemoveAt(i);
                dissolvingSpeed.RemoveAt(i);
                dissolveComplete.RemoveAt(i);
                dissolbeDissable.RemoveAt(i);
                dissolbeDirection.RemoveAt(i);
                i--;
                continue;
            }
            if (dissolbeDirection[i])
                dissolvingValue[i] += Time.deltaTime / dissolvingSpeed[i];
            else
                dissolvingValue[i] -= Time.deltaTime / dissolvingSpeed[i];

            // The callback is copied before the RemoveAt calls shift the lists, and it runs only
            // after removal, so an entry it adds is appended and reached later in this same loop.
            if (dissolbeDirection[i] && dissolvingValue[i] >= 1)
            {

                if (dissolbeDissable[i])
                    dissolvingRenderers[i].gameObject.SetActive(false);
                Action tempCallback = dissolveComplete[i];
                dissolvingMaterials.RemoveAt(i);
                dissolvingValue.RemoveAt(i);
                dissolvingSpeed.RemoveAt(i);
                dissolveComplete.RemoveAt(i);
                dissolvingRenderers.RemoveAt(i);

                dissolbeDissable.RemoveAt(i);
                dissolbeDirection.RemoveAt(i);
                i--;

                if (tempCallback != null)
                    tempCallback();
            }
            else if (!dissolbeDirection[i] && dissolvingValue[i] <= 0)
            {
                if (dissolbeDissable[i])
                    dissolvingRenderers[i].gameObject.SetActive(false);
                Action tempCallback = dissolveComplete[i];
                dissolvingMaterials.RemoveAt(i);
                dissolvingValue.RemoveAt(i);
                dissolvingSpeed.RemoveAt(i);
                dissolveComplete.RemoveAt(i);
                dissolvingRenderers.RemoveAt(i);
                dissolbeDissable.RemoveAt(i);
                dissolbeDirection.RemoveAt(i);
                i--;

                if (tempCallback != null)
                    tempCallback();
            }
            else
            {
                // Example: a dissolve at progress 0.25 sends 0.75 to the shader.
                dissolvingMaterials[i].SetFloat("_DissolveValue", 1 - dissolvingValue[i]);
            }

        }
    }

    /// <summary>
    /// Only the first renderer found carries the callback, so it runs once, when that renderer's
    /// entry ends; with no renderers it never runs.
    /// </summary>
    public void MakeDissolve(GameObject addTo, float speed = 1.0f, bool dissabelWhenDone = false, Action callback = null)
    {
        Renderer[] renderers = addTo.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
            MakeDissolve(renderers[i], speed, dissabelWhenDone, i == 0 ? callback : null);
    }

    public void MakeDissolve(Renderer addTo, float speed = 1.0f, bool dissabelWhenDone = false, Action callback = null)
    {
        if (dissolveShader == null)
            return;

        // The copy keeps other renderers that share the original material unaffected; assigning it
        // to sharedMaterial changes only this renderer.
        Material temp = new Material(addTo.sharedMaterial);
        dissolbeDissable.Add(dissabelWhenDone);
        temp.shader = dissolveShader;
        temp.SetTexture("_DissolveTex", dissolveTexture);
        dissolvingMaterials.Add(temp);
        dissolvingValue.Add(0.0f);
        dissolvingSpeed.Add(speed);
        dissolveComplete.Add(callback);
        dissolvingRenderers.Add(addTo);

        // Progress 0 maps to shader value 1, matching the 1 minus progress that Update writes.
        dissolvingMaterials[dissolvingMaterials.Count - 1].SetFloat("_DissolveValue", 1.0f);

        addTo.sharedMaterial = temp;
        dissolbeDirection.Add(true);
    }

    public void MakeUndissolve(GameObject addTo, float speed = 1.0f, bool dissabelWhenDone = false, Action callback = null)
    {
        Renderer[] renderers = addTo.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
            MakeUndissolve(renderers[i], speed, dissabelWhenDone, i == 0 ? callback : null);
    }

    public void MakeUndissolve(Renderer addTo, float speed = 1.0f, bool dissabelWhenDone = false, Action callback = null)
    {
        if (dissolveShader == null)
            return;

        Material temp = new Material(addTo.sharedMaterial);
        dissolbeDissable.Add(dissabelWhenDone);
        temp.shader = dissolveShader;
        temp.SetTexture("_DissolveTex", dissolveTexture);
        dissolvingMaterials.Add(temp);
        // Undissolve starts at progress 1 (shader value 0) and counts down to 0.
        dissolvingValue.Add(1.0f);
        dissolvingSpeed.Add(speed);
        dissolveComplete.Add(callback);
        dissolvingRenderers.Add(addTo);

        dissolvingMaterials[dissolvingMaterials.Count - 1].SetFloat("_DissolveValue", 0);

        addTo.sharedMaterial = temp;
        dissolbeDirection.Add(false);
    }

}
