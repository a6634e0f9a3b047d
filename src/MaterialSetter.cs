/*
 * Animates one named float property on a list of materials over doneTime seconds by sampling
 * floatCurve at normalised time and multiplying by valueMultiplier. Past doneTime it writes the
 * curve's value at 1, disables itself and fires doneCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class MaterialSetter : MonoBehaviour
{
    public string floatName;
    public AnimationCurve floatCurve;

    public List<Material> materialsToSet = new List<Material>();
    public float doneTime = 1.0f;
    public float valueMultiplier = 1.0f;
    public bool startOnEnable = true;
    public bool clearCallbackWhenDone = true;

    public UnityEvent doneCallback;

    float time;

    private void OnEnable()
    {
        // With startOnEnable false, time starts at doneTime, so the next Update writes the end
        // value and disables the component at once.
        if (startOnEnable)
            time = 0;
        else
            time = doneTime;
    }

    void Update()
    {
        time += Time.deltaTime;

        if (time > doneTime)
        {
            for (int i = 0; i < materialsToSet.Count; i++)
                materialsToSet[i].SetFloat(floatName, floatCurve.Evaluate(1) * valueMultiplier);
            this.enabled = false;

            if (doneCallback != null)
            {
                // Clearing before Invoke makes the callback fire once; the copy is still invoked.
                UnityEvent temp = doneCallback;
                if (clearCallbackWhenDone)
                    doneCallback = null;
                temp.Invoke();
            }

        }
        else
        {
            for (int i = 0; i < materialsToSet.Count; i++)
                materialsToSet[i].SetFloat(floatName, floatCurve.Evaluate(time / doneTime) * valueMultiplier);
        }
    }

    /// <summary>
    /// Enabling can run OnEnable, which sets time to doneTime because startOnEnable is now false;
    /// the final time = 0 overrides that. A negative targetTime keeps the current doneTime.
    /// </summary>
    public void TriggerŚetting(float targetTime = -1.0f)
    {
        startOnEnable = false;
        this.enabled = true;
        if (targetTime >= 0)
            doneTime = targetTime;
        time = 0;
    }
}
